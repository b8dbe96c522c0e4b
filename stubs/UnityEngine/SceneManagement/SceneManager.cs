// Stand-in for Unity's UnityEngine.SceneManagement: working replacement (scenes are not written: loading one gives an empty scene of that name), written for this headless build.

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static Scene active = new Scene { name = "OutGameScene" };
        internal static void Reset() { active = new Scene { name = "OutGameScene" }; }

        public static Scene GetActiveScene() { return active; }

        // Single mode destroys every root object not kept by DontDestroyOnLoad (at the end of the frame, as Destroy does).
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (mode == LoadSceneMode.Additive) return;
            foreach (var go in GameObject.all.ToArray())
                if (go.transform.parent == null && !go.dontDestroyOnLoad) Object.Destroy(go);
            active = new Scene { name = sceneName };
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            LoadScene(sceneName, mode);
            return new AsyncOperation();
        }
    }
}
