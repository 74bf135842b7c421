// Stand-in only (not Unity API): the driver that plays the engine's part -- the world's objects, messages, frames, destroys, scene loads -- for the host and the tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        public const float DefaultTimeStep = 0.05f;

        private static float timeStep = DefaultTimeStep;
        private static int nextId;
        private static int buildDepth;
        private static int silentDepth;
        private static bool inFrame;
        internal static bool inputLive;

        // The world, in creation order (destroyed entries are skipped and swept out).
        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Component> components = new List<Component>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<Object> destroyQueue = new List<Object>();
        private static readonly List<KeyValuePair<Object, double>> timedDestroys = new List<KeyValuePair<Object, double>>();
        private static readonly List<string> logLines = new List<string>();

        /// <summary>Seconds of game time per frame (default 0.05 = 20 fps).</summary>
        public static float TimeStep
        {
            get => timeStep;
            set => timeStep = value > 0f ? value : DefaultTimeStep;
        }

        /// <summary>Every Debug.Log* line and stand-in report.</summary>
        public static event Action<string> Logged;

        /// <summary>The lines reported since the last Reset.</summary>
        public static IReadOnlyList<string> LogLines => logLines;

        /// <summary>Live GameObjects in creation order.</summary>
        public static IEnumerable<GameObject> AllObjects => LiveObjects().ToArray();

        public static void Report(string line)
        {
            logLines.Add(line);
            Logged?.Invoke(line);
        }

        /// <summary>Reports "Exception in {where}: message (Type at first game frame)"; the stand-ins
        /// use it wherever the engine would log an exception and carry on.</summary>
        public static void ReportException(string where, Exception ex)
        {
            if (ex is TargetInvocationException tie && tie.InnerException != null)
            {
                ex = tie.InnerException;
            }
            Report("Exception in " + where + ": " + ex.Message + " (" + ex.GetType().Name + FirstGameFrame(ex) + ")");
        }

        private static string FirstGameFrame(Exception ex)
        {
            Assembly stubs = typeof(Engine).Assembly;
            foreach (StackFrame frame in new StackTrace(ex, true).GetFrames())
            {
                MethodBase m = frame.GetMethod();
                Type t = m?.DeclaringType;
                if (t == null || t.Assembly == stubs || t.Assembly.GetName().Name.StartsWith("System"))
                {
                    continue;
                }
                string file = frame.GetFileName();
                string where = file != null ? " in " + System.IO.Path.GetFileName(file) + ":" + frame.GetFileLineNumber() : "";
                return " at " + t.FullName + "." + m.Name + where;
            }
            return "";
        }

        /// <summary>Tests: destroys everything at once (no messages), time and input back to zero,
        /// the stand-in's statics cleared. Scene builders and Logged are kept.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
            }
            foreach (Component c in components)
            {
                c.destroyed = true;
            }
            objects.Clear();
            components.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            timedDestroys.Clear();
            logLines.Clear();
            buildDepth = 0;
            silentDepth = 0;
            inFrame = false;
            inputLive = false;
            timeStep = DefaultTimeStep;
            Random.InitState(Random.DefaultSeed);
            foreach (MethodInfo reset in StandInHooks("Reset"))
            {
                reset.Invoke(null, null);
            }
        }

        // ---- scene building ----

        /// <summary>Holds Awake/OnEnable while a scene is built.</summary>
        public static void BeginBuild()
        {
            buildDepth++;
        }

        /// <summary>Runs the held Awake/OnEnable in creation order for active objects.</summary>
        public static void EndBuild()
        {
            if (buildDepth > 0)
            {
                buildDepth--;
            }
            if (buildDepth == 0)
            {
                foreach (Component c in components.ToArray())
                {
                    SyncComponent(c);
                }
            }
        }

        // ---- frames ----

        /// <summary>One frame: time, input, Step hooks, Start, Update, coroutines, trigger
        /// enters, destroys due, a requested scene load; then the frame's input is cleared.</summary>
        public static void Frame()
        {
            inFrame = true;
            try
            {
                Time.Advance(timeStep);
                Input.BeginFrame();
                inputLive = true;
                foreach (MethodInfo step in StandInHooks("Step"))
                {
                    try
                    {
                        step.Invoke(null, null);
                    }
                    catch (Exception ex)
                    {
                        ReportException(step.DeclaringType.Name + ".Step", ex);
                    }
                }
                inputLive = false;

                foreach (Component c in components.ToArray())
                {
                    if (c.live && !c.started && !c.destroyed && c is MonoBehaviour)
                    {
                        c.started = true;
                        Send(c, "Start");
                    }
                }
                // Frame sends no FixedUpdate or LateUpdate, unlike Unity, so Update is the only
                // per-frame message and it comes after every pending Start.
                foreach (Component c in components.ToArray())
                {
                    if (c.live && c.started && !c.destroyed)
                    {
                        Send(c, "Update");
                    }
                }
                foreach (Coroutine co in coroutines.ToArray())
                {
                    co.Tick();
                }
                coroutines.RemoveAll(co => co.done);
                // Unity sends physics trigger messages in the fixed step before Update, but here
                // trigger enters come after Update and after the coroutines of the same frame.
                Physics2D.SendTriggerEnters();
                DestroyDue();
                SceneManager.LoadPending();
            }
            finally
            {
                inputLive = false;
                Input.EndFrame();
                inFrame = false;
            }
        }

        /// <summary>Frames until that much (unscaled) game time has passed.</summary>
        public static void Run(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / timeStep - 1e-4);
            for (int i = 0; i < frames; i++)
            {
                Frame();
            }
        }

        /// <summary>OnApplicationFocus(focus) to every active, enabled behaviour.</summary>
        public static void SendApplicationFocus(bool focus)
        {
            foreach (Component c in components.ToArray())
            {
                if (c.live && !c.destroyed)
                {
                    Send(c, "OnApplicationFocus", focus);
                }
            }
        }

        internal static bool InFrame => inFrame;

        private static readonly Dictionary<string, List<MethodInfo>> hooks = new Dictionary<string, List<MethodInfo>>();

        // The stand-ins' convention: a stand-in type's `static void Reset()` is called by
        // Engine.Reset, and its `static void Step()` once a frame before Update (input already
        // current: the UI pointer, the ad network, the store answer here). Ordered by type name.
        private static List<MethodInfo> StandInHooks(string name)
        {
            if (!hooks.TryGetValue(name, out List<MethodInfo> found))
            {
                found = typeof(Engine).Assembly.GetTypes()
                    .Where(t => t != typeof(Engine) && !t.IsGenericTypeDefinition)
                    .OrderBy(t => t.FullName, StringComparer.Ordinal)
                    .Select(t => t.GetMethod(name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null))
                    .Where(m => m != null && m.ReturnType == typeof(void))
                    .ToList();
                hooks[name] = found;
            }
            return found;
        }

        // ---- registry ----

        internal static int NextId() => ++nextId;

        internal static void Register(GameObject go) => objects.Add(go);

        internal static void Register(Component c) => components.Add(c);

        internal static IEnumerable<GameObject> LiveObjects()
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.destroyed)
                {
                    yield return go;
                }
            }
        }

        internal static IEnumerable<Component> LiveComponents()
        {
            foreach (Component c in components.ToArray())
            {
                if (!c.destroyed)
                {
                    yield return c;
                }
            }
        }

        // Objects of a type on active GameObjects (FindObjectOfType).
        internal static IEnumerable<Object> FindLive(Type type)
        {
            if (type == typeof(GameObject))
            {
                foreach (GameObject go in LiveObjects())
                {
                    if (go.activeInHierarchy)
                    {
                        yield return go;
                    }
                }
                yield break;
            }
            foreach (Component c in LiveComponents())
            {
                if (type.IsInstanceOfType(c) && c.m_GameObject.activeInHierarchy)
                {
                    yield return c;
                }
            }
        }

        // ---- messages and activation ----

        internal static void BeginSilent() => silentDepth++;

        internal static void EndSilent() => silentDepth--;

        // Brings every component under the object in line with its active/enabled state.
        internal static void SyncTree(GameObject go)
        {
            if (silentDepth > 0 || Object.IsNull(go))
            {
                return;
            }
            var list = new List<Component>();
            CollectComponents(go.m_Transform, list);
            foreach (Component c in list)
            {
                SyncComponent(c);
            }
        }

        private static void CollectComponents(Transform t, List<Component> list)
        {
            list.AddRange(t.m_GameObject.components);
            foreach (Transform child in t.children)
            {
                CollectComponents(child, list);
            }
        }

        // Awake (once, when first active; held during a build), then OnEnable / OnDisable.
        internal static void SyncComponent(Component c)
        {
            if (silentDepth > 0 || c.destroyed || c.m_GameObject == null || c is Transform)
            {
                return;
            }
            bool active = c.m_GameObject.activeInHierarchy && !c.dying;
            if (active && !c.awoken)
            {
                if (buildDepth > 0)
                {
                    return;
                }
                c.awoken = true;
                Send(c, "Awake");
                if (c.destroyed)
                {
                    return;
                }
                active = c.m_GameObject.activeInHierarchy && !c.dying;
            }
            bool want = active && c.awoken && (!(c is Behaviour b) || b.enabled);
            if (want && !c.live)
            {
                c.live = true;
                Send(c, "OnEnable");
            }
            else if (!want && c.live)
            {
                // Unity leaves a disabled MonoBehaviour's coroutines running and stops them only
                // when the object is deactivated or destroyed; here leaving the live state stops
                // them in every case, including enabled = false.
                c.live = false;
                Send(c, "OnDisable");
                (c as MonoBehaviour)?.StopAllCoroutines();
            }
        }

        /// <summary>
        /// Only these four names may take one parameter; any other message is found only in its
        /// bare form, whereas Unity also passes an argument to messages such as OnCollisionEnter2D.
        /// </summary>
        private static readonly HashSet<string> MessagesWithArgument = new HashSet<string>
        {
            "OnApplicationFocus", "OnApplicationPause", "OnTriggerEnter2D", "OnTriggerExit2D"
        };

        private static readonly Dictionary<(Type, string), MethodInfo> messageCache = new Dictionary<(Type, string), MethodInfo>();

        // A message method declared on the class or a base class, whatever its access modifier.
        internal static MethodInfo FindMessage(Type type, string message)
        {
            if (messageCache.TryGetValue((type, message), out MethodInfo found))
            {
                return found;
            }
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    int n = m.GetParameters().Length;
                    if (m.Name == message && !m.IsGenericMethod && (n == 0 || (n == 1 && MessagesWithArgument.Contains(message))))
                    {
                        // The form with the argument wins over the bare one.
                        if (found == null || n == 1)
                        {
                            found = m;
                        }
                    }
                }
                if (found != null)
                {
                    break;
                }
            }
            messageCache[(type, message)] = found;
            return found;
        }

        // Sends a message; an exception is reported and the run goes on. A message that is a
        // coroutine (IEnumerator Start) is started as one.
        internal static void Send(Component c, string message, object arg = null)
        {
            MethodInfo m = FindMessage(c.GetType(), message);
            if (m == null)
            {
                return;
            }
            object[] args = m.GetParameters().Length == 1 ? new[] { arg } : null;
            try
            {
                object result = m.Invoke(c, args);
                // Any message that returns an IEnumerator is started as a coroutine here, Awake
                // and Update included, while Unity accepts a coroutine only for Start and some
                // event messages and reports an error for Update.
                if (result is IEnumerator routine && c is MonoBehaviour mb)
                {
                    mb.StartCoroutine(routine);
                }
            }
            catch (Exception ex)
            {
                ReportException(c.GetType().Name + "." + message, ex);
            }
        }

        // ---- destroy ----

        internal static void QueueDestroy(Object obj, float delay)
        {
            if (delay > 0f)
            {
                timedDestroys.Add(new KeyValuePair<Object, double>(obj, Time.timeExact + delay));
            }
            else if (!destroyQueue.Contains(obj))
            {
                destroyQueue.Add(obj);
            }
        }

        private static void DestroyDue()
        {
            for (int i = 0; i < timedDestroys.Count; i++)
            {
                if (timedDestroys[i].Value <= Time.timeExact + 1e-5)
                {
                    destroyQueue.Add(timedDestroys[i].Key);
                    timedDestroys.RemoveAt(i);
                    i--;
                }
            }
            // Destroys asked for by OnDestroy are done in the same pass.
            for (int round = 0; round < 10 && destroyQueue.Count > 0; round++)
            {
                Object[] batch = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (Object o in batch)
                {
                    DestroyNow(o);
                }
            }
            Sweep();
        }

        // OnDisable then OnDestroy (children too), then the object is gone (== null).
        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj))
            {
                return;
            }
            if (obj is GameObject go)
            {
                var list = new List<Component>();
                CollectComponents(go.m_Transform, list);
                foreach (Component c in list)
                {
                    c.dying = true;
                }
                foreach (Component c in list)
                {
                    if (c.live && !c.destroyed)
                    {
                        c.live = false;
                        Send(c, "OnDisable");
                        (c as MonoBehaviour)?.StopAllCoroutines();
                    }
                }
                foreach (Component c in list)
                {
                    if (c.awoken && !c.destroyed)
                    {
                        Send(c, "OnDestroy");
                    }
                }
                go.m_Transform.m_Parent?.children.Remove(go.m_Transform);
                go.m_Transform.m_Parent = null;
                MarkDestroyed(go.m_Transform);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the Transform component is not allowed; destroy the GameObject instead.");
            }
            else if (obj is Component c)
            {
                c.dying = true;
                if (c.live)
                {
                    c.live = false;
                    Send(c, "OnDisable");
                    (c as MonoBehaviour)?.StopAllCoroutines();
                }
                if (c.awoken)
                {
                    Send(c, "OnDestroy");
                }
                c.destroyed = true;
                c.m_GameObject?.components.Remove(c);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        private static void MarkDestroyed(Transform t)
        {
            t.m_GameObject.destroyed = true;
            foreach (Component c in t.m_GameObject.components)
            {
                c.destroyed = true;
                c.live = false;
            }
            foreach (Transform child in t.children)
            {
                MarkDestroyed(child);
            }
        }

        internal static void Sweep()
        {
            objects.RemoveAll(o => o.destroyed);
            components.RemoveAll(c => c.destroyed);
        }

        // Every root object (for scene loads).
        internal static List<GameObject> Roots() =>
            LiveObjects().Where(go => go.m_Transform.m_Parent == null).ToList();
    }
}
