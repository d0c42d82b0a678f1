/*
 * Drives the in-game HUD. It wires the restart, rewind, weapon-select and camera-view buttons, and
 * their controller input, to UIManager and CameraBehaviour. It also shows a 3D model of the
 * current weapon and places numbered death markers on the map. Corpse events from the level runner
 * are queued, then turned into markers in Update once enough frames have passed and no SFX text or
 * cinematic is playing; rewinding or restarting drops the queue. Rewinds also feed a struggle
 * counter that opens a help prompt at a threshold, and the restart button shown after a rewind
 * hides itself after a set number of real seconds.
 */
using GameState;
using GameState.Levels.Events;
using GameState.Levels;
using GameState.UIModels;
using GameState.Weapons;
using System.Collections.Generic;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

public class UIHUDScreen : UIScreen
{
	/// <summary>
	/// Pairs a corpse event with the frame it was queued on, so MaybeSpawnQueuedDeathMarkers can
	/// hold the marker back by _deathMarkerFrameDelay frames.
	/// </summary>
	public class QueuedDeathMarker
	{
		public GameObject _waitOnObject;
		public CorpsePlacedInfo _corpsePlacedInfo;
		public int _frameSpawned;

		public QueuedDeathMarker(GameObject waitOnObject, CorpsePlacedInfo corpsePlacedInfo)
		{
			_waitOnObject = waitOnObject;
			_corpsePlacedInfo = corpsePlacedInfo;
			_frameSpawned = Time.frameCount;
		}
    }

	/// <summary>
	/// Filled by QueueDeathMarker from CorpsePlaced events, and emptied by spawning, rewind,
	/// restart and level setup.
	/// </summary>
	public List<QueuedDeathMarker> _queuedDeathMarkers = new List<QueuedDeathMarker>();

	public Button _restartButton;
	public Button _rewindButton;
	public Button _weaponSelectButton;
	public Button _isometricViewButton;
	public GraphicRaycaster _weaponSelectGraphicsRaycaster;

	public GameObject _weaponInstanceRoot;
	public Canvas _weaponCanvas;
	public Image _noWeaponIcon;
	public UICountdown _countdown;

	public Animator _animator;
	public Animator _isometricViewAnimator;
	public TextMeshProUGUI _finalVictimText;

	public Material _weaponBloodPlane;

	public string _animTrigger_FinalVictim = "FinalVictim";
	public string _animParam_Overhead = "Overhead";
	public string _animState_OverheadIdle = "OverheadIdle";
	public string _animState_NormalIdle = "NormalIdle";

	public float _secondsToShowRestart;
	private GameObject _weaponInstance;

	/// <summary>
	/// A marker spawns once more than this many frames have passed since it was queued; with 30, a
	/// marker queued on frame 100 spawns on frame 131 at the earliest.
	/// </summary>
	public int _deathMarkerFrameDelay = 30;

	/// <summary>
	/// Counts down in unscaled seconds from _secondsToShowRestart, starting again each time the
	/// restart button is enabled.
	/// </summary>
	private float _secondsToShowRestartRemaining;
	
	/// <summary>
	/// A help prompt opens when _struggleCount reaches this value; every
	/// _consecutiveRewindsForStruggle rewinds without a move in between add one struggle, and so
	/// does setting up the same level again.
	/// </summary>
	public int _strugglesToTriggerHelp;
	public int _consecutiveRewindsForStruggle;
	
	private int _struggleCount;
	private int _consecutiveRewindCount;

	/// <summary>
	/// Turns-left value from the previous TurnCompleted event; a lower new value means the player
	/// moved.
	/// </summary>
	private int _lastTurnsLeftCount;

	/// <summary>
	/// While set, MaybeHideRestartButton leaves the restart button up instead of timing it out.
	/// </summary>
	private bool _hideOnAnyButtonPress;

	public GameObject _deathMarkerPrefab;

	/// <summary>
	/// Level id seen at the last level setup, used to tell a new level from a replay of the same
	/// one.
	/// </summary>
	private string _levelId;

