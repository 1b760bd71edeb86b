// Engine stand-in: the player loop. The host (the start, or a test) runs one frame per Frame() call; this sends
// Unity's messages by name (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy, OnApplicationPause),
// runs coroutines and Invoke calls, and destroys objects at the end of the frame. An exception in a message is
// logged and the loop goes on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        public const float FrameTime = 1f / 60f;

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly List<Invocation> invocations = new List<Invocation>();
        static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();

        class Invocation
        {
            public MonoBehaviour Target;
            public string Method;
            public float Time;
        }

        /// <summary>True once Application.Quit was called.</summary>
        public static bool QuitRequested { get; internal set; }

        public static int FrameCount { get; private set; }

        /// <summary>Runs one frame: time moves on, Start of what woke before, scene loads, coroutines awaiting them, Start, Update, coroutines, LateUpdate, end of frame, destroys.</summary>
        public static void Frame()
        {
            FrameCount++;
            // Each frame adds exactly one sixtieth of a second to game time, whatever real time
            // passed, whereas Unity's step follows the measured frame time.
            Time.Advance(FrameTime);
            // As in Unity, what woke before this frame starts before the loads asked for then complete.
            foreach (MonoBehaviour b in Snapshot())
                if (!b.started && Runs(b))
                {
                    b.started = true;
                    Send(b, "Start");
                }
            SceneManager.ProcessLoads();
            // As in Unity, a coroutine waiting on a scene load goes on before the loaded scene's Start.
            foreach (Coroutine c in coroutines.ToArray())
                if (c.WaitsOnLoad)
                    c.Step();

            foreach (MonoBehaviour b in Snapshot())
                if (!b.started && Runs(b))
                {
                    b.started = true;
                    Send(b, "Start");
                }
            // Unity also sends FixedUpdate at its fixed step before Update; this loop never sends
            // FixedUpdate.
            foreach (MonoBehaviour b in Snapshot())
                if (b.started && Runs(b))
                    Send(b, "Update");

            foreach (Invocation inv in invocations.ToArray())
                if (inv.Time <= Time.time && invocations.Remove(inv) && Runs(inv.Target))
                    Send(inv.Target, inv.Method);

            foreach (Coroutine c in coroutines.ToArray())
                if (!c.Done && !c.AtEndOfFrame && c.LastFrame != FrameCount)
                    c.Step();

            foreach (MonoBehaviour b in Snapshot())
                if (b.started && Runs(b))
                    Send(b, "LateUpdate");

            foreach (Coroutine c in coroutines.ToArray())
                if (!c.Done && c.AtEndOfFrame)
                    c.Step();
            coroutines.RemoveAll(c => c.Done);

            foreach (KeyValuePair<Object, float> kv in destroyQueue.ToArray())
                if (kv.Value <= Time.time)
                {
                    destroyQueue.Remove(kv);
                    DestroyNow(kv.Key);
                }
        }

        /// <summary>Runs the given number of frames.</summary>
        public static void Run(int frames)
        {
            for (int i = 0; i < frames && !QuitRequested; i++)
                Frame();
        }

        /// <summary>Runs frames until the condition holds or the frame count runs out; returns whether it holds.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition())
                    return true;
                Frame();
            }
            return condition();
        }

        /// <summary>Sends OnApplicationPause to every running behaviour, as the host does when the app goes to the background.</summary>
        public static void Pause(bool paused)
        {
            foreach (MonoBehaviour b in Snapshot())
                if (Runs(b))
                    Send(b, "OnApplicationPause", paused);
        }

        /// <summary>Destroys every object and scene and starts time again, for a new run in the same process.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
                if (go.transform.parent == null)
                    DestroyNow(go);
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            invocations.Clear();
            QuitRequested = false;
            FrameCount = 0;
            Time.Reset();
            SceneManager.Reset();
        }

        internal static IEnumerable<GameObject> AllGameObjects()
        {
            return objects.ToArray();
        }

        static MonoBehaviour[] Snapshot()
        {
            return behaviours.ToArray();
        }

        static bool Runs(MonoBehaviour b)
        {
            return !b.IsDestroyed && b.enabled && b.gameObject.activeInHierarchy;
        }

        internal static void Register(GameObject go)
        {
            objects.Add(go);
        }

        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            string key = type.FullName + ":" + name + ":" + argCount;
            MethodInfo found;
            if (methodCache.TryGetValue(key, out found))
                return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length == argCount && !m.ContainsGenericParameters)
                    {
                        found = m;
                        break;
                    }
                if (found != null)
                    break;
            }
            methodCache[key] = found;
            return found;
        }

        /// <summary>Calls a message by name on any object, public or private; an exception is logged.</summary>
        public static void SendMessage(object target, string name, params object[] args)
        {
            MethodInfo m = FindMethod(target.GetType(), name, args.Length);
            if (m == null)
                return;
            try
            {
                IEnumerator routine = m.Invoke(target, args.Length == 0 ? null : args) as IEnumerator;
                if (routine != null && target is MonoBehaviour)
                    StartCoroutine((MonoBehaviour)target, routine, name);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        static void Send(Component c, string name, params object[] args)
        {
            SendMessage(c, name, args);
        }

        internal static void Wake(Component c)
        {
            if (!c.awoken)
            {
                c.awoken = true;
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null)
                    behaviours.Add(mb);
                Send(c, "Awake");
            }
            Behaviour b = c as Behaviour;
            if (b != null && b.enabled && !b.enableSent && !c.IsDestroyed && c.gameObject.activeInHierarchy)
            {
                b.enableSent = true;
                Send(c, "OnEnable");
            }
        }

        internal static void ActiveChanged(GameObject go, bool active)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (active)
                    Wake(c);
                else
                    Disable(c);
            }
            if (!active)
                coroutines.ForEach(co => { if (co.Owner.gameObject == go) co.Stop(); });
            foreach (Transform child in go.transform.Children.ToArray())
                if (child.gameObject.activeSelf)
                    ActiveChanged(child.gameObject, active);
        }

        internal static void EnabledChanged(Behaviour b, bool enabled)
        {
            if (enabled)
                Wake(b);
            else
                Disable(b);
        }

        static void Disable(Component c)
        {
            Behaviour b = c as Behaviour;
            if (b != null && b.enableSent)
            {
                b.enableSent = false;
                Send(c, "OnDisable");
            }
        }

        internal static void QueueDestroy(Object obj, float delay)
        {
            destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
                return;
            GameObject go = obj as GameObject;
            Component comp = obj as Component;
            if (go != null)
            {
                foreach (Transform child in go.transform.Children.ToArray())
                    DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToArray())
                    DestroyComponent(c);
                go.transform.Unlink();
                go.destroyed = true;
                objects.Remove(go);
            }
            else if (comp != null)
            {
                if (comp is Transform)
                    DestroyNow(comp.gameObject);
                else
                {
                    DestroyComponent(comp);
                    comp.gameObject.components.Remove(comp);
                }
            }
            else
                obj.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed)
                return;
            Disable(c);
            if (c.awoken)
                Send(c, "OnDestroy");
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                behaviours.Remove(mb);
                coroutines.ForEach(co => { if (co.Owner == mb) co.Stop(); });
                invocations.RemoveAll(inv => inv.Target == mb);
            }
            c.destroyed = true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Coroutine c = new Coroutine(owner, routine, methodName);
            c.Step();
            if (!c.Done)
                coroutines.Add(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine c in coroutines)
                if (c.Owner == owner && match(c))
                    c.Stop();
        }

        internal static void Invoke(MonoBehaviour target, string method, float delay)
        {
            invocations.Add(new Invocation { Target = target, Method = method, Time = Time.time + delay });
        }
    }
}
