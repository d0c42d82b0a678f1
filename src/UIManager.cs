/*
 * Drives the game's interface as one scene singleton. Awake spawns the settings and title prefabs,
 * registers every popup with its PopupType, initializes the popups and hides them unless _debug is
 * set, then wires buttons, cloud-load events and the pause action; Start opens the frontend. Each
 * frame it steps some animators by hand, refits the canvas scaler, swaps the camera culling mask
 * for cutscenes, manages the cursor and pauses or resumes the level runner from the popups that
 * are open, and LateUpdate ticks every registered popup. Screens are swapped through
 * Show(UIScreen), which tracks the active and previous screen and sets the shared bars and buttons
 * from that screen's flags. Level starts, restarts, marathons and daily death go through a blood
 * transition that holds one pending callback at a time.
 */
using DG.Tweening;
using GameState;
using GameState.Levels;
using GameState.UIModels;
using Rewired;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Victims;

/// <summary>
/// Big singleton that controls the flow of the GUI.
/// 
/// Main components shown/hidden here: Frontend, HUD, GameOverPopup, Experience Popup
/// </summary>
public class UIManager : MonoBehaviour
{
    /// <summary>
    /// When true, Awake leaves every popup visible and Start skips ShowFrontend, so the scene opens
    /// as it was authored.
    /// </summary>
    public bool _debug;
    /// <summary>
    /// Assigned in Awake. The static sound helpers and several callbacks reach the manager through
    /// this field.
    /// </summary>
    public static UIManager _instance;

    /// <summary>
    /// Read every frame by UpdateCullingMask and by RaycastThroughUI, so it must be set before the
    /// first Update.
    /// </summary>
    [HideInInspector]
    public Camera _camera;

    /// <summary>
    /// Its pixelRect decides each frame whether the scaler matches width or height.
    /// </summary>
    public Canvas _canvas;
    /// <summary>
    /// Its reference resolution and match value are also read by UnscaleEventDelta.
    /// </summary>
    public CanvasScaler _canvasScaler;
    /// <summary>
    /// The top and bottom bars are always toggled together from the active screen's
    /// showFrontendBackground flag.
    /// </summary>
    public GameObject _sharedTopBar;
    public GameObject _sharedBottomBar;

    // Buttons. Solo
    public Button _frontendBackButton;
    public Button _frontendPayToUnlockButton;
    public Button _frontendPlayButton;
    public Button _settingGear;

    //Text.
    public TextMeshProUGUI _frontendPayToUnlockText;
    /// <summary>
    /// When purchase interfaces are disabled, Awake writes the same translated "ui_locked" text
    /// into both this and the main label.
    /// </summary>
    public TextMeshProUGUI _frontendPayToUnlockShadowText;
    /// <summary>
    /// Shown or hidden each frame according to GameStateBehaviour.ShowFPS.
    /// </summary>
    public TextMeshProUGUI _fps;

    //Popup and screens
    public UIBloodTransition _bloodTransitionCharacterSelectToLevelIntroNoText;
    public UIBodyCount _bodyCount;
    public UIBonusKillScreen _bonusScreen;
    public UIBuyWeaponPacksPopup _buyWeaponPacksPopup;
    public UICharacterSelectScreen _characterSelectScreen;
    public UICinematicOverlayPopup _cinematicOverlayPopup;
    public UIControllerDisconnectPopup _controllerDisconnectPopup;
    public UICreditsPopup _creditsPopup;
    public UIDailyDeathScreen _dailyDeathScreen;
    public UIEndGamePopup _endGamePopup;
    public UIEpisodeSelectScreen _episodeSelectScreen;
    public UIGameOverPopup _gameOverPopup;
    public UIGenericPopup _genericPopup;
    public UIFrontendMusic _frontendMusic;
    public UIHUDScreen _hudScreen;
    public UILevelIntroScreen _levelIntroScreen;
    public UILevelSelectScreen _levelSelectScreen;
    public UIMotherMessagePopup _motherMessagePopup;
    public UIMotherMessageSkipLevelController _motherMessageSkipLevelControllerPopup;
    public UIMurderMarathonScreen _murderMarathonScreen;
    public UIPauseMenuPopup _pauseMenuPopup;
    public UIRatingSelectPopup _ratingSelectPopup;
    public UIRewardRevealPopup _rewardRevealPopup;
    /// <summary>
    /// Awake overwrites this with the component from the spawned title prefab before the popup list
    /// is built.
    /// </summary>
    public UIScreen _titleScreen;
    public UIWaitingIconPopup _waitingIconPopup;
    public UIWeaponSelectPopup _weaponSelectPopup;

    // Roots
    public GameObject _settingsRoot;
    /// <summary>
    /// Parent for the spawned title screen. _settingsRoot plays the same role for the settings
    /// popup.
    /// </summary>
    public GameObject _titleScreenRoot;

    // UI sounds
    public AudioClip _buttonClick;
    public AudioClip _buttonClickFailed;
    public AudioClip _selectFail;
    public AudioClip _select;
    public AudioClip _swipe;

    /// <summary>
    /// Its colour is tweened between clear and opaque black by FadeUIToBlack and FadeBlackToUI.
    /// </summary>
    public Image _fadeImage;

    /// <summary>
    /// Replaced in Awake by the UISettingsPopup on the spawned settings prefab.
    /// </summary>
    public UISettingsPopup _settingsPopup;
    /// <summary>
    /// The prefab getters below return only the Steam variants, so the two handheld prefab fields
    /// are not read in this class.
    /// </summary>
    public GameObject _settingsPopupHandHeldPrefab; 
    public GameObject _settingsPopupSteamPrefab;
    public GameObject _titleScreenHandHeldPrefab;
    public GameObject _titleScreenSteamPrefab;

    /// <summary>
    /// Null while gameplay runs: StartPlay, HideHud and the restart callback clear it.
    /// </summary>
    private UIScreen _activeScreen;
    /// <summary>
    /// Set to the outgoing screen by Show(UIScreen) and StartPlay, even when that screen is null.
    /// </summary>
    private UIScreen _previousScreen;
    private LevelUIModel _selectedLevel;