	#region Unity Methods

	/// <summary>
	/// Pointer clicks go straight to the parameterless handlers; controller input is added
	/// separately in OnEnable and passes through extra focus checks first.
	/// </summary>
	public void Awake()
	{
		_restartButton.onClick.AddListener(OnRestartButtonClick);
		_rewindButton.onClick.AddListener(OnRewindButtonClick);
		_weaponSelectButton.onClick.AddListener(OnWeaponSelectButtonClick);
		_isometricViewButton.onClick.AddListener(OnIsometricViewButtonClick);
	}

	#endregion

	#region Initialization

	public override void Initialize()
	{
		base.Initialize();

		_countdown.Initialize();

		// The weapon model is rebuilt on every weapon change, and once here so the HUD starts with
		// the current weapon.
		UIManager._instance._onWeaponChangedEvent += OnWeaponChanged;
		RespawnCurrentWeapon();

		GameStateBehaviour.Instance.LevelRunner.PlayEvent += LevelRunner_InGameEvent;
	}

	protected override void OnEnable()
	{
		base.OnEnable();

		// Each time the HUD appears, the restart button starts hidden and the camera toggle
		// animator matches the current view.
		EnableRestartButton(false, false);

        OnCameraModeChanged();
		
		// Controller bindings exist only while the HUD is enabled and are removed in OnDisable, so
		// a hidden HUD does not react to presses.
		InputManager._instance.AddPressEvent( InputManager.Action.Gameplay_Rewind, OnRewindButtonClick );
		InputManager._instance.AddPressEvent(InputManager.Action.Gameplay_Restart, OnRestartButtonClick);
		InputManager._instance.AddPressEvent(InputManager.Action.Gameplay_WeaponSelect, OnWeaponSelectButtonClick);
	}

	protected override void OnDisable()
	{
		base.OnDisable();

		InputManager._instance.RemovePressEvent( OnRewindButtonClick );
		InputManager._instance.RemovePressEvent(OnRestartButtonClick);
		InputManager._instance.RemovePressEvent(OnWeaponSelectButtonClick);
	}

	/// <summary>
	/// Controller input counts only when the HUD is enabled, no controller-disconnect popup is
	/// showing and UIManager does not ask for a pause.
	/// </summary>
	private bool HasFocus()
	{
		if(!IsEnabled())
		{
			return false;
		}

		if(UIManager._instance._controllerDisconnectPopup.IsEnabled())
		{
			return false;
		}

		if(UIManager._instance.ShouldPause())
		{
			return false;
		}

		return true;
	}

	#endregion

	#region Update

	public void Update()
	{
		MaybeHideRestartButton();
		MaybeSpawnQueuedDeathMarkers();
		UpdateWeaponSelectCanvasOrder();		
	}

