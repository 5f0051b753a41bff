// Stand-in for the Unity engine (SceneManager, Scene, LoadSceneMode, AsyncOperation): not Unity's code; written from the game's callers.
using UnityEngine.Events;

namespace UnityEngine {
    public class AsyncOperation : YieldInstruction {
        internal string _scene;
        internal bool _sync;
        internal float _progress;
        internal bool _isDone;
        internal int _createdFrame;

        internal AsyncOperation() { }

        public float progress => _progress;

        public bool isDone => _isDone;

        public bool allowSceneActivation { get; set; } = true;

        internal void Finish() {
            _progress = 1f;
            _isDone = true;
        }
    }
}

namespace UnityEngine.SceneManagement {
    public enum LoadSceneMode {
        Single = 0,
        Additive = 1
    }

    public struct Scene {
        internal readonly int _handle;
        readonly string _name;

        internal Scene(string name, int handle) {
            _name = name;
            _handle = handle;
        }

        public string name => _name;

        public GameObject[] GetRootGameObjects() => Engine.RootsOf(_handle);
    }

    public static class SceneManager {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => Engine.activeScene;

        public static void LoadScene(string sceneName) {
            if (!Engine.HasScene(sceneName)) {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded: no builder registered with Engine.RegisterScene.");
                return;
            }
            Engine.RequestLoad(new AsyncOperation { _scene = sceneName, _sync = true });
        }

        public static AsyncOperation LoadSceneAsync(string sceneName) {
            if (!Engine.HasScene(sceneName)) {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded: no builder registered with Engine.RegisterScene.");
                return null;
            }
            var op = new AsyncOperation { _scene = sceneName };
            Engine.RequestLoad(op);
            return op;
        }

        internal static void RaiseSceneLoaded(Scene scene, LoadSceneMode mode) => sceneLoaded?.Invoke(scene, mode);

        internal static void ResetState() => sceneLoaded = null;
    }
}
