/*
 * Drives one episode cover in a snapping scroll list: it localizes the title and subtitle, tints
 * the sepia materials every frame, and plays the lock, unlock and completion animations that match
 * the episode model's view states. Setting EpisodeModel spawns the locked panel, localizes the
 * text and copies each Sepiatone image material, so tinting one cover leaves the others unchanged.
 * RefreshState turns the model into a State, and SetState holds back Unlocking or Completing until
 * this cover is selected and recentered, keeping the previous look in the meantime. Update and
 * LateUpdate fire the deferred state later, and the callbacks for finished animations mark the
 * sequence as viewed.
 */
using System.Collections.Generic;
using GameState;
using GameState.UIModels;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Rewired;

public class UIEpisodeAlbumCoverItem : UIAlbumCoverItem, ILocalizable
{
	[System.Serializable]
	public class SubtitleOffset
	{
		public Config.Languages _language;
		public Vector3 _offset;
	}

	public TextMeshProUGUI _title;
	public TextMeshProUGUI _subtitle;
	public GameObject _text;
	public Image _forground;
	public Button _levelSelectButton;

	public Animator _animator;

	public List<SubtitleOffset> _subtitleOffsets = new List<SubtitleOffset>();
	/// <summary>
	/// Built in Awake from _subtitleOffsets; Dictionary.Add throws if two entries share a language.
	/// </summary>
	private Dictionary<Config.Languages, SubtitleOffset> _subtitleOffsetDictionary = new Dictionary<Config.Languages, SubtitleOffset>();

	//state can't change,
	//(it should remain in previous state until menu is done sliding)
	public enum State
	{
		Locked,
		Unlocking,
		Unlocked,
		Completing,
		Completed,
	}

	public UIScrollRectSnap _scrollRectSnap;

	public float _sepiatoneIntensity;

	Image[] _childImages;
	/// <summary>
	/// These are the per-cover copies made in the EpisodeModel setter, and UpdateSepiatone writes
	/// into them every frame.
	/// </summary>
	List<Material> _imageMaterials = new List<Material>();
	void UpdateSepiatone()
	{
		UpdateSepiatone(_title.fontMaterial);
		UpdateSepiatone(_subtitle.fontMaterial);

		foreach (Material mat in _imageMaterials)
		{
			mat.SetFloat("_Intensity", _sepiatoneIntensity);
			mat.SetColor("_IntensityColor", UIManager._instance._episodeSelectScreen._sepiatone_image._intensityColor);
			mat.SetColor("_SepiaConvert", UIManager._instance._episodeSelectScreen._sepiatone_image._sepiaConvert);
		}

		// TextMeshPro keeps fallback-font glyphs in submeshes, so their materials are tinted too,
		// inactive ones included.
		TMP_SubMeshUI[] subMeshUIs = _title.GetComponentsInChildren<TMP_SubMeshUI>(true);
		foreach (var subMesh in subMeshUIs)
		{
			if (subMesh == null)
			{
				continue;
			}
			UpdateSepiatone(subMesh.material);
		}
	}

	void UpdateSepiatone(Material material)
	{
		material.SetFloat("_Intensity", _sepiatoneIntensity);
		material.SetColor("_IntensityColor", UIManager._instance._episodeSelectScreen._sepiatone_image._intensityColor);
		material.SetColor("_SepiaConvert", UIManager._instance._episodeSelectScreen._sepiatone_image._sepiaConvert);
	}

	void Update()
	{
		UpdateSepiatone();

		// Completing waits until the cover has recentered and the blood transition from character
		// select to level intro is no longer active in the hierarchy.
		if (_pendingComplete && _scrollRectSnap.HasRecentered && !UIManager._instance._bloodTransitionCharacterSelectToLevelIntroNoText.gameObject.activeInHierarchy)
		{
			_pendingComplete = false;
			SetState(State.Completing, false);
		}
	}

	void LateUpdate()
	{
		// Unlocking waits only for recentering and is checked after every Update of the frame has
		// run.
		if (_pendingUnlock && _scrollRectSnap.HasRecentered)
		{
			_pendingUnlock = false;
			SetState(State.Unlocking, false);
		}
	}

	/// <summary>
	/// Set by SetState when a transition has to wait; cleared when it fires or by
	/// HandleUnresolvedPendingStates.
	/// </summary>
	bool _pendingComplete;
	bool _pendingUnlock;

	public delegate void OnStateComplete();
	public OnStateComplete _onEnterCompleteEvent;
	public OnStateComplete _onEnterUnlockedEvent;

	private GameObject _lockedEpisodePanelInstance;
	private UILockedEpisodePanel _lockedEpisodePanel;

