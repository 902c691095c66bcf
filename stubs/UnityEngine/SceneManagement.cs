// Stand-in for the Unity engine: scenes (each built by the code registered with EngineHost.RegisterScene).
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal string sceneName;

        public string name { get { return sceneName; } }
    }

    public class SceneManager
    {
        public static Scene GetActiveScene() { return new Scene { sceneName = EngineHost.activeScene }; }

        public static void LoadScene(string sceneName) { EngineHost.pendingScene = sceneName; }
    }
}
