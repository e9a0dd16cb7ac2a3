// Stand-ins for Unity's built-in components and assets (Animation, Animator, NavMeshAgent, audio, Renderer, Material,
// Collider, Camera, textures): no art or physics here, they keep their state and let the code go on.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    public class AnimationClip : Object
    {
        public float length = 1f;
        public WrapMode wrapMode;
        internal readonly List<AnimationEvent> events = new List<AnimationEvent>();

        public void AddEvent(AnimationEvent evt) { events.Add(evt); }
    }

    public class AnimationEvent
    {
        public string functionName;
        public float floatParameter;
        public float time;
    }

    public class AnimationState
    {
        public string name;
        public float speed = 1f;
        public float length = 1f;
        public WrapMode wrapMode;
        public AnimationClip clip;
        internal float startTime;
        internal bool playing;
        internal int fired;

        public float time
        {
            get { return (Time.time - startTime) * speed; }
            set { startTime = Time.time - (speed == 0f ? 0f : value / speed); }
        }

        public float normalizedTime { get { return time / length; } set { time = value * length; } }

        internal bool Running(WrapMode mode)
        {
            if (!playing) return false;
            WrapMode m = wrapMode != WrapMode.Default ? wrapMode : mode;
            if (m == WrapMode.Loop || m == WrapMode.PingPong || m == WrapMode.ClampForever || speed == 0f) return true;
            return speed > 0f ? time < length : time > -length;
        }
    }

    // 애니메이션: 클립이 없으므로 길이(기본 1초)가 지나면 재생이 끝난 것으로 본다.
    // AddClip으로 받은 클립(복사본도 가진다)은 이벤트를 지니고, 재생이 이벤트 시각에 이르면 오브젝트에 functionName을 보낸다.
    public class Animation : Behaviour, IEnumerable
    {
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        readonly Queue<string> queued = new Queue<string>();
        [SerializeField] List<AnimationClip> clips = new List<AnimationClip>();
        public WrapMode wrapMode;
        public AnimationClip clip;

        static readonly List<KeyValuePair<Animation, AnimationState>> firing = new List<KeyValuePair<Animation, AnimationState>>();

        // 프레임마다 (Engine.Frame): 재생 중인 클립의 이벤트 시각이 지났으면 보낸다; 다른 재생이나 Stop이 끊은 것은 버린다
        internal static void FireEvents()
        {
            foreach (KeyValuePair<Animation, AnimationState> p in firing.ToArray())
            {
                AnimationState s = p.Value;
                List<AnimationEvent> events = s.clip.events;
                while (!p.Key.destroyed && s.playing && s.fired < events.Count && s.time >= events[s.fired].time)
                {
                    AnimationEvent e = events[s.fired++];
                    p.Key.gameObject.SendMessage(e.functionName, e.floatParameter);
                }
                if (p.Key.destroyed || !s.playing || s.fired == events.Count) firing.Remove(p);
            }
        }

        /// <summary>
        /// Asking for a name that has no state creates one here, using the added clip of that name
        /// or else an empty clip; Unity gives null for an unknown name.
        /// </summary>
        public AnimationState this[string name]
        {
            get
            {
                AnimationState s;
                if (!states.TryGetValue(name, out s))
                {
                    s = new AnimationState { name = name, clip = clips.Find(c => c.name == name) ?? new AnimationClip { name = name } };
                    states[name] = s;
                }
                return s;
            }
        }

        public bool isPlaying { get { Advance(); return states.Values.Any(s => s.Running(wrapMode)); } }

        public bool IsPlaying(string name) { Advance(); return states.ContainsKey(name) && states[name].Running(wrapMode); }

        public bool Play() { return Play(clip != null ? clip.name : states.Keys.FirstOrDefault() ?? ""); }

        /// <summary>
        /// This always returns true and starts a state even for a name with no clip; Unity returns
        /// false for an animation it cannot play.
        /// </summary>
        public bool Play(string name)
        {
            foreach (AnimationState other in states.Values) other.playing = false;
            queued.Clear();
            AnimationState s = this[name];
            s.playing = true;
            s.time = s.speed < 0f ? s.length : 0f;
            s.fired = 0;
            if (s.clip.events.Count > 0 && !firing.Any(p => p.Value == s)) firing.Add(new KeyValuePair<Animation, AnimationState>(this, s));
            return true;
        }

        public AnimationState PlayQueued(string name)
        {
            if (!isPlaying) Play(name);
            else queued.Enqueue(name);
            return this[name];
        }

        void Advance()
        {
            while (queued.Count > 0 && !states.Values.Any(s => s.Running(wrapMode)))
            {
                AnimationState s = this[queued.Dequeue()];
                s.playing = true;
                s.time = 0f;
            }
        }

        public void Stop() { foreach (AnimationState s in states.Values) s.playing = false; queued.Clear(); }

        public void Stop(string name) { if (states.ContainsKey(name)) states[name].playing = false; }

        public AnimationClip GetClip(string name) { return this[name].clip; }

        public void AddClip(AnimationClip clip, string newName) { this[newName].clip = clip; this[newName].length = clip != null ? clip.length : 1f; clips.Add(clip); }

        public IEnumerator GetEnumerator() { return states.Values.ToList().GetEnumerator(); }
    }

    public class Animator : Behaviour { }

    // 길찾기 에이전트: 내비메시가 없으므로 목적지를 향해 speed로 곧장 움직인다.
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float stoppingDistance;
        public float radius = 0.5f;
        Vector3 destinationValue;
        bool hasDestination;
        float lastMove;


        static readonly List<NavMeshAgent> agents = new List<NavMeshAgent>();

        // 프레임마다 목적지가 있는 에이전트를 움직인다 (Engine.Frame)
        internal static void MoveAll()
        {
            agents.RemoveAll(a => a.destroyed || !a.hasDestination);
            foreach (NavMeshAgent a in agents.ToArray()) a.Move();
        }

        public bool SetDestination(Vector3 target)
        {
            Move();
            if (!agents.Contains(this)) agents.Add(this);
            destinationValue = target;
            hasDestination = true;
            lastMove = Time.time;
            return true;
        }

        void Move()
        {
            if (!hasDestination || !enabled) { lastMove = Time.time; return; }
            float step = speed * (Time.time - lastMove);
            lastMove = Time.time;
            Vector3 target = destinationValue;
            target.y = transform.position.y;
            transform.position = Vector3.MoveTowards(transform.position, target, Mathf.Min(step, Mathf.Max(0f, Vector3.Distance(transform.position, target) - stoppingDistance)));
            if ((target - transform.position).sqrMagnitude > 0f) transform.LookAt(target);
        }

        public void Stop() { Move(); hasDestination = false; }
    }

    public class AudioClip : Object
    {
        public float length = 1f;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        float startedAt = -1f;

        public bool isPlaying { get { return startedAt >= 0f && clip != null && (loop || Time.time - startedAt < clip.length); } }
        public void Play() { startedAt = Time.time; }
        public void Stop() { startedAt = -1f; }
        /// <summary>
        /// PlayOneShot does nothing here, so no sound plays and isPlaying is left as it was; Unity
        /// plays the clip.
        /// </summary>
        public void PlayOneShot(AudioClip c) { }
        public void PlayOneShot(AudioClip c, float volumeScale) { }
    }

    public class AudioListener : Behaviour
    {
        public static float volume = 1f;
    }

    public class Shader : Object
    {
        /// <summary>
        /// Every name gives a new shader here; Unity returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Texture : Object
    {
        public int width = 1;
        public int height = 1;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D() { }
    }

    public class Material : Object
    {
        public Shader shader;
        public Color color = Color.white;

        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            shader = source.shader;
            color = source.color;
            name = source.name;
        }
        public Material() { }

        /// <summary>
        /// Only the _Color property is kept; Unity sets whatever named color property the
        /// material's shader has.
        /// </summary>
        public void SetColor(string prop, Color c) { if (prop == "_Color") color = c; }
    }

    public class Renderer : Behaviour
    {
        Material[] mats = { new Material(Shader.Find("Diffuse")) };

        /// <summary>
        /// material and sharedMaterial return the same object here. Unity's material getter returns
        /// a copy owned by this renderer, so a change there does not reach other renderers that
        /// share the material.
        /// </summary>
        public Material material { get { return mats[0]; } set { mats = new[] { value }; } }
        public Material sharedMaterial { get { return mats[0]; } set { mats = new[] { value }; } }
        public Material[] materials { get { return mats; } set { mats = value; } }
        public Material[] sharedMaterials { get { return mats; } set { mats = value; } }
    }

    public class SkinnedMeshRenderer : Renderer { }

    public class MeshRenderer : Renderer { }

    public class Collider : Behaviour
    {
        public bool isTrigger;
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        public Vector3 center;

        public Bounds bounds
        {
            get
            {
                Vector3 half = Vector3.Scale(size, transform.lossyScale) * 0.5f;
                Vector3 c = transform.TransformPoint(center);
                return new Bounds { min = c - half, max = c + half };
            }
        }
    }

    public struct Bounds
    {
        public Vector3 min;
        public Vector3 max;
    }

    public class ParticleRenderer : Renderer { }

    public class Camera : Behaviour
    {
        static Camera mainValue;
        public float orthographicSize = 1f;
        public float fieldOfView = 60f;
        public bool orthographic;
        public bool isOrthoGraphic { get { return orthographic; } set { orthographic = value; } }
        public float depth;

        public static Camera main
        {
            get
            {
                // If no object is tagged MainCamera, any camera found is used. Unity gives only an
                // enabled camera tagged MainCamera, and null otherwise.
                if (mainValue == null)
                {
                    GameObject go = GameObject.FindWithTag("MainCamera");
                    mainValue = go != null ? go.GetComponent<Camera>() : FindObjectOfType<Camera>();
                }
                return mainValue;
            }
        }

        public static Camera current { get { return main; } }

        // 화면 좌표는 (0,0)~(Screen.width,Screen.height), 뷰포트는 0~1: 카메라 위치를 가운데로 한 평면으로 본다.
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            // This always maps through an orthographic box of orthographicSize and ignores
            // orthographic and fieldOfView. Unity uses a perspective projection for a perspective
            // camera.
            float h = orthographicSize * 2f;
            float w = h * Screen.width / Screen.height;
            return transform.position + transform.rotation * new Vector3((v.x - 0.5f) * w, (v.y - 0.5f) * h, v.z);
        }

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            float h = orthographicSize * 2f;
            float w = h * Screen.width / Screen.height;
            Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            return new Vector3(l.x / w + 0.5f, l.y / h + 0.5f, l.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(new Vector3(s.x / Screen.width, s.y / Screen.height, s.z)); }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 v = WorldToViewportPoint(p);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }
    }

    public class AssetBundle : Object { }
}
