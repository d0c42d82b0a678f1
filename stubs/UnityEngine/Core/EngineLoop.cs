// Stand-in for Unity's player loop: EngineLoop (stand-in only, driven by the host and tests) runs frames; Lifecycle and Messages
// keep the objects and send the script messages (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy...) by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        public static float FixedDeltaTime = 1f / 60f;

        static double fixedAccumulator;
        internal static bool inFrame;
        internal static bool inEndOfFrame;

        public static void RunFrame() { RunFrame(FixedDeltaTime); }

        public static void RunFrame(float deltaTime)
        {
            inFrame = true;
            try
            {
                Time.Advance(deltaTime);
                RunStarts();

                if (Time.fixedDeltaTime > 0f)
                {
                    fixedAccumulator += Time.deltaTime;
                    while (fixedAccumulator >= Time.fixedDeltaTime)
                    {
                        fixedAccumulator -= Time.fixedDeltaTime;
                        foreach (MonoBehaviour mb in Lifecycle.Behaviours())
                        {
                            if (mb.started && mb.isActiveAndEnabled) Messages.Send(mb, "FixedUpdate");
                        }
                    }
                }

                foreach (MonoBehaviour mb in Lifecycle.Behaviours())
                {
                    if (mb.started && mb.isActiveAndEnabled) Messages.Send(mb, "Update");
                }

                Coroutines.RunPhase();

                foreach (MonoBehaviour mb in Lifecycle.Behaviours())
                {
                    if (mb.started && mb.isActiveAndEnabled) Messages.Send(mb, "LateUpdate");
                }

                // scene loads and unloads asked for in an earlier frame are done here, so every script has had a
                // frame with the operation pending
                SceneManager.ProcessPendingOperations();

                inEndOfFrame = true;
                Coroutines.RunEndOfFrame();
                // Deferred destroys run after the end-of-frame coroutines here, so those
                // coroutines still run while the objects exist. Unity finishes deferred
                // destruction before rendering, which comes ahead of the end-of-frame point.
                Lifecycle.ProcessDestroys();
            }
            finally
            {
                inFrame = false;
                inEndOfFrame = false;
            }
        }

        // Start for each enabled behaviour that has not started; again for ones created by those Starts.
        static void RunStarts()
        {
            for (int pass = 0; pass < 100; pass++)
            {
                bool any = false;
                foreach (MonoBehaviour mb in Lifecycle.Behaviours())
                {
                    if (mb.started || !mb.awoken || !mb.isActiveAndEnabled) continue;
                    mb.started = true;
                    any = true;
                    Messages.Send(mb, "Start");
                }
                if (!any) return;
            }
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++) RunFrame();
        }

        public static bool RunUntil(Func<bool> condition, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                RunFrame();
            }
            return condition();
        }

        public static void SendApplicationQuit()
        {
            foreach (MonoBehaviour mb in Lifecycle.Behaviours())
            {
                if (mb.awoken && !mb.destroyed && mb.gameObject.activeInHierarchy) Messages.Send(mb, "OnApplicationQuit");
            }
            PlayerPrefs.Save();
        }

        public static void Reset()
        {
            Coroutines.Clear();
            Lifecycle.DestroyAll();
            SceneManager.Reset();
            Time.Reset();
            PlayerPrefs.Reset();
            fixedAccumulator = 0;
        }
    }

    internal static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name)
        {
            var key = (type, name);
            MethodInfo found;
            if (cache.TryGetValue(key, out found)) return found;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(flags))
                {
                    if (m.Name == name && m.GetParameters().Length == 0 && !m.IsGenericMethodDefinition)
                    {
                        found = m;
                        break;
                    }
                }
            }
            cache[key] = found;
            return found;
        }

        internal static bool Send(object target, string name)
        {
            MethodInfo method = FindMethod(target.GetType(), name);
            if (method == null) return false;
            object result;
            try
            {
                result = method.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, target as Object);
                return true;
            }
            var routine = result as IEnumerator;
            var mb = target as MonoBehaviour;
            // Any message method that returns an IEnumerator is started as a coroutine here,
            // including Awake and Update. Unity lets only some messages, such as Start, act as
            // coroutines.
            if (routine != null && mb != null) Coroutines.Start(mb, routine);
            return true;
        }
    }

    internal static class Lifecycle
    {
        static readonly List<GameObject> gameObjects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        internal static int suspended;

        internal static void Register(GameObject go) { gameObjects.Add(go); }

        internal static void Register(Component c)
        {
            var mb = c as MonoBehaviour;
            if (mb != null) behaviours.Add(mb);
        }

        internal static MonoBehaviour[] Behaviours() { return behaviours.ToArray(); }

        internal static GameObject[] AllGameObjects() { return gameObjects.ToArray(); }

        internal static List<GameObject> RootObjects(SceneManager.SceneData scene)
        {
            var list = new List<GameObject>();
            foreach (GameObject go in gameObjects)
            {
                if (go.transform.parentTransform == null && go.sceneData == scene) list.Add(go);
            }
            return list;
        }

        internal static int RootIndex(Transform t) { return RootObjects(t.gameObject.sceneData).IndexOf(t.gameObject); }

        static void CollectTree(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (Transform child in go.transform.children.ToArray())
                CollectTree(child.gameObject, into);
        }

        internal static void SyncTree(GameObject root)
        {
            if (suspended > 0) return;
            var tree = new List<GameObject>();
            CollectTree(root, tree);
            foreach (GameObject go in tree)
            {
                foreach (Component c in go.components.ToArray())
                    SyncComponent(c);
            }
        }

        // Brings a behaviour's Awake/OnEnable/OnDisable state in line with its object's active state and its enabled flag.
        internal static void SyncComponent(Component c)
        {
            var mb = c as MonoBehaviour;
            if (suspended > 0 || mb == null || mb.destroyed || mb.owner == null) return;
            if (!mb.owner.activeInHierarchy)
            {
                Coroutines.StopAll(mb);
                if (mb.onEnableCalled)
                {
                    mb.onEnableCalled = false;
                    Messages.Send(mb, "OnDisable");
                }
                return;
            }
            if (!mb.awoken)
            {
                mb.awoken = true;
                Messages.Send(mb, "Awake");
                if (mb.destroyed || !mb.owner.activeInHierarchy) return;
            }
            if (mb.enabledFlag && !mb.onEnableCalled)
            {
                mb.onEnableCalled = true;
                Messages.Send(mb, "OnEnable");
            }
            else if (!mb.enabledFlag && mb.onEnableCalled)
            {
                mb.onEnableCalled = false;
                Messages.Send(mb, "OnDisable");
            }
        }

        internal static void Destroy(Object obj)
        {
            if (obj == null || obj.destroyPending) return;
            obj.destroyPending = true;
            pendingDestroy.Add(obj);
        }

        internal static void ProcessDestroys()
        {
            while (pendingDestroy.Count > 0)
            {
                Object[] batch = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (Object o in batch)
                    DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            var go = obj as GameObject;
            if (go != null)
            {
                DestroyGameObject(go);
                return;
            }
            var c = obj as Component;
            if (c != null)
            {
                if (c is Transform)
                {
                    Debug.LogError("Can't destroy Transform component of '" + c.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
                    return;
                }
                DestroyComponent(c);
                return;
            }
            if (obj is ScriptableObject)
            {
                Messages.Send(obj, "OnDisable");
                Messages.Send(obj, "OnDestroy");
            }
            obj.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            var mb = c as MonoBehaviour;
            if (mb != null)
            {
                Coroutines.StopAll(mb);
                if (mb.onEnableCalled)
                {
                    mb.onEnableCalled = false;
                    Messages.Send(mb, "OnDisable");
                }
                if (mb.awoken) Messages.Send(mb, "OnDestroy");
                behaviours.Remove(mb);
            }
            if (c.owner != null) c.owner.components.Remove(c);
            c.destroyed = true;
        }

        static void DestroyGameObject(GameObject root)
        {
            var tree = new List<GameObject>();
            CollectTree(root, tree);
            foreach (GameObject go in tree)
            {
                foreach (Component c in go.components.ToArray())
                {
                    var mb = c as MonoBehaviour;
                    if (mb == null) continue;
                    Coroutines.StopAll(mb);
                    if (mb.onEnableCalled)
                    {
                        mb.onEnableCalled = false;
                        Messages.Send(mb, "OnDisable");
                    }
                }
            }
            foreach (GameObject go in tree)
            {
                foreach (Component c in go.components.ToArray())
                {
                    var mb = c as MonoBehaviour;
                    if (mb != null && mb.awoken && !mb.destroyed) Messages.Send(mb, "OnDestroy");
                }
            }
            Transform parent = root.transform.parentTransform;
            if (parent != null) parent.children.Remove(root.transform);
            foreach (GameObject go in tree)
            {
                foreach (Component c in go.components)
                {
                    var mb = c as MonoBehaviour;
                    if (mb != null)
                    {
                        Coroutines.StopAll(mb);
                        behaviours.Remove(mb);
                    }
                    c.destroyed = true;
                }
                go.destroyed = true;
                gameObjects.Remove(go);
            }
        }

        // Destroys (now) the objects of a scene that is unloaded or replaced.
        internal static void DestroyScene(SceneManager.SceneData scene, bool keepUnassigned)
        {
            foreach (GameObject go in AllGameObjects())
            {
                if (go.destroyed || go.transform.parentTransform != null) continue;
                if (go.sceneData == scene || (!keepUnassigned && go.sceneData == null)) DestroyNow(go);
            }
        }

        internal static void DestroyAll()
        {
            foreach (GameObject go in AllGameObjects())
            {
                if (!go.destroyed && go.transform.parentTransform == null) DestroyNow(go);
            }
            gameObjects.Clear();
            behaviours.Clear();
            pendingDestroy.Clear();
            suspended = 0;
        }
    }
}
