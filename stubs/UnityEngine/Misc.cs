// Stand-ins for Unity's services: Debug (standard output), PlayerPrefs (kept in a file), Resources (from Resources/),
// TextAsset, WWW (real HTTP), Input (no touches), Screen, Application, Handheld and LayerMask.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }

        public static void LogError(object message)
        {
            Engine.Errors.Add(message + "");
            Console.WriteLine("Error: " + message);
        }

        public static void LogException(Exception e)
        {
            Engine.Errors.Add(e.ToString());
            Console.WriteLine("Exception: " + e);
        }
    }

    // PlayerPrefs: 키마다 "키\t값" 한 줄로 파일에 둔다.
    public static class PlayerPrefs
    {
        public static string FilePath = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");
        static Dictionary<string, string> values;

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, string>();
                    if (File.Exists(FilePath))
                    {
                        foreach (string line in File.ReadAllLines(FilePath))
                        {
                            int tab = line.IndexOf('\t');
                            if (tab > 0) values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
                        }
                    }
                }
                return values;
            }
        }

        static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n"); }
        static string Unescape(string s) { return s.Replace("\\n", "\n").Replace("\\t", "\t").Replace("\\\\", "\\"); }

        public static void Save() { File.WriteAllLines(FilePath, Values.Select(p => Escape(p.Key) + "\t" + Escape(p.Value))); }

        public static IEnumerable<KeyValuePair<string, string>> All { get { return Values; } }

        public static void DeleteKey(string key) { Values.Remove(key); Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
        /// <summary>
        /// Every setter and delete rewrites the whole file at once, while Unity keeps changes in
        /// memory until Save or quit.
        /// </summary>
        public static void SetString(string key, string value) { Values[key] = value; Save(); }
        /// <summary>
        /// The number is stored as text under the same key, so GetString on an int key returns its
        /// digits, where Unity keeps int, float and string values apart.
        /// </summary>
        public static void SetInt(string key, int value) { SetString(key, value.ToString()); }
        public static void SetFloat(string key, float value) { SetString(key, value.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { string v; return Values.TryGetValue(key, out v) ? v : defaultValue; }
    }

    public class TextAsset : Object
    {
        public string text;
        /// <summary>
        /// Re-encodes the text as UTF-8 on each call, while Unity returns the file's raw bytes, so
        /// binary .bytes files do not come back intact here.
        /// </summary>
        public byte[] bytes { get { return Encoding.UTF8.GetBytes(text); } }
    }

    // Resources: 데이터(텍스트)는 Resources/ 폴더에서 읽고, 그림·소리·프리팹은 없으므로 이름만 가진 빈 자리표시로 준다.
    public static class Resources
    {
        public static string Root = Path.Combine(AppContext.BaseDirectory, "Resources");
        static readonly string[] textExtensions = { ".xml", ".txt", ".json", ".bytes", ".csv" };
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        static readonly Dictionary<string, Func<GameObject, bool>> prefabs = new Dictionary<string, Func<GameObject, bool>>();

        // 아트 대신: 시작이 경로(또는 "/"로 끝나는 폴더)에 빌더를 걸면 그 프리팹은 placeholder가 아니라 빌더가 만든 내용이다
        // (빌더가 모르는 이름이면 false: placeholder로 남는다).
        public static void RegisterPrefab(string path, Func<GameObject, bool> build) { prefabs[path] = build; }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type type)
        {
            string key = path + ":" + type.Name;
            Object o;
            if (loaded.TryGetValue(key, out o) && o != null) return o;
            string file = textExtensions.Select(e => Path.Combine(Root, path + e)).FirstOrDefault(File.Exists);
            string name = Path.GetFileName(path);
            if (file != null && type.IsAssignableFrom(typeof(TextAsset))) o = new TextAsset { name = name, text = File.ReadAllText(file) };
            else if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                // A Load of Object, GameObject or a component type gives a placeholder prefab for
                // any path, even one that does not exist, where Unity returns null for a missing
                // asset.
                GameObject prefab = new GameObject(name, true);
                prefab.isAsset = true;
                Func<GameObject, bool> build = prefabs.Where(p => p.Key == path || p.Key.EndsWith("/") && path.StartsWith(p.Key)).Select(p => p.Value).FirstOrDefault();
                prefab.placeholder = build == null || !build(prefab);
                o = type == typeof(Object) || type == typeof(GameObject) ? (Object)prefab : prefab.GetComponent(type);
            }
            else if (file != null || typeof(TextAsset) != type)
            {
                o = (Object)Activator.CreateInstance(type, true);
                o.name = name;
            }
            if (o != null) loaded[key] = o;
            return o;
        }

        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }

        public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }

        public static Object[] LoadAll(string path, Type type)
        {
            string dir = Path.Combine(Root, path);
            // Only text files are found, and any type that TextAsset cannot be assigned to gives
            // an empty array, unlike Unity, which loads every asset type in the folder.
            if (!Directory.Exists(dir) || !type.IsAssignableFrom(typeof(TextAsset))) return new Object[0];
            return Directory.GetFiles(dir).Where(f => textExtensions.Contains(Path.GetExtension(f)))
                .Select(f => Load(Path.Combine(path, Path.GetFileNameWithoutExtension(f)), typeof(TextAsset))).ToArray();
        }

        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }
    }

    // WWW: 실제 HTTP 요청; 만들 때 보내고 답을 받으면 isDone이 된다.
    public sealed class WWW
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        public readonly string url;
        public string text = "";
        public string error;
        public byte[] bytes = new byte[0];
        public bool isDone;

        public WWW(string url)
        {
            this.url = url;
            try
            {
                // Blocks the constructor until the reply arrives or the 10-second timeout passes,
                // so isDone is already true on return, unlike Unity, where the request runs in the
                // background.
                HttpResponseMessage res = client.GetAsync(url).Result;
                bytes = res.Content.ReadAsByteArrayAsync().Result;
                text = Encoding.UTF8.GetString(bytes);
                if (!res.IsSuccessStatusCode) error = (int)res.StatusCode + " " + res.ReasonPhrase;
            }
            catch (Exception e)
            {
                error = e.GetBaseException().Message;
            }
            isDone = true;
        }

        public float progress { get { return isDone ? 1f : 0f; } }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position;
        public Vector2 deltaPosition;
        public TouchPhase phase;
    }

    public enum KeyCode { None = 0, Escape = 27 }

    // 입력: 이 기기에는 터치·마우스가 없다; 버튼은 플레이어 명령(send)으로 누른다.
    public static class Input
    {
        public static int touchCount { get { return 0; } }
        public static Touch[] touches { get { return new Touch[0]; } }
        public static Vector3 mousePosition { get { return Vector3.zero; } }
        public static Touch GetTouch(int index) { return touches[index]; }
        public static bool GetMouseButton(int button) { return false; }
        public static bool GetKey(KeyCode key) { return false; }
        public static bool GetKeyDown(KeyCode key) { return false; }
        public static bool GetKeyDown(string name) { return false; }
        public static float GetAxis(string axisName) { return 0f; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Screen
    {
        public static int width = 1280;
        public static int height = 720;
        public static int sleepTimeout;
    }

    public enum RuntimePlatform { OSXEditor = 0, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public enum SystemLanguage { English = 10, Japanese = 22, Korean = 23 }

    public static class Application
    {
        public static string loadedLevelName = "";
        public static bool runInBackground;
        /// <summary>
        /// The platform and language are fixed values here, while Unity reports the device the game
        /// is running on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.Korean; } }
        public static bool isQuitting;

        public static void LoadLevel(string name) { Engine.RequestLevel(name); }
        public static AsyncOperation LoadLevelAsync(string name) { return Engine.RequestLevel(name); }
        public static void LoadLevelAdditive(string name) { Engine.RequestLevel(name).additive = true; }

        public static void OpenURL(string url) { Console.WriteLine("[OpenURL] " + url); }
        public static void CaptureScreenshot(string filename) { CaptureScreenshot(filename, 1); }
        public static void CaptureScreenshot(string filename, int superSize) { Console.WriteLine("[CaptureScreenshot] " + filename); }

        /// <summary>
        /// Only sets a flag and prints, and the process keeps running, unlike Unity, where a built
        /// player closes.
        /// </summary>
        public static void Quit()
        {
            isQuitting = true;
            Console.WriteLine("[Application] Quit");
        }
    }

    public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }

    // 화면에 그리는 즉석 GUI: 이 기기에는 화면이 없어 버튼이 눌리지 않는다.
    public static class GUI
    {
        public static bool Button(Rect position, string text) { return false; }
    }

    public enum AndroidActivityIndicatorStyle { DontShow = -1, Large = 0, InversedLarge = 1, Small = 2, InversedSmall = 3 }

    public static class Handheld
    {
        public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle style) { }
        public static void StartActivityIndicator() { }
        public static void StopActivityIndicator() { }
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode) { Console.WriteLine("[Movie] " + path); return true; }
    }

    public static class LayerMask
    {
        static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

        public static int NameToLayer(string layerName)
        {
            // An unknown name is added and gets the next index, while Unity returns -1 for a layer
            // that is not defined.
            if (!names.Contains(layerName)) names.Add(layerName);
            return names.IndexOf(layerName);
        }
    }
}
