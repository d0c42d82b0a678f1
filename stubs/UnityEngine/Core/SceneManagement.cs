// Stand-in for UnityEngine.SceneManagement and AsyncOperation: scenes are names (loading adds an empty scene of that name);
// asynchronous loads and unloads complete on a later frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal int createdFrame;
        internal Action work;

        internal AsyncOperation() { createdFrame = Time.frameCount; }

        public bool isDone { get; private set; }
        public float progress { get; private set; }

        // true once done
        internal bool TryComplete()
        {
            if (isDone) return true;
            if (Time.frameCount <= createdFrame) return false;
            if (work != null) work();
            // Unity reports progress in steps while a load runs. Here progress stays at 0 until
            // this frame, then jumps straight to 1.
            progress = 1f;
            isDone = true;
            return true;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene
    {
        readonly SceneManager.SceneData data;

        internal Scene(SceneManager.SceneData data) { this.data = data; }

        public string name { get { return data == null ? null : data.name; } }
        public int handle { get { return data == null ? 0 : data.handle; } }
        public bool isLoaded { get { return data != null && data.loaded; } }

        public override bool Equals(object other) { return other is Scene s && s.data == data; }
        public override int GetHashCode() { return handle; }
    }

    public static class SceneManager
    {
        internal sealed class SceneData
        {
            internal string name;
            internal int handle;
            internal bool loaded;
        }

        static int nextHandle;
        static readonly List<SceneData> scenes = new List<SceneData>();
        static readonly List<AsyncOperation> pending = new List<AsyncOperation>();
        static SceneData active;

        internal static readonly SceneData DontDestroyOnLoadScene = new SceneData { name = "DontDestroyOnLoad", handle = -1, loaded = true };

        internal static SceneData ActiveSceneData { get { return active; } }

        public static int sceneCount { get { return scenes.Count; } }

        public static Scene GetSceneAt(int index)
        {
            if (index < 0 || index >= scenes.Count) throw new ArgumentException("Invalid scene index " + index);
            return new Scene(scenes[index]);
        }

        public static Scene GetSceneByName(string name)
        {
            return new Scene(Find(name));
        }

        static SceneData Find(string name)
        {
            foreach (SceneData s in scenes)
            {
                if (s.name == name) return s;
            }
            return null;
        }

        static void SetActive(SceneData scene)
        {
            if (active == scene) return;
            active = scene;
        }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }

        /// <summary>
        /// Unlike Unity, where a scene requested through LoadScene is loaded on the next frame,
        /// this stub loads it at once. By the time this call returns, an earlier scene loaded with
        /// Single mode is already unloaded, and the new scene is already counted and active.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Load(sceneName, mode); }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            op.work = () => Load(sceneName, mode);
            pending.Add(op);
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) { return UnloadSceneAsync(Find(sceneName)); }

        static AsyncOperation UnloadSceneAsync(SceneData scene)
        {
            // This stub lets a caller unload the only loaded scene. Unity refuses to unload the
            // last loaded scene.
            if (scene == null || !scenes.Contains(scene))
            {
                Debug.LogError("Scene to unload is invalid");
                return null;
            }
            var op = new AsyncOperation();
            op.work = () => Unload(scene);
            pending.Add(op);
            return op;
        }

        static void Load(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (SceneData old in scenes.ToArray())
                    Unload(old);
                Lifecycle.DestroyScene(null, false);
            }
            var scene = new SceneData { name = sceneName, handle = ++nextHandle, loaded = true };
            scenes.Add(scene);
            if (mode == LoadSceneMode.Single || active == null) SetActive(scene);
        }

        static void Unload(SceneData scene)
        {
            if (!scenes.Contains(scene)) return;
            Lifecycle.DestroyScene(scene, true);
            scenes.Remove(scene);
            scene.loaded = false;
            if (active == scene) SetActive(scenes.Count > 0 ? scenes[0] : null);
        }

        internal static void ProcessPendingOperations()
        {
            foreach (AsyncOperation op in pending.ToArray())
            {
                if (op.TryComplete()) pending.Remove(op);
            }
        }

        internal static void Reset()
        {
            scenes.Clear();
            pending.Clear();
            active = null;
        }
    }
}
