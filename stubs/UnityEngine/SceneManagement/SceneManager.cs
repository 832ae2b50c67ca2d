// Stand-in for Unity's UnityEngine.SceneManagement: headless. A scene is a builder registered by the start with
// UnityEngine.Headless.Engine.RegisterScene; loading runs on the next frame (LoadSceneAsync completes on a later
// frame), destroys the roots not kept with DontDestroyOnLoad unless additive, runs the builder and raises sceneLoaded.
using System;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.Headless;

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Hands scene loads and unloads to the queue in UnityEngine.Headless.Engine. A Scene is only a
    /// handle, so equality and hashing use it, and name looks up the record, giving null once the
    /// record is gone. A scene name that is not loaded becomes handle 0. Raise logs any exception
    /// that a sceneLoaded or activeSceneChanged handler throws instead of passing it on.
    /// </summary>
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene : IEquatable<Scene>
    {
        internal readonly int handle;

        internal Scene(int handle)
        {
            this.handle = handle;
        }

        public string name
        {
            get { return Engine.FindScene(handle)?.Name; }
        }

        public static bool operator ==(Scene a, Scene b) { return a.handle == b.handle; }
        public static bool operator !=(Scene a, Scene b) { return a.handle != b.handle; }

        public bool Equals(Scene other)
        {
            return handle == other.handle;
        }

        public override bool Equals(object other)
        {
            return other is Scene s && s.handle == handle;
        }

        public override int GetHashCode()
        {
            return handle;
        }
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        internal static void RaiseSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            Raise(() => sceneLoaded?.Invoke(scene, mode));
        }

        internal static void RaiseActiveSceneChanged(Scene previous, Scene next)
        {
            Raise(() => activeSceneChanged?.Invoke(previous, next));
        }

        private static void Raise(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        public static Scene GetActiveScene()
        {
            return Engine.ActiveScene;
        }

        private static Scene GetSceneByName(string name)
        {
            Engine.SceneRecord record = Engine.LoadedScenes.FirstOrDefault(s => s.Name == name);
            return new Scene(record == null ? 0 : record.Handle);
        }

        public static void LoadScene(string sceneName)
        {
            LoadScene(sceneName, LoadSceneMode.Single);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            Engine.QueueSceneLoad(sceneName, mode, false);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return LoadSceneAsync(sceneName, LoadSceneMode.Single);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            return Engine.QueueSceneLoad(sceneName, mode, true);
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            return UnloadSceneAsync(GetSceneByName(sceneName));
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            return Engine.QueueSceneUnload(scene.handle);
        }
    }
}
