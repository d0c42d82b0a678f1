/*
 * Previews a weapon's kill animation in the UI. Setup mutes the voice mixer group of the gender
 * the victim does not have. It then removes the previous preview and any running cinematic.
 * Finally it either builds the animation prefab under _animationRoot and drives it through
 * BonusKillCinematic, or passes it to CinematicManager. The victim design comes from the last
 * played episode, or else from the first episode of the first series.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameState.Weapons;
using GameState;
using Config;
using GameState.UIModels;
using TMPro;
public class UIWeaponAnimationHelper : MonoBehaviour
{
	public List<GameObject> _bonusKillAnimations;
	public List<GameObject> _killSceneAnimations;
	public GameObject _animationRoot;
	private GameObject _cinematicInstance;
	public BonusKillCinematic _bonusKillCinematic;

	public Mode _mode; 
	public enum Mode{
		BonusKill,
		KillScene
	}
	/// <summary>
	/// With no last played episode, this reads Series[0].Episodes[0], so both lists must be
	/// non-empty at that point.
	/// </summary>
	string GetEpisodeID(){
		return GameStateBehaviour.Instance.UIGameModel.LastPlayedEpisode != null ? GameStateBehaviour.Instance.UIGameModel.LastPlayedEpisode.ID : GameStateBehaviour.Instance.UIGameModel.Series[0].Episodes[0].ID;
	}
	public void Setup(WeaponUIModel weapon,GameObject animation)
	{
		Victims.VictimDesign victimDesign = GameStateBehaviour.Instance.GetVictimDesign(GetEpisodeID(), null);
		if(victimDesign != null){
			// The matching gender's group gets 0 dB and the other gets -80 dB, the AudioMixer
			// floor. For a Female victim: male = -80, female = 0.
			var male = victimDesign.Gender == Gender.Male ? 0 : -80; 
			var female = victimDesign.Gender == Gender.Female ? 0 : -80;
			if(AudioManagerBehaviour.Instance){
				AudioManagerBehaviour.Instance.Mixer.SetFloat("maleVolume", male); 
				AudioManagerBehaviour.Instance.Mixer.SetFloat("femaleVolume", female);
			}
		}

		// Detaching first takes the old instance out of _animationRoot at once, because Destroy
		// only takes effect at the end of the frame.
		if (_cinematicInstance != null) 
		{
			_cinematicInstance.transform.SetParent (null);
			GameObject.Destroy (_cinematicInstance);
			_cinematicInstance = null;
		}

		// This runs in both modes, so a KillScene cinematic does not outlive a switch to
		// BonusKill.
		CinematicManager._instance.CleanupCinematic ();

		if(_mode == Mode.BonusKill){
			_cinematicInstance = Instantiate(animation);
			_cinematicInstance.transform.SetParent (_animationRoot.transform);
			_cinematicInstance.transform.localPosition = Vector3.zero;
			_cinematicInstance.transform.localRotation = Quaternion.identity;
			// The prefab must carry BonusKillCinematic; victimDesign may be null here and is
			// passed on as it is.
			_bonusKillCinematic = _cinematicInstance.GetComponent<BonusKillCinematic> ();
			_bonusKillCinematic.Initialize(victimDesign, weapon);
			_bonusKillCinematic.PlayIdle();

		}else{
			CinematicManager._instance.PlayCinematic(animation,null, victimDesign, weapon, false);

		}

	}

	public void Update()
	{

	}
}