    public StandaloneInputModule _standaloneInputModule;

    /// <summary>
    /// Both masks are built once in Awake and picked each frame by UpdateCullingMask.
    /// </summary>
    private int _cutsceneMask;
    private int _normalMask;
    /// <summary>
    /// Holds only one pending callback, so starting a second blood transition before the first
    /// completes replaces the first callback.
    /// </summary>
    private OnTransitionCompleteEvent _onBloodOnScreenEvent;

    /// <summary>
    /// Filled in Awake. Every entry is initialized there and ticked in LateUpdate.
    /// </summary>
    private List<PopupInitializer> _uiPopups = new List<PopupInitializer>();

    public UIScreen ActiveScreen
    {
        get { return _activeScreen; }
    }

    public UIScreen PreviousScreen
    {
        get { return _previousScreen; }
    }

    /// <summary>
    /// Forwards to the episode select screen, which owns the selection.
    /// </summary>
    public EpisodeUIModel SelectedEpisode
    {
        get { return _episodeSelectScreen.SelectedEpisode; }
    }

    public LevelUIModel SelectedLevel
    {
        get { return _selectedLevel; }
        // Setting the level here also pushes it to the level runner, so the two stay in step.
        set
        {
            _selectedLevel = value;
            GameStateBehaviour.Instance.LevelRunner.SetLevel(value);
        }
    }

    public delegate void OnButtonClickEvent();
    /// <summary>
    /// These events are raised from the button handlers below only when something has subscribed.
    /// </summary>
    public event OnButtonClickEvent _onFrontendBackButtonClickEvent;
    public event OnButtonClickEvent _onFrontendPayToUnlockButtonClickEvent;
    public event OnButtonClickEvent _onFrontendPlayButtonClickEvent;
    public event OnButtonClickEvent _onSettingsGearButtonClickEvent;

    public delegate void OnTransitionCompleteEvent();

    public delegate void OnWeaponChangedEvent();
    /// <summary>
    /// Raised after UIGameModel.UseWeapon has run in OnWeaponChanged.
    /// </summary>
    public event OnWeaponChangedEvent _onWeaponChangedEvent;

    /// <summary>
    /// Becomes true when GetNextTouchDown reports a press. MaybeTriggerTouchUp clears it once a
    /// frame has no touch and no new mouse press.
    /// </summary>
    bool _waitForTouchUp;

    // Has focus and pause are * or'ed together to give us a suspended state. There are conditions when a dialog box may cause one of those to become false.
    // Setting our paused state to not update if in that state will keep 3D games consistent in their peculiar ways.

    bool _hasFocus;
    /// <summary>
    /// Set from OnApplicationPause. Together with _hasFocus it stops UpdateAnimators while the app
    /// is paused or unfocused.
    /// </summary>
    bool _pauseStatus;

    public static string _bodyCountToken = "<BodyCount>";

    /// <summary>
    /// Awake stamps one of these values onto each registered popup before calling Initialize.
    /// </summary>
    public enum PopupType
    {
        NotSet,
        BloodyTransition,
        BonusScreen,
        BuyWeaponPacksPopup,
        CharacterSelectScreen,
        CinematicOverlayPopup,
        ControllerDisconnectPopup,
        CreditsPopup,
        DailyDeathScreen,
        EndGamePopup,
        EpisodeSelectScreen,
        FrontendMusic,
        GameOverPopup,
        GenericPopup,
        HudScreen,
        LevelIntroScreen,
        LevelSelectScreen,
        MotherMessagePopup,
        MotherMessageSkipLevelControllerPopup,
        MurderMarathonScreen,
        PauseMenuPopup,
        RatingSelectPopup,
        RewardRevealPopup,
        SettingsPopup,
        TitleScreen,
        WaitingIconPopup,
        WeaponSelectPopup,
    }

    /// <summary>
    /// Pairs a popup with the type that Awake assigns to it.
    /// </summary>
    public class PopupInitializer
    {
        public UIPopup _popup;
        public PopupType _popupType;

        public PopupInitializer(UIPopup popup, PopupType type)
        {
            _popup = popup;
            _popupType = type;
        }
    }

