using UnityEngine.SceneManagement;

namespace GameState.Mocks
{
    public class MockLevelRunnerBehaviour : MockLevelRunnerBase
    {
        protected override void SetLevel()
        {
        }

        protected override void StartPlay()
        {
            // Additive mode keeps the calling scene loaded, so Leave can drop MainScene alone by
            // the same name.
            SceneManager.LoadScene("MainScene", LoadSceneMode.Additive);
        }

        protected override void WinLevel()
        {
            UIManager._instance._bonusScreen.Show();
        }

        protected override void Fail(MapBehaviour.DeathType deathType)
        {
            UIManager._instance._bonusScreen.Show();
        }

        protected override void Leave()
        {
            SceneManager.UnloadSceneAsync("MainScene");
            // Runs right after the asynchronous unload is requested, without waiting for it to
            // finish.
            UIManager._instance.ReturnToFrontend();
        }
    }
}