	GameState.UIModels.EpisodeUIModel _episodeModel;

	public GameState.UIModels.EpisodeUIModel EpisodeModel
	{
		get
		{
			return _episodeModel;
		}
		set
		{
			_episodeModel = value;
			SpawnLockedPanel();
			DoLocalization();
			// A matching material is replaced with a copy that takes the image's color;
			// Instantiate names the copy with a (Clone) suffix, so a later assignment does not
			// copy it again.
			_childImages = gameObject.GetComponentsInChildren<Image>(true);
			foreach (var image in _childImages)
			{
				if (image.material.name == "Sepiatone")
				{
					image.material = Instantiate(image.material);
					image.material.color = image.color;
					_imageMaterials.Add(image.material);
				}
			}

			UpdateSepiatone();
		}
	}

	Vector3 _subtitleOrigionalLocalPosition;

	private void Awake()
	{
		// Captured before any offset is applied, so DoLocalization always offsets from this base
		// and offsets never add up.
		_subtitleOrigionalLocalPosition = _subtitle.transform.localPosition;
		_subtitleOffsetDictionary.Clear();
		foreach (var subtitleOffset in _subtitleOffsets)
		{
			_subtitleOffsetDictionary.Add(subtitleOffset._language, subtitleOffset);
		}
	}

	public void RefreshState()
	{
		if (_episodeModel == null)
		{
			return;
		}
		// Order matters: locked comes first, then completion views, then pending unlock, then
		// plain unlocked.
		if (_episodeModel.UnlockViewState == UnlockViewState.Locked)
		{
			SetState(State.Locked, true);
		}
		else if (_episodeModel.CompleteViewState == CompleteViewState.Completed)
		{
			SetState(State.Completed, true);
		}
		else if (_episodeModel.CompleteViewState == CompleteViewState.PendingCompleted)
		{
			SetState(State.Completing, true);
		}
		else if (_episodeModel.UnlockViewState == UnlockViewState.PendingUnlock)
		{
			SetState(State.Unlocking, true);
		}
		else if (_episodeModel.UnlockViewState == UnlockViewState.Unlocked)
		{
			SetState(State.Unlocked, true);
		}

		// The level select button's grandparent is shown or hidden according to the game model's
		// ShowLevelSelect.
		_levelSelectButton.transform.parent.parent.gameObject.SetActive(GameStateBehaviour.Instance.UIGameModel.ShowLevelSelect);
	}

	void SpawnLockedPanel()
	{
		if (_lockedEpisodePanelInstance != null)
		{
			return;
		}

		_lockedEpisodePanelInstance = Instantiate(UIManager._instance._episodeSelectScreen._lockedEpisodePrefab);
		_lockedEpisodePanelInstance.name = UIManager._instance._episodeSelectScreen._lockedEpisodePrefab.name;
		_lockedEpisodePanelInstance.transform.SetParent(transform);
		_lockedEpisodePanelInstance.transform.localPosition = Vector3.zero;
		_lockedEpisodePanelInstance.transform.localRotation = Quaternion.identity;
		_lockedEpisodePanelInstance.transform.localScale = Vector3.one;

		_lockedEpisodePanel = _lockedEpisodePanelInstance.GetComponent<UILockedEpisodePanel>();
		_lockedEpisodePanel._bodyCountRequired = _episodeModel.KillsToUnlock;
		// Episodes that need a purchase show the purchase message instead of the locked message.
		_lockedEpisodePanel._lockedMessageLocId = _episodeModel.RequiresPurchase ? UIManager._instance._characterSelectScreen._requiresPurchasLocId : UIManager._instance._characterSelectScreen._lockedMessageLocId;
		_lockedEpisodePanel.DoLocalization();
	}

	//lock player input to this button when locked.
	public override bool Locked
	{
		// Needs EpisodeModel to be set, since it reads the model directly.
		get
		{
			return _episodeModel.Locked;
		}
	}

	public override bool ReadOnly
	{
		// Read-only mode hides the locked panel, the level select group and the text; the locked
		// panel exists only after EpisodeModel has been set.
		set
		{
			base.ReadOnly = value;
			_lockedEpisodePanel.gameObject.SetActive(!value);
			_levelSelectButton.gameObject.transform.parent.parent.gameObject.SetActive(!value);

			ShowText(!value);
		}
	}

	public void ShowText(bool show)
	{
        _text.SetActive(show);
    }

