/*
 * Asset holding final-kill audio and timing: music pairs for bonus kills and a table of
 * FinalKillInfo entries picked by a step count. GetRandomBonusKillMusic picks one music pair
 * uniformly, and GetFinalKillForStepCount walks the table to choose timing and animation settings.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Config
{
    [CreateAssetMenu(fileName = "Final Kill Config", menuName = "Game Config/Final Kill Config", order = 200)]
    public class FinalKillConfig : ScriptableObject
    {
        public AudioClip _murderMarathonMusic;
        public List<BonusKillMusic> _bonusKillMusic = new List<BonusKillMusic>();
        public List<FinalKillInfo> _finalKillInfo = new List<FinalKillInfo>();
        public string _animTrigger_FinalKillRage = "DoFinalKillRage";
        public float _musicFadeTime = 0.25f;

        public BonusKillMusic GetRandomBonusKillMusic()
        {
            // The integer overload of Random.Range excludes the upper bound, so index stays in
            // 0..Count-1; an empty list gives 0 and the indexer then throws.
            int index = Random.Range( 0, _bonusKillMusic.Count );
            return _bonusKillMusic[index];
        }

        public FinalKillInfo GetFinalKillForStepCount( int steps )
        {
            // Starting value, returned as is when steps is larger than the first entry's
            // _stepCount; an empty table throws here.
            FinalKillInfo killInfo = _finalKillInfo[ 0 ];

            for( int i = 0; i < _finalKillInfo.Count; i++ )
            {
                // Keeps the last entry whose _stepCount is at least steps and stops at the first
                // miss: with 30, 20, 10 and steps 15, the 20 entry is returned, and steps 5 ends
                // the loop on 10.
                if( steps <= _finalKillInfo[i]._stepCount )
                {
                    killInfo = _finalKillInfo[i];
                }
                else
                {
                    return killInfo;
                }
            }

            return killInfo;
        }

        [System.Serializable]
        public class BonusKillMusic
        {
            public AudioClip _ongoing;
            public AudioClip _finale;
        }


        [System.Serializable]
        public class FinalKillInfo
        {
            public int _stepCount;

            public float _timeScale;

            public string _animParam_DoSlideToFinalKill;
            public string _animParam_DoFinalKill;

            public float _secondsToFadeToBlack;

            public float _secondsForCameraZoom;

            public float _secondsToBlackAndWhite;

            public float _percentToTriggerTimeScale;
            public float _percentToTriggerSlideToFinalKillAnimation;
            public float _percentToTriggerFinalKillAnimation;
            public float _percentToTriggerFadeToBlack;
            public float _percentToTriggerBlackAndWhite;
            public float _percentToTriggerCameraZoom;
            public float _cameraZoomDistanceToTarget;
        }
    }
}
