// Stand-in for the Unity engine's frame loop: messages, coroutines, invokes and destroys. It draws
// nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Time
    {
        internal static double now;
        internal static int frameCount;
        public static float deltaTime => 1f / 60f;
        public static float fixedDeltaTime => 0.02f;
        public static float time => (float)now;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message?.ToString() ?? "Null");
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal string name;
        internal IEnumerator routine;
        internal double wakeAt = double.MinValue;
        internal int afterFrame = int.MinValue;
        internal bool stopped;
    }

    class Invocation
    {
        internal readonly MonoBehaviour owner;
        internal readonly string method;
        internal double at;
        internal readonly float rate;
        internal Invocation(MonoBehaviour owner, string method, double at, float rate)
        {
            this.owner = owner;
            this.method = method;
            this.at = at;
            this.rate = rate;
        }
    }

    // One step of the engine's loop, run by the host.
    public static class EngineLoop
    {
        static double fixedTime;

        public static void Step()
        {
            SceneManagement.SceneManager.LoadPending();
            Time.frameCount++;
            Time.now += Time.deltaTime;
            // What a Start creates is started too before the first Update.
            List<MonoBehaviour> behaviours;
            bool startedAny;
            do
            {
                startedAny = false;
                behaviours = World.Behaviours();
                foreach (var b in behaviours)
                    if (!b.started && World.Runs(b))
                    {
                        b.started = startedAny = true;
                        World.Send(b, "Start");
                    }
            } while (startedAny);
            foreach (var b in behaviours)
                if (b.started && World.Runs(b)) World.Send(b, "Update");
            AI.NavMeshAgent.StepAll();
            while (fixedTime + Time.fixedDeltaTime <= Time.now + 1e-9)
            {
                fixedTime += Time.fixedDeltaTime;
                foreach (var b in World.Behaviours())
                    if (b.started && World.Runs(b)) World.Send(b, "FixedUpdate");
                Physics.Step();
            }
            World.AdvanceCoroutines();
            World.AdvanceInvokes();
            World.DoDestroys();
            Input.EndFrame();
        }
    }

    static class World
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        internal static List<MonoBehaviour> Behaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (var go in objects.ToArray())
                if (go.activeInHierarchy)
                    foreach (var c in go.components)
                        if (c is MonoBehaviour mb) list.Add(mb);
            return list;
        }

        internal static bool Runs(MonoBehaviour b) => !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;

        // Messages are found by name on the class and its base classes, private ones too.
        internal static MethodInfo FindMethod(Type type, string name, int args)
        {
            if (methods.TryGetValue((type, name, args), out var found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args);
            return methods[(type, name, args)] = found;
        }

        internal static void Send(MonoBehaviour target, string message, object arg = null)
        {
            MethodInfo m = FindMethod(target.GetType(), message, arg == null ? 0 : 1);
            if (m == null) return;
            Call(target, m, arg == null ? null : new[] { arg });
        }

        internal static object Call(MonoBehaviour target, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                // As in Unity, an exception in a script is logged and the loop goes on.
                var inner = e.InnerException;
                Console.Error.WriteLine($"{inner.GetType().Name}: {inner.Message} ({target.GetType().Name}.{m.Name})");
                return null;
            }
        }

        internal static void SendAll(GameObject go, string message, object arg)
        {
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed && go.activeInHierarchy) Send(mb, message, arg);
        }

        internal static void Wake(Component c)
        {
            if (!(c is MonoBehaviour mb)) return;
            if (!mb.awoken)
            {
                mb.awoken = true;
                Send(mb, "Awake");
            }
            if (mb.enabled && mb.gameObject.activeInHierarchy) Send(mb, "OnEnable");
        }

        internal static void Activate(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (var c in go.components.ToArray()) Wake(c);
            foreach (var child in go.transform.children.ToArray()) Activate(child.gameObject);
        }

        internal static void Deactivate(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed)
                {
                    if (mb.enabled && mb.awoken) Send(mb, "OnDisable");
                    coroutines.RemoveAll(r => r.owner == mb);
                }
            foreach (var child in go.transform.children.ToArray()) Deactivate(child.gameObject);
        }

        // A coroutine runs to its first yield at once.
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            var c = new Coroutine { owner = owner, routine = routine, name = name };
            coroutines.Add(c);
            Resume(c);
            return c;
        }

        static void Resume(Coroutine c)
        {
            bool more;
            try
            {
                more = c.routine.MoveNext();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine($"{e.GetType().Name}: {e.Message} ({c.owner.GetType().Name} coroutine)");
                more = false;
            }
            if (!more || c.stopped)
            {
                coroutines.Remove(c);
                return;
            }
            if (c.routine.Current is WaitForSeconds w)
            {
                c.wakeAt = Time.now + w.seconds;
                c.afterFrame = int.MinValue;
            }
            else
            {
                c.wakeAt = double.MinValue;
                c.afterFrame = Time.frameCount;
            }
        }

        internal static void AdvanceCoroutines()
        {
            foreach (var c in coroutines.ToArray())
            {
                if (c.stopped || c.owner.destroyed || !c.owner.gameObject.activeInHierarchy)
                {
                    coroutines.Remove(c);
                    continue;
                }
                if (Time.now + 1e-6 >= c.wakeAt && Time.frameCount > c.afterFrame && coroutines.Contains(c)) Resume(c);
            }
        }

        internal static void AdvanceInvokes()
        {
            foreach (var i in invokes.ToArray())
            {
                while (invokes.Contains(i) && Time.now + 1e-6 >= i.at)
                {
                    if (i.owner.destroyed)
                    {
                        invokes.Remove(i);
                        break;
                    }
                    if (i.rate > 0) i.at += i.rate;
                    else invokes.Remove(i);
                    Call(i.owner, FindMethod(i.owner.GetType(), i.method, 0), null);
                }
            }
        }

        internal static void DoDestroys()
        {
            foreach (var o in destroyQueue.ToArray())
            {
                if (o.destroyed) continue;
                if (o is GameObject go)
                {
                    Deactivate(go);
                    go.transform.SetParent(null, false);
                    MarkDestroyed(go);
                }
                else if (o is Component c)
                {
                    if (c is MonoBehaviour mb && mb.enabled && mb.awoken && c.gameObject.activeInHierarchy) Send(mb, "OnDisable");
                    c.gameObject.components.Remove(c);
                    c.destroyed = true;
                }
                else o.destroyed = true;
            }
            destroyQueue.Clear();
        }

        internal static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            objects.Remove(go);
            foreach (var c in go.components) c.destroyed = true;
            foreach (var child in go.transform.children) MarkDestroyed(child.gameObject);
        }

        // Every object of the scene goes; statics and assets stay.
        internal static void Clear()
        {
            foreach (var go in objects.ToArray())
                if (go.transform.parent == null) Deactivate(go);
            foreach (var go in objects.ToArray()) MarkDestroyed(go);
            objects.Clear();
            destroyQueue.Clear();
            coroutines.Clear();
            invokes.Clear();
            Physics.Clear();
        }
    }
}
