// Stand-in for UnityEngine's object model (Unity engine cannot be had here): Object, GameObject,
// Component, Behaviour and MonoBehaviour on an in-memory scene that EngineLoop drives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Objects live in EngineLoop's lists: a new GameObject registers itself with a Transform as
    /// its first component, and Destroy queues work for the end of the frame. AddComponent,
    /// SetActive and enabled pass changes on to EngineLoop.Sync or Refresh. Instantiate copies a
    /// hierarchy first, then its component fields, and remaps references inside it to the copies.
    /// </summary>
    public class Object
    {
        [NonSerialized] internal bool destroyed;
        string nm;

        public virtual string name
        {
            get => nm;
            set => nm = value;
        }

        internal static bool Alive(Object o) => !(o is null) && !o.destroyed;

        /// <summary>A destroyed object compares equal to null.</summary>
        public static bool operator ==(Object a, Object b) => Alive(a) ? ReferenceEquals(a, b) : !Alive(b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => Alive(o);
        public override bool Equals(object o) => o is Object x ? this == x : o is null && !Alive(this);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name;

        public static Object Instantiate(Object original) => Clone(original, null, null, default);
        public static Object Instantiate(Object original, Transform parent) => Clone(original, parent, null, default);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Clone(original, null, position, rotation);
        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, null, default);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, null, default);

        /// <summary>Deferred to the end of the frame; a Component removes just itself.</summary>
        public static void Destroy(Object obj)
        {
            // Destroying a Transform is silently ignored here, while Unity refuses it and logs an
            // error.
            if (Alive(obj) && !(obj is Transform) && !EngineLoop.pending.Contains(obj))
                EngineLoop.pending.Add(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            EngineLoop.pending.Remove(obj);
            // Nothing here refuses a Transform, so one is removed from its object like any other
            // component. Unity refuses to destroy a Transform.
            EngineLoop.DestroyNow(obj);
        }

        /// <summary>Only marks the object: no scene is ever loaded here.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject g = target as GameObject ?? (target as Component)?.go;
            if (!(g is null))
                g.persistent = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            T[] all = FindObjectsOfType<T>();
            return all.Length > 0 ? all[0] : null;
        }

        public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Object
        {
            var found = new List<T>();
            foreach (GameObject g in EngineLoop.objects.ToArray())
            {
                if (!includeInactive && !g.activeInHierarchy)
                    continue;
                if (g is T t)
                    found.Add(t);
                foreach (Component c in g.comps)
                    if (c is T ct)
                        found.Add(ct);
            }
            return found.ToArray();
        }

        /// <summary>
        /// Clones the hierarchy, then copies component fields as Unity serializes them: plain values,
        /// strings and Object references (remapped into the clone) always; for the game's own classes
        /// also public/[SerializeField] arrays and lists (new container) and other class values (shared);
        /// never [NonSerialized], readonly, object-typed or delegate fields.
        /// </summary>
        static Object Clone(Object original, Transform parent, Vector3? position, Quaternion rotation)
        {
            if (!Alive(original))
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.go;
            if (src is null)
            {
                Object copy = (Object)original.MemberwiseClone();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            GameObject root = Copy(src, map);
            root.name = src.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
                if (pair.Key is Component c)
                    CopyFields(c, (Component)pair.Value, map);
            if (Alive(parent))
                root.transform.Attach(parent);
            if (position.HasValue)
            {
                root.transform.position = position.Value;
                root.transform.rotation = rotation;
            }
            EngineLoop.Refresh(root);
            return map[original];
        }

        static GameObject Copy(GameObject s, Dictionary<Object, Object> map)
        {
            var g = new GameObject(s.name) { tag = s.tag, layer = s.layer, self = s.self };
            if (s.transform is RectTransform)
                g.comps[0] = new RectTransform { go = g };
            map[s] = g;
            for (int i = 0; i < s.comps.Count; i++)
            {
                Component c = i == 0 ? g.comps[0] : (Component)Activator.CreateInstance(s.comps[i].GetType(), true);
                c.go = g;
                if (i > 0)
                    g.comps.Add(c);
                map[s.comps[i]] = c;
            }
            foreach (Transform t in s.transform.kids)
                Copy(t.go, map).transform.Attach(g.transform);
            return g;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = from.GetType(); t != typeof(Object); t = t.BaseType)
            {
                bool own = t.Assembly != typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(all))
                {
                    object v = f.GetValue(from);
                    if (v == null || f.IsInitOnly || f.FieldType == typeof(object) || v is Delegate || f.IsDefined(typeof(NonSerializedAttribute)))
                        continue;
                    if (v is Object o)
                        v = map.TryGetValue(o, out Object m) ? m : o;
                    else if (!f.FieldType.IsValueType && !(v is string))
                    {
                        if (!own || !(f.IsPublic || f.IsDefined(typeof(SerializeField))))
                            continue;
                        Type lt = v.GetType();
                        if (v is Array || lt.IsGenericType && lt.GetGenericTypeDefinition() == typeof(List<>))
                            v = CopyList((IList)v, map);
                    }
                    f.SetValue(to, v);
                }
            }
        }

        static IList CopyList(IList l, Dictionary<Object, Object> map)
        {
            IList n = l is Array a ? (IList)a.Clone() : (IList)Activator.CreateInstance(l.GetType(), l);
            for (int i = 0; i < n.Count; i++)
                if (n[i] is Object o && map.TryGetValue(o, out Object m))
                    n[i] = m;
            return n;
        }
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal List<Component> comps = new List<Component>();
        internal bool self = true, persistent;

        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            comps.Add(new Transform { go = this });
            EngineLoop.objects.Add(this);
        }

        public Transform transform => (Transform)comps[0];
        public bool activeSelf => self;
        public bool activeInHierarchy => self && (transform.p is null || transform.p.go.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (self == value)
                return;
            bool was = activeInHierarchy;
            self = value;
            if (was != activeInHierarchy)
                EngineLoop.Refresh(this);
        }

        /// <summary>Active objects only; "A/B/C" matches a C whose parent is B under A ("/A/..." from a root).</summary>
        public static GameObject Find(string name)
        {
            string[] seg = name.TrimStart('/').Split('/');
            foreach (GameObject g in EngineLoop.objects)
            {
                if (!g.activeInHierarchy || g.name != seg[seg.Length - 1])
                    continue;
                Transform t = g.transform;
                int i = seg.Length - 1;
                for (; i > 0 && !(t.p is null) && t.p.name == seg[i - 1]; i--)
                    t = t.p;
                if (i == 0 && (!name.StartsWith("/") || t.p is null))
                    return g;
            }
            return null;
        }

        public static GameObject FindWithTag(string tag)
        {
            foreach (GameObject g in EngineLoop.objects)
                if (g.activeInHierarchy && g.tag == tag)
                    return g;
            return null;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>Adds [RequireComponent] types first; a RectTransform replaces the plain Transform.</summary>
        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.type) == null)
                    AddComponent(r.type);
            if (typeof(Transform).IsAssignableFrom(componentType))
                return componentType == typeof(RectTransform) && !(transform is RectTransform) ? transform.Replace() : transform;
            var c = (Component)Activator.CreateInstance(componentType, true);
            c.go = this;
            comps.Add(c);
            EngineLoop.Sync(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in comps)
                if (c is T t)
                    return t;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in comps)
                if (type.IsInstanceOfType(c))
                    return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            var found = new List<T>();
            Collect(found, true, false);
            return found.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            var found = new List<T>();
            Collect(found, false, true);
            return found.Count > 0 ? found[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(found, includeInactive, true);
            return found.ToArray();
        }

        void Collect<T>(List<T> found, bool inactive, bool deep)
        {
            if (!inactive && !activeInHierarchy)
                return;
            foreach (Component c in comps)
                if (c is T t)
                    found.Add(t);
            if (deep)
                foreach (Transform k in transform.kids)
                    k.go.Collect(found, inactive, true);
        }

        /// <summary>Calls the method on every component of this object that has it.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            // A message that no component handles does nothing here. With its default options,
            // Unity logs an error when a message has no receiver.
            foreach (Component c in comps.ToArray())
                EngineLoop.Send(c, methodName, value);
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject go;

        public GameObject gameObject => go;
        public Transform transform => go.transform;

        public override string name
        {
            get => go?.name;
            set => go.name = value;
        }

        public string tag
        {
            get => go.tag;
            set => go.tag = value;
        }

        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public void SendMessage(string methodName, object value = null) => go.SendMessage(methodName, value);
    }

    public class Behaviour : Component
    {
        bool on = true;

        /// <summary>Changing it sends OnEnable/OnDisable while the object is active.</summary>
        public bool enabled
        {
            get => on;
            set
            {
                if (on == value)
                    return;
                on = value;
                EngineLoop.Sync(this);
            }
        }

        public bool isActiveAndEnabled => on && !(go is null) && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, live, started;

        /// <summary>Runs the first step at once; later steps follow the yielded instruction.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // The first step runs even when the object is inactive. Unity refuses to start a
            // coroutine on an inactive object and logs an error.
            var c = new Coroutine { it = routine, owner = this };
            EngineLoop.routines.Add(c);
            EngineLoop.Step(c);
            return c;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
                EngineLoop.Stop(routine);
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in EngineLoop.routines.ToArray())
                if (ReferenceEquals(c.owner, this))
                    EngineLoop.Stop(c);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type type;

        public RequireComponent(Type requiredComponent)
        {
            type = requiredComponent;
        }
    }
}
