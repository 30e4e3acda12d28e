// Stand-in of the game engine (UnityEngine) for running the scripts without the engine.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// <summary>The scene: live objects, activation messages, destruction, level loading and the frame loop.</summary>
    internal static class Engine
    {
        static readonly List<GameObject> live = new List<GameObject>();
        static readonly List<(Object obj, float due)> pendingDestroys = new List<(Object, float)>();
        static string pendingLevel;
        static AsyncOperation pendingLevelOperation;

        internal static string DataPath(string folder) { return Path.Combine(AppContext.BaseDirectory, folder); }

        /// <summary>A snapshot of the live objects in creation order.</summary>
        internal static GameObject[] LiveObjects() { return live.ToArray(); }

        internal static void MakeLive(GameObject go)
        {
            if (go.live) return;
            go.live = true;
            live.Add(go);
        }

        internal static void MakeLiveTree(GameObject root)
        {
            MakeLive(root);
            foreach (Transform child in root.transform) MakeLiveTree(child.gameObject);
        }

        // Activation

        internal static void SendEnable(MonoBehaviour mb)
        {
            if (mb.enableSent) return;
            mb.enableSent = true;
            Messages.Send(mb, "OnEnable", null, false);
        }

        internal static void SendDisable(MonoBehaviour mb)
        {
            if (!mb.enableSent) return;
            mb.enableSent = false;
            Messages.Send(mb, "OnDisable", null, false);
        }

        /// <summary>Awake (once) and OnEnable for a component on a live, active object.</summary>
        internal static void Awaken(Component c)
        {
            if (c is AudioSource s && s.enabled && c.gameObject.activeInHierarchy) s.EngineEnabled();
            if (!(c is MonoBehaviour mb) || mb.destroyed) return;
            if (!mb.awoken)
            {
                mb.awoken = true;
                Messages.Send(mb, "Awake", null, false);
            }
            if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) SendEnable(mb);
        }

        /// <summary>The object has become active in the hierarchy: Awake/OnEnable down the hierarchy in order.</summary>
        internal static void Activate(GameObject go)
        {
            if (!go.live || go.destroyed || !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                Awaken(c);
            }
            foreach (Transform child in go.transform.ChildrenSnapshot()) Activate(child.gameObject);
        }

        /// <summary>The object has stopped being active in the hierarchy: OnDisable, coroutines stop.</summary>
        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour mb)
                {
                    SendDisable(mb);
                    Scheduler.StopAll(mb);
                }
            foreach (Transform child in go.transform.ChildrenSnapshot())
                if (child.gameObject.activeSelf) Deactivate(child.gameObject);
        }

        // Destruction

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            pendingDestroys.Add((obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                var all = new List<GameObject>();
                Collect(go, all);
                foreach (GameObject g in all)
                    foreach (Component c in g.components.ToArray())
                        if (c is MonoBehaviour mb) Retire(mb);
                go.transform.DetachFromParent();
                foreach (GameObject g in all)
                {
                    g.destroyed = true;
                    foreach (Component c in g.components) c.destroyed = true;
                    if (g.live) live.Remove(g);
                }
            }
            else if (obj is Transform)
                Debug.LogError("Destroying the transform component is not allowed. Destroy the GameObject instead.");
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb) Retire(mb);
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
            else obj.destroyed = true;
        }

        static void Retire(MonoBehaviour mb)
        {
            SendDisable(mb);
            if (mb.awoken) Messages.Send(mb, "OnDestroy", null, false);
            Scheduler.StopAll(mb);
        }

        static void Collect(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (Transform child in go.transform) Collect(child.gameObject, into);
        }

        static void ProcessDestroys()
        {
            for (int pass = 0; pass < 100; pass++)
            {
                var due = pendingDestroys.FindAll(p => p.due <= Time.time);
                if (due.Count == 0) return;
                pendingDestroys.RemoveAll(p => p.due <= Time.time);
                foreach (var p in due) DestroyNow(p.obj);
            }
        }

        // Levels

        internal static AsyncOperation LoadLevelAtEndOfFrame(string name)
        {
            pendingLevel = name;
            pendingLevelOperation = new AsyncOperation();
            return pendingLevelOperation;
        }

        /// <summary>Replaces the scene with Scenes/name.scene; objects marked DontDestroyOnLoad stay.</summary>
        internal static void LoadLevel(string name)
        {
            string path = Path.Combine(DataPath("Scenes"), name + ".scene");
            if (!File.Exists(path))
            {
                Debug.LogError("Level '" + name + "' couldn't be loaded because it is not in " + DataPath("Scenes"));
                return;
            }
            List<GameObject> roots = Layout.Load(path);
            foreach (GameObject go in LiveObjects())
                if (!go.destroyed && go.transform.parent == null && !go.dontDestroyOnLoad) DestroyNow(go);
            Time.LevelLoaded();
            Application.loadedLevelName = name;
            foreach (GameObject root in roots) MakeLiveTree(root);
            foreach (GameObject root in roots) Activate(root);
        }

        /// <summary>Destroys everything at once (EngineHost.Reset).</summary>
        internal static void Clear()
        {
            // OnDestroy handlers may make new objects; those go too.
            for (int pass = 0; pass < 10 && live.Count > 0; pass++)
                foreach (GameObject go in LiveObjects())
                    if (!go.destroyed && go.transform.parent == null) DestroyNow(go);
            live.Clear();
            pendingDestroys.Clear();
            pendingLevel = null;
            pendingLevelOperation = null;
            Scheduler.Reset();
        }

        // Frame loop

        static List<MonoBehaviour> Behaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject go in live)
                foreach (Component c in go.components)
                    if (c is MonoBehaviour mb) list.Add(mb);
            return list;
        }

        static bool Runs(MonoBehaviour mb)
        {
            return !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy;
        }

        static void SendToAll(string message)
        {
            foreach (MonoBehaviour mb in Behaviours())
                if (mb.started && Runs(mb)) Messages.Send(mb, message, null, false);
        }

        internal static void Step(float frameTime)
        {
            Input.BeginFrame();
            Time.BeginFrame(frameTime);

            for (int pass = 0; pass < 10; pass++)
            {
                bool any = false;
                foreach (MonoBehaviour mb in Behaviours())
                    if (!mb.started && mb.awoken && Runs(mb))
                    {
                        mb.started = any = true;
                        Messages.Send(mb, "Start", null, false);
                    }
                if (!any) break;
            }

            while (Time.fixedDeltaTime > 0 && Time.TakeFixedStep())
            {
                SendToAll("FixedUpdate");
                Time.EndFixedStep();
            }
            SendToAll("Update");
            Scheduler.RunDue();
            SendToAll("LateUpdate");

            foreach (GameObject go in LiveObjects())
            {
                Camera cam = go.GetComponent<Camera>();
                if (cam == null || !cam.enabled || !go.activeInHierarchy) continue;
                foreach (Component c in go.components.ToArray())
                    if (c is MonoBehaviour mb && mb.started && Runs(mb)) Messages.Send(mb, "OnPreRender", null, false);
                foreach (Component c in go.components.ToArray())
                    if (c is MonoBehaviour mb && mb.started && Runs(mb)) Messages.Send(mb, "OnPostRender", null, false);
            }

            GUI.BeginFrame();
            // Each running script gets OnGUI once a frame here, whereas the engine calls it
            // several times a frame: at least once for layout, once for repaint, and again for
            // each input event.
            SendToAll("OnGUI");

            // Delayed destroys happen only here, after OnPreRender, OnPostRender and OnGUI,
            // whereas the engine completes them after the Update loop and before rendering.
            ProcessDestroys();

            if (pendingLevel != null)
            {
                string level = pendingLevel;
                AsyncOperation operation = pendingLevelOperation;
                pendingLevel = null;
                pendingLevelOperation = null;
                LoadLevel(level);
                operation.progress = 1f;
                operation.isDone = true;
            }
        }
    }
}
