// Stand-in for iTween: Hash-driven tweens played by an iTween component on the target over the engine's frames.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    /// <summary>
    /// There are only five ease types here; real iTween has many more, such as easeInOutSine and
    /// spring.
    /// </summary>
    public enum EaseType { linear, easeInQuad, easeOutQuad, easeInCubic, easeOutBounce }

    enum Kind { Value, Move, MoveAdd, Rotate, Scale, ScaleFrom, Shake, Look }

    Kind kind;
    Hashtable args;
    EaseType ease;
    float time, delay, elapsed;
    bool local, realTime, running, done;
    Vector3 from, to;
    Vector3[] path;
    Quaternion fromRot, toRot;

    public static Hashtable Hash(params object[] args)
    {
        Hashtable h = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
        return h;
    }

    public static void ValueTo(GameObject target, Hashtable args) { Launch(target, Kind.Value, args); }

    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, Kind.Move, args); }

    public static void MoveAdd(GameObject target, Hashtable args) { Launch(target, Kind.MoveAdd, args); }

    public static void RotateTo(GameObject target, Hashtable args) { Launch(target, Kind.Rotate, args); }

    public static void ScaleTo(GameObject target, Vector3 scale, float time) { Launch(target, Kind.Scale, Hash("scale", scale, "time", time)); }

    public static void ScaleFrom(GameObject target, Hashtable args) { Launch(target, Kind.ScaleFrom, args); }

    public static void ShakePosition(GameObject target, Hashtable args) { Launch(target, Kind.Shake, args); }

    public static void LookTo(GameObject target, Hashtable args) { Launch(target, Kind.Look, args); }

    // 매 프레임 부르는 것: 한 프레임만큼 목표 회전으로 다가간다 (time 0이면 바로).
    public static void RotateUpdate(GameObject target, Hashtable args)
    {
        Transform t = target.transform;
        bool isLocal = Flag(args, "islocal");
        float tm = Num(args, "time", 1f);
        Vector3 cur = isLocal ? t.localEulerAngles : t.eulerAngles;
        Vector3 v = Angles(cur, (Vector3)args["rotation"], tm > 0f ? Mathf.Min(1f, Time.deltaTime / tm) : 1f);
        if (isLocal) t.localEulerAngles = v;
        else t.eulerAngles = v;
    }

    public static void Stop(GameObject target)
    {
        foreach (iTween tw in target.GetComponents<iTween>()) tw.Finish(false);
    }

    static void Launch(GameObject target, Kind kind, Hashtable args)
    {
        if (kind != Kind.Value)
        {
            foreach (iTween old in target.GetComponents<iTween>())
            {
                if (old.kind == kind) old.Finish(false);
            }
        }
        iTween tw = target.AddComponent<iTween>();
        tw.kind = kind;
        tw.args = args;
        tw.time = Num(args, "time", 1f);
        tw.delay = Num(args, "delay", 0f);
        // Only an EaseType value is accepted here. Real iTween also takes the ease name as a
        // string, which this cast would reject with an InvalidCastException.
        tw.ease = args.Contains("easetype") ? (EaseType)args["easetype"] : EaseType.linear;
        tw.local = Flag(args, "islocal");
        tw.realTime = Flag(args, "ignoretimescale");
    }

    void Update()
    {
        if (done) return;
        float dt = realTime ? Time.unscaledDeltaTime : Time.deltaTime;
        if (!running)
        {
            delay -= dt;
            if (delay > 0f) return;
            running = true;
            Begin();
        }
        elapsed += dt;
        float p = time > 0f ? Mathf.Clamp01(elapsed / time) : 1f;
        Apply(Ease(p));
        if (p >= 1f) Finish(true);
    }

    Vector3 Pos { get { return local ? transform.localPosition : transform.position; } set { if (local) transform.localPosition = value; else transform.position = value; } }

    void Begin()
    {
        Transform t = transform;
        switch (kind)
        {
            case Kind.Move:
                from = Pos;
                to = args.Contains("position") ? (Vector3)args["position"] : new Vector3(Num(args, "x", from.x), Num(args, "y", from.y), Num(args, "z", from.z));
                if (args.Contains("path"))
                {
                    Vector3[] p = (Vector3[])args["path"];
                    path = new Vector3[p.Length + 1];
                    path[0] = from;
                    p.CopyTo(path, 1);
                }
                if (args.Contains("speed")) time = Vector3.Distance(from, to) / Num(args, "speed", 1f);
                break;
            case Kind.MoveAdd:
                from = Pos;
                to = from + new Vector3(Num(args, "x", 0f), Num(args, "y", 0f), Num(args, "z", 0f));
                break;
            case Kind.Rotate:
                from = local ? t.localEulerAngles : t.eulerAngles;
                to = (Vector3)args["rotation"];
                break;
            case Kind.Scale:
                from = t.localScale;
                to = (Vector3)args["scale"];
                break;
            case Kind.ScaleFrom:
                to = t.localScale;
                from = (Vector3)args["scale"];
                t.localScale = from;
                break;
            case Kind.Shake:
                from = Pos;
                to = (Vector3)args["amount"];
                break;
            case Kind.Look:
                fromRot = t.rotation;
                t.LookAt(LookPoint(args["looktarget"]));
                toRot = t.rotation;
                t.rotation = fromRot;
                break;
        }
    }

    void Apply(float e)
    {
        Transform t = transform;
        switch (kind)
        {
            case Kind.Value:
                // Only numbers are tweened here. Real iTween's ValueTo also interpolates vectors,
                // colors and rects, which Convert.ToSingle cannot convert.
                object a = args["from"];
                float v = Convert.ToSingle(a) + (Convert.ToSingle(args["to"]) - Convert.ToSingle(a)) * e;
                object value = a is int ? (object)(int)Math.Round(v) : v;
                if (args.Contains("onupdate")) gameObject.SendMessage((string)args["onupdate"], value, SendMessageOptions.DontRequireReceiver);
                break;
            case Kind.Move:
            case Kind.MoveAdd:
                Pos = path != null ? OnPath(e) : Vector3.Lerp(from, to, e);
                if (args.Contains("looktarget"))
                {
                    Vector3 look = LookPoint(args["looktarget"]);
                    if ((look - t.position).sqrMagnitude > 1e-6f) t.LookAt(look);
                }
                break;
            case Kind.Rotate:
                if (local) t.localEulerAngles = Angles(from, to, e);
                else t.eulerAngles = Angles(from, to, e);
                break;
            case Kind.Scale:
            case Kind.ScaleFrom:
                t.localScale = Vector3.Lerp(from, to, e);
                break;
            case Kind.Shake:
                float left = 1f - e;
                Pos = from + new Vector3(UnityEngine.Random.Range(-to.x, to.x), UnityEngine.Random.Range(-to.y, to.y), UnityEngine.Random.Range(-to.z, to.z)) * left;
                break;
            case Kind.Look:
                t.rotation = Quaternion.Slerp(fromRot, toRot, e);
                break;
        }
    }

    void Finish(bool complete)
    {
        if (done) return;
        done = true;
        Destroy(this);
        if (!complete) return;
        if (kind == Kind.Shake) Pos = from;
        string msg = args["oncomplete"] as string;
        if (string.IsNullOrEmpty(msg)) return;
        GameObject target = args.Contains("oncompletetarget") ? (GameObject)args["oncompletetarget"] : gameObject;
        if (target == null) return;
        if (args.Contains("oncompleteparams")) target.SendMessage(msg, args["oncompleteparams"], SendMessageOptions.DontRequireReceiver);
        else target.SendMessage(msg, SendMessageOptions.DontRequireReceiver);
    }

    Vector3 OnPath(float e)
    {
        float s = e * (path.Length - 1);
        int i = Mathf.Min((int)s, path.Length - 2);
        return Vector3.Lerp(path[i], path[i + 1], s - i);
    }

    static Vector3 LookPoint(object o) { return o is Transform ? ((Transform)o).position : (Vector3)o; }

    // 각도는 가까운 쪽으로 돈다.
    static Vector3 Angles(Vector3 a, Vector3 b, float e)
    {
        return new Vector3(Angle(a.x, b.x, e), Angle(a.y, b.y, e), Angle(a.z, b.z, e));
    }

    static float Angle(float a, float b, float e)
    {
        float d = ((b - a) % 360f + 540f) % 360f - 180f;
        return a + d * e;
    }

    float Ease(float p)
    {
        switch (ease)
        {
            case EaseType.easeInQuad: return p * p;
            case EaseType.easeOutQuad: return p * (2f - p);
            case EaseType.easeInCubic: return p * p * p;
            case EaseType.easeOutBounce:
                if (p < 1f / 2.75f) return 7.5625f * p * p;
                if (p < 2f / 2.75f) { p -= 1.5f / 2.75f; return 7.5625f * p * p + 0.75f; }
                if (p < 2.5f / 2.75f) { p -= 2.25f / 2.75f; return 7.5625f * p * p + 0.9375f; }
                p -= 2.625f / 2.75f;
                return 7.5625f * p * p + 0.984375f;
            default: return p;
        }
    }

    static float Num(Hashtable h, string key, float def) { return h.Contains(key) ? Convert.ToSingle(h[key]) : def; }

    static bool Flag(Hashtable h, string key) { return h.Contains(key) && (bool)h[key]; }
}
