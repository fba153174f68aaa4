// Stand-in for Unity's engine loop (not Unity's code): lifecycle messages, frames, coroutines and
// scene loads, plus the entry points that the start program, as the engine's host, calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static class Engine
    {
        internal class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public double until;
            public int frame;
        }

        internal static List<GameObject> objects = new List<GameObject>(), loaded = new List<GameObject>();
        internal static List<GameObject> pendingDestroy = new List<GameObject>();
        internal static List<Routine> coroutines = new List<Routine>();
        internal static List<Func<bool>> tweens = new List<Func<bool>>();
        internal static Dictionary<(string, Type), Object> resources = new Dictionary<(string, Type), Object>();
        static Dictionary<string, Func<GameObject>> prefabs = new Dictionary<string, Func<GameObject>>();
        static Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        static Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        internal static bool loading, buildingAsset;
        internal static int frame;
        internal static double time;
        internal const float FrameTime = 1 / 60f;

        /// <summary>What the engine's console would show: exceptions thrown by the scripts.</summary>
        public static List<string> Log = new List<string>();

        /// <summary>A fresh world: every object, asset, scene and prefab is dropped.</summary>
        public static void Reset()
        {
            foreach (GameObject g in objects.ToList()) Kill(g);
            objects.Clear(); loaded.Clear(); pendingDestroy.Clear(); coroutines.Clear(); tweens.Clear();
            resources.Clear(); prefabs.Clear(); scenes.Clear(); Log.Clear();
            frame = 0;
            time = 0;
        }

        public static void RegisterScene(int index, Action build) => scenes[index] = build;

        /// <summary>A prefab that Resources.Load&lt;GameObject&gt;(path) returns.</summary>
        public static void RegisterPrefab(string path, Func<GameObject> build) => prefabs[path] = build;

        /// <summary>Builds a prefab asset: a tree outside the scene, only for Instantiate.</summary>
        public static GameObject Asset(Func<GameObject> build)
        {
            buildingAsset = true;
            try { return build(); } finally { buildingAsset = false; }
        }

        internal static GameObject LoadPrefab(string path)
        {
            if (!prefabs.TryGetValue(path, out Func<GameObject> build)) return null;
            GameObject g = Asset(build);
            g.kept = true;
            return g;
        }

        /// <summary>Destroys every object not kept, builds the scene, then wakes what it built.</summary>
        internal static void Load(int index)
        {
            foreach (GameObject g in objects.ToList())
                if (!g.transform.parent && !g.kept) Kill(g);
            loading = true;
            loaded.Clear();
            try { scenes[index](); } finally { loading = false; }
            foreach (GameObject g in loaded.ToList())
                if (!g.transform.parent) Wake(g);
        }

        /// <summary>Awake (once) and OnEnable for each behaviour of an active tree, parents first.</summary>
        internal static void Wake(GameObject g)
        {
            if (!g.activeInHierarchy) return;
            foreach (MonoBehaviour m in g.components.OfType<MonoBehaviour>().ToList()) Wake(m);
            foreach (Transform child in g.transform.children.ToList()) Wake(child.gameObject);
        }

        internal static void Wake(MonoBehaviour m)
        {
            if (!m.awoken)
            {
                m.awoken = true;
                Send(m, "Awake");
            }
            if (m.enabled) Send(m, "OnEnable");
        }

        static void Send(MonoBehaviour m, string message)
        {
            if (!messages.TryGetValue((m.GetType(), message), out MethodInfo method))
            {
                for (Type t = m.GetType(); method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                messages[(m.GetType(), message)] = method;
            }
            if (method != null) Catch(() => method.Invoke(m, null));
        }

        /// <summary>Runs a script callback; an exception is logged and play goes on, as in Unity.</summary>
        public static bool Catch(Action action)
        {
            try
            {
                action();
                return true;
            }
            catch (Exception e)
            {
                Exception inner = e is TargetInvocationException t ? t.InnerException : e;
                Log.Add(inner.GetType().Name + ": " + inner.Message);
                return false;
            }
        }

        /// <summary>Runs to the next yield; the wait it yields decides when it resumes.</summary>
        internal static void Resume(Routine r)
        {
            bool more = false;
            if (!Catch(() => more = r.body.MoveNext()) || !more || !coroutines.Contains(r))
            {
                coroutines.Remove(r);
                return;
            }
            r.frame = frame;
            r.until = r.body.Current is WaitForSeconds w ? time + w.seconds : 0;
        }

        /// <summary>One frame of fixed game time: Start, Update, coroutines, tweens, then destroys.</summary>
        public static void Frame()
        {
            frame++;
            time = frame / 60.0;
            List<MonoBehaviour> live = objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
            foreach (MonoBehaviour m in live)
                if (m && m.enabled && m.gameObject.activeInHierarchy && !m.started)
                {
                    m.started = true;
                    Send(m, "Start");
                }
            foreach (MonoBehaviour m in live)
                if (m && m.enabled && m.gameObject.activeInHierarchy && m.started) Send(m, "Update");
            foreach (Routine r in coroutines.ToList())
                if (coroutines.Contains(r) && r.frame < frame && time >= r.until - 1e-6) Resume(r);
            tweens.RemoveAll(step => !step());
            foreach (GameObject g in pendingDestroy.ToList()) Kill(g);
            pendingDestroy.Clear();
        }

        /// <summary>Runs the frames that make up that many seconds of game time.</summary>
        public static void Run(float seconds)
        {
            for (int i = (int)Math.Round(seconds * 60); i > 0; i--) Frame();
        }

        static void Kill(GameObject g)
        {
            foreach (Transform child in g.transform.children.ToList()) Kill(child.gameObject);
            g.destroyed = true;
            foreach (Component c in g.components) c.destroyed = true;
            g.transform.SetParent(null, false);
            objects.Remove(g);
            coroutines.RemoveAll(r => !r.owner);
        }

        /// <summary>Sends a pointer event at a screen point to the object's EventTrigger, if it has one.</summary>
        public static void Send(GameObject target, EventTriggerType type, Vector2 screenPoint)
        {
            EventTrigger trigger = target.GetComponent<EventTrigger>();
            if (!trigger) return;
            var data = new BaseEventData { currentInputModule = new BaseInputModule() };
            data.currentInputModule.input.mousePosition = screenPoint;
            foreach (EventTrigger.Entry entry in trigger.triggers.ToList())
                if (entry.eventID == type) Catch(() => entry.callback.Invoke(data));
        }
    }
}
