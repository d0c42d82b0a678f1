/*
 * Shows boot progress while BootScene loads additively, starting when this component wakes. The
 * bar shows the average of the scene load's progress and the UI workflow progress reported through
 * UpdateProgressLoadingUIWorkflow. It fills only when both reach 1, and FinishedLoading turns true
 * at that point.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;



namespace GameState
{
    public class LoadingScreenBehaviour : MonoBehaviour
    {
        public static LoadingScreenBehaviour Instance;
        public Image ProgressBar;
        private float _uiWorkflowProgress;

        public void UpdateProgressLoadingUIWorkflow(float progress)
        {
            if (progress < 0 || progress > 1)
            {
                throw new System.Exception("Progress must be a value between 0 and 1");
            }

            _uiWorkflowProgress = progress;
        }

        public bool FinishedLoading { get; private set; }

        private IEnumerator LoadBootSceneCoroutine()
        {
            var op = SceneManager.LoadSceneAsync("BootScene", LoadSceneMode.Additive);            
            float lastFillAmount = 0.0f;
            while (lastFillAmount < 1.0f)
            {
                // For example, a load progress of 0.9 and a workflow progress of 0.5 give 0.7;
                // smaller values are ignored, so the bar only moves forward.
                float currentFillAmount = (op.progress + _uiWorkflowProgress) / 2;
                
                if (currentFillAmount > lastFillAmount)
                {                    
                    lastFillAmount = currentFillAmount;
                    ProgressBar.fillAmount = currentFillAmount;                    
                }
                yield return null;
            }
            FinishedLoading = true;
        }

        private void Awake()
        {
            Instance = this;
            StartCoroutine(LoadBootSceneCoroutine());            
        }
    }
}
