// The engine stand-in's own frame loop (not a Unity type): what the Unity player does with a built game.
// Life cycle as Unity orders it (Awake and OnEnable when a component comes alive on an active object, Start
// before its first Update, then FixedUpdate and the physics contacts, Update, coroutines and invokes,
// LateUpdate, and destruction at the end of the frame), scene loading through registered builders, prefabs,
// and calls by reflection.
// Registration (RegisterScene, RegisterPrefab) and RunFrame are this stand-in's additions, used only by Player.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        private class InvokeEntry
        {
            public MonoBehaviour m_target;
            public string m_method;
            public float m_time;
            public float m_repeat;
        }

        private class PendingLoad
        {
            public string m_name;
            public bool m_additive;
            public AsyncOperation m_operation;
        }

        private static List<GameObject> s_live = new List<GameObject>();
        private static List<Coroutine> s_coroutines = new List<Coroutine>();
        private static List<InvokeEntry> s_invokes = new List<InvokeEntry>();
        private static List<KeyValuePair<Object, float>> s_destroyQueue = new List<KeyValuePair<Object, float>>();
        private static List<PendingLoad> s_pendingLoads = new List<PendingLoad>();
        private static List<string> s_sceneNames = new List<string>();
        private static Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
        private static Dictionary<string, Func<GameObject>> s_prefabBuilders = new Dictionary<string, Func<GameObject>>();
        private static Dictionary<string, GameObject> s_prefabs = new Dictionary<string, GameObject>();
        private static Dictionary<string, MethodInfo> s_methods = new Dictionary<string, MethodInfo>();
        private static Dictionary<Coroutine, float> s_resumeAt = new Dictionary<Coroutine, float>();
        private static Dictionary<Coroutine, int> s_steppedFrame = new Dictionary<Coroutine, int>();
        internal static List<Component> s_building;
        internal static HashSet<Component> s_noPlaceholders = new HashSet<Component>();
        internal static Dictionary<Component, HashSet<string>> s_keepNull = new Dictionary<Component, HashSet<string>>();
        private static int s_prefabDepth;

        #region Player's side

        public static void RegisterScene(string name, Action build)
        {
            if (!s_scenes.ContainsKey(name))
                s_sceneNames.Add(name);
            s_scenes[name] = build;
        }

        public static void RegisterPrefab(string name, Func<GameObject> build)
        {
            s_prefabBuilders[name] = build;
        }

        public static GameObject FindPrefab(string name)
        {
            GameObject prefab;
            if (s_prefabs.TryGetValue(name, out prefab))
                return prefab;
            Func<GameObject> build;
            if (!s_prefabBuilders.TryGetValue(name, out build))
                return null;
            s_prefabDepth++;
            try
            {
                prefab = Build(build);
            }
            finally
            {
                s_prefabDepth--;
            }
            prefab.name = name;
            s_prefabs[name] = prefab;
            return prefab;
        }

        // A blank prefab: the stand-in for an asset that is missing.
        public static GameObject Placeholder(string name)
        {
            s_prefabDepth++;
            try
            {
                return new GameObject(name);
            }
            finally
            {
                s_prefabDepth--;
            }
        }

        // Marks fields that the scene leaves empty ("None"), so no placeholder is put in them.
        public static void KeepNull(Component component, params string[] fields)
        {
            HashSet<string> kept;
            if (!s_keepNull.TryGetValue(component, out kept))
                s_keepNull[component] = kept = new HashSet<string>();
            kept.UnionWith(fields);
        }

        // True for the blank objects put in for missing scene content.
        public static bool IsPlaceholder(GameObject go)
        {
            return go.m_isPlaceholder;
        }

        public static IEnumerable<GameObject> Roots()
        {
            foreach (GameObject go in s_live.ToArray())
            {
                if (go.transform.parent == null && !go.m_destroyed)
                    yield return go;
            }
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++)
                RunFrame();
        }

        public static void RunFrame()
        {
            Time.s_frameCount++;
            Time.s_deltaTime = Time.FrameStep * Time.timeScale;
            Time.s_time += Time.s_deltaTime;
            Time.s_realtime += Time.FrameStep;

            List<MonoBehaviour> behaviours = StartPending();
            // FixedUpdate and the contact messages run exactly once per frame here, and not at all
            // while timeScale is 0. Unity calls FixedUpdate as many times as whole fixed timesteps
            // fit into the elapsed game time, so zero, one or several times a frame.
            if (Time.timeScale > 0f)
            {
                CallAll(behaviours, "FixedUpdate");
                Physics.SendContacts();
            }
            CallAll(behaviours, "Update");
            RunInvokes();
            StepCoroutines(false);
            CallAll(behaviours, "LateUpdate");
            StepCoroutines(true);
            RunDestroyQueue();
            RunPendingLoads();
            Input.NextFrame();
        }

        // Starts the running behaviours that have not started (as Unity does before their first Update: so before
        // any input reaches them); returns the active behaviours.
        public static List<MonoBehaviour> StartPending()
        {
            List<MonoBehaviour> behaviours = ActiveBehaviours();
            foreach (MonoBehaviour mb in behaviours)
            {
                if (!mb.m_started && IsRunning(mb))
                {
                    mb.m_started = true;
                    CallLifeCycle(mb, "Start");
                }
            }
            return behaviours;
        }

        // Calls an instance method by name (private ones too) by reflection; true when one was found.
        public static bool Invoke(object target, string method, object[] args)
        {
            int count = args == null ? 0 : args.Length;
            MethodInfo m = FindMethod(target.GetType(), method, count);
            if (m == null)
                return false;
            Call(target, m, args);
            return true;
        }

        #endregion

        #region Objects

        internal static IEnumerable<GameObject> LiveObjects()
        {
            return s_live;
        }

        internal static void Register(GameObject go)
        {
            if (s_prefabDepth > 0)
                go.m_isAsset = true;
            else
                s_live.Add(go);
        }

        internal static void ComponentAdded(Component c)
        {
            if (s_building != null)
            {
                s_building.Add(c);
                return;
            }
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && c.gameObject.activeInHierarchy)
                Wake(mb);
        }

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            bool isActive = go.activeInHierarchy;
            if (isActive == wasActive || s_building != null)
                return;
            foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>(true))
            {
                if (isActive && mb.gameObject.activeInHierarchy)
                    Wake(mb);
                else if (!isActive && mb.m_onEnableCalled)
                {
                    mb.m_onEnableCalled = false;
                    CallLifeCycle(mb, "OnDisable");
                    StopCoroutines(mb);
                }
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            MonoBehaviour mb = b as MonoBehaviour;
            if (mb == null || !mb.m_awoken || !mb.gameObject.activeInHierarchy)
                return;
            if (mb.enabled && !mb.m_onEnableCalled)
            {
                mb.m_onEnableCalled = true;
                CallLifeCycle(mb, "OnEnable");
            }
            else if (!mb.enabled && mb.m_onEnableCalled)
            {
                mb.m_onEnableCalled = false;
                CallLifeCycle(mb, "OnDisable");
            }
        }

        private static void Wake(MonoBehaviour mb)
        {
            if (!mb.m_awoken)
            {
                mb.m_awoken = true;
                CallLifeCycle(mb, "Awake");
            }
            if (mb.enabled && !mb.m_onEnableCalled && !mb.m_destroyed && mb.gameObject.activeInHierarchy)
            {
                mb.m_onEnableCalled = true;
                CallLifeCycle(mb, "OnEnable");
            }
        }

        // Runs a builder with Awake held back, fills the components it added as Unity's deserialisation
        // would, then wakes them, as a scene or prefab load does.
        private static GameObject Build(Func<GameObject> build)
        {
            List<Component> outer = s_building;
            List<Component> added = new List<Component>();
            s_building = added;
            GameObject result;
            try
            {
                result = build();
                for (int i = 0; i < added.Count; i++)
                    Cloner.FillDefaults(added[i], !s_noPlaceholders.Contains(added[i]));
            }
            finally
            {
                s_building = outer;
            }
            if (outer != null)
            {
                outer.AddRange(added);
                return result;
            }
            foreach (Component c in added)
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && !mb.m_destroyed && mb.gameObject.activeInHierarchy)
                    Wake(mb);
            }
            return result;
        }

        internal static void QueueDestroy(Object obj, float time)
        {
            s_destroyQueue.Add(new KeyValuePair<Object, float>(obj, time));
        }

        private static void RunDestroyQueue()
        {
            foreach (KeyValuePair<Object, float> entry in s_destroyQueue.ToArray())
            {
                if (entry.Value > Time.time)
                    continue;
                s_destroyQueue.Remove(entry);
                if (entry.Key)
                    DestroyNow(entry.Key);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            GameObject go = obj as GameObject;
            // A Transform matches neither branch below, so destroying one does nothing here and
            // logs nothing; Unity refuses it with an error.
            Component component = obj as Component;
            if (go != null)
            {
                // Destroying an object flagged as an asset, such as a built prefab, is ignored
                // here without a message; Unity refuses to destroy an asset and logs an error.
                if (go.m_isAsset)
                    return;
                MonoBehaviour[] behaviours = go.GetComponentsInChildren<MonoBehaviour>(true);
                foreach (MonoBehaviour mb in behaviours)
                    EndBehaviour(mb);
                foreach (Transform t in go.GetComponentsInChildren<Transform>(true))
                {
                    foreach (Component c in t.gameObject.m_components)
                        c.m_destroyed = true;
                    t.gameObject.m_destroyed = true;
                    s_live.Remove(t.gameObject);
                }
                if (go.transform.parent != null)
                    go.transform.parent.m_children.Remove(go.transform);
            }
            else if (component != null && !(component is Transform))
            {
                if (component.gameObject.m_isAsset)
                    return;
                if (component is MonoBehaviour)
                    EndBehaviour((MonoBehaviour)component);
                component.m_destroyed = true;
                component.gameObject.m_components.Remove(component);
            }
            else if (component == null)
            {
                obj.m_destroyed = true;
            }
        }

        private static void EndBehaviour(MonoBehaviour mb)
        {
            if (mb.m_onEnableCalled)
            {
                mb.m_onEnableCalled = false;
                CallLifeCycle(mb, "OnDisable");
            }
            if (mb.m_awoken)
                CallLifeCycle(mb, "OnDestroy");
            StopCoroutines(mb);
            CancelInvoke(mb, null);
        }

        #endregion

        #region Scenes

        internal static AsyncOperation QueueLoad(string name, bool additive)
        {
            PendingLoad load = new PendingLoad();
            load.m_name = name;
            load.m_additive = additive;
            // The operation completes in one step when RunFrame reaches the pending loads at the
            // end of the same frame; Unity spreads an async load over later frames and reports its
            // progress as it goes.
            load.m_operation = new AsyncOperation();
            s_pendingLoads.Add(load);
            return load.m_operation;
        }

        private static void RunPendingLoads()
        {
            while (s_pendingLoads.Count > 0)
            {
                PendingLoad load = s_pendingLoads[0];
                s_pendingLoads.RemoveAt(0);
                LoadNow(load);
            }
        }

        private static void LoadNow(PendingLoad load)
        {
            Action build;
            load.m_operation.m_isDone = true;
            if (!s_scenes.TryGetValue(load.m_name, out build))
            {
                Debug.LogError("Level '" + load.m_name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            if (!load.m_additive)
            {
                foreach (GameObject root in Roots())
                {
                    if (!root.m_dontDestroyOnLoad)
                        DestroyNow(root);
                }
            }
            Build(() => { build(); return null; });
            if (!load.m_additive)
            {
                int index = s_sceneNames.IndexOf(load.m_name);
                foreach (MonoBehaviour mb in ActiveBehaviours())
                    CallMessage(mb, "OnLevelWasLoaded", index, false);
            }
        }

        #endregion

        #region Calls

        private static List<MonoBehaviour> ActiveBehaviours()
        {
            List<MonoBehaviour> found = new List<MonoBehaviour>();
            foreach (GameObject go in s_live.ToArray())
            {
                if (!go.activeInHierarchy)
                    continue;
                foreach (Component c in go.m_components)
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null && mb.m_awoken)
                        found.Add(mb);
                }
            }
            return found;
        }

        private static bool IsRunning(MonoBehaviour mb)
        {
            return !mb.m_destroyed && mb.enabled && mb.gameObject.activeInHierarchy;
        }

        private static void CallAll(List<MonoBehaviour> behaviours, string method)
        {
            foreach (MonoBehaviour mb in behaviours)
            {
                if (mb.m_started && IsRunning(mb))
                    CallLifeCycle(mb, method);
            }
        }

        private static void CallLifeCycle(MonoBehaviour mb, string method)
        {
            MethodInfo m = FindMethod(mb.GetType(), method, 0);
            if (m != null)
                Call(mb, m, null);
        }

        internal static bool CallMessage(MonoBehaviour mb, string method, object value)
        {
            return CallMessage(mb, method, value, true);
        }

        private static bool CallMessage(MonoBehaviour mb, string method, object value, bool preferArgument)
        {
            MethodInfo m = FindMethod(mb.GetType(), method, 1);
            if (m == null || (value == null && !preferArgument))
                m = FindMethod(mb.GetType(), method, 0) ?? m;
            if (m == null)
                return false;
            if (m.GetParameters().Length == 1 && value != null && !m.GetParameters()[0].ParameterType.IsInstanceOfType(value))
                return false;
            Call(mb, m, m.GetParameters().Length == 0 ? null : new object[] { value });
            return true;
        }

        private static void Call(object target, MethodInfo m, object[] args)
        {
            try
            {
                object result = m.Invoke(target, args);
                IEnumerator routine = result as IEnumerator;
                if (routine != null && target is MonoBehaviour)
                    ((MonoBehaviour)target).StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException);
            }
        }

        internal static void LogException(Exception e)
        {
            // Only the first four stack lines are kept; Unity's error log shows the whole trace.
            string[] stack = (e.StackTrace ?? "").Split('\n');
            string text = e.GetType().Name + ": " + e.Message;
            for (int i = 0; i < stack.Length && i < 4; i++)
                text += "\n" + stack[i].TrimEnd();
            Debug.LogError(text);
        }

        internal static MethodInfo FindMethod(Type type, string name, int parameterCount)
        {
            string key = type.FullName + ":" + name + ":" + parameterCount;
            MethodInfo found;
            if (s_methods.TryGetValue(key, out found))
                return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length == parameterCount && !m.IsGenericMethodDefinition)
                    {
                        found = m;
                        break;
                    }
                }
            }
            s_methods[key] = found;
            return found;
        }

        #endregion

        #region Invoke and coroutines

        internal static void AddInvoke(MonoBehaviour target, string method, float time, float repeat)
        {
            InvokeEntry entry = new InvokeEntry();
            entry.m_target = target;
            entry.m_method = method;
            entry.m_time = Time.time + time;
            entry.m_repeat = repeat;
            s_invokes.Add(entry);
        }

        internal static void CancelInvoke(MonoBehaviour target, string method)
        {
            s_invokes.RemoveAll(e => e.m_target == target && (method == null || e.m_method == method));
        }

        internal static bool IsInvoking(MonoBehaviour target, string method)
        {
            return s_invokes.Exists(e => e.m_target == target && e.m_method == method);
        }

        private static void RunInvokes()
        {
            foreach (InvokeEntry entry in s_invokes.ToArray())
            {
                if (entry.m_time > Time.time || !s_invokes.Contains(entry))
                    continue;
                if (entry.m_repeat > 0f)
                    entry.m_time += entry.m_repeat;
                else
                    s_invokes.Remove(entry);
                if (entry.m_target)
                    CallLifeCycle(entry.m_target, entry.m_method);
                else
                    s_invokes.Remove(entry);
            }
        }

        internal static void StartCoroutine(Coroutine c)
        {
            s_coroutines.Add(c);
            Step(c);
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in s_coroutines.ToArray())
            {
                if (c.m_owner == owner)
                    Finish(c);
            }
        }

        private static void Finish(Coroutine c)
        {
            c.m_done = true;
            s_coroutines.Remove(c);
            s_resumeAt.Remove(c);
            s_steppedFrame.Remove(c);
        }

        private static void Step(Coroutine c)
        {
            s_steppedFrame[c] = Time.frameCount;
            s_resumeAt.Remove(c);
            bool more;
            try
            {
                more = c.m_owner && c.m_routine.MoveNext();
            }
            catch (Exception e)
            {
                LogException(e);
                more = false;
            }
            if (!more)
            {
                Finish(c);
                return;
            }
            object current = c.m_routine.Current;
            if (current is IEnumerator)
                current = c.m_owner.StartCoroutine((IEnumerator)current);
            c.m_waitingOn = current;
            if (current is WaitForSeconds)
                s_resumeAt[c] = Time.time + ((WaitForSeconds)current).m_seconds;
        }

        private static bool IsReady(Coroutine c, bool endOfFrame)
        {
            object wait = c.m_waitingOn;
            if (wait is WaitForEndOfFrame)
                return endOfFrame;
            if (endOfFrame)
                return false;
            int stepped;
            if (s_steppedFrame.TryGetValue(c, out stepped) && stepped == Time.frameCount)
                return false;
            if (wait is WaitForSeconds)
                return Time.time >= s_resumeAt[c];
            if (wait is Coroutine)
                return ((Coroutine)wait).m_done;
            if (wait != null)
            {
                PropertyInfo isDone = wait.GetType().GetProperty("isDone");
                if (isDone != null)
                    return (bool)isDone.GetValue(wait, null);
            }
            // Anything else, including a WaitForFixedUpdate, which has no isDone, resumes in the
            // next frame's pass after Update. Unity resumes a WaitForFixedUpdate right after
            // FixedUpdate instead.
            return true;
        }

        private static void StepCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in s_coroutines.ToArray())
            {
                if (!c.m_done && IsReady(c, endOfFrame))
                    Step(c);
            }
        }

        #endregion
    }
}