    /// <summary>
    /// Spawning comes before registration because the list reads _settingsPopup and _titleScreen,
    /// which the spawn methods replace.
    /// </summary>
    public void Awake()
    {
        // << binds tighter than |, so each layer bit is shifted before the bits are OR'd. With
        // BloodTransition on layer 8 and CutsceneUI on layer 9, the mask is 256 | 512 = 768.
        _cutsceneMask = 1 << LayerMask.NameToLayer("BloodTransition") | 1 << LayerMask.NameToLayer("CutsceneUI");    //Note: Cutscene UI is a separate layer so that the HUNT catches don't block it.
        _normalMask = 1 << LayerMask.NameToLayer("BloodTransition") | 1 << LayerMask.NameToLayer("CutsceneUI") | 1 << LayerMask.NameToLayer("UI") | 1 << LayerMask.NameToLayer("UICharacter") | 1 << LayerMask.NameToLayer("UIWeapon");

        // Starting focused and unpaused lets UpdateAnimators run from the first frame, before any
        // focus or pause callback arrives.
        _hasFocus = true;
        _pauseStatus = false;

        _instance = this;
        SpawnSettingsPopup();
        SpawnTitleScreenPrefab();
        _uiPopups.Add(new PopupInitializer(_bloodTransitionCharacterSelectToLevelIntroNoText, PopupType.BloodyTransition));
        _uiPopups.Add(new PopupInitializer(_bonusScreen, PopupType.BonusScreen));
        _uiPopups.Add(new PopupInitializer(_buyWeaponPacksPopup, PopupType.BuyWeaponPacksPopup));
        _uiPopups.Add(new PopupInitializer(_characterSelectScreen, PopupType.CharacterSelectScreen));
        _uiPopups.Add(new PopupInitializer(_cinematicOverlayPopup, PopupType.CinematicOverlayPopup));
        _uiPopups.Add(new PopupInitializer(_controllerDisconnectPopup, PopupType.ControllerDisconnectPopup));
        _uiPopups.Add(new PopupInitializer(_creditsPopup, PopupType.CreditsPopup));
        _uiPopups.Add(new PopupInitializer(_dailyDeathScreen, PopupType.DailyDeathScreen));
        _uiPopups.Add(new PopupInitializer(_endGamePopup, PopupType.EndGamePopup));
        _uiPopups.Add(new PopupInitializer(_episodeSelectScreen, PopupType.EpisodeSelectScreen));
        _uiPopups.Add(new PopupInitializer(_frontendMusic, PopupType.FrontendMusic));
        _uiPopups.Add(new PopupInitializer(_gameOverPopup, PopupType.GameOverPopup));
        _uiPopups.Add(new PopupInitializer(_genericPopup, PopupType.GenericPopup));
        _uiPopups.Add(new PopupInitializer(_hudScreen, PopupType.HudScreen));
        _uiPopups.Add(new PopupInitializer(_levelIntroScreen, PopupType.LevelIntroScreen));
        _uiPopups.Add(new PopupInitializer(_levelSelectScreen, PopupType.LevelSelectScreen));
        _uiPopups.Add(new PopupInitializer(_motherMessagePopup, PopupType.MotherMessagePopup));
        _uiPopups.Add(new PopupInitializer(_motherMessageSkipLevelControllerPopup, PopupType.MotherMessageSkipLevelControllerPopup));
        _uiPopups.Add(new PopupInitializer(_murderMarathonScreen, PopupType.MurderMarathonScreen));
        _uiPopups.Add(new PopupInitializer(_pauseMenuPopup, PopupType.PauseMenuPopup));
        _uiPopups.Add(new PopupInitializer(_ratingSelectPopup, PopupType.RatingSelectPopup));
        _uiPopups.Add(new PopupInitializer(_rewardRevealPopup, PopupType.RewardRevealPopup));
        _uiPopups.Add(new PopupInitializer(_settingsPopup, PopupType.SettingsPopup));
        _uiPopups.Add(new PopupInitializer(_titleScreen, PopupType.TitleScreen));
        _uiPopups.Add(new PopupInitializer(_waitingIconPopup, PopupType.WaitingIconPopup));
        _uiPopups.Add(new PopupInitializer(_weaponSelectPopup, PopupType.WeaponSelectPopup));

        // Every popup gets its type and is initialized first. Only then does the separate loop
        // below hide them.
        foreach (var popup in _uiPopups)
        {
            popup._popup.PopupType = popup._popupType;
            popup._popup.Initialize();
        }

        if (!_debug)
        {
            foreach (var popup in _uiPopups)
            {
                popup._popup.Hide();
            }
        }

        // The shared chrome starts hidden. Show(UIScreen) turns each part on from the flags of the
        // first screen shown.
        _bodyCount.gameObject.SetActive(false);

        _frontendBackButton.gameObject.SetActive(false);
        _sharedTopBar.SetActive(false);
        _sharedBottomBar.SetActive(false);
        _frontendPayToUnlockButton.gameObject.SetActive(false);
        _frontendPlayButton.gameObject.SetActive(false);
        _settingGear.gameObject.SetActive(false);

        // Each button only forwards to a handler, and the handler raises the matching event.
        _frontendBackButton.onClick.AddListener(OnFrontendBackButtonClicked);
        _frontendPayToUnlockButton.onClick.AddListener(OnFrontendPayToUnlockButtonClicked);
        _frontendPlayButton.onClick.AddListener(OnFrontendPlayButtonClicked);
        _settingGear.onClick.AddListener(OnSettingsGearButtonClicked);

        // hb REC: If you don't have an account the PersistenceManager should always return early. If you are showing controls to sign in or out it should always have an account.
        // So there shouldn't be a window where it could appera dormant in some way.
        StartGameBehaviour.Instance.PersistenceManager.StartCloudLoad += PersistenceManager_StartCloudLoad;
        // Cloud load start shows the waiting icon, finish hides it, and a timeout opens the
        // generic popup's cloud-sync message.
        StartGameBehaviour.Instance.PersistenceManager.CloudLoadTimeout += PersistenceManager_CloudLoadTimeout;
        StartGameBehaviour.Instance.PersistenceManager.FinishCloudLoad += PersistenceManager_Finished;

        if (GameStateBehaviour.Instance.DisablePurchaseInterfaces)
        {
            _frontendPayToUnlockText.text = _frontendPayToUnlockShadowText.text = LocalizationManager.Instance.Translate("ui_locked");
        }

        // Applies the locale for the language the manager already reports.
        LocalizationManager.Instance.SetLocale(LocalizationManager.Instance.GetLanguage());
        // A controller about to disconnect opens the controller-disconnect popup.
        InputManager._instance._controllerPreDisconnectEvent += OnControllerPreDisconnected;

        SetDragThreshold();
        // The gameplay pause action is routed through OnPauseButtonClick, which ends up on the
        // same path as the settings gear.
        InputManager._instance.AddPressEvent(InputManager.Action.Gameplay_Pause, OnPauseButtonClick);

        _standaloneInputModule.enabled = false;
    }

    /// <summary>
    /// Always returns the Steam prefab.
    /// </summary>
    private GameObject GetSettingsPopupPrefab()
    {
        return _settingsPopupSteamPrefab;
    }

    private GameObject GetTitleScreenPrefab()
    {
        return _titleScreenSteamPrefab;
    }

    private void SpawnSettingsPopup()
    {
        GameObject prefab = GetSettingsPopupPrefab();

        // SetParent without a second argument keeps the world transform, so scale and size are
        // reset right after parenting.
        GameObject go = Instantiate(prefab);
        go.transform.SetParent(_settingsRoot.transform);

        RectTransform root = go.transform as RectTransform;
        // A zero sizeDelta makes the rect take its size purely from its anchors within
        // _settingsRoot.
        root.sizeDelta = Vector2.zero;
        root.localScale = Vector3.one;
        Vector3 position = root.anchoredPosition3D;
        // Only z is changed; the anchored x and y keep the prefab's values.
        position.z = -3100;
        root.anchoredPosition3D = position;

        _settingsPopup = go.GetComponent<UISettingsPopup>();
    }

