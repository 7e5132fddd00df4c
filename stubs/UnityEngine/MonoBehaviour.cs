// Stand-in for Unity's MonoBehaviour and its lifecycle: messages found by name, called in Unity's order by the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal readonly StubEngine.MessageSet messages;
        internal bool awoken;
        internal bool onEnableDone;
        internal bool startQueued;
        internal bool started;
        internal Action updateCall;
        internal Action lateUpdateCall;
        internal Action guiCall;

        public MonoBehaviour()
        {
            messages = StubEngine.MessageSet.For(GetType());
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return StubEngine.Coroutines.Start(this, routine);
        }
    }
}

namespace StubEngine
{
    /// <summary>
    /// The lifecycle methods of one behaviour type: private or public, the most derived declaration
    /// found walking base types (so a virtual Awake is found, and so called, once).
    /// </summary>
    internal sealed class MessageSet
    {
        private static readonly Dictionary<Type, MessageSet> cache = new Dictionary<Type, MessageSet>();
        private static readonly Type[] noArgs = Type.EmptyTypes;
        private static readonly Type[] boolArg = { typeof(bool) };

        internal MethodInfo Awake;
        internal MethodInfo OnEnable;
        internal MethodInfo Start;
        internal MethodInfo Update;
        internal MethodInfo LateUpdate;
        internal MethodInfo OnGUI;
        internal MethodInfo OnDisable;
        internal MethodInfo OnDestroy;
        internal MethodInfo OnApplicationPause;
        internal MethodInfo OnApplicationFocus;
        internal MethodInfo OnApplicationQuit;

        internal static MessageSet For(Type type)
        {
            if (!cache.TryGetValue(type, out MessageSet set))
            {
                set = new MessageSet
                {
                    Awake = Find(type, "Awake", noArgs),
                    OnEnable = Find(type, "OnEnable", noArgs),
                    Start = Find(type, "Start", noArgs),
                    Update = Find(type, "Update", noArgs),
                    LateUpdate = Find(type, "LateUpdate", noArgs),
                    OnGUI = Find(type, "OnGUI", noArgs),
                    OnDisable = Find(type, "OnDisable", noArgs),
                    OnDestroy = Find(type, "OnDestroy", noArgs),
                    OnApplicationPause = Find(type, "OnApplicationPause", boolArg),
                    OnApplicationFocus = Find(type, "OnApplicationFocus", boolArg),
                    OnApplicationQuit = Find(type, "OnApplicationQuit", noArgs)
                };
                cache[type] = set;
            }
            return set;
        }

