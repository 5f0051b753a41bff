// Stand-in for the Unity engine (SceneManager, Scene, LoadSceneMode): not Unity's code; written from the game's callers.
using UnityEngine.Events;

namespace UnityEngine.SceneManagement;

public enum LoadSceneMode { Single = 0 }

public struct Scene {
    internal readonly int _handle;

    internal Scene(string name, int handle) {
        this.name = name;
        _handle = handle;
    }

    public string name { get; }
}

// Loads the scenes registered with Engine.RegisterScene: at the end of the current frame (at once outside a frame)
// the old scene's roots are destroyed, except DontDestroyOnLoad ones, the builder runs, then sceneLoaded is raised.
public static class SceneManager {
    public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

    public static Scene GetActiveScene() => Engine.activeScene;
    public static void LoadScene(string sceneName) => Load(sceneName, true);
    public static AsyncOperation LoadSceneAsync(string sceneName) => Load(sceneName, false);

    static AsyncOperation Load(string name, bool sync) {
        if (!Engine.HasScene(name)) return null;
        var op = new AsyncOperation { _scene = name, _sync = sync };
        Engine.RequestLoad(op);
        return op;
    }

    internal static void RaiseSceneLoaded(Scene scene) => sceneLoaded?.Invoke(scene, LoadSceneMode.Single);
    internal static void ResetState() => sceneLoaded = null;
}
