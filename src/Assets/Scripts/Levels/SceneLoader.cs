using UnityEngine.SceneManagement;

namespace Assets.Scripts.Levels
{
    /// <summary>
    /// Loads level scenes beside the scenes already open.
    /// </summary>
    public static class SceneLoader
    {
        public static void LoadScene(string sceneName)
        {
            SceneManager.LoadScene(sceneName, LoadSceneMode.Additive);
        }

        /// <summary>
        /// Does nothing when the scene is not loaded.
        /// </summary>
        public static void UnloadScene(string sceneName)
        {
            for (int i = 0; i < SceneManager.sceneCount; i++)
            {
                if (SceneManager.GetSceneAt(i).name == sceneName)
                {
                    SceneManager.UnloadSceneAsync(sceneName);
                    return;
                }
            }
        }
    }
}
