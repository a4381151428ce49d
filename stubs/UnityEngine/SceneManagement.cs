// Stand-in for Unity's UnityEngine.SceneManagement: scene loading by build index (0 the main game, 1 the boss arena), done at the end of the frame through Engine.SceneBuilder.
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single }

    public struct Scene
    {
        readonly int index;
        public Scene(int index) { this.index = index; }
        public int buildIndex => index;
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene(Engine.sceneIndex);
        public static AsyncOperation LoadSceneAsync(int index) => Engine.RequestScene(index);
        public static AsyncOperation LoadSceneAsync(int index, LoadSceneMode mode) => Engine.RequestScene(index);
    }
}
