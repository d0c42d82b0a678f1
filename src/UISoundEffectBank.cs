/*
 * Plays UI sounds from animation events. A string key selects a list of clips, and one clip from
 * that list plays at a random pitch on the shared UI audio source.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UISoundEffectBank : MonoBehaviour
{
    [Serializable]
    public class AudioClipWithParams
    {
        public float _pitchRangeMin;
        public float _pitchRangeMax;
        public AudioClip _audioClip;
    }

    [Serializable]
    public class AudioClipList
    {
        public List<AudioClipWithParams> _audioClips = new List<AudioClipWithParams>();

        public void PlayRandom()
        {
            // Integer Random.Range excludes its maximum, so any index from 0 to Count-1 can be
            // picked; an empty list makes the indexer throw.
            AudioClipWithParams audioClipWithParams = _audioClips[UnityEngine.Random.Range(0, _audioClips.Count)];
            // Float Random.Range includes both ends. The pitch stays set on the shared source
            // after the shot plays.
            AudioManagerBehaviour.Instance.UISoundEffectBankAudioSource.pitch = UnityEngine.Random.Range(audioClipWithParams._pitchRangeMin, audioClipWithParams._pitchRangeMax);
            AudioManagerBehaviour.Instance.UISoundEffectBankAudioSource.PlayOneShot(audioClipWithParams._audioClip);
        }
    }

    [Serializable]
    public class AudioClipListDictionary : SerializableDictionary<string, AudioClipList>
    {
    }

	public AudioClipListDictionary _audioClipDictionary;

	void Awake()
	{
	}

	public void AnimEvent_PlaySFX(string bankKey)
	{
		AudioClipList audioClipList;
		// Keys missing from the dictionary are ignored and nothing plays.
		if (!_audioClipDictionary.dictionary.TryGetValue(bankKey, out audioClipList))
			return;

        audioClipList.PlayRandom();
	}
}
