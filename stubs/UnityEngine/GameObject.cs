// Stand-in for UnityEngine.GameObject: hierarchy, activation, components, messages and Find (with scene placeholders).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool placeholder;
        internal bool isAsset;
        internal bool keepOnLoad;
        Transform trans;

        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, false)
        {
            Engine.Roots.Add(this);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components) AddComponent(t);
        }

        internal GameObject(string name, bool detached)
        {
            this.name = name;
            trans = new Transform();
            Attach(trans);
        }

        public Transform transform { get { return trans; } }

        public GameObject gameObject { get { return this; } }

        public bool activeSelf { get { return activeSelfValue; } }

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || isAsset || !activeSelfValue) return false;
                Transform p = trans.parent;
                return p == null ? Engine.Roots.Contains(this) : p.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value) return;
            if (value)
            {
                activeSelfValue = true;
                Engine.Activate(this);
            }
            else
            {
                Engine.Deactivate(this);
                activeSelfValue = false;
            }
        }


        internal void Attach(Component c)
        {
            c.owner = this;
            components.Add(c);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponentRaw(req.m_Type0) == null) AddComponent(req.m_Type0);
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            Cloner.FillSerialized(c);
            Attach(c);
            Engine.ComponentAdded(c);
            return c;
        }

        public Component AddComponent(string className) { return AddComponent(Engine.FindType(className)); }

        internal Component GetComponentRaw(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            }
            return null;
        }

        public Component GetComponent(Type type)
        {
            Component c = GetComponentRaw(type);
            // Objects that Find made up (placeholder) get a missing non-abstract component added
            // and returned on request, where Unity's GetComponent gives null.
            if (c == null && placeholder && !type.IsAbstract && typeof(Component).IsAssignableFrom(type) && !destroyed) c = AddComponent(type);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(string type)
        {
            Type t = Engine.FindType(type);
            return t == null ? null : GetComponent(t);
        }

        public T[] GetComponents<T>() { return components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray(); }

        public Component[] GetComponents(Type type) { return components.Where(c => type.IsInstanceOfType(c) && !c.destroyed).ToArray(); }

        public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>(false).FirstOrDefault(); }

        public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeSelf) return;
            found.AddRange(go.GetComponents<T>());
            foreach (Transform child in go.trans.children) Collect(child.gameObject, includeInactive, found);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = trans; t != null; t = t.parent)
            {
                T[] c = t.gameObject.GetComponents<T>();
                if (c.Length > 0) return c[0];
            }
            return default(T);
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }

        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }

        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

        // 유니티처럼 비활성 오브젝트에는 메시지를 보내지 않는다
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!activeInHierarchy) return;
            bool received = false;
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour && !c.destroyed && Engine.CallMessage((MonoBehaviour)c, methodName, value, true)) received = true;
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver on " + name);
            }
        }

        public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }

        public void BroadcastMessage(string methodName, object value) { BroadcastMessage(methodName, value, SendMessageOptions.RequireReceiver); }

        public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }

        public void BroadcastMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!activeInHierarchy) return;
            // Each level sends to itself without requiring a receiver and hands options only to
            // its children, so RequireReceiver never logs here, unlike Unity, which logs when
            // nothing in the hierarchy takes the message.
            SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
            foreach (Transform child in trans.children.ToArray()) child.gameObject.BroadcastMessage(methodName, value, options);
        }

        public Animation animation { get { return GetComponent<Animation>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }

        // 씬 내용: 경로나 이름으로 찾지 못하면 그 자리에 빈 오브젝트(placeholder)를 만든다.
        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                // A missing root is made up as a new empty placeholder, which stays in the scene
                // even when the path then yields null.
                GameObject root = Engine.Roots.FirstOrDefault(r => r.name == parts[0] && !r.destroyed) ?? Placeholder(parts[0]);
                Transform found = root.transform.Find(parts[1]);
                return found != null && found.gameObject.activeInHierarchy ? found.gameObject : null;
            }
            bool inactiveMatch = false;
            foreach (GameObject go in Engine.AllObjects())
            {
                if (go.name != name) continue;
                if (go.activeInHierarchy) return go;
                inactiveMatch = true;
            }
            // A name matched only by inactive objects gives null, as in Unity, but a name matching
            // nothing gives a new active root placeholder, where Unity returns null.
            return inactiveMatch ? null : Placeholder(name);
        }

        static GameObject Placeholder(string name)
        {
            GameObject go = new GameObject(name);
            go.placeholder = true;
            return go;
        }

        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }

        public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // An undefined tag simply matches nothing here, unlike Unity, which throws for a tag
            // not in its tag list.
            return Engine.AllObjects().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
        }
    }
}
