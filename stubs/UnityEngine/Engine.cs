// Stand-in for the Unity engine's player loop: the host (stubs/Player or a test) steps frames on a
// simulated clock; each frame runs invokes, Start/Update, coroutines, end of frame and destroys.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        private static bool quitHandled;

        /// <summary>What the engine did that a screen shows or a speaker plays: sounds, animations, quit.</summary>
        public static readonly List<string> Events = new List<string>();

        public static int frameCount { get; private set; }

        public static bool HasQuit => quitHandled;

        public static void Record(string e)
        {
            lock (Events) Events.Add(e);
        }

        /// <summary>Destroys every object and clears the clock, input and queues, for a new start.</summary>
        public static void Reset(string dataPath = null)
        {
            foreach (GameObject go in roots.ToList()) go.OnDestroyed();
            roots.Clear();
            destroyQueue.Clear();
            coroutines.Clear();
            invokes.Clear();
            Events.Clear();
            Resources.prefabs.Clear();
            quitHandled = false;
            frameCount = 0;
            Time.time = 0;
            Time.deltaTime = 0;
            Input.Reset();
            Application.Reset(dataPath);
            Screen.SetResolution(1080, 1920, true);
        }

        /// <summary>Runs one frame of dt simulated seconds.</summary>
        public static void Step(float dt = 1f / 30f)
        {
            frameCount++;
            Time.deltaTime = dt;
            Time.time += dt;
            Networking.UnityWebRequest.WaitPending();
            Input.BeginFrame();

            foreach (InvokeEntry i in invokes.Where(i => i.at <= Time.time).ToList())
            {
                if (!i.owner) { invokes.Remove(i); continue; }
                if (i.repeat < 0) invokes.Remove(i);
                else i.at += Math.Max(i.repeat, dt);
                Call(i.owner, i.method);
            }

            foreach (MonoBehaviour mb in Behaviours())
            {
                if (!mb || !mb.gameObject.activeInHierarchy) continue;
                if (!mb.started)
                {
                    mb.started = true;
                    Call(mb, "Start");
                }
                Call(mb, "Update");
            }

            RunCoroutines(false);
            RunCoroutines(true);

            foreach (Object o in destroyQueue.ToList()) o.OnDestroyed();
            destroyQueue.Clear();

            if (Application.quitRequested && !quitHandled)
            {
                quitHandled = true;
                foreach (MonoBehaviour mb in Behaviours()) Call(mb, "OnApplicationQuit");
            }
        }

        /// <summary>Runs frames for the given simulated seconds.</summary>
        public static void Run(float seconds, float dt = 1f / 30f)
        {
            for (float t = 0; t < seconds - dt / 2; t += dt) Step(dt);
        }

        /// <summary>The window gains or loses focus.</summary>
        public static void Focus(bool focus)
        {
            foreach (MonoBehaviour mb in Behaviours()) Call(mb, "OnApplicationFocus", focus);
        }

        public static IEnumerable<GameObject> AllObjects()
        {
            var stack = new Stack<GameObject>(Enumerable.Reverse(roots.ToList()));
            while (stack.Count > 0)
            {
                GameObject go = stack.Pop();
                yield return go;
                for (int i = go.transform.childCount - 1; i >= 0; i--) stack.Push(go.transform.GetChild(i).gameObject);
            }
        }

        private static List<MonoBehaviour> Behaviours() =>
            AllObjects().SelectMany(g => g.components).OfType<MonoBehaviour>().Where(m => m.enabled).ToList();

        internal static bool IsInScene(GameObject go) => !go.isAsset;

        internal static void Awake(MonoBehaviour mb)
        {
            if (mb.awoken) return;
            mb.awoken = true;
            Call(mb, "Awake");
        }

        /// <summary>
        /// Only Awake is called here. Unity also calls OnEnable on each enabled behaviour right
        /// after its Awake, and OnDisable when an object is deactivated or a behaviour is disabled.
        /// Nothing in this stub calls either.
        /// </summary>
        internal static void AwakeTree(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList()) Awake(mb);
            foreach (Transform child in go.transform) AwakeTree(child.gameObject);
        }

        internal static void Call(MonoBehaviour mb, string name, params object[] args)
        {
            Type type = mb.GetType();
            if (!methods.TryGetValue((type, name), out MethodInfo m))
            {
                for (Type t = type; t != null && m == null; t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args.Length);
                methods[(type, name)] = m;
            }
            if (m == null) return;
            try
            {
                object ret = m.Invoke(mb, args);
                if (ret is IEnumerator routine) StartCoroutine(mb, routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static Object Clone(Object original, Transform parent)
        {
            if (original is Component c)
                return ((GameObject)Clone(c.gameObject, parent)).GetComponent(c.GetType());
            GameObject copy = CloneTree((GameObject)original, parent, true);
            AwakeTree(copy);
            return copy;
        }

        private static GameObject CloneTree(GameObject src, Transform parent, bool root)
        {
            var go = new GameObject(root ? src.name + "(Clone)" : src.name, false);
            go.components.Clear();
            foreach (Component c in src.components)
            {
                Component copy = c.CloneFor(go);
                if (copy is MonoBehaviour mb) mb.awoken = mb.started = false;
                go.components.Add(copy);
            }
            go.SetActiveSelf(src.activeSelf);
            if (parent != null) go.transform.SetParent(parent);
            else roots.Add(go);
            foreach (Transform child in src.transform) CloneTree(child.gameObject, go.transform, false);
            return go;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in coroutines.Where(c => c.owner == owner)) co.stopped = true;
        }

        private static void Advance(Coroutine co)
        {
            try
            {
                if (co.stopped || !co.owner || !co.routine.MoveNext())
                {
                    co.done = true;
                    return;
                }
            }
            catch (Exception e)
            {
                co.done = true;
                Debug.LogException(e);
                return;
            }
            object wait = co.routine.Current;
            if (wait is IEnumerator nested) wait = StartCoroutine(co.owner, nested);
            if (wait is WaitForSeconds w) co.resumeAt = Time.time + w.seconds;
            co.wait = wait;
            co.frame = frameCount;
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToList())
            {
                if (co.done) continue;
                // A coroutine ends here only when it is stopped or its owner is destroyed. In
                // Unity, deactivating the owner's GameObject also ends its coroutines; here they
                // keep running while the object is inactive.
                if (co.stopped || !co.owner) { co.done = true; continue; }
                bool ready = co.wait switch
                {
                    WaitForEndOfFrame _ => endOfFrame,
                    WaitForSeconds _ => !endOfFrame && co.frame < frameCount && Time.time >= co.resumeAt,
                    Coroutine other => !endOfFrame && other.done,
                    AsyncOperation op => !endOfFrame && op.isDone,
                    _ => !endOfFrame && co.frame < frameCount,
                };
                if (ready) Advance(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            invokes.Add(new InvokeEntry { owner = owner, method = method, at = Time.time + time, repeat = repeat });
        }

        internal class InvokeEntry
        {
            public MonoBehaviour owner;
            public string method;
            public float at;
            public float repeat;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object wait;
        internal float resumeAt;
        internal int frame;
        internal bool done;
        internal bool stopped;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Always true in this stub. Unity's AsyncOperation reports done only once its work has
        /// finished, so a coroutine waiting on one does not resume before then.
        /// </summary>
        public virtual bool isDone => true;
    }
}
