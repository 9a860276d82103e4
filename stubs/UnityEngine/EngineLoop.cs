// Stand-in for the Unity player loop (Unity engine cannot be had here): lifecycle messages by
// reflection, coroutines and deferred destruction. EngineLoop itself is the host's API, not Unity's.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Frame collects the behaviours of the listed objects, calls their lifecycle methods by name
    /// through Send, which caches each lookup. Between these phases it resumes the coroutines in
    /// routines whose yielded instruction is due. It then destroys whatever Destroy queued in
    /// pending. Sync and Refresh send Awake, OnEnable and OnDisable as active states change, and
    /// DestroyNow sends OnDestroy.
    /// </summary>
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal IEnumerator it;
        internal MonoBehaviour owner;
        internal bool done;
        internal int kind, frame, pass;
        internal double until;
        internal Coroutine child;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>
    /// This stub has no isDone or progress, and a coroutine that yields one resumes on the next
    /// frame like a null yield. Unity instead waits until the operation has completed.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
    }

    /// <summary>The host's side of the engine: a program or a test advances frames with it.</summary>
    public static class EngineLoop
    {
        const int NextFrame = 0, Seconds = 1, Fixed = 2, EndOfFrame = 3, Nested = 4;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> pending = new List<Object>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static int pass;

        /// <summary>
        /// One frame: FixedUpdate, WaitForFixedUpdate, pending Starts, Update, null/WaitForSeconds/nested
        /// waits, LateUpdate, WaitForEndOfFrame, then deferred Destroys. Behaviours created during the
        /// frame join at the next one.
        /// </summary>
        public static void Frame(float deltaTime = 1f / 60f)
        {
            Time.frameCount++;
            Time.deltaTime = deltaTime;
            Time.t += deltaTime;
            var all = new List<MonoBehaviour>();
            foreach (GameObject g in objects)
                foreach (Component c in g.comps)
                    if (c is MonoBehaviour b)
                        all.Add(b);
            // Here FixedUpdate runs exactly once per frame, whatever deltaTime is. Unity runs it
            // zero or more times per frame on its own fixed timestep.
            Each(all, "FixedUpdate");
            Resume(Fixed);
            foreach (MonoBehaviour b in all)
            {
                if (b.started || !b.live || b.destroyed)
                    continue;
                b.started = true;
                if (Send(b, "Start") is IEnumerator e)
                    b.StartCoroutine(e);
            }
            Each(all, "Update");
            Resume(NextFrame);
            Each(all, "LateUpdate");
            Resume(EndOfFrame);
            while (pending.Count > 0)
            {
                Object o = pending[0];
                pending.RemoveAt(0);
                DestroyNow(o);
            }
        }

        public static void Frames(int count, float deltaTime = 1f / 60f)
        {
            for (int i = 0; i < count; i++)
                Frame(deltaTime);
        }

        /// <summary>Sends OnApplicationPause(paused) to every component.</summary>
        public static void Pause(bool paused) => Broadcast("OnApplicationPause", paused);

        /// <summary>Drops every object at once without callbacks and puts the engine's state back to its defaults.</summary>
        public static void Reset()
        {
            foreach (GameObject g in objects)
            {
                g.destroyed = true;
                foreach (Component c in g.comps)
                    c.destroyed = true;
            }
            objects.Clear();
            pending.Clear();
            routines.Clear();
            Time.Reset();
            Screen.Reset();
            Input.Reset();
            PlayerPrefs.DeleteAll();
            Resources.Reset();
            Application.Reset();
            lock (Debug.Logs)
                Debug.Logs.Clear();
            AndroidJavaClass.Calls.Clear();
        }

        internal static void Broadcast(string method, object arg)
        {
            foreach (GameObject g in objects.ToArray())
                foreach (Component c in g.comps.ToArray())
                    Send(c, method, arg);
        }

        static void Each(List<MonoBehaviour> all, string method)
        {
            foreach (MonoBehaviour b in all)
                if (b.started && b.live && !b.destroyed)
                    Send(b, method);
        }

        /// <summary>Calls a method found by name on the type or its bases (any access, 0 or 1 parameter).</summary>
        internal static object Send(Object target, string method, object arg = null)
        {
            Type type = target.GetType();
            if (!methods.TryGetValue((type, method), out MethodInfo m))
            {
                for (Type t = type; t != null && m == null; t = t.BaseType)
                    foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (mi.Name == method && mi.GetParameters().Length < 2 && !mi.ContainsGenericParameters)
                            m = mi;
                methods[(type, method)] = m;
            }
            if (m == null)
                return null;
            try
            {
                return m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
                return null;
            }
        }

        /// <summary>Brings every behaviour under g in line with its object's active state.</summary>
        internal static void Refresh(GameObject g)
        {
            foreach (Component c in g.comps.ToArray())
                Sync(c);
            foreach (Transform k in g.transform.kids.ToArray())
                Refresh(k.go);
        }

        /// <summary>Awake once the object is active in hierarchy, then OnEnable/OnDisable as active-and-enabled changes.</summary>
        internal static void Sync(Component c)
        {
            if (c is ParticleSystem ps && c.go.activeInHierarchy)
                ps.Play();
            if (!(c is MonoBehaviour b) || b.destroyed || b.go is null)
                return;
            bool active = b.go.activeInHierarchy;
            if (active && !b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake");
            }
            bool want = active && b.enabled && !b.destroyed;
            if (want != b.live)
            {
                b.live = want;
                Send(b, want ? "OnEnable" : "OnDisable");
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (!Object.Alive(o))
                return;
            if (o is GameObject g)
            {
                foreach (Transform k in g.transform.kids.ToArray())
                    DestroyNow(k.go);
                foreach (Component c in g.comps.ToArray())
                    if (c is MonoBehaviour b && b.awoken)
                        Send(b, "OnDestroy");
                g.transform.Attach(null);
                objects.Remove(g);
                foreach (Component c in g.comps)
                    c.destroyed = true;
            }
            else if (o is Component c)
            {
                if (c is MonoBehaviour b && b.awoken)
                    Send(b, "OnDestroy");
                c.go?.comps.Remove(c);
            }
            o.destroyed = true;
        }

        internal static void Step(Coroutine c)
        {
            c.pass = pass;
            while (true)
            {
                bool more;
                try
                {
                    more = c.it.MoveNext();
                }
                catch (Exception ex)
                {
                    Debug.LogError(ex);
                    more = false;
                }
                if (c.done)
                    return;
                if (!more)
                {
                    Stop(c);
                    foreach (Coroutine w in routines.ToArray())
                        if (w.kind == Nested && w.child == c && Ready(w))
                            Step(w);
                    return;
                }
                object y = c.it.Current;
                c.frame = Time.frameCount;
                c.kind = y is WaitForSeconds ? Seconds : y is WaitForFixedUpdate ? Fixed : y is WaitForEndOfFrame ? EndOfFrame : NextFrame;
                if (y is WaitForSeconds s)
                    c.until = Time.t + s.seconds;
                c.child = y is IEnumerator e ? c.owner.StartCoroutine(e) : y as Coroutine;
                if (c.child == null)
                    return;
                c.kind = Nested;
                if (!c.child.done)
                    return;
            }
        }

        internal static void Stop(Coroutine c)
        {
            c.done = true;
            routines.Remove(c);
        }

        /// <summary>Paused while the owner's object is inactive; dropped once the owner is destroyed.</summary>
        static bool Ready(Coroutine c)
        {
            // A coroutine whose object is inactive stays in routines and goes on once the object
            // is active again. Unity instead stops an object's coroutines when it is deactivated.
            if (!Object.Alive(c.owner))
                Stop(c);
            return !c.done && c.owner.go.activeInHierarchy;
        }

        static void Resume(int phase)
        {
            pass++;
            foreach (Coroutine c in routines.ToArray())
            {
                if (c.pass == pass || !Ready(c))
                    continue;
                bool due = phase == EndOfFrame ? c.kind == EndOfFrame
                    : c.kind == Nested ? phase == NextFrame && c.child.done
                    : c.frame < Time.frameCount && (phase == Fixed ? c.kind == Fixed
                        : c.kind == NextFrame || c.kind == Seconds && Time.t >= c.until - 1e-5);
                if (due)
                    Step(c);
            }
        }
    }
}