        private static MethodInfo Find(Type type, string name, Type[] args)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(name, flags, null, args, null);
                if (m != null)
                {
                    return m;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Live behaviours and the order of their messages. Awake runs when an object first becomes active
    /// in the hierarchy; a batch (a scene build, an Instantiate, a SetActive) runs all its Awakes, then
    /// all its OnEnables. Start runs at the next pending-start point of the frame, before the first Update.
    /// </summary>
    internal static class Lifecycle
    {
        private static readonly List<MonoBehaviour> all = new List<MonoBehaviour>();
        private static readonly List<MonoBehaviour> updates = new List<MonoBehaviour>();
        private static readonly List<MonoBehaviour> lateUpdates = new List<MonoBehaviour>();
        private static readonly List<MonoBehaviour> guis = new List<MonoBehaviour>();
        private static readonly List<MonoBehaviour> pendingStarts = new List<MonoBehaviour>();
        private static readonly List<UnityEngine.Object> destroyQueue = new List<UnityEngine.Object>();
        private static readonly List<KeyValuePair<double, UnityEngine.Object>> timedDestroys = new List<KeyValuePair<double, UnityEngine.Object>>();
        private static readonly List<GameObject> pendingActivation = new List<GameObject>();
        private static readonly HashSet<string> reported = new HashSet<string>();
        private static MonoBehaviour[] buffer = new MonoBehaviour[64];
        private static int buildDepth;
        private static bool dirty;

        internal static void Register(MonoBehaviour b)
        {
            all.Add(b);
            MessageSet m = b.messages;
            if (m.Update != null)
            {
                b.updateCall = Bind(b, m.Update);
                updates.Add(b);
            }
            if (m.LateUpdate != null)
            {
                b.lateUpdateCall = Bind(b, m.LateUpdate);
                lateUpdates.Add(b);
            }
            if (m.OnGUI != null)
            {
                b.guiCall = Bind(b, m.OnGUI);
                guis.Add(b);
            }
        }

        private static Action Bind(MonoBehaviour b, MethodInfo m)
        {
            if (m.ReturnType == typeof(void))
            {
                return (Action)Delegate.CreateDelegate(typeof(Action), b, m);
            }
            return () => m.Invoke(b, null);
        }

        internal static MonoBehaviour[] Snapshot()
        {
            return all.ToArray();
        }

        internal static bool IsLive(MonoBehaviour b)
        {
            return !b.destroyed && b.awoken && b.go != null && b.go.activeInHierarchy;
        }

        internal static void BeginBuild()
        {
            buildDepth++;
        }

        internal static void EndBuild()
        {
            buildDepth--;
            if (buildDepth == 0 && pendingActivation.Count > 0)
            {
                GameObject[] roots = pendingActivation.ToArray();
                pendingActivation.Clear();
                ActivateRoots(roots);
            }
        }

        // An object made during a build is activated with the build, wherever it was put by then.
        internal static void ObjectCreated(GameObject go)
        {
            if (buildDepth > 0)
            {
                pendingActivation.Add(go);
            }
        }

        internal static void ComponentAdded(Component c)
        {
            if (!(c is MonoBehaviour b) || !c.go.activeInHierarchy)
            {
                return;
            }
            if (buildDepth > 0)
            {
                pendingActivation.Add(c.go);
                return;
            }
            Awake(b);
            EnableIfReady(b);
        }

        internal static void ActivateTree(GameObject go)
        {
            if (buildDepth > 0)
            {
                pendingActivation.Add(go);
                return;
            }
            ActivateRoots(new[] { go });
        }

        private static void ActivateRoots(GameObject[] roots)
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            HashSet<GameObject> seen = new HashSet<GameObject>();
            HashSet<GameObject> set = new HashSet<GameObject>(roots);
            foreach (GameObject root in roots)
            {
                if (root.destroyed || !root.activeInHierarchy || HasAncestorIn(root, set))
                {
                    continue;
                }
                CollectActive(root.transform, list, seen);
            }
            foreach (MonoBehaviour b in list)
            {
                Awake(b);
            }
            foreach (MonoBehaviour b in list)
            {
                EnableIfReady(b);
            }
        }

        private static bool HasAncestorIn(GameObject go, HashSet<GameObject> set)
        {
            for (Transform t = go.transform.parentT; t != null; t = t.parentT)
            {
                if (set.Contains(t.go))
                {
                    return true;
                }
            }
            return false;
        }

        private static void CollectActive(Transform t, List<MonoBehaviour> list, HashSet<GameObject> seen)
        {
            if (!t.go.activeSelfFlag || !seen.Add(t.go))
            {
                return;
            }
            foreach (Component c in t.go.components)
            {
                if (c is MonoBehaviour b)
                {
                    list.Add(b);
                }
            }
            foreach (Transform child in t.children)
            {
                CollectActive(child, list, seen);
            }
        }

        private static void Awake(MonoBehaviour b)
        {
            if (b.destroyed || b.awoken || !b.go.activeInHierarchy)
            {
                return;
            }
            b.awoken = true;
            if (b.messages.Awake != null)
            {
                Call(b, b.messages.Awake);
            }
        }

        private static void EnableIfReady(MonoBehaviour b)
        {
            if (b.destroyed || !b.awoken || b.onEnableDone || !b.enabledFlag || !b.go.activeInHierarchy)
            {
                return;
            }
            b.onEnableDone = true;
            if (b.messages.OnEnable != null)
            {
                Call(b, b.messages.OnEnable);
            }
            if (!b.started && !b.startQueued && !b.destroyed)
            {
                b.startQueued = true;
                pendingStarts.Add(b);
            }
        }

        internal static void DeactivateTree(GameObject go)
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            CollectAll(go.transform, list);
            foreach (MonoBehaviour b in list)
            {
                Disable(b);
                Coroutines.StopAll(b);
            }
        }

        private static void CollectAll(Transform t, List<MonoBehaviour> list)
        {
            foreach (Component c in t.go.components)
            {
                if (c is MonoBehaviour b)
                {
                    list.Add(b);
                }
            }
            foreach (Transform child in t.children)
            {
                CollectAll(child, list);
            }
        }

        private static void Disable(MonoBehaviour b)
        {
            if (!b.onEnableDone)
            {
                return;
            }
            b.onEnableDone = false;
            if (b.messages.OnDisable != null)
            {
                Call(b, b.messages.OnDisable);
            }
        }

        internal static void EnabledChanged(MonoBehaviour b)
        {
            if (b.go == null)
            {
                return;
            }
            if (!b.enabledFlag)
            {
                Disable(b);
            }
            else if (buildDepth > 0)
            {
                pendingActivation.Add(b.go);
            }
            else
            {
                EnableIfReady(b);
            }
        }

        internal static void RunPendingStarts()
        {
            while (pendingStarts.Count > 0)
            {
                MonoBehaviour[] batch = pendingStarts.ToArray();
                pendingStarts.Clear();
                foreach (MonoBehaviour b in batch)
                {
                    b.startQueued = false;
                    if (b.destroyed || b.started || !b.onEnableDone)
                    {
                        continue;
                    }
                    b.started = true;
                    if (b.messages.Start != null)
                    {
                        object result = Call(b, b.messages.Start);
                        if (result is IEnumerator routine)
                        {
                            Coroutines.Start(b, routine);
                        }
                    }
                }
            }
        }

        internal static void RunUpdate()
        {
            Run(updates, 0);
        }

