/*
 * Starts the game server, the MQTT broker and the scene and prefab registrations, loads LoginScene
 * and runs one frame, then drives the engine from console commands until quit, end of input or
 * Application.isQuitting. Commands advance frames either at once or paced to wall-clock time, send
 * messages or type text into objects found by path, and print the active hierarchy or the stored
 * prefs. Send and type first resolve a path through Engine.Lookup, then refuse inactive objects
 * through Shown, which matches Show skipping inactive subtrees.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;

// 게임의 시작: 유니티의 씬 파일과 플레이어가 하던 일을 한다.
// 씬마다 빌더를 등록하고, 서버를 띄우고, LoginScene을 읽은 뒤 표준 입력의 명령으로 프레임을 돌린다.
public static partial class Program
{
    public static void Main(string[] args)
    {
        Start();
        Console.WriteLine("commands: frames N | wait SECONDS | send PATH METHOD [ARG] | type PATH TEXT | show [PATH] | prefs | quit");
        string line;
        // isQuitting is tested before ReadLine, so a quit raised by the game ends the loop without
        // waiting for more input. A null line at end of input also ends it.
        while (!Application.isQuitting && (line = Console.ReadLine()) != null)
        {
            if (!Command(line))
            {
                break;
            }
        }
    }

    public static void Start()
    {
        GameServer.Server.Start(Settings.Instance.Host);
        MqttBroker.Start(Settings.Instance.MqttPort);
        RegisterScenes();
        RegisterPrefabs();
        Application.LoadLevel("LoginScene");
        Engine.Frame();
    }

    // 명령 한 줄을 실행한다; quit이면 false. " #" 뒤와 '#'로 시작하는 줄은 설명이라 읽지 않는다.
    public static bool Command(string line)
    {
        // A line whose first non-blank character is '#' gets comment 0 and is removed entirely,
        // then returns true as empty. Otherwise everything from " #" is cut, e.g. "frames 3 #
        // skip" becomes "frames 3", while a '#' inside a word with no space before it stays.
        int comment = line.TrimStart().StartsWith("#") ? 0 : line.IndexOf(" #");
        // The split keeps at most two parts, so the command word is separated and the rest keeps
        // its inner spaces, e.g. "send Login Panel OnClick" gives "send" and "Login Panel
        // OnClick".
        string[] words = (comment < 0 ? line : line.Remove(comment)).Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return true;
        }
        string rest = words.Length > 1 ? words[1] : "";
        switch (words[0])
        {
            case "frames":
                int count;
                // A missing or non-numeric N runs a single frame.
                if (!int.TryParse(rest, out count))
                {
                    count = 1;
                }
                Engine.RunFrames(count);
                Console.WriteLine("[frames] " + count + Clock());
                break;
            case "wait":
                float seconds;
                // Invariant culture makes "0.5" parse the same on any locale; missing or
                // unreadable input waits one second.
                if (!float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
                {
                    seconds = 1f;
                }
                Wait(seconds);
                Console.WriteLine("[wait] " + rest + "s" + Clock());
                break;
            case "send":
                Send(rest);
                break;
            case "type":
                TypeText(rest);
                break;
            case "show":
                Console.Write(Show(rest));
                break;
            case "prefs":
                foreach (var pair in PlayerPrefs.All)
                {
                    Console.WriteLine(pair.Key + " = " + pair.Value);
                }
                break;
            case "quit":
                return false;
            default:
                Console.WriteLine("unknown command: " + words[0]);
                break;
        }
        return true;
    }

    static string Clock()
    {
        // Formats Time.time to two decimals, e.g. ", time 1.50s, scene LoginScene".
        return ", time " + Time.time.ToString("0.00", CultureInfo.InvariantCulture) + "s, scene " + Application.loadedLevelName;
    }

    // 기기처럼 시계에 맞춰 프레임을 돌린다: 0.05초마다 한 프레임, SECONDS 동안
    static void Wait(float seconds)
    {
        Stopwatch clock = Stopwatch.StartNew();
        // With the 0.05 s delta, 1 second gives 20 frames and 0.12 gives round(2.4) = 2.
        int count = (int)Math.Round(seconds / Engine.FrameDelta);
        for (int i = 1; i <= count; i++)
        {
            Engine.Frame();
            // Each frame's target is measured from the start (i * delta), not from the previous
            // frame, so time spent inside Frame does not accumulate as drift. E.g. frame 3 is due
            // at 150 ms; if 120 ms have elapsed it sleeps 30. When behind, due is not positive and
            // frames run back to back to catch up.
            int due = (int)(i * Engine.FrameDelta * 1000) - (int)clock.ElapsedMilliseconds;
            if (due > 0)
            {
                Thread.Sleep(due);
            }
        }
    }

    // 플레이어는 보이는 것만 누르고 쓴다 (유니티처럼 비활성 오브젝트는 메시지를 받지 않는다)
    static bool Shown(GameObject go, string command)
    {
        if (!go.activeInHierarchy)
        {
            Console.WriteLine("[" + command + "] " + go.name + " is not shown");
        }
        return go.activeInHierarchy;
    }

    // PATH에 공백이 있을 수 있으므로, 있는 오브젝트가 나올 때까지 앞에서부터 단어를 늘려 본다.
    static GameObject Target(string text, out string rest)
    {
        string[] words = text.Split(' ');
        // Tries the longest word prefix first, so a longer existing path wins over a shorter one.
        // The words after the match become rest.
        for (int n = words.Length; n > 0; n--)
        {
            GameObject go = Engine.Lookup(string.Join(" ", words.Take(n)));
            if (go != null)
            {
                rest = string.Join(" ", words.Skip(n));
                return go;
            }
        }
        rest = "";
        Console.WriteLine("no object at " + text);
        return null;
    }

    static void Send(string text)
    {
        string rest;
        GameObject go = Target(text, out rest);
        if (go == null)
        {
            return;
        }
        string[] args = rest.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
        if (args.Length == 0)
        {
            Console.WriteLine("send: no method");
            return;
        }
        if (!Shown(go, "send"))
        {
            return;
        }
        // Printed before the call, so this line appears ahead of anything the handler prints.
        Console.WriteLine("[send] " + go.name + "." + args[0] + (args.Length > 1 ? "(" + args[1] + ")" : "()"));
        go.SendMessage(args[0], args.Length > 1 ? args[1] : null, SendMessageOptions.RequireReceiver);
    }

    // TEXT는 마지막 단어; 입력칸이 아직 없으면 씬 내용 자리로 만든다(Find와 같은 규칙). 보이지 않는 칸에는 쓰지 못한다.
    static void TypeText(string text)
    {
        // The text is only the part after the last space, so it cannot contain spaces, while the
        // path can. E.g. "Login/Panel/Id field abc" gives path "Login/Panel/Id field" and text
        // "abc".
        int space = text.LastIndexOf(' ');
        string path = space < 0 ? text : text.Substring(0, space);
        string[] parts = path.Split(new[] { '/' }, 2);
        GameObject root = Engine.Lookup(parts[0]);
        // The first '/' segment is looked up as a root and the remainder is found under it. Input
        // without a space has no text and is reported as a missing object.
        Transform t = space < 0 || root == null ? null : parts.Length > 1 ? root.transform.Find(parts[1]) : root.transform;
        if (t == null)
        {
            Console.WriteLine("no object at " + path);
            return;
        }
        GameObject go = t.gameObject;
        if (!Shown(go, "type"))
        {
            return;
        }
        // A UIInput is added when the object has none, so typing also works on plain objects.
        UIInput input = go.GetComponent<UIInput>() ?? go.AddComponent<UIInput>();
        input.value = text.Substring(space + 1);
        Console.WriteLine("[type] " + path + " = " + input.value);
    }

    // 화면: 활성 오브젝트를 계층으로, 라벨 글자·스프라이트 이름(덜 찬 채움은 그 비율)·입력값과 함께 보여 준다.
    public static string Show(string path)
    {
        StringBuilder sb = new StringBuilder();
        // An empty path prints every root.
        if (path.Length > 0)
        {
            GameObject go = Engine.Lookup(path);
            if (go == null)
            {
                return "no object at " + path + "\n";
            }
            Show(go.transform, 0, sb);
        }
        else
        {
            foreach (GameObject root in Engine.RootObjects)
            {
                Show(root.transform, 0, sb);
            }
        }
        return sb.ToString();
    }

    static void Show(Transform t, int depth, StringBuilder sb)
    {
        // Returning here skips the whole subtree, children included.
        if (!t.gameObject.activeInHierarchy)
        {
            return;
        }
        sb.Append(' ', depth * 2).Append(t.name);
        UILabel label = t.gameObject.GetComponents<UILabel>().FirstOrDefault();
        if (label != null)
        {
            // Newlines are escaped so each object stays on one output line.
            sb.Append("  \"").Append((label.text ?? "").Replace("\n", "\\n")).Append('"');
        }
        UISprite sprite = t.gameObject.GetComponents<UISprite>().FirstOrDefault();
        if (sprite != null)
        {
            sb.Append("  [").Append(sprite.spriteName).Append(']');
            // The fill is shown only below 1, e.g. a quarter-filled sprite prints "[bar] 0.25".
            if (sprite.fillAmount < 1f)
            {
                sb.Append(' ').Append(sprite.fillAmount.ToString("0.00", CultureInfo.InvariantCulture));
            }
        }
        UIInput input = t.gameObject.GetComponents<UIInput>().FirstOrDefault();
        if (input != null)
        {
            sb.Append("  <").Append(input.value).Append('>');
        }
        sb.Append('\n');
        foreach (Transform child in t)
        {
            Show(child, depth + 1, sb);
        }
    }
}
