// Stand-in for the Unity Remote Settings service: a plain holder of the values set on it (nothing is fetched).
using UnityEngine;

namespace AnalyticsClient
{
    public class UnityRemoteSettingsBehaviour : MonoBehaviour
    {
        public static UnityRemoteSettingsBehaviour Instance;

        public bool EpisodeEndAds_Value;

        private void Awake()
        {
            Instance = this;
        }
    }
}