        internal static void RunLateUpdate()
        {
            Run(lateUpdates, 1);
        }

        internal static void RunOnGUI()
        {
            Run(guis, 2);
        }

        private static void Run(List<MonoBehaviour> list, int which)
        {
            int n = list.Count;
            if (buffer.Length < n)
            {
                buffer = new MonoBehaviour[n * 2];
            }
            list.CopyTo(buffer);
            for (int i = 0; i < n; i++)
            {
                MonoBehaviour b = buffer[i];
                buffer[i] = null;
                if (!b.started || !b.onEnableDone || b.destroyed)
                {
                    continue;
                }
                try
                {
                    if (which == 0)
                    {
                        b.updateCall();
                    }
                    else if (which == 1)
                    {
                        b.lateUpdateCall();
                    }
                    else
                    {
                        b.guiCall();
                    }
                }
                catch (Exception e)
                {
                    Report(e);
                }
            }
        }

        internal static void QueueDestroy(UnityEngine.Object obj, float t)
        {
            if (t > 0f)
            {
                timedDestroys.Add(new KeyValuePair<double, UnityEngine.Object>(Time.timeAsDouble + t, obj));
                return;
            }
            if (!obj.destroyPending)
            {
                obj.destroyPending = true;
                destroyQueue.Add(obj);
            }
        }

        internal static void RunDeferredDestroys()
        {
            for (int i = 0; i < timedDestroys.Count; i++)
            {
                if (timedDestroys[i].Key <= Time.timeAsDouble + 1e-6)
                {
                    QueueDestroy(timedDestroys[i].Value, 0f);
                    timedDestroys.RemoveAt(i);
                    i--;
                }
            }
            while (destroyQueue.Count > 0)
            {
                UnityEngine.Object[] batch = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (UnityEngine.Object o in batch)
                {
                    DestroyNow(o);
                }
            }
        }

        internal static void DestroyNow(UnityEngine.Object o)
        {
            if (o.destroyed)
            {
                return;
            }
            if (o is GameObject go)
            {
                DestroyGameObject(go);
            }
            else if (o is Transform)
            {
                Console.Error.WriteLine("[engine] Destroying a Transform is not allowed; destroy its GameObject: " + o.name);
            }
            else if (o is Component c)
            {
                DestroyComponent(c);
            }
            else
            {
                o.destroyed = true;
            }
        }

        private static void DestroyGameObject(GameObject go)
        {
            if (go.dying)
            {
                return;
            }
            List<GameObject> gos = new List<GameObject>();
            CollectObjects(go.transform, gos);
            foreach (GameObject g in gos)
            {
                g.dying = true;
            }
            foreach (GameObject g in gos)
            {
                foreach (Component c in g.components.ToArray())
                {
                    if (c is MonoBehaviour b)
                    {
                        Disable(b);
                    }
                }
            }
            foreach (GameObject g in gos)
            {
                foreach (Component c in g.components.ToArray())
                {
                    if (c is MonoBehaviour b)
                    {
                        Coroutines.StopAll(b);
                        if (b.awoken && b.messages.OnDestroy != null)
                        {
                            Call(b, b.messages.OnDestroy);
                        }
                    }
                }
            }
            go.transform.Link(null);
            foreach (GameObject g in gos)
            {
                g.destroyed = true;
                foreach (Component c in g.components)
                {
                    c.destroyed = true;
                }
            }
            dirty = true;
        }

        private static void CollectObjects(Transform t, List<GameObject> list)
        {
            list.Add(t.go);
            foreach (Transform child in t.children)
            {
                CollectObjects(child, list);
            }
        }

        private static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour b)
            {
                Disable(b);
                Coroutines.StopAll(b);
                if (b.awoken && b.messages.OnDestroy != null)
                {
                    Call(b, b.messages.OnDestroy);
                }
            }
            c.go.components.Remove(c);
            c.destroyed = true;
            dirty = true;
        }

        internal static void Compact()
        {
            if (!dirty)
            {
                return;
            }
            dirty = false;
            all.RemoveAll(b => b.destroyed);
            updates.RemoveAll(b => b.destroyed);
            lateUpdates.RemoveAll(b => b.destroyed);
            guis.RemoveAll(b => b.destroyed);
        }

        internal static object Call(MonoBehaviour b, MethodInfo m)
        {
            try
            {
                return m.Invoke(b, null);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException ?? e);
            }
            return null;
        }

        internal static void Call(MonoBehaviour b, MethodInfo m, bool arg)
        {
            try
            {
                m.Invoke(b, new object[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException ?? e);
            }
        }

        /// <summary>
        /// As in Unity, an exception in a message is logged and the loop goes on; each distinct one is printed once, to stderr.
        /// </summary>
        internal static void Report(Exception e)
        {
            string text = e.ToString();
            // Unity logs every occurrence of an exception, but this stub drops any exception whose
            // full text has already been printed.
            if (reported.Add(text))
            {
                Console.Error.WriteLine("[exception] " + text);
            }
        }
    }
}
