// Stand-in for the Unity engine's objects, components and transforms. It draws nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Game objects, components and transforms live in World's registries: Instantiate copies a
    /// hierarchy through Cloning, points references at the copies and activates the result, and
    /// AddComponent fills empty serialised collections before waking the new component.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
    }

    public class Object
    {
        static int lastId;
        string m_name = "";
        internal bool destroyed;
        internal int id = ++lastId;

        public virtual string name { get => m_name; set => m_name = value; }

        // A destroyed object equals null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
        public override bool Equals(object o) => o is Object other ? this == other : o is null && destroyed;
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name + " (" + GetType().FullName + ")";

        internal Object ShallowCopy()
        {
            var copy = (Object)MemberwiseClone();
            copy.id = ++lastId;
            return copy;
        }

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null, true);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            // An original that is neither a GameObject nor a Component, such as a
            // ScriptableObject, fails here with a NullReferenceException, whereas Unity clones it.
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject clone = Cloning.CloneHierarchy(source, map);
            clone.name = source.name + "(Clone)";
            if (parent != null) clone.transform.SetParent(parent, worldPositionStays);
            World.Activate(clone);
            return (T)map[original];
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject clone = Cloning.CloneHierarchy(source, map);
            clone.name = source.name + "(Clone)";
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            World.Activate(clone);
            return (T)map[original];
        }

        // Done at the end of the frame.
        public static void Destroy(Object obj)
        {
            if (obj) World.destroyQueue.Add(obj);
        }
    }

    public class ScriptableObject : Object { }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform m_transform;
        internal bool m_active = true;
        internal bool asset;
        /// <summary>
        /// Any string can be assigned here, while Unity throws when the tag is not defined in its
        /// tag list.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public GameObject(string name)
        {
            this.name = name;
            Attach(new Transform());
            World.objects.Add(this);
        }

        internal GameObject(string name, bool unregistered) { this.name = name; }

        internal void Attach(Component c)
        {
            c.m_gameObject = this;
            if (c is Transform t) m_transform = t;
            components.Add(c);
        }

        public Transform transform => m_transform;
        public bool activeSelf => m_active;
        public bool activeInHierarchy =>
            m_active && !destroyed && !asset && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (m_active == value) return;
            bool was = activeInHierarchy;
            if (!value && was) World.Deactivate(this);
            m_active = value;
            if (value && activeInHierarchy) World.Activate(this);
        }

        public T GetComponent<T>()
        {
            foreach (var c in components)
                if (!c.destroyed && c is T t) return t;
            return default;
        }

        public T AddComponent<T>() where T : Component
        {
            var c = (T)Activator.CreateInstance(typeof(T));
            if (c is Transform replacement)
            {
                // A RectTransform takes the place of the plain Transform.
                Transform old = m_transform;
                components.Remove(old);
                replacement.CopyFrom(old);
                old.destroyed = true;
            }
            Cloning.FillSerialised(c);
            Attach(c);
            if (activeInHierarchy) World.Wake(c);
            return c;
        }

        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);

        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (var go in World.objects)
                if (go.tag == tag && go.activeInHierarchy) return go;
            return null;
        }

        /// <summary>
        /// A tag that is not defined gives an empty array in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var found = new List<GameObject>();
            foreach (var go in World.objects)
                if (go.tag == tag && go.activeInHierarchy) found.Add(go);
            return found.ToArray();
        }
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;
        public GameObject gameObject => m_gameObject;
        public Transform transform => m_gameObject.transform;
        /// <summary>
        /// Read-only here, while Unity's Component.tag can also be set.
        /// </summary>
        public string tag => m_gameObject.tag;
        public override string name { get => m_gameObject.name; set => m_gameObject.name = value; }
        public T GetComponent<T>() => m_gameObject.GetComponent<T>();

        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>();
            Collect(transform, found);
            return found.ToArray();
        }

        static void Collect<T>(Transform t, List<T> found)
        {
            foreach (var c in t.gameObject.components)
                if (!c.destroyed && c is T item) found.Add(item);
            foreach (var child in t.children)
                if (child.gameObject.activeSelf) Collect(child, found);
        }
    }

    public class Behaviour : Component
    {
        bool m_enabled = true;
        public bool enabled
        {
            get => m_enabled;
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                if (this is MonoBehaviour mb && gameObject.activeInHierarchy && mb.awoken)
                    World.Send(mb, value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine) => World.StartCoroutine(this, routine, null);

        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = World.FindMethod(GetType(), methodName, value == null ? 0 : 1);
            var routine = (IEnumerator)m.Invoke(this, value == null ? null : new[] { value });
            return World.StartCoroutine(this, routine, methodName);
        }

        public void StopCoroutine(string methodName)
        {
            foreach (var c in World.coroutines)
                if (c.owner == this && c.name == methodName) c.stopped = true;
        }

        public void Invoke(string methodName, float time) => World.invokes.Add(new Invocation(this, methodName, Time.now + time, -1));

        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            World.invokes.Add(new Invocation(this, methodName, Time.now + time, repeatRate));

        public void CancelInvoke() => World.invokes.RemoveAll(i => i.owner == this);
    }

    public class Transform : Component
    {
        Vector3 lp;
        Quaternion lr = Quaternion.identity;
        Vector3 ls = Vector3.one;
        Transform m_parent;
        internal readonly List<Transform> children = new List<Transform>();

        internal void CopyFrom(Transform other)
        {
            lp = other.lp;
            lr = other.lr;
            ls = other.ls;
            m_parent = other.m_parent;
            if (m_parent != null) m_parent.children[m_parent.children.IndexOf(other)] = this;
            children.AddRange(other.children);
            foreach (var c in children) c.m_parent = this;
        }

        public Vector3 localPosition { get => lp; set => lp = value; }
        public Quaternion localRotation { get => lr; set => lr = value; }
        public Vector3 localScale { get => ls; set => ls = value; }

        public Vector3 position
        {
            get => m_parent == null ? lp : m_parent.TransformPoint(lp);
            set => lp = m_parent == null ? value : m_parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => m_parent == null ? lr : m_parent.rotation * lr;
            set => lr = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value;
        }

        internal Vector3 lossyScale => m_parent == null ? ls : Vector3.Scale(m_parent.lossyScale, ls);

        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 up => rotation * Vector3.up;
        public Vector3 right => rotation * Vector3.right;

        public Transform parent => m_parent;

        public Transform root => m_parent == null ? this : m_parent.root;

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (var part in path.Split('/'))
            {
                t = t.children.Find(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 p = position;
            Quaternion r = rotation;
            m_parent?.children.Remove(this);
            m_parent = newParent;
            newParent?.children.Add(this);
            // Only position and rotation are restored here, while Unity's SetParent with
            // worldPositionStays also adjusts localScale to keep the world scale.
            if (worldPositionStays)
            {
                position = p;
                rotation = r;
            }
        }

        public void Rotate(float xAngle, float yAngle, float zAngle) => Rotate(new Vector3(xAngle, yAngle, zAngle), Space.Self);

        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            if (relativeTo == Space.Self) lr = lr * Quaternion.Euler(eulers);
            else rotation = Quaternion.Euler(eulers) * rotation;
        }

        public void LookAt(Transform target) => LookAt(target.position);

        public void LookAt(Vector3 worldPosition)
        {
            Vector3 dir = worldPosition - position;
            if (dir.sqrMagnitude > 1e-10f) rotation = Quaternion.LookRotation(dir, Vector3.up);
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 local = lp + lr * Vector3.Scale(ls, p);
            return m_parent == null ? local : m_parent.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 q = m_parent == null ? p : m_parent.InverseTransformPoint(p);
            q = Quaternion.Inverse(lr) * (q - lp);
            return new Vector3(q.x / ls.x, q.y / ls.y, q.z / ls.z);
        }
    }

    /// <summary>
    /// Adds nothing to Transform here, while Unity's RectTransform carries anchors, pivot and size.
    /// </summary>
    public class RectTransform : Transform { }

    static class Cloning
    {
        internal static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            var clones = new List<Component>();
            GameObject root = CloneObject(source, null, map, clones);
            foreach (var c in clones)
            {
                if (c is Transform) continue;
                for (Type t = c.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        f.SetValue(c, Remap(f.GetValue(c), map));
            }
            return root;
        }

        static GameObject CloneObject(GameObject source, Transform parent, Dictionary<Object, Object> map, List<Component> clones)
        {
            var go = new GameObject(source.name, true) { tag = source.tag, layer = source.layer, m_active = source.m_active };
            World.objects.Add(go);
            map[source] = go;
            foreach (var c in source.components)
            {
                if (c.destroyed) continue;
                Component copy;
                if (c is Transform t)
                {
                    var nt = (Transform)Activator.CreateInstance(t.GetType());
                    nt.localPosition = t.localPosition;
                    nt.localRotation = t.localRotation;
                    nt.localScale = t.localScale;
                    copy = nt;
                }
                else
                {
                    // MemberwiseClone copies every field, serialised or not, and the later Remap
                    // pass leaves nested plain class instances shared with the original; Unity
                    // copies only serialised fields, leaves the rest at their initial values and
                    // gives serialisable class fields their own copies.
                    copy = (Component)c.ShallowCopy();
                    if (copy is MonoBehaviour mb) mb.awoken = mb.started = false;
                }
                go.Attach(copy);
                map[c] = copy;
                clones.Add(copy);
            }
            if (parent != null) go.transform.SetParent(parent, false);
            foreach (var child in source.transform.children)
                CloneObject(child.gameObject, go.transform, map, clones);
            return go;
        }

        // References inside the cloned hierarchy point at the clone's counterpart; lists and
        // arrays are copied.
        static object Remap(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object o:
                    return map.TryGetValue(o, out var n) ? n : o;
                case Array a:
                    var copy = (Array)a.Clone();
                    for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(a.GetValue(i), map), i);
                    return copy;
                case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) newList.Add(Remap(item, map));
                    return newList;
                default:
                    return value;
            }
        }

        // Unity gives each serialised list, array or string field that is null an empty one.
        internal static void FillSerialised(Component c)
        {
            if (!(c is MonoBehaviour)) return;
            for (Type t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.GetValue(c) != null) continue;
                    Type ft = f.FieldType;
                    if (ft == typeof(string)) f.SetValue(c, "");
                    else if (ft.IsArray) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(ft));
                }
        }
    }
}