	private bool CanClickWeaponSelect()
	{
		if(UIManager._instance._gameOverPopup.IsEnabled())
		{
			return false;
		}

		if(SolutionPlayerBehaviour.Instance.PlayingHint)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// While the game-over popup or a hint playback is up, the weapon button stops taking clicks
	/// and the weapon canvas moves to another sorting layer at the same time.
	/// </summary>
	private void UpdateWeaponSelectCanvasOrder()
	{
		_weaponSelectGraphicsRaycaster.enabled = CanClickWeaponSelect();
		_weaponCanvas.sortingLayerName = _weaponSelectGraphicsRaycaster.enabled ? "WeaponSelectPopup" : "TitleScreen";
    }

    private void MaybeSpawnQueuedDeathMarkers()
	{
		// Markers wait while any SFX text is on screen or a cinematic plays; their frame counts
		// keep running, so several can appear together once these clear.
		if(SFXTextBehaviour._instances.Count > 0)
		{
			return;
		}

		if(CinematicManager._instance && CinematicManager._instance.IsPlayingCinematic)
		{
			return;
		}

        // Due markers are collected first and removed afterwards, because removing from
        // _queuedDeathMarkers inside the foreach over it would throw.
        List<QueuedDeathMarker> markersToSpawn = new List<QueuedDeathMarker>();

		foreach(QueuedDeathMarker queuedDeathMarker in _queuedDeathMarkers)
		{
			int frameCountDif = Time.frameCount - queuedDeathMarker._frameSpawned;
			if(frameCountDif > _deathMarkerFrameDelay)
			{
				markersToSpawn.Add(queuedDeathMarker);
			}
		}

		foreach(QueuedDeathMarker queuedDeathMarker in markersToSpawn) 
		{
			SpawnDeathMarker(queuedDeathMarker._corpsePlacedInfo);
			_queuedDeathMarkers.Remove(queuedDeathMarker);
		}
	}

	/// <summary>
	/// The timeout only runs while the rewind button is active in the hierarchy, and it uses
	/// unscaled time so it keeps counting when Time.timeScale is zero.
	/// </summary>
	private void MaybeHideRestartButton()
	{
		if(_hideOnAnyButtonPress)
		{
			return;
		}

		if(!_rewindButton.gameObject.activeInHierarchy)
		{
			return;
		}
			
		_secondsToShowRestartRemaining -= Time.unscaledDeltaTime;
		if(_secondsToShowRestartRemaining > 0)
		{
			return;
		}

		EnableRestartButton(false, false);
	}

	#endregion

	#region Click Events

	private void OnRestartButtonClick(InputActionEventData data)
	{
		// A controller restart is allowed while the game-over popup is up even if the HUD lacks
		// focus; otherwise it needs focus.
		if(!UIManager._instance._gameOverPopup.IsEnabled() && !HasFocus())
		{
			return;
		}

		// A controller restart only works while the restart button is shown.
		if(!_restartButton.gameObject.activeInHierarchy)
		{
			return;
		}

		OnRestartButtonClick();
	}

	public void OnRestartButtonClick()
	{
		UIManager.PlayButtonClick();

        UIManager._instance.RestartLevel();

		EnableRestartButton(false, false);

        // Queued markers belong to the run being thrown away, so they are dropped before they can
        // spawn.
        ClearQueuedDeathMarkers();

        GameStateBehaviour.Instance.Analytics.MenuInteraction(PopupType.ToString(), AnalyticsClient.AnalyticsClientManager.MenuInteractionType.Hud_Restart);
	}

	private void OnRewindButtonClick(InputActionEventData data)
	{
		if(!UIManager._instance._gameOverPopup.IsEnabled() && !HasFocus())
		{
			return;
		}

		OnRewindButtonClick();
	}

	public void OnRewindButtonClick()
	{
		// Example: with _consecutiveRewindsForStruggle at 3, the third rewind without a move
		// resets the streak to 0 and adds one struggle.
		_consecutiveRewindCount++;
		if(_consecutiveRewindCount >= _consecutiveRewindsForStruggle)
		{
			_consecutiveRewindCount = 0;
			IncrementStruggleCount();
		}

		UIManager.PlayButtonClick();

		UIManager._instance.RewindGameplay();
		
		// A rewind shows the restart button and restarts its timeout.
		EnableRestartButton(true, false);

        ClearQueuedDeathMarkers();

        GameStateBehaviour.Instance.Analytics.MenuInteraction(PopupType.ToString(), AnalyticsClient.AnalyticsClientManager.MenuInteractionType.Hud_Rewind);
	}

	private void ClearQueuedDeathMarkers()
	{
		_queuedDeathMarkers.Clear();
	}

	/// <summary>
	/// Enabling resets the timeout; disabling leaves the remaining time untouched because it is
	/// reloaded on the next enable.
	/// </summary>
	public void EnableRestartButton(bool enable, bool hideOnAnyButtonPress)
	{
		_restartButton.gameObject.SetActive(enable);
		_hideOnAnyButtonPress = hideOnAnyButtonPress;
        if(enable)
        {
			_secondsToShowRestartRemaining = _secondsToShowRestart;
        }
	}

	/// <summary>
	/// A controller press is ignored while the weapon popup is already open, so this path only
	/// opens it; the on-screen button toggles it.
	/// </summary>
	public void OnWeaponSelectButtonClick(InputActionEventData data)
	{
		if(!HasFocus())
		{
			return;
		}

		if(UIManager._instance._weaponSelectPopup.IsEnabled())
		{
			return;
		}
		
		OnWeaponSelectButtonClick();
	}

	public void OnWeaponSelectButtonClick()
	{
		// The weapon popup is not opened or closed while the game-over popup is shown.
		if(UIManager._instance._gameOverPopup.IsEnabled())
		{
			return;
		}

		UIManager.PlayButtonClick();
				
		if(UIManager._instance._weaponSelectPopup.IsEnabled())
		{
			UIManager._instance._weaponSelectPopup.Hide();
		}
		else
		{
			UIManager._instance._weaponSelectPopup.Show();
		}
	}

	void OnWeaponChanged()
	{
		RespawnCurrentWeapon();
	}

	/// <summary>
	/// Replaces the HUD weapon model with a fresh instance of the current weapon's prefab, placed
	/// under _weaponInstanceRoot by the asset's UI presentation position, rotation and scale.
	/// </summary>
	private void RespawnCurrentWeapon()
	{
		if(_weaponInstance != null)
		{
			Destroy(_weaponInstance);
		}

		f13WeaponAssets weaponAssets = (f13WeaponAssets)GameState.GameStateBehaviour.Instance.UIGameModel.CurrentWeapon.WeaponAssets;

		_weaponInstance = Instantiate<GameObject>(weaponAssets.Prefab);
	
		// SetParent keeps the world position here, so the local position, rotation and scale are
		// written afterwards to place the model relative to the root.
		_weaponInstance.transform.SetParent(_weaponInstanceRoot.transform);

		_weaponInstance.transform.localPosition = weaponAssets.UIPresentationPosition;
		_weaponInstance.transform.localRotation = Quaternion.Euler(weaponAssets.UIPresentationRotation);
		_weaponInstance.transform.localScale    = weaponAssets.UIPresentationScale;


		// The prefab root is expected to carry a MeshRenderer, which is also the root of the
		// particle-system search below.
		MeshRenderer meshRenderer = _weaponInstance.GetComponent<MeshRenderer>();

		meshRenderer.shadowCastingMode = ShadowCastingMode.On;

		//set to right layer
		UIManager.SetLayerRecursively(_weaponInstance, LayerMask.NameToLayer("UIWeapon"));

		//disable scaled time
		ParticleSystem[] particleSystems = meshRenderer.GetComponentsInChildren<ParticleSystem>(true);
		// Passing true includes inactive children; unscaled time keeps the weapon's particles
		// moving even when gameplay time is slowed or stopped.
		foreach(ParticleSystem particleSystem in particleSystems)
		{
			ParticleSystem.MainModule mainModule = particleSystem.main;
			mainModule.useUnscaledTime = true;
		}
	}

	void OnIsometricViewButtonClick()
	{
		CameraBehaviour.Instance.ToggleView();
	}

	public void OnCameraModeChanged()
	{
		// Reads the camera's current mode rather than toggling it, so it stays correct whenever it
		// is called.
		_isometricViewAnimator.SetBool(_animParam_Overhead, CameraBehaviour.Instance.OverHeadView);
	}

	/// <summary>
	/// Shows the level's final-victim text when one is set and fires the FinalVictim trigger either
	/// way; an empty text leaves the label as it was.
	/// </summary>
	public void OnFinalVictim()
	{
		f13LevelAssets levelAssets = (f13LevelAssets)GameState.GameStateBehaviour.Instance.LevelRunner.LevelAssets;
		string finalVictimText = levelAssets.FinalVictimDesign.FinalVictimText;
		if(!string.IsNullOrEmpty(finalVictimText))
		{
			_finalVictimText.text = LocalizationManager.Instance.Translate(finalVictimText);
		}
		_animator.SetTrigger(_animTrigger_FinalVictim);
	}

	private void LevelRunner_InGameEvent(object sender, PlayEventArgs e)
	{
		// Only corpse placement, level setup and turn completion are handled, each cast to the
		// payload type of its event; other event types are ignored.
		switch(e.Type)
		{
			case PlayEventType.CorpsePlaced:
				PlayEventArgsGeneric<CorpsePlacedInfo> corpsePlacedEvent = (PlayEventArgsGeneric<CorpsePlacedInfo>)e;
				// Only corpses that add to the body count get a marker.
				if(corpsePlacedEvent.Value.ContributesToBodyCount)
				{
					QueueDeathMarker(corpsePlacedEvent.Value);
				}
				break;
			case PlayEventType.StartingLevelSetup:
				// Level setup happens both for a new level and for a restart of the same one;
				// MaybeResetStruggleInfoOnLevelStart tells them apart.
				MaybeResetStruggleInfoOnLevelStart();
				ClearQueuedDeathMarkers();
				break;
			case PlayEventType.TurnCompleted:
				PlayEventArgsGeneric<int> turnEvent = (PlayEventArgsGeneric<int>)e;
				// Example: turns left going from 5 to 4 resets the rewind streak, while an equal
				// or higher value, as after a rewind, leaves it.
				if(turnEvent.Value < _lastTurnsLeftCount)
				{
					//player has moved so reset extreme rewind usage
					_consecutiveRewindCount = 0;
				}

				_lastTurnsLeftCount = turnEvent.Value;
				break;
		}
	}

    public void OnDeath()
    {
    }

	/// <summary>
	/// Daily levels never count struggles. Once the count reaches _strugglesToTriggerHelp, both
	/// counters reset and the help prompt opens; with a threshold of 3, the third struggle shows
	/// it.
	/// </summary>
	public void IncrementStruggleCount()
	{
		if(GameStateBehaviour.Instance.LevelRunner.LevelType == LevelType.Daily)
		{
			return;
		}

		_struggleCount++;
		if(_struggleCount < _strugglesToTriggerHelp)
		{
			return;
		}

		ResetStruggleInfo();
		UIManager._instance._motherMessagePopup.ShowHelpPrompt();
	}

	private void ResetStruggleInfo()
	{
		_struggleCount = 0;
		_consecutiveRewindCount = 0;
	}

	/// <summary>
	/// A different level id starts fresh counts, including the first setup when _levelId is still
	/// null; setting up the same level again counts as one struggle.
	/// </summary>
	private void MaybeResetStruggleInfoOnLevelStart()
	{
		if(_levelId != GameStateBehaviour.Instance.LevelRunner.LevelID)
		{
			_levelId = GameStateBehaviour.Instance.LevelRunner.LevelID;
			ResetStruggleInfo();
		}
		else
		{
			IncrementStruggleCount();
		}
	}

    public void QueueDeathMarker(CorpsePlacedInfo corpsePlacedInfo)
    {
        // No object to wait on is given; only the frame count decides when the marker appears.
        _queuedDeathMarkers.Add(new QueuedDeathMarker(null, corpsePlacedInfo));
    }

    /// <summary>
    /// Parents the marker to the map at the dead actor's world position and labels it with the
    /// running body count carried by the event.
    /// </summary>
    public void SpawnDeathMarker(CorpsePlacedInfo corpsePlacedInfo)
    {
        GameObject deathMarker = Instantiate<GameObject>(_deathMarkerPrefab);
        deathMarker.transform.SetParent(MapBehaviour.Instance.transform);

        deathMarker.transform.position = corpsePlacedInfo.DeadActor.transform.position;

        deathMarker.transform.localRotation = Quaternion.identity;
        deathMarker.transform.localScale = Vector3.one;

        UIDeathMarker deathMarkerBehaviour = deathMarker.GetComponent<UIDeathMarker>();
        deathMarkerBehaviour._text.text = corpsePlacedInfo.CurrentBodyCount.ToString();
    }

	#endregion
}