    public void DoLocalization()
	{
		// Enum.Parse throws if the saved language name matches no Config.Languages value.
		var language = (Config.Languages)System.Enum.Parse(typeof(Config.Languages), GameStateBehaviour.Instance.Settings.Language.Value, ignoreCase:true);
		SubtitleOffset subtitleOffset = null;
		if (_subtitleOffsetDictionary.TryGetValue(language, out subtitleOffset))
		{
			_subtitle.transform.localPosition = _subtitleOrigionalLocalPosition + subtitleOffset._offset;
		}
		else
		{
			_subtitle.transform.localPosition = _subtitleOrigionalLocalPosition;
		}

		_title.text = LocalizationManager.Instance.Translate(_episodeModel.Name_BabelID);
		_subtitle.text = LocalizationManager.Instance.Translate(_episodeModel.Subtitle_BabelID);
	}

	State _state;

	public void SetState(State state, bool canPend)
	{
		// The grid dot follows the requested state, not the one the pending checks below may put
		// in its place.
		UILockedAlbumCoverGridDot gridDot = _uiAlbumCoverGridDot as UILockedAlbumCoverGridDot;
		gridDot.SetState(state);

		if (state == State.Completed)
		{
			// The viewed calls fire only while the model has not yet recorded the state, so
			// repeated calls leave the model unchanged.
			if (_episodeModel.CompleteViewState != CompleteViewState.Completed)
			{
				_episodeModel.CompleteSequenceViewed();
			}
		}
		else if (state == State.Unlocked)
		{
			if (_episodeModel.UnlockViewState != UnlockViewState.Unlocked)
			{
				// The first time Unlocked is reached, this episode's default character is also
				// selected.
				UIManager._instance._characterSelectScreen.SelectCharacter(_episodeModel.DefaultCharacter);
				_episodeModel.UnlockSequenceViewed();
			}
		}
		
		// With canPend set, a transition plays only on the selected, recentered cover. Example:
		// Unlocking on a selected cover that is still sliding shows Locked and sets
		// _pendingUnlock, and LateUpdate replays it without pending once HasRecentered is true.
		if (canPend)
		{
			if (state == State.Completing)
			{
				// On a cover that is not selected, the previous look is shown with no pending
				// flag, so the transition waits for a later RefreshState.
				if (_scrollRectSnap.SelectedItem != this)
				{
					state = State.Unlocked;
				}
				else if (!_scrollRectSnap.HasRecentered)
				{
					state = State.Unlocked;
					_pendingComplete = true;
				}
			}

			if (state == State.Unlocking)
			{
				if (_scrollRectSnap.SelectedItem != this)
				{
					state = State.Locked;
				}
				else if (!_scrollRectSnap.HasRecentered)
				{
					state = State.Locked;
					_pendingUnlock = true;
				}
			}
		}

		// The Animator trigger names must match the State names.
		_animator.SetTrigger(state.ToString());
		_state = state;
	}

	/// <summary>
	/// Both done callbacks pass canPend as false, so the final state applies at once and the model
	/// records it as viewed.
	/// </summary>
	public void OnCompletingStateDone()
	{
		SetState(State.Completed, false);
		if (_onEnterCompleteEvent != null)
		{
			_onEnterCompleteEvent();
		}
	}

	public void OnUnlockingStateDone()
	{
		SetState(State.Unlocked, false);
		if (_onEnterUnlockedEvent != null)
		{
			_onEnterUnlockedEvent();
		}
	}

	/// <summary>
	/// Leaving a cover settles any pending transition before RefreshState reads the model again.
	/// </summary>
	protected override void OnSelect(bool select, int index, int previousIndex, bool immediate)
	{
		//when we transition away from the item, check to see if we have any pending states.
		if (!select)
		{
			HandleUnresolvedPendingStates();
		}
		RefreshState();
	}

	//if we switch away from the menu while we are in a pending state, skip the transition
	public void HandleUnresolvedPendingStates()
	{
		// The unlock is settled before the completion, so a cover with both pending ends in
		// Completed.
		if (_pendingUnlock || (_state == State.Unlocking))
		{
			//unlock out of band
			_pendingUnlock = false;
			SetState(State.Unlocked, false);
		}

		if (_pendingComplete || (_state == State.Completing))
		{
			//complete out of band
			_pendingComplete = false;
			SetState(State.Completed, false);
		}
	}

	public void AnimEvent_PlayUnlockingSound()
	{
		AudioManagerBehaviour.Instance.PlayUiSound(UIManager._instance._episodeSelectScreen._unlockingSound);
	}

	public void AnimEvent_PlayCompletingSound()
	{
		AudioManagerBehaviour.Instance.PlayUiSound(UIManager._instance._episodeSelectScreen._completingSound);
	}
}
