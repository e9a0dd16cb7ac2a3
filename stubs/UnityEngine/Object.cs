// Stand-in for UnityEngine.Object: names, equality with destroyed objects, Instantiate and Destroy.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        readonly int id = ++nextId;
        internal bool destroyed;
        string objName = "";

        public virtual string name { get { return objName; } set { objName = value; } }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed;
            bool bNull = ReferenceEquals(b, null) || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !(o == null); }

        public override bool Equals(object o) { return o is Object ? this == (Object)o : (o == null && destroyed); }

        public override int GetHashCode() { return id; }

        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        public static Object Instantiate(Object original)
        {
            if (original is GameObject) return Cloner.Clone((GameObject)original, null, null);
            if (original is Component)
            {
                Component c = (Component)original;
                GameObject copy = Cloner.Clone(c.gameObject, null, null);
                return copy.components[c.gameObject.components.IndexOf(c)];
            }
            // Anything that is not a GameObject or a component comes back as the same instance,
            // not a copy, while Unity clones such objects too.
            return original;
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            Object o = Instantiate(original);
            Transform t = o is GameObject ? ((GameObject)o).transform : o is Component ? ((Component)o).transform : null;
            if (t != null)
            {
                t.position = position;
                t.rotation = rotation;
            }
            return o;
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t)
        {
            if (obj == null) return;
            Engine.QueueDestroy(obj, Time.time + t);
        }

        public static void DestroyObject(Object obj) { Destroy(obj, 0f); }

        public static void DestroyObject(Object obj, float t) { Destroy(obj, t); }

        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj is Component ? ((Component)obj).gameObject : obj as GameObject;
            // Marks the root of the object's hierarchy, while Unity applies DontDestroyOnLoad only
            // to root objects and warns for child objects.
            if (go != null) go.transform.root.gameObject.keepOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

        public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }

        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in Engine.AllObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type == typeof(GameObject)) found.Add(go);
                else found.AddRange(go.components.Where(c => type.IsInstanceOfType(c)).Cast<Object>());
            }
            return found.ToArray();
        }
    }

    // Instantiate: copies a hierarchy with its components, pointing references inside it at the copies.
    static class Cloner
    {
        public static GameObject Clone(GameObject original, Transform parent, string name)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = Copy(original, map);
            copy.name = name ?? original.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
            }
            Engine.Roots.Add(copy);
            copy.transform.SetParent(parent, false);
            Engine.Activate(copy);
            return copy;
        }

        static GameObject Copy(GameObject src, Dictionary<Object, Object> map)
        {
            GameObject dst = new GameObject(src.name, true);
            map[src] = dst;
            map[src.transform] = dst.transform;
            dst.activeSelfValue = src.activeSelf;
            dst.placeholder = src.placeholder;
            dst.tag = src.tag;
            dst.layer = src.layer;
            dst.transform.localPosition = src.transform.localPosition;
            dst.transform.localRotation = src.transform.localRotation;
            dst.transform.localScale = src.transform.localScale;
            foreach (Component c in src.components)
            {
                if (c is Transform) continue;
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                map[c] = n;
                dst.Attach(n);
                Engine.ComponentAdded(n);
            }
            foreach (Transform child in src.transform.children)
            {
                GameObject childCopy = Copy(child.gameObject, map);
                childCopy.transform.SetParentRaw(dst.transform);
            }
            return dst;
        }

        // 유니티처럼 직렬화되는 필드(public, [SerializeField])만 복사한다: 배열과 리스트는 새로 만들고 계층 안의 참조는 복사본을 가리킨다.
        static void CopyFields(Object src, Object dst, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in Serialized(src.GetType()))
            {
                f.SetValue(dst, CopyValue(f.GetValue(src), map));
            }
        }

        static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            Object o = v as Object;
            if (!ReferenceEquals(o, null)) return map.ContainsKey(o) ? map[o] : o;
            System.Collections.IList list = v as System.Collections.IList;
            // Only arrays and generic lists get fresh copies, so an element or field that holds a
            // plain serializable class stays shared with the original, unlike Unity, which copies
            // such objects by value.
            if (list == null || !(v is Array || v.GetType().IsGenericType)) return v;
            System.Collections.IList copy = v is Array ? Array.CreateInstance(v.GetType().GetElementType(), list.Count) : (System.Collections.IList)Activator.CreateInstance(v.GetType());
            for (int i = 0; i < list.Count; i++)
            {
                if (v is Array) copy[i] = CopyValue(list[i], map);
                else copy.Add(CopyValue(list[i], map));
            }
            return copy;
        }

        internal static IEnumerable<FieldInfo> Serialized(Type type)
        {
            for (Type t = type; t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != null; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsDefined(typeof(NonSerializedAttribute), false)) yield return f;
                }
            }
        }

        // 직렬화되는 배열과 리스트는 비어 있어도 null이 아니다.
        internal static void FillSerialized(Component c)
        {
            foreach (FieldInfo f in Serialized(c.GetType()))
            {
                Type ft = f.FieldType;
                if (f.GetValue(c) != null) continue;
                if (ft.IsArray) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
                else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(ft));
            }
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
    [AttributeUsage(AttributeTargets.Method)] public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
}
