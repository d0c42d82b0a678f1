/*
 * Runs a full-screen timing minigame over a spawned kill cinematic, in one of two modes: a single
 * bonus kill, or a round-based streak mode that repeats until enough misses pile up. Update
 * dispatches on the current State, and SetState runs the old state's exit handler before the new
 * state's enter handler. Each round spawns a cinematic, bounces a slider until a tap, and then
 * judges a hit or a miss. A bonus kill always moves on to the bloodlust meter fill. The streak
 * mode loops through a blood transition into the next round, then shows the hit count before
 * filling the meter. After the fill, a pending loot drop leads to the reward reveal; otherwise the
 * flow goes to an extra-currency message, dismissal or the end of the streak mode, and the UI
 * manager then takes control back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Config;
using GameState;
using GameState.UIModels;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;
using UnityEngine.Playables;
using UnityEngine.Assertions;
using VacuumShaders.TextureAdjustments;
using TMPro;

public class UIBonusKillScreen : UIScreen 
{
	/// <summary>
	/// Serializable so entries can be edited as a list in the inspector; each entry pairs a score
	/// threshold with a localized judgement and a sound, chosen by FindKillScoreJudgementLocIndex.
	/// </summary>
	[System.Serializable]
	public class MurderMarathonScoreLocId
	{
		public string _locId;
		/// <summary>
		/// Inclusive upper bound: a hit count at or below this value selects this entry, unless an
		/// earlier entry already matched.
		/// </summary>
		public int _score;
		public AudioClip _sound;
	}

	/// <summary>
	/// Chooses the branch taken in HandleHitAndMiss, the meter-fill updates and
	/// UpdateState_RewardReveal; SetMode sets it together with the counters.
	/// </summary>
	public enum Mode
	{
		NotSet = 0,
		BonusKill = 1,
		MurderMarathon = 2,
	}

	/// <summary>
	/// Idle has no handlers in SetState or Update, so the screen stays inert while in Idle.
	/// </summary>
	public enum State
	{
		Idle = 0,
		SliderTap = 1,
		HandleHit = 2,
		MurderMarathonHitBloodTransition = 3,
		HandleMiss = 4,
		MurderMarathonKillCount = 5,
		FillBloodLust = 6,
		ShowAdChoice = 7,
		ShowAd = 8,
		AdsDisabledGiveExtraCurrensy = 9,
		FillDoubleBloodLust = 10,
		RewardReveal = 11,
		Dismiss = 12,
		Complete = 13,
		EndMurderMarathon = 14,
	}

	public GameObject _cinematicRoot;
	public UITweenVector3 _sliderTweenSettings;
	public UIBonusSlider _uiBonusSlider;
	public UIBloodLustMeter _bloodLustMeter;

	public GameObject _panel_MurderMarathonComplete;
	public TextMeshProUGUI _murderMarathonKillCountValue;
	public TextMeshProUGUI _murderMarathonKillCountJudgement;
	public float _doubleBloodLustChance;

	public Animator _animator;
	public string _animTrigger_ShowSlider;
	public string _animTrigger_ShowHit;
	public string _animTrigger_ShowMiss;
	public string _animTrigger_ShowBloodLust;
	public string _animTrigger_ShowBloodLust_NoFadeIn;
	public string _animTrigger_ShowRewardReveal;
	public string _animTrigger_ShowDismiss;
	public string _animTrigger_ShowComplete;
	public string _animTrigger_MurderMarathonKillCount;
	/// <summary>
	/// Passed to FadeBlackToUI on enable; slider taps are ignored until that fade reports
	/// completion.
	/// </summary>
	public float _fadeFromBlackTime = 1.0f;

	public string _motherMessageBloodLustLocId;
	public string _motherMessageBloodLustResponseConfirmLocId;
	public string _motherMessageBloodLustResponseCancelLocId;
	public string _motherMessageGiveExtraBloodLustLocId;
	public string _motherMessageGiveExtraBloodLustResponseConfirmLocId;

	public UIMotherMessagePopup.Emote _motherMessageBloodLustEmote;
	public UIMotherMessagePopup.Emote _motherMessageResponseConfirmEmote;
	public UIMotherMessagePopup.Emote _motherMessageResponseCancelEmote;
	public float _delayAfterMotherMessageDismissed;
	public float _delayAfterBloodLustFilled;
	public Texture _colorSettingsNormal;
	public float _colorSettingsBlendTime;

	/// <summary>
	/// Compared against the current state of animator layer 0 in IsAnimationIdle, so it must match
	/// the animator's state name exactly.
	/// </summary>
	public string _animState_Idle = "Idle";

	/// <summary>
	/// Latches the first tap of a round, so the slider is judged only once per round.
	/// </summary>
	bool _tapPressed;
	BonusKillCinematic _bonusKillCinematic;

	/// <summary>
	/// Counts down with unscaled time once the message popup has been dismissed; the ShowAdChoice
	/// update waits for it to reach zero.
	/// </summary>
	float _delayLeftAfterMotherMessageDismissed = 0.0f;
	bool _motherMessageDismissed = false;
	State _stateAfterMotherMessageDismissed = State.Idle;

	/// <summary>
	/// Meter delta, computed as normalized-after minus normalized-before; it is applied only when
	/// OnAddValueNowCallback fires.
	/// </summary>
	float _bloodToAdd = 0.0f; 
	float _delayLeftAfterBloodLustFilled;
	/// <summary>
	/// Set by InitFillBloodLust and cleared by OnAddValueNowCallback; UpdateFillBloodLust does
	/// nothing while it is set.
	/// </summary>
	bool _fillBloodLustWaitingForAddValueNowCallback = false;
	State _state = State.Idle;

	Victims.VictimDesign _victimDesign = null;

	/// <summary>
	/// Hits and misses are only ever incremented here and reset in SetMode, so they are totals for
	/// the whole mode run, not consecutive runs.
	/// </summary>
	int _hitStreak;
	int _missStreak;
	/// <summary>
	/// Multiplies the slider bounce speed argument; it starts at 1 and grows per round in the
	/// streak mode.
	/// </summary>
	float _difficultyModifier = 1.0f;
	Mode _mode = Mode.NotSet;

	/// <summary>
	/// Compared against the total miss count. With the value 2, the second miss ends the run even
	/// if hits came in between.
	/// </summary>
	public int _murderMarathonMissesToEndMode = 2;

	bool _murderMarathonHitBloodTransitionBloodTransitionTrigger =false;

	/// <summary>
	/// When true, the next slider round starts with difficulty 1.0, and the difficulty is not
	/// scaled on that transition.
	/// </summary>
	bool _oneEasyHit = false;
	
	public List<MurderMarathonScoreLocId> _murderMarathonScoreLocIds = new List<MurderMarathonScoreLocId>();

	GameObject _cinematicPrefab = null;

	float _dismissSecondsLeftToAutoComplete;
	public float _dismissSecondsToAutoComplete;

	bool _fadeBlackToUIComplete;

	Config.FinalKillConfig.BonusKillMusic _bonusKillMusic;
	WeaponUIModel _weapon;
	/// <summary>
	/// Chosen on entering FillBloodLust, and used by the bonus-kill fill when no loot is pending.
	/// </summary>
	State _fillBloodLustNextStateIfNoLoot;

	/// <summary>
	/// Pairs a weapon with how often it has been picked, so the candidates can be sorted by usage.
	/// </summary>
	public class RandomWeaonUsageCount
	{
		public int  _count;
		public WeaponUIModel _weapon;
		public RandomWeaonUsageCount(int count, WeaponUIModel weapon)
		{
			_count = count;
			_weapon = weapon;
		}

	}

	/// <summary>
	/// Pick counts per weapon for random streak-mode choices; SetMode does not clear it, so counts
	/// carry across runs for this component's lifetime.
	/// </summary>
	Dictionary<WeaponUIModel, int> _randomWeaponUsageLookup = new Dictionary<WeaponUIModel, int>();

	/// <summary>
	/// Ascending order, so the least-used weapon comes first.
	/// </summary>
	static int SortByCount(RandomWeaonUsageCount  left, RandomWeaonUsageCount  right)
	{
		return left._count.CompareTo(right._count);
	}

	/// <summary>
	/// Gathers weapons with Quantity above zero, sorts them by pick count, keeps only those tied at
	/// the lowest count, picks one of those at random and records the pick. Example: counts A=1,
	/// B=0, C=0 give B or C, and the chosen one becomes 1.
	/// </summary>
	WeaponUIModel GetLeastUsedRandomWeapon()
	{
		List<RandomWeaonUsageCount> weapons = new List<RandomWeaonUsageCount>();
		foreach (WeaponUIModel weapon in GameStateBehaviour.Instance.UIGameModel.Weapons)
		{
			if (weapon.Quantity > 0)
			{
				int weaponUsage = 0;
				// Weapons never picked are missing from the lookup, and TryGetValue leaves the
				// count at 0 for them.
				_randomWeaponUsageLookup.TryGetValue(weapon, out weaponUsage);
				weapons.Add(new RandomWeaonUsageCount(weaponUsage, weapon));
			}
		}

		weapons.Sort(SortByCount);

		List<RandomWeaonUsageCount> leastUsedOnly = new List<RandomWeaonUsageCount>();
		foreach (RandomWeaonUsageCount usage in weapons)
		{
			// After the sort, weapons[0] holds the minimum, so this keeps exactly the entries tied
			// with it.
			if (usage._count <= weapons[0]._count)
			{
				leastUsedOnly.Add(usage);
			}
		}

		// The integer Random.Range excludes its upper bound, so every index in the list can be
		// chosen and none falls outside it.
		RandomWeaonUsageCount chosen = leastUsedOnly[Random.Range(0, leastUsedOnly.Count)];

		_randomWeaponUsageLookup[chosen._weapon] = chosen._count + 1;

		return chosen._weapon;
	}

	/// <summary>
	/// Picks a weapon and cinematic prefab by mode and gore setting, removes any previous
	/// cinematic, then instantiates the new one under the cinematic root. With gore off, both modes
	/// use the unarmed weapon.
	/// </summary>
	void SpawnCinematic()
	{
		if (_mode == Mode.MurderMarathon)
		{
			// The streak mode re-reads the victim design from the episode every round.
			_victimDesign = GameStateBehaviour.Instance.GetVictimDesign(GetEpisodeID());

			GameUIModel model = GameStateBehaviour.Instance.UIGameModel;
			if (GameStateBehaviour.Instance.Settings.GoreOn.Value == true)
			{
				WeaponUIModel chosen = GetLeastUsedRandomWeapon();

				// Logs when a picked weapon lacks animations; the unarmed weapon is excluded from
				// the log, because for it the fallback is expected.
				if (chosen.BonusKillAnimations.Length == 0 && chosen != GameStateBehaviour.Instance.UIGameModel.UnarmedWeapon)
				{
					Debug.LogError("Error: randomly chose weapon: [" + LocalizationManager.Instance.Translate(chosen.Name_BabelID) + "] but it had no animations!!! so we're using an unarmed anim...");
				}

				_cinematicPrefab = 
					chosen.BonusKillAnimations.Length > 0 
					? GameStateBehaviour.Instance.UIGameModel.GetRandomBonusKillCinematicForWeapon(chosen) 
					: GameStateBehaviour.Instance.UIGameModel.GetRandomBonusKillCinematic();

				// Keeps the weapon passed to the cinematic consistent with the prefab: it becomes
				// the unarmed weapon whenever the generic cinematic was used.
				_weapon = chosen.BonusKillAnimations.Length > 0 ? chosen : GameStateBehaviour.Instance.UIGameModel.UnarmedWeapon;
			}
			else
			{
				_weapon = GameStateBehaviour.Instance.UIGameModel.UnarmedWeapon;
				_cinematicPrefab = GameStateBehaviour.Instance.UIGameModel.GetRandomBonusKillCinematic();
			}
		}
		else
		{
			if (GameStateBehaviour.Instance.Settings.GoreOn.Value == true)
			{
				_weapon = GameStateBehaviour.Instance.UIGameModel.CurrentWeapon;
				_cinematicPrefab = GameStateBehaviour.Instance.UIGameModel.GetRandomBonusKillCinematicForCurrentWeapon();
			}
			else
			{
				_weapon = GameStateBehaviour.Instance.UIGameModel.UnarmedWeapon;
				_cinematicPrefab = GameStateBehaviour.Instance.UIGameModel.GetRandomBonusKillCinematic();
			}
		}

		// Destroys the old instance before spawning, so at most one cinematic sits under the root.
		CleanUpCinematic();

		// With no prefab, _bonusKillCinematic stays null after cleanup, and every later playback
		// call is skipped by its null check.
		if (_cinematicPrefab == null)
		{
			return;
		}

		GameObject cinematicGo = GameObject.Instantiate(_cinematicPrefab);
		cinematicGo.transform.SetParent(_cinematicRoot.transform);
		cinematicGo.transform.localPosition = Vector3.zero;
		cinematicGo.transform.localRotation = Quaternion.identity;

		_bonusKillCinematic = cinematicGo.GetComponent<BonusKillCinematic>();
		_bonusKillCinematic.Initialize(_victimDesign, _weapon);

		// With color filters off, this snaps straight to normal grading (blend time 0). With
		// filters on, the blend happens later, on a hit.
		if ((GameStateBehaviour.Instance.Settings.ColorFiltersOn.Value == false))
		{
			_bonusKillCinematic.BlendColorModeToNormal(_colorSettingsNormal, 0.0f);
		}
	}

	/// <summary>
	/// Reports whether a cinematic instance exists (from SpawnCinematic until CleanUpCinematic),
	/// not whether it is currently animating.
	/// </summary>
	public bool IsCutSceneRunning()
	{
		if (_bonusKillCinematic != null)
		{
			return true;
		}

		return false;
	}

	public override void Initialize()
	{
		base.Initialize();

		_state = State.Idle;
		_uiBonusSlider.Initialize();

		SetMode(Mode.NotSet);
	}

	/// <summary>
	/// Hides the meter, slider and cinematic root, starts the fade from black, and enters
	/// SliderTap, which spawns this round's cinematic.
	/// </summary>
	protected override void OnEnable()
	{
		base.OnEnable();

		_bloodLustMeter.gameObject.SetActive(false);
		
		_uiBonusSlider.gameObject.SetActive(false);
		_cinematicRoot.SetActive(false);

		_fadeBlackToUIComplete = false;
		UIManager._instance.FadeBlackToUI(_fadeFromBlackTime, OnFadeBlackToUIComplete);

		SetState(State.SliderTap);
	}

	protected override void OnDisable()
	{
		base.OnDisable();
	}

	/// <summary>
	/// SetMode and the victim design are set before Show, so the mode is already in place when the
	/// states read it.
	/// </summary>
	public void StartBonusKill(Victims.VictimDesign victimDesign)
	{
		SetMode(Mode.BonusKill);
		_victimDesign = victimDesign;
		// Falls back to the victim of the current episode when no design is given.
		if (GameStateBehaviour.Instance != null && _victimDesign == null)
		{
			_victimDesign = GameStateBehaviour.Instance.GetVictimDesign(GetEpisodeID());
		}
		Show();
	}
	public void StartMurderMarathon()
	{
		SetMode(Mode.MurderMarathon);
		Show();

		// start the music
		Config.FinalKillConfig config = StartGameBehaviour.Instance.GameConfig.FinalKillConfig;

		AudioManagerBehaviour.Instance.PlayFinalKillMusic(config._murderMarathonMusic, true);
		AudioManagerBehaviour.Instance.FadeInFinalKillMusic(config._musicFadeTime);
	}

	/// <summary>
	/// Used only by the bonus kill on entering FillBloodLust; a null value plays no finale music.
	/// </summary>
	public void SetBonusKillMusic(Config.FinalKillConfig.BonusKillMusic bonusKillMusic)
	{
		_bonusKillMusic = bonusKillMusic;
	}

	/// <summary>
	/// Per-frame dispatch to the handler of the current state; states with no case (Idle) do
	/// nothing.
	/// </summary>
	public void Update()
	{
        switch (_state)
        {
            case State.SliderTap: UpdateState_SliderTap(); break;
            case State.HandleHit: UpdateState_HandleHit(); break;
            case State.HandleMiss: UpdateState_HandleMiss(); break;
            case State.MurderMarathonHitBloodTransition: UpdateState_MurderMarathonHitBloodTransition(); break;
            case State.MurderMarathonKillCount: UpdateState_MurderMarathonKillCount(); break;
            case State.FillBloodLust: UpdateState_FillBloodLust(); break;
            case State.ShowAdChoice: UpdateState_ShowAdChoice(); break;
            case State.ShowAd: UpdateState_ShowAd(); break;
            case State.AdsDisabledGiveExtraCurrensy: UpdateState_AdsDisabledGiveExtraCurrensy(); break;
            case State.FillDoubleBloodLust: UpdateState_FillDoubleBloodLust(); break;
            case State.RewardReveal: UpdateState_RewardReveal(); break;
            case State.Dismiss: UpdateState_Dismiss(); break;
            case State.Complete: UpdateState_Complete(); break;
            case State.EndMurderMarathon: UpdateState_EndMurderMarathon(); break;
        }
	}

	/// <summary>
	/// Exits the old state first, then assigns and enters the new one; requesting the current state
	/// again still runs its exit and enter handlers.
	/// </summary>
	void SetState(State state)
	{
		switch (_state)
		{
		
			case State.SliderTap: OnExitState_SliderTap(); break;
			case State.HandleHit: OnExitState_HandleHit(); break;
			case State.HandleMiss: OnExitState_HandleMiss(); break;
			case State.MurderMarathonHitBloodTransition: OnExitState_MurderMarathonHitBloodTransition(); break;
			case State.MurderMarathonKillCount: OnExitState_MurderMarathonKillCount(); break;
			case State.FillBloodLust: OnExitState_FillBloodLust(); break;
			case State.ShowAdChoice: OnExitState_ShowAdChoice(); break;
			case State.ShowAd: OnExitState_ShowAd(); break;
			case State.AdsDisabledGiveExtraCurrensy: OnExitState_AdsDisabledGiveExtraCurrensy(); break;
			case State.FillDoubleBloodLust: OnExitState_FillDoubleBloodLust(); break;
			case State.RewardReveal: OnExitState_RewardReveal(); break;
			case State.Dismiss: OnExitState_Dismiss(); break;
			case State.Complete: OnExitState_Complete(); break;
			case State.EndMurderMarathon: OnExitState_EndMurderMarathon(); break;
        }

		// Assigned before the enter switch, so an enter handler that calls SetState itself (as
		// EndMurderMarathon does) exits the correct state, and its target remains current.
		_state = state;
		switch(_state)
		{
			case State.SliderTap: OnEnterState_SliderTap(); break;
			case State.HandleHit: OnEnterState_HandleHit(); break;
			case State.HandleMiss: OnEnterState_HandleMiss(); break;
			case State.MurderMarathonHitBloodTransition: OnEnterState_MurderMarathonHitBloodTransition(); break;
			case State.MurderMarathonKillCount: OnEnterState_MurderMarathonKillCount(); break;
			case State.FillBloodLust: OnEnterState_FillBloodLust(); break;
			case State.ShowAdChoice: OnEnterState_ShowAdChoice(); break;
			case State.ShowAd: OnEnterState_ShowAd(); break;
			case State.AdsDisabledGiveExtraCurrensy: OnEnterState_AdsDisabledGiveExtraCurrensy(); break;
			case State.FillDoubleBloodLust: OnEnterState_FillDoubleBloodLust(); break;
			case State.RewardReveal: OnEnterState_RewardReveal(); break;
			case State.Dismiss: OnEnterState_Dismiss(); break;
			case State.Complete: OnEnterState_Complete(); break;
			case State.EndMurderMarathon: OnEnterState_EndMurderMarathon(); break;
		}
	}

	/// <summary>
	/// Resets the counters, difficulty and easy-hit flag together; the weapon usage counts and the
	/// victim design are left untouched.
	/// </summary>
	void SetMode(Mode mode)
	{
		_mode = mode;
		_hitStreak = 0;
		_missStreak = 0;
		_difficultyModifier = 1.0f;
		_oneEasyHit = false;
	}

	/// <summary>
	/// Falls back to the first episode of the first series when no episode has been played.
	/// </summary>
	string GetEpisodeID()
	{
		return GameStateBehaviour.Instance.UIGameModel.LastPlayedEpisode != null ? GameStateBehaviour.Instance.UIGameModel.LastPlayedEpisode.ID : GameStateBehaviour.Instance.UIGameModel.Series[0].Episodes[0].ID;
	}

	void OnEnterState_SliderTap()
	{
		SpawnCinematic();

		_tapPressed = false;
		_animator.SetTrigger(_animTrigger_ShowSlider);
		// Example: with a per-round factor of 1.1, two normal transitions give 1.21, while an easy
		// round bounces at 1.0 and leaves the stored modifier unchanged.
		_uiBonusSlider.StartBounce(_oneEasyHit ? 1.0f : _difficultyModifier);

		if (_bonusKillCinematic)
		{
			_bonusKillCinematic.PlayIdle();
		}
	}

	/// <summary>
	/// Input is ignored while the screen is disabled or while the controller-disconnect or generic
	/// popup is showing.
	/// </summary>
	bool HasFocus()
	{
		if (IsEnabled() == false)
		{
			return false;
		}

		if (UIManager._instance._controllerDisconnectPopup.IsEnabled())
		{
			return false;
		}

		if (UIManager._instance._genericPopup.IsEnabled())
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Accepts either a touch through the UI manager or the Confirm input action.
	/// </summary>
	bool GetNextTouchDown()
	{
		if (!HasFocus()) { return false; }

		return UIManager._instance.GetNextTouchDown() || InputManager._instance.GetActionDown(InputManager.Action.Confirm);
	}

	void UpdateState_SliderTap()
	{
		if (_tapPressed == true)
		{
			return;
		}

		// Blocks taps until OnFadeBlackToUIComplete fires, so no tap can land during the fade-in.
		if (_fadeBlackToUIComplete == false)
		{
			return;
		}

		if (GetNextTouchDown())
		{
			BonusSlider_OnTapPressed();
        }
	}

	void OnFadeBlackToUIComplete()
	{
		_fadeBlackToUIComplete = true;
	}

	/// <summary>
	/// Stops the slider tween first, so IsSuccesful then judges the position where the handle
	/// stopped.
	/// </summary>
	void BonusSlider_OnTapPressed(bool forceFail=false)
	{
		_tapPressed = true;
		_uiBonusSlider.KillTween();

        var success = _uiBonusSlider.IsSuccesful();

        SetState(success ? State.HandleHit : State.HandleMiss);
    }

	void OnExitState_SliderTap()
	{
	}

	void OnEnterState_HandleHit()
	{
		_animator.SetTrigger(_animTrigger_ShowHit);
		if (_bonusKillCinematic)
		{
			_bonusKillCinematic.PlayHit();

			if (GameStateBehaviour.Instance.Settings.ColorFiltersOn.Value)
			{
				_bonusKillCinematic.BlendColorModeToNormal(_colorSettingsNormal, _colorSettingsBlendTime);
			}
		}

		// Incremented before the analytics call, so the reported value includes this hit.
		_hitStreak++;

		GameStateBehaviour.Instance.Analytics.MenuInteraction(PopupType.ToString(),
		AnalyticsClient.AnalyticsClientManager.MenuInteractionType.BonusGame_Hit, _hitStreak.ToString());

		// The design can still be null in a bonus kill when GameStateBehaviour had no instance at
		// start.
		if (_victimDesign != null)
		{	
			CheckIf3NamedVictimsAchievementTriggered(_victimDesign);
		}
	}

	/// <summary>
	/// Serves as the signal that a triggered animation has finished: layer 0 is not blending and is
	/// in the idle state.
	/// </summary>
	bool IsAnimationIdle()
	{
		return _animator.IsInTransition(0) == false && _animator.GetCurrentAnimatorStateInfo(0).IsName(_animState_Idle);
	}

	void UpdateState_HandleHit()
	{
		HandleHitAndMiss();
	}

	void OnExitState_HandleHit()
	{
	}

	void OnEnterState_HandleMiss()
	{
		_missStreak++;

		GameStateBehaviour.Instance.Analytics.MenuInteraction(PopupType.ToString(),
		AnalyticsClient.AnalyticsClientManager.MenuInteractionType.BonusGame_Miss, _missStreak.ToString());

		_animator.SetTrigger(_animTrigger_ShowMiss);
		if (_bonusKillCinematic)
		{
			_bonusKillCinematic.PlayMiss();
		}
	}

	void UpdateState_HandleMiss()
	{
		HandleHitAndMiss();
	}

	void OnExitState_HandleMiss()
	{
	}

	/// <summary>
	/// Waits for both the cinematic and the animator to settle. A bonus kill then fills the meter
	/// whether it hit or missed; the streak mode either ends or starts the next round.
	/// </summary>
	void HandleHitAndMiss()
	{
		if (_bonusKillCinematic && _bonusKillCinematic.IsPlaying())
		{
			return;
		}

		if (IsAnimationIdle() == false)
		{
			return;
		}

        if (_mode == Mode.BonusKill)
        {
            SetState(State.FillBloodLust);
        }
        else if (_mode == Mode.MurderMarathon)
        {
            // Example with a threshold of 2: the first miss still loops to the next round, and the
            // second miss shows the kill count.
            if (_missStreak >= _murderMarathonMissesToEndMode)
            {
                SetState(State.MurderMarathonKillCount); // report display hit streak
            }
            else
            {
                // skip the end, go to the start of the next round
                SetState(State.MurderMarathonHitBloodTransition);
            }
        }
	}

	void OnEnterState_MurderMarathonHitBloodTransition()
	{
		_murderMarathonHitBloodTransitionBloodTransitionTrigger = false;
		// The transition reports back through the callback below, and the update handler advances
		// only once the callback has set the flag.
		UIManager._instance.StartBloodTransitionCharacterSelectToLevelIntroNoText( OnEnterState_MurderMarathonHitBloodTransitionBloodTransitionTrigger );
	}

	void OnEnterState_MurderMarathonHitBloodTransitionBloodTransitionTrigger()
	{
		_murderMarathonHitBloodTransitionBloodTransitionTrigger = true;
	}

	void UpdateState_MurderMarathonHitBloodTransition()
	{
		if (_murderMarathonHitBloodTransitionBloodTransitionTrigger == false)
		{
			return;
		}

		SetState(State.SliderTap);
	}

	/// <summary>
	/// Runs before the next SliderTap enter, because SetState exits first; it decides the next
	/// round's easy hit and difficulty. The easy-hit roll starts only once enough hits are banked,
	/// and hits never decrease, so after that it is re-rolled every round.
	/// </summary>
	void OnExitState_MurderMarathonHitBloodTransition()
	{
		if (_hitStreak >= GameStateBehaviour.Instance.UIGameModel.MurderMarathonOneEashMinRoundsBeforeActive) 
		{
			float chance = Random.Range(0.0f, 1.0f);
			// The float Random.Range is inclusive at both ends; with a chance value of 0.25, about
			// a quarter of eligible rounds are easy.
			_oneEasyHit = chance <= GameStateBehaviour.Instance.UIGameModel.MurderMarathonOneEashHitChance;
		}
		if (!_oneEasyHit)
		{
			_difficultyModifier *= GameStateBehaviour.Instance.UIGameModel.MurderMarathonDifficultyModifier;
		}
    }

	/// <summary>
	/// Removes the cinematic, then shows the total hit count with the judgement text and sound of
	/// the same threshold entry.
	/// </summary>
	void OnEnterState_MurderMarathonKillCount()
	{
		CleanUpCinematic();

		_animator.SetTrigger(_animTrigger_MurderMarathonKillCount);
		_murderMarathonKillCountValue.text = _hitStreak.ToString();
		_murderMarathonKillCountJudgement.text = LocalizationManager.Instance.Translate(FindKillScoreJudgementLocID());

		AudioManagerBehaviour.Instance.PlayUiSound(_murderMarathonScoreLocIds[FindKillScoreJudgementLocIndex()]._sound);

		GameStateBehaviour.Instance.Analytics.MenuInteraction(PopupType.ToString(),
		AnalyticsClient.AnalyticsClientManager.MenuInteractionType.MurderMarathon_Streak, _hitStreak.ToString());
	}

	/// <summary>
	/// Waits for the kill-count animation to return to idle before the meter fill starts.
	/// </summary>
	void UpdateState_MurderMarathonKillCount()
	{
		if (IsAnimationIdle())
		{
			SetState(State.FillBloodLust);
		}
	}

	void OnExitState_MurderMarathonKillCount()
	{
		_bloodLustMeter.gameObject.SetActive(false);
		_panel_MurderMarathonComplete.SetActive(false);
	}

	/// <summary>
	/// Called from outside this class to release the fill wait; it starts the meter adding
	/// _bloodToAdd and passes whether a loot drop is pending.
	/// </summary>
	public void OnAddValueNowCallback()
	{
		_fillBloodLustWaitingForAddValueNowCallback = false;
		_bloodLustMeter.AddValue(_bloodToAdd, GameStateBehaviour.Instance.UIGameModel.IsLootDropPending);
	}
	
	/// <summary>
	/// A bonus kill may start finale music and reports the slider result to the game model; the
	/// streak mode reports its hit count. In both cases the meter starts at the old value and is
	/// given the difference to the new one.
	/// </summary>
	void OnEnterState_FillBloodLust() 
	{
		BloodlustFillUIModel bloodlustModel = null;
		if (_mode == Mode.BonusKill)
		{
			if (_bonusKillMusic != null)
			{
				AudioManagerBehaviour.Instance.PlayFinalKillMusic(_bonusKillMusic._finale, false, true);

				Config.FinalKillConfig config = GameStateBehaviour.Instance.FinalKillConfig;
				AudioManagerBehaviour.Instance.FadeInFinalKillMusic(config._musicFadeTime);
			}
			bloodlustModel = GameStateBehaviour.Instance.UIGameModel.FinishBonusKill(_uiBonusSlider.IsSuccesful());
		}
		else if (_mode == Mode.MurderMarathon)
		{
			bloodlustModel = GameStateBehaviour.Instance.UIGameModel.PlayedMurderMarathon(_hitStreak);
		}

		_bloodLustMeter._value = bloodlustModel.NormalizedBefore;
		_bloodLustMeter._level = bloodlustModel.BloodlustRankBefore;
		Debug.Log("Bloodlust rank before : " + bloodlustModel.BloodlustRankBefore);
		Debug.Log("Bloodlust rank after : " + bloodlustModel.BloodlustRankAfter);

		// Example: before 0.40 and after 0.65 give 0.25 to add.
		_bloodToAdd = bloodlustModel.NormalizedAfter -  bloodlustModel.NormalizedBefore;
		// Decided up front, and used only by the bonus-kill fill when no loot is pending.
		_fillBloodLustNextStateIfNoLoot = GameStateBehaviour.Instance.UIGameModel.ShouldGiveExtraCurrencyNow() ? State.AdsDisabledGiveExtraCurrensy : State.Dismiss;
		InitFillBloodLust(fadeIn:true);
	}

	void UpdateState_FillBloodLust() 
	{
		if (_mode == Mode.BonusKill)
		{
			UpdateFillBloodLust(State.RewardReveal, _fillBloodLustNextStateIfNoLoot);

		}
		else if (_mode == Mode.MurderMarathon)
		{
			UpdateFillBloodLust(State.RewardReveal, State.EndMurderMarathon);
		}
	}

	void OnExitState_FillBloodLust()
	{
	}

	/// <summary>
	/// Shared by the first fill and the extra fill: it removes the cinematic, resets the skip timer
	/// and the post-fill delay, and arms the wait for OnAddValueNowCallback.
	/// </summary>
	void InitFillBloodLust(bool fadeIn)
	{
		CleanUpCinematic();
		_fillBloodLust_TimeRemainingBeforeSkipable = _fillBloodLust_TimeToWaitBeforeSkipable;
		_animator.SetTrigger(fadeIn ? _animTrigger_ShowBloodLust : _animTrigger_ShowBloodLust_NoFadeIn);
		_bloodLustMeter.gameObject.SetActive(true);
		_delayLeftAfterBloodLustFilled = _delayAfterBloodLustFilled;
		_fillBloodLustWaitingForAddValueNowCallback = true;
	}

	public float _fillBloodLust_TimeToWaitBeforeSkipable = 0.5f;
	float _fillBloodLust_TimeRemainingBeforeSkipable;
	/// <summary>
	/// Gates run in order: wait for the callback, wait out the skip timer (0.5s by default), let a
	/// tap finish at once, otherwise wait for the full meter, an idle animator and the post-fill
	/// delay. Unscaled time keeps the timers running when Time.timeScale is 0.
	/// </summary>
	void UpdateFillBloodLust(State lootDropping, State noLootDropping)
	{		
		if (_fillBloodLustWaitingForAddValueNowCallback)
		{
			return;
		}
		_fillBloodLust_TimeRemainingBeforeSkipable -= Time.unscaledDeltaTime;

		if (_fillBloodLust_TimeRemainingBeforeSkipable > 0)
		{
			return;
		}
		// A tap after the skip timer finishes the fill even if the meter has not filled yet.
		if (GetNextTouchDown())
		{
			HandleFillBloodlustComplete(lootDropping, noLootDropping);
			return;
		}

        if (_bloodLustMeter.IsComplete() == false)
        {
			return;
        }

		if (IsAnimationIdle() == false)
		{
			return;
        }

        if (_delayLeftAfterBloodLustFilled > 0.0f)
        {
            _delayLeftAfterBloodLustFilled -= Time.unscaledDeltaTime;
            return;
        }

		HandleFillBloodlustComplete(lootDropping, noLootDropping);
	}

	/// <summary>
	/// With loot pending, the meter is hidden and the loot state follows. Otherwise the meter stays
	/// visible, so the extra fill can reuse it; Dismiss exit or EndMurderMarathon hides it later.
	/// </summary>
	void HandleFillBloodlustComplete(State lootDropping, State noLootDropping)
	{
		if (GameStateBehaviour.Instance.UIGameModel.IsLootDropPending)
		{
			_bloodLustMeter.gameObject.SetActive(false);
			SetState(lootDropping);
		}
		else
		{
			SetState(noLootDropping);
		}
	}

	/// <summary>
	/// Queues a message with confirm and cancel responses; the dismiss callback records the choice,
	/// and the update handler applies it after the delay.
	/// </summary>
	void OnEnterState_ShowAdChoice()
	{
		_motherMessageDismissed = false;
		UIManager._instance._motherMessagePopup.QueueMessage(
			_motherMessageBloodLustLocId,
			_motherMessageBloodLustEmote,
			_motherMessageBloodLustResponseConfirmLocId,
			_motherMessageResponseConfirmEmote,
			_motherMessageBloodLustResponseCancelLocId,
			_motherMessageResponseCancelEmote,
			false, // isWarnedMessage
			OnMotherMessageDismissedEvent
		);
	}

	void OnMotherMessageDismissedEvent(UIMotherMessagePopup.Message message, UIMotherMessagePopup.Message.DismissState dismissState)
	{
		_motherMessageDismissed = true;
		UIManager._instance._motherMessagePopup.ClearQueueAndHide();

		// Confirm leads to ShowAd; any other dismissal leads to Dismiss.
		_stateAfterMotherMessageDismissed = dismissState == UIMotherMessagePopup.Message.DismissState.ConfirmClicked ? State.ShowAd : State.Dismiss;
		_delayLeftAfterMotherMessageDismissed = _delayAfterMotherMessageDismissed;
	}

	void UpdateState_ShowAdChoice()
	{
		if (_motherMessageDismissed == false)
		{
			return;
		}

		if (_delayLeftAfterMotherMessageDismissed > 0.0f)
		{
			_delayLeftAfterMotherMessageDismissed -= Time.unscaledDeltaTime;
			return;
		}

		SetState(_stateAfterMotherMessageDismissed);
	}
	
	void OnExitState_ShowAdChoice() {;}

	void OnEnterState_ShowAd()
	{
	}

	void UpdateState_ShowAd()
	{
	}

	void OnExitState_ShowAd()
	{
	}

	/// <summary>
	/// Queues a message with a single response. The transition happens in the dismiss callback, not
	/// in the update handler.
	/// </summary>
	void OnEnterState_AdsDisabledGiveExtraCurrensy()
	{
		_motherMessageDismissed = false;
		UIManager._instance._motherMessagePopup.QueueMessage(
			_motherMessageGiveExtraBloodLustLocId,
			_motherMessageBloodLustEmote,
			_motherMessageGiveExtraBloodLustResponseConfirmLocId,
			_motherMessageResponseConfirmEmote,
			false, // isWarnedMessage
			AdsDisabledGiveExtraCurrensy_OnMotherMessageDismissedEvent
		);
	}

	void UpdateState_AdsDisabledGiveExtraCurrensy()
	{
	}

	void OnExitState_AdsDisabledGiveExtraCurrensy()
	{
	}

	/// <summary>
	/// Asks the game model for the extra fill values, sets the meter's starting point, and enters
	/// the fill again without the fade-in.
	/// </summary>
	void AdsDisabledGiveExtraCurrensy_OnMotherMessageDismissedEvent(UIMotherMessagePopup.Message message, UIMotherMessagePopup.Message.DismissState dismissState)
	{
		_motherMessageDismissed = true;
		UIManager._instance._motherMessagePopup.ClearQueueAndHide();

		BloodlustFillUIModel bloodlustModel = GameStateBehaviour.Instance.UIGameModel.WatchedAd();
		_bloodToAdd = bloodlustModel.NormalizedAfter - bloodlustModel.NormalizedBefore;
		_bloodLustMeter._value = bloodlustModel.NormalizedBefore;
		_bloodLustMeter._level = bloodlustModel.BloodlustRankBefore;

		SetState(State.FillDoubleBloodLust);
	}

	void OnEnterState_FillDoubleBloodLust()
	{
		InitFillBloodLust(fadeIn:false);
	}

	void UpdateState_FillDoubleBloodLust() 
	{
		if (_mode == Mode.BonusKill)
		{
			// When no loot is pending, the bonus kill goes straight to Dismiss here, so the
			// extra-currency message appears at most once per fill sequence.
			UpdateFillBloodLust(State.RewardReveal, State.Dismiss);

		}
		else if (_mode == Mode.MurderMarathon)
		{
			UpdateFillBloodLust(State.RewardReveal, State.EndMurderMarathon);
		}
	}

	void OnExitState_FillDoubleBloodLust()
	{
	}

	void OnEnterState_RewardReveal()
	{
		_animator.SetTrigger(_animTrigger_ShowRewardReveal);
	}

	/// <summary>
	/// Public, for calls from outside the class: it fetches the weapon loot drop and hands it to
	/// the reward popup.
	/// </summary>
	public void AnimEvent_ShowRewardReveal()
	{
		List<WeaponUIModel> weapons = GameStateBehaviour.Instance.UIGameModel.GetWeaponLootDrop();
		UIManager._instance._rewardRevealPopup.ShowRewardDrop(weapons);
	}

	void UpdateState_RewardReveal()
	{
		// Waits until the popup is both showing and complete, so frames before the reveal call do
		// not advance the state.
		if (UIManager._instance._rewardRevealPopup.IsEnabled() == false || UIManager._instance._rewardRevealPopup.IsComplete() == false)
		{
			return;
		}

		if (_mode == Mode.BonusKill)
		{
			SetState(State.Complete);
		}
		else if (_mode == Mode.MurderMarathon)
		{
			SetState(State.EndMurderMarathon);
		}
	}

	void OnExitState_RewardReveal()
	{
		UIManager._instance._rewardRevealPopup.Hide();
	}

	void OnEnterState_Dismiss()
	{
		// Example: with 3 seconds set, Complete follows after 3 unscaled seconds or on the first
		// tap, whichever comes first.
		_dismissSecondsLeftToAutoComplete = _dismissSecondsToAutoComplete;
		_animator.SetTrigger(_animTrigger_ShowDismiss);
	}

	void UpdateState_Dismiss()
	{
		if (GetNextTouchDown())
		{
			SetState(State.Complete);
			return;
		}

		_dismissSecondsLeftToAutoComplete -= Time.unscaledDeltaTime;
		if (_dismissSecondsLeftToAutoComplete <= 0.0f)
		{
			SetState(State.Complete);
		}

	}

	void OnExitState_Dismiss()
	{
		_bloodLustMeter.gameObject.SetActive(false);
	}

	string FindKillScoreJudgementLocID()
	{
		return _murderMarathonScoreLocIds[FindKillScoreJudgementLocIndex()]._locId;
	}

	/// <summary>
	/// Returns the first entry whose threshold is at or above the hit count, or the last entry when
	/// none is. Example: thresholds 2, 5 and 10 give index 2 for 7 hits, and for 12 hits the
	/// fallback is also index 2.
	/// </summary>
	int FindKillScoreJudgementLocIndex()
	{
		for (int i = 0; i < _murderMarathonScoreLocIds.Count; i++)
		{
			if (_hitStreak <= _murderMarathonScoreLocIds[i]._score)
			{
				return i;
			}
		}
		return _murderMarathonScoreLocIds.Count - 1;
	}

	void OnEnterState_EndMurderMarathon()
	{
		_bloodLustMeter.gameObject.SetActive(false);

		if (GameStateBehaviour.Instance != null)
		{
			GameStateBehaviour.Instance.UIGameModel.TrySaveGame();
		}

		// Switches to Idle from inside this enter handler, so the state is already inert when the
		// UI manager ends the mode.
		SetState(State.Idle);

		UIManager._instance.EndMurderMarathon();
	}

	void UpdateState_EndMurderMarathon()
	{
	}

	void OnExitState_EndMurderMarathon()
	{
	}

	/// <summary>
	/// Saves first, then plays the complete animation; the update handler waits for idle, and the
	/// exit to Idle hands control to the UI manager.
	/// </summary>
	void OnEnterState_Complete()
	{
		if (GameStateBehaviour.Instance != null)
		{
			GameStateBehaviour.Instance.UIGameModel.TrySaveGame();
		}

		_animator.SetTrigger(_animTrigger_ShowComplete);
	}

	void UpdateState_Complete()
	{
		if (IsAnimationIdle() == false)
		{
			return;
		}

		SetState(State.Idle);
	}

	void OnExitState_Complete()
	{
        UIManager._instance.OnBonusKillComplete();
	}

	/// <summary>
	/// Safe to call with no cinematic; clearing the reference afterwards makes IsCutSceneRunning
	/// return false.
	/// </summary>
	void CleanUpCinematic()
	{
		if (_bonusKillCinematic == null) { return; }

		_bonusKillCinematic.Cleanup();

		Destroy(_bonusKillCinematic.gameObject);
		_bonusKillCinematic = null;
	}

	/// <summary>
	/// Sets a flag with the "fv_" prefix when this victim's text matches one of the three tracked
	/// ids (case-insensitive), then reports the achievement once all three flags are set, unless a
	/// hint is playing. Exceptions are logged and swallowed, so the hit state continues regardless.
	/// </summary>
	private void CheckIf3NamedVictimsAchievementTriggered(Victims.VictimDesign victimDesign)
	{
		try
		{
			if (GameStateBehaviour.Instance != null)
			{
				Func<string, string> getFlagKey = (string k) => { return "fv_" + k; };
				string[] victimsToTrack = { "final_suzi", "final_brock", "final_chad" };

				if (victimsToTrack.Any((lid) => lid.ToLower() == victimDesign.FinalVictimText.ToLower()))
				{
					string flagKey = getFlagKey(victimDesign.FinalVictimText);
					GameStateBehaviour.Instance.UIGameModel.SetFlag(flagKey, true);
				}

				var atLeast3NamedVictimsDone = victimsToTrack.All((lid) => {
					var flag = GameStateBehaviour.Instance.UIGameModel.GetFlag(getFlagKey(lid));
					// The flag is a nullable bool, so "flag == true" is already false for a null
					// value.
					return flag == true && flag.HasValue;
				});

				if (atLeast3NamedVictimsDone && GameStateBehaviour.Instance != null)
				{
					if (SolutionPlayerBehaviour.Instance == null || !SolutionPlayerBehaviour.Instance.PlayingHint)
					{
						GameStateBehaviour.Instance.SocialLiaison.ReportUniqueAchievement(AchievementType.Kill3NamedVictims, false);
					}
				}
			}
		}
		catch (Exception ex)
		{
			Debug.Log("Exception thrown checking Kill 3 Named Victims achievement: " + ex.Message);
		}
	}
}