    /// <summary>
    /// Same steps as SpawnSettingsPopup, except the depth is left untouched.
    /// </summary>
    private void SpawnTitleScreenPrefab()
    {
        GameObject prefab = GetTitleScreenPrefab();

        GameObject go = Instantiate(prefab);
        go.transform.SetParent(_titleScreenRoot.transform);

        RectTransform root = go.transform as RectTransform;
        root.sizeDelta = Vector2.zero;
        root.localScale = Vector3.one;

        _titleScreen = go.GetComponent<UIScreen>();
    }

    private void SetDragThreshold()
    {
        //Adjust the drag threshold for mouse input/screen resolution.
        int pixelDragThreshold = EventSystem.current.pixelDragThreshold;
        // The prefab threshold is scaled by dpi/160 and never lowered. A threshold of 10 at 320
        // dpi becomes 20. At 120 dpi the result 7 is below 10, so 10 stays. A dpi of 0 also keeps
        // 10.
        EventSystem.current.pixelDragThreshold = Mathf.Max(pixelDragThreshold, (int)(pixelDragThreshold * Screen.dpi / 160f));
    }

    public void Start()
    {
        if(_debug)
        {
            return;
        }

        // In normal runs the title screen and frontend music open here. The popups were already
        // hidden in Awake.
        ShowFrontend();
    }

    /// <summary>
    /// Our canvas can apply scale to a pointer event. The scaling isn't reversible because we scale both width and height when the aspect doesn't match. 
    /// So the event updates a pointer data object that itself is a bit odd. However it's the primary UI event mechanism and the rest I'd like to use as well 
    /// so we divvy the difference between the work and workspace sizes in each since dimension and unapply the scaling. We do this only for the delta part 
    /// because a Unity built-in mechanism is already in place for applying the difference to the position which is intended for screen space transforms.
    /// </summary>
    /// <param name="vec"></param>
    /// <returns></returns>
    public Vector3 UnscaleEventDelta(Vector3 vec)
    {
        // cache the portrait and landscape scale factors
        Vector2 hardSpace = _canvasScaler.referenceResolution;
        Vector2 softSpace = new Vector2(Screen.width, Screen.height);
        float hardToSoftWidth = softSpace.x / hardSpace.x;
        float hardToSoftHeight = softSpace.y / hardSpace.y;

        // lerp the scaling factor
        float fiftyFiftyScale = Mathf.Lerp(hardToSoftWidth, hardToSoftHeight, _canvasScaler.matchWidthOrHeight);

        return vec / fiftyFiftyScale;
    }

    /// <summary>
    /// Manually update every animator we're using so that they'll pause when we pause.
    /// </summary>
    private void UpdateAnimators()
    {
        // Animators are not stepped while the app is paused or unfocused.
        if (_pauseStatus || !_hasFocus)
        {
            return;
        }

        // Only when the time scale differs from one are these animators advanced here by unscaled
        // time.
        if (Mathf.Approximately(Time.timeScale, 1.0f))
        {
            return;
        }

        // Clamping stops a long hitch from jumping an animation forward by more than
        // maximumDeltaTime.
        float delta = Mathf.Min(Time.unscaledDeltaTime, Time.maximumDeltaTime);

        if (_episodeSelectScreen.IsEnabled())
        {
            _episodeSelectScreen.SelectedItem._animator.Update(delta);

        }

        if (_characterSelectScreen.IsEnabled())
        {
            _characterSelectScreen.SelectedAlbumCoverItem._animator.Update(delta);
        }

        if (_motherMessagePopup.IsEnabled())
        {
            _motherMessagePopup._animator_Popup.Update(delta);
            _motherMessagePopup._animator_MrsVoorhees.Update(delta);
        }

        if (_rewardRevealPopup.IsEnabled())
        {
            _rewardRevealPopup._animator.Update(delta);
        }

        if(_waitingIconPopup.IsEnabled())
        {
            _waitingIconPopup._animator.Update(delta);
        }

        if (_bonusScreen.IsEnabled())
        {
            _bonusScreen._animator.Update(delta);
        }

        // Checked on its own rather than inside the bonus screen branch, so the meter is stepped
        // whenever it is active and enabled.
        if(_bonusScreen._bloodLustMeter.isActiveAndEnabled)
        {
            _bonusScreen._bloodLustMeter._animator.Update(delta);
        }
    }

    private void Update()
    {
        UpdateAnimators();
        MaybeShowFPS();
        MaybeTriggerTouchUp();
        UpdateCanvasScalar();
        UpdateCullingMask();
        UpdateCursorState();
        MaybeUpdatePauseState();
    }

    private void LateUpdate()
    {
        // Runs after every Update and calls UIUpdate on every registered popup whether it is shown
        // or hidden.
        foreach(var p in _uiPopups)
        {
            p._popup.UIUpdate();
        }
    }

    private void MaybeShowFPS()
    {
        if (GameStateBehaviour.Instance == null) return;

        _fps.gameObject.SetActive(GameStateBehaviour.Instance.ShowFPS);
    }

    private void MaybeTriggerTouchUp()
    {
        if (!_waitForTouchUp)
        {
            return;
        }

        // Stays true while a touch is held or the mouse is pressed again this frame.
        // GetMouseButtonDown is true only on the press frame, so with a mouse the flag clears on
        // the next frame without a new press.
        _waitForTouchUp = Input.touchCount > 0 || Input.GetMouseButtonDown(0);
    }

    private void UpdateCanvasScalar()
    {
        // Match height when the canvas is more than twice as wide as it is tall. 2560x1080 gives
        // 1280 > 1080, so match is 1; 1920x1080 gives 960 < 1080, so match is 0.
        bool wider = _canvas.pixelRect.width / 2f > _canvas.pixelRect.height;
        _canvasScaler.matchWidthOrHeight = wider ? 1f : 0f;
    }

    private void UpdateCullingMask()
    {
        // During a cutscene the camera renders only the blood-transition and cutscene UI layers.
        _camera.cullingMask = IsCutsceneRunning() ? _cutsceneMask : _normalMask;
    }

