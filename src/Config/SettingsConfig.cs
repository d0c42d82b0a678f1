/*
 * Asset holding one set of player settings; both volumes default to full at 1.0 and every flag
 * starts false.
 */
using UnityEngine;

namespace Config
{
    [CreateAssetMenu(fileName="New Settings", menuName="Game Config/Settings Config", order = 2)]
    public class SettingsConfig : ScriptableObject
    {
        public float MusicVolume = 1.0f;
        public float SFXVolume = 1.0f;
        public bool VSyncOn;
        public string Language;
        public bool SubtitlesOn;
        public bool ShadowsOn;
        public bool ColorFiltersOn;
        public bool GoreOn;
    }
}
