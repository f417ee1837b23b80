// Stand-in for the Unity engine (not Unity's code): the frame loop that Unity's player runs.
// Awake/Start/Update/OnGUI and the other messages, coroutines, delayed destroys, level loads and
// quitting. The start (stubs/UnityPlayer) and the tests drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> allObjects = new List<GameObject>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();
        internal static int pendingLevel = -1;
        internal static bool quitRequested, quitCancelled;
        static bool inEndOfFrame;

        /// <summary>Fixed game time a frame takes.</summary>
        public const float FrameTime = 1f / 30f;
        /// <summary>Builds the objects of a level (the start's and the tests' own scenes).</summary>
        public static Action<int> LevelBuilder;
        /// <summary>True once the program has quit and no OnApplicationQuit cancelled it.</summary>
        public static bool HasQuit { get; private set; }
        public static int FrameCount { get; private set; }

        /// <summary>Starts a fresh engine: no objects, time zero, the given data folder.</summary>
        public static void Reset(string dataPath)
        {
            foreach (GameObject go in allObjects.ToArray()) go.DestroyNow();
            allObjects.Clear(); pendingDestroy.Clear(); coroutines.Clear();
            pendingLevel = -1; quitRequested = quitCancelled = false; HasQuit = false; FrameCount = 0;
            Time.Reset();
            Input.Reset();
            GUI.Reset();
            // The screen size is fixed at 1024 by 768, whereas Unity reports the real window size.
            Screen.width = 1024; Screen.height = 768;
            Application.dataPath = dataPath.Replace('\\', '/').TrimEnd('/');
        }

        internal static IEnumerable<GameObject> SceneObjects() { return allObjects.Where(g => !g.destroyed && !g.isAsset).ToArray(); }

        static IEnumerable<Behaviour> Behaviours()
        {
            return SceneObjects().SelectMany(g => g.components.OfType<Behaviour>()).ToArray();
        }

        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            string key = type.FullName + ":" + name + ":" + argCount;
            MethodInfo m;
            if (methodCache.TryGetValue(key, out m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argCount);
            methodCache[key] = m;
            return m;
        }

        /// <summary>Calls a message method by name, with or without its one argument; false when it has none.</summary>
        internal static bool Call(object target, string name, object arg = null)
        {
            MethodInfo m = arg == null ? null : FindMethod(target.GetType(), name, 1);
            object[] args = new[] { arg };
            if (m == null) { m = FindMethod(target.GetType(), name, 0); args = null; }
            if (m == null) return false;
            try
            {
                object r = m.Invoke(target, args);
                if (r is IEnumerator && target is MonoBehaviour) StartCoroutine((MonoBehaviour)target, (IEnumerator)r, name);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            Coroutine c = new Coroutine { owner = owner, methodName = name };
            c.stack.Push(routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        /// <summary>Runs the coroutine to its next wait.</summary>
        static void Step(Coroutine c)
        {
            while (!c.done)
            {
                if (!c.owner || !c.owner.gameObject) { c.done = true; return; }
                IEnumerator top = c.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); c.done = true; return; }
                if (!moved)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) c.done = true;
                    continue;
                }
                object cur = top.Current;
                if (cur is IEnumerator) { c.stack.Push((IEnumerator)cur); continue; }
                c.waitFor = cur;
                if (cur is WaitForSeconds) c.resumeAt = Time.time + ((WaitForSeconds)cur).seconds;
                c.endOfFrameSeen = inEndOfFrame;
                return;
            }
        }

        static bool Ready(Coroutine c, bool endOfFrame)
        {
            object w = c.waitFor;
            if (w is WaitForEndOfFrame) return endOfFrame && !c.endOfFrameSeen;
            if (endOfFrame) return false;
            if (w is WaitForSeconds) return Time.time >= c.resumeAt - 1e-4f;
            if (w is Coroutine) return ((Coroutine)w).done;
            if (w is WWW) return ((WWW)w).isDone;
            return true;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            inEndOfFrame = endOfFrame;
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done) continue;
                // A coroutine whose GameObject is inactive is only skipped here and resumes once
                // the object is active again, whereas Unity stops coroutines when their GameObject
                // is deactivated.
                if (!c.owner || !c.owner.gameObject.active) { if (!c.owner) c.done = true; continue; }
                if (Ready(c, endOfFrame)) Step(c);
                else if (!endOfFrame) c.endOfFrameSeen = false;
            }
            coroutines.RemoveAll(c => c.done);
            inEndOfFrame = false;
        }

        /// <summary>One frame of the player.</summary>
        public static void Frame()
        {
            if (HasQuit) return;
            FrameCount++;
            // Each frame advances game time by the fixed FrameTime, whereas Unity's Time.deltaTime
            // follows real elapsed time.
            Time.Advance(FrameTime);
            Input.BeginFrame();
            MouseOver();
            foreach (Behaviour b in Behaviours())
                if (b.Runs && !b.started) { b.started = true; Call(b, "Start"); }
            foreach (Behaviour b in Behaviours()) if (b.Runs && b.started) Call(b, "Update");
            RunCoroutines(false);
            foreach (Camera cam in Behaviours().OfType<Camera>().Where(c => c.Runs).ToArray())
                foreach (Component c in cam.gameObject.components.ToArray())
                    if (c is Behaviour && ((Behaviour)c).Runs) Call(c, "OnPreRender");
            // OnRenderObject is called once per frame, whereas Unity calls it after each camera
            // renders.
            foreach (Behaviour b in Behaviours())
                if (b.Runs && FindMethod(b.GetType(), "OnRenderObject", 0) != null) Call(b, "OnRenderObject");
            GUI.BeginFrame();
            // OnGUI is called once per frame, whereas Unity calls it several times per frame, once
            // for each GUI event such as layout and repaint.
            foreach (Behaviour b in Behaviours()) if (b.Runs && b is MonoBehaviour) Call(b, "OnGUI");
            GUI.EndFrame();
            RunCoroutines(true);
            foreach (Object o in pendingDestroy.ToArray()) o.DestroyNow();
            pendingDestroy.Clear();
            if (pendingLevel >= 0) LoadLevelNow();
            if (quitRequested) QuitNow();
            Input.EndFrame();
        }

        static GameObject mouseOver;

        /// <summary>OnMouseOver to the collider under the mouse, seen by the front camera first; OnMouseExit on leaving.</summary>
        static void MouseOver()
        {
            // Only OnMouseOver and OnMouseExit are sent, whereas Unity also sends OnMouseEnter,
            // OnMouseDown and the other mouse messages.
            GameObject over = null;
            foreach (Camera cam in Behaviours().OfType<Camera>().Where(c => c.Runs).OrderByDescending(c => c.depth))
            {
                RaycastHit hit;
                if (Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out hit, cam.farClipPlane, cam.cullingMask)) { over = hit.collider.gameObject; break; }
            }
            if (mouseOver && mouseOver != over) foreach (Component c in mouseOver.components.ToArray()) if (c is MonoBehaviour) Call(c, "OnMouseExit");
            mouseOver = over;
            if (over) foreach (Component c in over.components.ToArray()) if (c is MonoBehaviour) Call(c, "OnMouseOver");
        }

        public static void RunFrames(int n) { for (int i = 0; i < n && !HasQuit; i++) Frame(); }
        public static void RunSeconds(float seconds) { RunFrames(Math.Max(1, (int)Math.Ceiling(seconds / FrameTime))); }

        static void LoadLevelNow()
        {
            int level = pendingLevel;
            pendingLevel = -1;
            foreach (GameObject go in SceneObjects())
                if (go.transform.parent == null && !go.keepOnLoad) go.DestroyNow();
            Application.loadedLevel = level;
            Time.LevelLoaded();
            if (LevelBuilder != null) LevelBuilder(level);
        }

        static void QuitNow()
        {
            quitRequested = false;
            quitCancelled = false;
            foreach (Behaviour b in Behaviours()) if (!b.destroyed) Call(b, "OnApplicationQuit");
            if (!quitCancelled) { HasQuit = true; Debug.Log("Application quit"); }
        }
    }
}