    private void UpdateCursorState()
    {
        // The cursor shows when the app lacks focus or input is in mouse mode. Otherwise pointer
        // highlights are cleared every frame.
        Cursor.visible = !Application.isFocused || InputManager._instance.GetInputMode() == InputManager.InputMode.Mouse;

        if (!Cursor.visible)
        {
            ClearPointerMess();
        }
    }

    /// <summary>
    /// Raycasts the UI at the mouse position and sends OnPointerExit to each hit button, so a hover
    /// highlight does not linger after switching away from the mouse.
    /// </summary>
    public void ClearPointerMess()
    {
        PointerEventData pointerData = new PointerEventData(EventSystem.current);
        pointerData.position = Input.mousePosition;

        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(pointerData, results);

        if (results.Count > 0)
        {
            foreach (var hit in results)
            {
                GameObject go = hit.gameObject;

                if (go.GetComponent<Button>())
                {
                    go.GetComponent<Button>().OnPointerExit(pointerData);
                }
                else
                {
                    // Only the immediate parent is checked, so a graphic nested two or more levels
                    // under a button does not reach it.
                    go = go.transform.parent.gameObject;

                    if (go.GetComponent<Button>())
                    {
                        go.GetComponent<Button>().OnPointerExit(pointerData);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns 60 while any interactive or transition screen listed here is active, and 30
    /// otherwise.
    /// </summary>
    private int GetTargetFrameRateForScreen()
    {
        const int TARGET_FPS_FOR_INTERACTION = 60;
        const int TARGET_FPS_FOR_SCREEN = 30;

        if (_episodeSelectScreen.IsEnabled() || _characterSelectScreen.IsEnabled() || _levelIntroScreen.isActiveAndEnabled || _bloodTransitionCharacterSelectToLevelIntroNoText.isActiveAndEnabled || _bonusScreen.IsEnabled())
        {
            return TARGET_FPS_FOR_INTERACTION;
        }

        return TARGET_FPS_FOR_SCREEN;
    }

    private int GetTargetFrameRateForGameplay()
    {
        // Assume you will want more a smooth windup when a player is in motion. Low thresh for testing. Will increase after first playtest.
        const int TARGET_FPS_INMOTION = 60;
        const int TARGET_FPS_AT_REST = 30;

        // Each link is null-checked, so the rate falls back to 30 when no map or player exists.
        if (MapBehaviour.Instance && MapBehaviour.Instance.Player && MapBehaviour.Instance.Player.IsInMotion)
        {
            return TARGET_FPS_INMOTION;
        }

        return TARGET_FPS_AT_REST;
    }

    /// <summary>
    /// Updates whether we should be paused or not. Calls into the level runner if the state changes.
    /// </summary>
    private void MaybeUpdatePauseState()
    {
        //Fix the pause state to match the popups.
        if (GameStateBehaviour.Instance == null)
        {
            return;
        }

        if(GameStateBehaviour.Instance.LevelRunner == null)
        {
            return;
        }

        bool shouldPause = ShouldPause();

        if (GameStateBehaviour.Instance.LevelRunner.State == LevelState.InPlay && shouldPause)
        {
            GameStateBehaviour.Instance.LevelRunner.Pause();
        }
        else if (GameStateBehaviour.Instance.LevelRunner.State == LevelState.Paused && !shouldPause)
        {
            GameStateBehaviour.Instance.LevelRunner.Resume();
        }
    }

    public bool ShouldPause()
    {
        return ShouldBlockSliding();
    }

    /// <summary>
    /// True while any blocking popup is up, an ad is showing or a cutscene runs. The mother message
    /// counts only while it is actually showing a message, not merely enabled.
    /// </summary>
    public bool ShouldBlockSliding()
    {
        return
            _motherMessagePopup.IsShowingMessage() ||
            _motherMessageSkipLevelControllerPopup.IsEnabled() ||
            _weaponSelectPopup.IsEnabled() ||
            _pauseMenuPopup.IsEnabled() ||
            _settingsPopup.IsEnabled() ||
            _gameOverPopup.IsEnabled() ||
            AdManager.Instance.IsShowing() ||
            IsCutsceneRunning();
    }

    public bool IsCutsceneRunning()
    {
        // False when no CinematicManager instance exists.
        return CinematicManager._instance && CinematicManager._instance.IsCutsceneRunning();
    }

    public void Show(UIScreen screen)
    {
        if(screen == null)
        {
            // Only logs. The method carries on, and OnShow is then called on the null screen.
            Debug.LogError("Attempting to show NULL screen");
        }

        // The outgoing screen is recorded before it is hidden, so PreviousScreen is valid inside
        // the new screen's OnShow.
        _previousScreen = _activeScreen;

        if (_activeScreen)
        {
            _activeScreen.OnHide();
        }

        _activeScreen = screen;
        _activeScreen.OnShow();

        // Every shared control, and the body count, is re-derived from the new screen's flags, so
        // nothing stays visible from the old screen.
        _frontendBackButton.gameObject.SetActive(_activeScreen.showFrontendBackArrow);
        _sharedTopBar.SetActive(_activeScreen.showFrontendBackground);
        _sharedBottomBar.SetActive(_activeScreen.showFrontendBackground);
        _frontendPayToUnlockButton.gameObject.SetActive(_activeScreen.showFrontendPayToUnlockButton);
        _frontendPlayButton.gameObject.SetActive(_activeScreen.showFrontendPlayButton);
        _settingGear.gameObject.SetActive(_activeScreen.showSettingsGear);
        _bodyCount.gameObject.SetActive(_activeScreen.showBodyCount);
    }

    public void Show(UIPopup popup)
    {
        // These overloads call the popup's OnShow and OnHide directly and do not change the active
        // screen.
        popup.OnShow();
    }

    public void Hide(UIPopup popup)
    {
        popup.OnHide();
    }

    public void OnFrontendBackButtonClicked()
    {
        if( _onFrontendBackButtonClickEvent == null)
        {
            return;
        }

        _onFrontendBackButtonClickEvent();
    }

    public void OnFrontendPayToUnlockButtonClicked()
    {
        if (_onFrontendPayToUnlockButtonClickEvent == null)
        {
            return;
        }

        _onFrontendPayToUnlockButtonClickEvent();
    }

    public void OnFrontendPlayButtonClicked()
    {
        if (_onFrontendPlayButtonClickEvent == null)
        {
            return;
        }

        _onFrontendPlayButtonClickEvent();
    }

    public void OnSettingsGearButtonClicked()
    {
        // While a solution hint is playing, the gear only plays the failure sound, and neither
        // menu nor event fires.
        if (SolutionPlayerBehaviour.Instance && SolutionPlayerBehaviour.Instance.PlayingHint)
        {
            PlayButtonClickFailed();
            return;
        }

        PlayButtonClick();

        // During gameplay the HUD is enabled, so the gear opens the pause menu. In the frontend it
        // opens settings.
        if (_hudScreen.IsEnabled())
        {
            _pauseMenuPopup.Show();
        }
        else
        {
            _settingsPopup.Show();
        }

        if (_onSettingsGearButtonClickEvent == null)
        {
            return;
        }

        _onSettingsGearButtonClickEvent();
    }

    // Returns true if the ray hit anything
    public bool RaycastThroughUI()
    {
        Ray ray = _camera.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;

        if (!Physics.Raycast(ray, out hit))
        {
            Debug.Log("Hit Nothing"); //missed UI completely
            return false;
        }

        Debug.Log("Hit " + hit.collider.name);

        // hit something
        return true;
    }

    public void StartPlay()
    {
        // Plays the level selected on the current episode of the episode select screen.
        StartPlay(_episodeSelectScreen.SelectedEpisode.SelectedLevel);
    }

    public void StartPlay(LevelUIModel level)
    {
        _previousScreen = _activeScreen;
        // Requires an active screen. The screen is hidden and cleared so gameplay runs with no
        // screen active.
        _activeScreen.OnHide();
        _activeScreen = null;

        _frontendBackButton.gameObject.SetActive(false);
        _sharedTopBar.SetActive(false);
        _sharedBottomBar.SetActive(false);
        _frontendPayToUnlockButton.gameObject.SetActive(false);
        _frontendPlayButton.gameObject.SetActive(false);
        _settingGear.gameObject.SetActive(false);
        // Frontend music and all shared chrome are turned off before the runner starts.
        _frontendMusic.Hide();
        _bodyCount.gameObject.SetActive(false);

        GameStateBehaviour.Instance.LevelRunner.SetLevel(level); // hb Must set the level first since it may be a new level.
        GameStateBehaviour.Instance.LevelRunner.StartPlay();
    }

    public void ShowHud()
    {
        _hudScreen.Show();
        _motherMessagePopup.Show();

        // The LevelStart trigger fires only when the runner is already in play.
        if (GameStateBehaviour.Instance.LevelRunner.State == LevelState.InPlay)
        {
            GameStateBehaviour.Instance.UIGameModel.PlayingLevel.FireGameEvent(Config.TriggerType.LevelStart);
        }
    }

    //This doesn't get called if we're currently swipping to another screen. 
    public void HideHud()
    {
        // Does nothing unless the HUD is the active screen.
        if (_activeScreen != _hudScreen)
        {
            return;
        }

        _activeScreen = null;
        
        _motherMessagePopup.Hide();
        _weaponSelectPopup.Hide();
        _hudScreen.OnHide();
    }

    private void HideInGameUI()
    {
        _gameOverPopup.Hide();
        _genericPopup.Hide();
        _motherMessagePopup.SnapHide();
        _hudScreen.OnHide();
        _pauseMenuPopup.Hide();
        _settingsPopup.Hide();
        _weaponSelectPopup.Hide();

        // The gear is hidden last because the pause menu's own hide path can turn it back on.
        _settingGear.gameObject.SetActive(false);    // The Return to Epsiode select overrites this so we need to hide this after we manually hide the pause menu.
    }

    public void ReturnToFrontend()
    {
        HideInGameUI();
        // Both music tracks fade over the configured final-kill fade time before the frontend
        // reopens.
        var musicFadeTime = StartGameBehaviour.Instance.GameConfig.FinalKillConfig._musicFadeTime;
        AudioManagerBehaviour.Instance.FadeOutMusic(musicFadeTime);
        AudioManagerBehaviour.Instance.FadeOutFinalKillMusic(musicFadeTime);
        ShowFrontend();
    }

    private void ShowFrontend()
    {
        _frontendMusic.Show();
        _titleScreen.Show();
    }

    public void ReturnToEpisodeSelect()
    {
        HideInGameUI();

        // Both music tracks fade over a fixed half second here, not the configured time used by
        // ReturnToFrontend.
        const float seconds = 0.5f;

        AudioManagerBehaviour.Instance.FadeOutMusic(seconds);
        AudioManagerBehaviour.Instance.FadeOutFinalKillMusic(seconds);
        _frontendMusic.Show();
        _episodeSelectScreen.Show();
    }

    public void PlayAdThenReturnToEpisodeSelect()
    {
        // Goes straight to ReturnToEpisodeSelect; no ad is played in this method.
        ReturnToEpisodeSelect();
    }

    public void RestartLevel()
    {
        var musicFadeTime = StartGameBehaviour.Instance.GameConfig.FinalKillConfig._musicFadeTime;
        // Main music fades back in while final-kill music fades out. The restart itself waits for
        // the blood transition.
        AudioManagerBehaviour.Instance.FadeInMusic(musicFadeTime);
        AudioManagerBehaviour.Instance.FadeOutFinalKillMusic(musicFadeTime);

        _motherMessagePopup.SnapHide();
        _settingGear.gameObject.SetActive(false);
        StartBloodTransitionCharacterSelectToLevelIntroNoText(OnRestartLevelBloodTransitionComplete);
    }

    /// <summary>
    /// Runs once blood covers the screen, so the HUD and game-over popup vanish out of sight before
    /// the runner restarts.
    /// </summary>
    void OnRestartLevelBloodTransitionComplete()
    {
        _hudScreen.OnHide();
        _activeScreen = null;

        _gameOverPopup.Hide();
        GameStateBehaviour.Instance.LevelRunner.Restart();
    }

    public void RewindGameplay()
    {
        _instance._gameOverPopup.Hide();
        RewindBehaviour.Instance.OnUndoDown();
    }

    public void OnGameOver(MapBehaviour.DeathType deathType)
    {
        _hudScreen.OnDeath();
        _gameOverPopup.OnDeath(deathType);
    }

    public void OnBonusKillComplete()
    {
        // After an episode win the UI always drops back to the frontend.
        if (GameStateBehaviour.Instance.LevelRunner.State == LevelState.WonEpisode)
        {
            ReturnToFrontend();// Make sure we drop back to UI after this, bonus kill will turn the disarmed state off and try to start another level if we don't.
            return;
        }

        switch(GameStateBehaviour.Instance.UIGameModel.PlayingLevel.LevelType)
        {
            case LevelType.Level:

                // hb If you did not port from a pack, you did this on your own. Start a new Hunt.
                if (!GameStateBehaviour.Instance.UIGameModel.PlayingLevel.HasPreCinematic)
                {
                    StartBloodTransitionCharacterSelectToLevelIntro(OnBonusKillBloodTransitionTriggered);
                }
                else
                {
                    StartBloodTransitionCharacterSelectToLevelIntroNoText(OnBonusKillBloodTransitionTriggered);
                }
                break;

            default:

                // Any level type other than Level goes to the daily death screen.
                _dailyDeathScreen.ShowFromEndOFDailyDeathLevel();

                break;
        }

    }

    void OnBonusKillBloodTransitionTriggered()
    {
        // Replays through StartPlay(), so the next level is the one now selected on the episode
        // select screen.
        _instance.StartPlay();
    }

    public void OnWeaponChanged(WeaponUIModel weapon)
    {
        // The game model switches weapons before listeners are told, so they see the new weapon.
        GameStateBehaviour.Instance.UIGameModel.UseWeapon(weapon);

        if (_onWeaponChangedEvent != null)
        {
            _onWeaponChangedEvent();
        }
    }

    /// <summary>
    /// Depth first: the object, then each child subtree in order.
    /// </summary>
    public static void SetLayerRecursively(GameObject go, int layer)
    {
        go.layer = layer;

        Transform t = go.transform;

        for (int i = 0; i < t.childCount; i++)
        {
            SetLayerRecursively(t.GetChild(i).gameObject, layer);
        }
    }

    /// <summary>
    /// The root itself is included when its tag matches. Each recursive call returns a list,
    /// possibly empty, and never null.
    /// </summary>
    public static List<GameObject> FindObjectsWithTagRecursively(GameObject go, string tag)
    {
        List<GameObject> foundObjects = new List<GameObject>();
        Transform t = go.transform;

        if (t.tag == tag)
        {
            foundObjects.Add(t.gameObject);
        }

        for (int i = 0; i < t.childCount; i++)
        {
            List<GameObject> found = FindObjectsWithTagRecursively(t.GetChild(i).gameObject, tag);

            if (found != null)
            {
                foundObjects.AddRange(found);
            }
        }

        return foundObjects;
    }

    public static void PlayButtonClick()
    {
        // Returns early when the manager has not yet been created.
        if(_instance == null)
        {
            return;
        }

        PlaySound(_instance._buttonClick);
    }

    public static void PlayButtonClickFailed()
    {
        PlaySound(_instance._buttonClickFailed);
    }

    public static void PlaySelectFail()
    {
        PlaySound(_instance._selectFail);
    }

    public static void PlaySelect()
    {
        PlaySound(_instance._select);
    }

    public static void PlaySwipe()
    {
        PlaySound(_instance._swipe);
    }

    private static void PlaySound(AudioClip clip)
    {
        // A missing audio manager means the sound is skipped, not played.
        if (AudioManagerBehaviour.Instance == null)   // We may have a warning, but rather not crash and burn because one sound is unaccounted for.
        {
            return;
        }

        AudioManagerBehaviour.Instance.PlayUiSound(clip);
    }

    public bool IsBloodTransitionActive()
    {
        // True while either the no-text transition or the level intro is active in the hierarchy.
        return _bloodTransitionCharacterSelectToLevelIntroNoText.gameObject.activeInHierarchy || _levelIntroScreen.gameObject.activeInHierarchy;
    }

    public void StartBloodTransitionCharacterSelectToLevelIntroNoText(OnTransitionCompleteEvent onBloodOnScreenEvent)
    {
        // The callback is stored, not passed on. The transition calls
        // OnBloodTransitionCompleteStartPlay, which runs it.
        _onBloodOnScreenEvent = onBloodOnScreenEvent;
        _bloodTransitionCharacterSelectToLevelIntroNoText.StartTransition(OnBloodTransitionCompleteStartPlay);
    }

    void OnBloodTransitionCompleteStartPlay()
    {
        // The callback runs at most once. It is cleared only after it returns, so a callback that
        // starts another blood transition has its new callback cleared here.
        if (_onBloodOnScreenEvent != null)
        {
            _onBloodOnScreenEvent();
            _onBloodOnScreenEvent = null;
        }
    }

    public void StartBloodTransitionCharacterSelectToLevelIntro(OnTransitionCompleteEvent onBloodOnScreenEvent)
    {
        _onBloodOnScreenEvent = onBloodOnScreenEvent;
        // Same flow as the no-text transition, but it plays the level intro screen instead.
        _levelIntroScreen.StartTransition(OnBloodTransitionCompleteStartPlay);
    }

    public void FadeUIToBlack(float seconds, OnTransitionCompleteEvent onTransitionCompleteEvent)
    {
        _fadeImage.gameObject.SetActive(true);

        // SetUpdate(true) runs the tween on unscaled time, so the fade still runs when
        // Time.timeScale is zero. The image stays active and opaque afterwards.
        DOTween.To(() => _fadeImage.color, x => _fadeImage.color = x, new Color(0, 0, 0, 1), seconds).SetUpdate(true).OnComplete(() =>
        {
            if( onTransitionCompleteEvent != null)
            {
                onTransitionCompleteEvent();
            }
        });
    }

    public void FadeBlackToUI(float seconds, OnTransitionCompleteEvent onTransitionCompleteEvent)
    {
        _fadeImage.gameObject.SetActive(true);

        DOTween.To(() => _fadeImage.color, x => _fadeImage.color = x, new Color(0, 0, 0, 0), seconds).SetUpdate(true).OnComplete(() =>
        {
            // The image is deactivated only after it reaches full transparency, so it blocks the
            // view until the fade ends.
            _fadeImage.gameObject.SetActive(false);

            if (onTransitionCompleteEvent != null)
            {
                onTransitionCompleteEvent();
            }
        });
    }

    public void SetRatingSelectValue(bool gore)
    {
        // The gore choice is written to the setting and then applied.
        GameStateBehaviour.Instance.Settings.GoreOn.OnChange(gore);
        GameStateBehaviour.Instance.Settings.Apply();
    }

    public void ShowRatingSelectPopup(UIRatingSelectPopup.OnGoreChoice callback)
    {
        _ratingSelectPopup.Show(callback);
    }

    public void StartBonusKill(VictimDesign victim)
    {
        _bonusScreen.StartBonusKill(victim);
    }

    public void StartMurderMarathon()
    {
        // The marathon starts on the bonus screen once the blood covers the screen.
        StartBloodTransitionCharacterSelectToLevelIntroNoText(OnStartMurderMarathonBloodTransitionTrigger);
    }

    private void OnStartMurderMarathonBloodTransitionTrigger()
    {
        _bonusScreen.StartMurderMarathon();
    }

    public void EndMurderMarathon()
    {
        // The murder marathon screen opens only after the blood transition covers the screen.
        StartBloodTransitionCharacterSelectToLevelIntroNoText(OnEndMurderMarathonBloodTransition);
    }

    private void OnEndMurderMarathonBloodTransition()
    {
        _murderMarathonScreen.Show();
    }

    public void ShowCinematicOverlay(bool skippable)
    {
        _cinematicOverlayPopup.Show(skippable);
    }

    public void HideCinematicOverlay()
    {
        _cinematicOverlayPopup.Hide();
    }

    public bool GetNextTouchDown()
    {
        // Edge detection: after one reported press, no further press is reported until
        // MaybeTriggerTouchUp sees a frame without input.
        if (_waitForTouchUp)
        {
            return false;
        }

        // Returns true on the first frame a touch is down or the mouse is pressed, and false on
        // later frames until input is released.
        bool touch = Input.touchCount > 0 || Input.GetMouseButtonDown(0);

        if (touch)
        {
            _waitForTouchUp = true;
            return true;
        }

        return false;
    }

    public bool ShouldShowRatingsSelect()
    {
        bool? hasSeenValue = GameStateBehaviour.Instance.UIGameModel.GetFlag(GameUIModel.SerializableFlag.HasSeen_RatingSelect.ToString());
        // True when the flag has never been stored or is stored as false.
        return hasSeenValue.HasValue == false || hasSeenValue.Value == false;
    }

    //Transition to the daily death level.
    public void StartDailyDeath()
    {
        StartBloodTransitionCharacterSelectToLevelIntroNoText(OnStartDailyDeathTrigger);
    }

    private void OnStartDailyDeathTrigger()
    {
        var level = GameStateBehaviour.Instance.UIGameModel.GetDailyDeathLevel();
        // The level is set here, and again inside StartPlay(level), before the runner starts.
        GameStateBehaviour.Instance.LevelRunner.SetLevel(level);

        _instance.StartPlay(level);
    }

    public void ShowEndGamePopup()
    {
        // HUD, mother message and gear are hidden before the end-game popup opens.
        _hudScreen.OnHide();
        _motherMessagePopup.SnapHide();
        _settingGear.gameObject.SetActive(false);

        _instance._endGamePopup.Show();
    }

    private void OnApplicationFocus(bool hasFocus)
    {
        // Unity's focus and pause callbacks feed the guard at the top of UpdateAnimators.
        _hasFocus = hasFocus;
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        _pauseStatus = pauseStatus;
    }

    public void ShowWaitingIcon()
    {
        _waitingIconPopup.Show();
    }

    public void HideWaitingIcon()
    {
        _waitingIconPopup.Hide();
    }

    public void ShowSettingsPopup()
    {
        _settingsPopup.Show();
    }

    private void OnPauseButtonClick(InputActionEventData data)
    {
        // The pause action is ignored while a blocking popup is already open, or when the gear is
        // not active, as in the frontend or during a transition.
        if(_pauseMenuPopup.IsEnabled())
        {
            return;
        }

        if (_weaponSelectPopup.IsEnabled())
        {
            return;
        }

        if (_motherMessageSkipLevelControllerPopup.IsEnabled())
        {
            return;
        }

        if (_gameOverPopup.IsEnabled())
        {
            return;
        }

        if (_settingGear.isActiveAndEnabled == false)
        {
            return;
        }

        // Otherwise it takes the same path as clicking the gear, including the hint check and the
        // event.
        OnSettingsGearButtonClicked();
    }

    void OnControllerPreDisconnected(ControllerStatusChangedEventArgs args)
    {
        // The popup opens before the controller finishes disconnecting.
        _controllerDisconnectPopup.ShowControllerDisconnected();
    }

    void PersistenceManager_StartCloudLoad(object sender, EventArgs e)
    {
        // These handlers reach the popups through _instance and not through this object.
        _instance.ShowWaitingIcon();
    }

    void PersistenceManager_Finished(object sender, EventArgs e)
    {
        _instance.HideWaitingIcon();
    }

    void PersistenceManager_CloudLoadTimeout(object sender, EventArgs e)
    {
        // A cloud-sync timeout is reported through the shared generic popup.
        _instance._genericPopup.ShowCloudSyncTimedout();
    }

    public void OnSolutionPlayerStarted()
    {
        // While the solution player runs, HUD, mother message and gear are hidden.
        _hudScreen.OnHide();
        _motherMessagePopup.OnHide();
        _settingGear.gameObject.SetActive(false);
    }

    public void OnSolutionPlayerComplete()
    {
        _hudScreen.Show();
        _motherMessagePopup.Show();
        // Requires an active screen, because the gear's visibility is restored from that screen's
        // showSettingsGear flag.
        _settingGear.gameObject.SetActive(_activeScreen.showSettingsGear);
    }
}
