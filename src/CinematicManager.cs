/*
 * Plays one cinematic prefab at a time. PlayCinematic clears any previous cinematic, instantiates
 * the new one under this object, swaps in the current character, weapon and victim, hides gore or
 * no-gore objects, and starts the director on unscaled time. Update waits until the director's
 * graph is invalid or done, then cleans up and invokes the stored callback once. SkipCinematic
 * pauses playback, may show the ratings popup, then runs a blood transition. When that transition
 * completes it stops the director, and the next Update finishes the cleanup.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using GameState.Weapons;
using GameState.UIModels;
using Victims;
using GameState;

public class CinematicManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake; the last manager to wake is the one kept.
    /// </summary>
    public static CinematicManager _instance;

    /// <summary>
    /// This layer name is turned into a layer index with LayerMask.NameToLayer, here and in
    /// BonusKillCinematic.
    /// </summary>
    public static string _cutSceneActorLayer = "Cutscene Actor";
    /// <summary>
    /// With gore on, objects tagged NoGore are hidden; with gore off, objects tagged Gore are
    /// hidden.
    /// </summary>
    public static string _goreTag = "Gore";
    public static string _noGoreTag = "NoGore";

    [Serializable]
    public class CinematicInfo
    {
        public GameObject _prefab;
    }

    [Serializable]
    public class CinematicsDictionary : SerializableDictionary<string, CinematicInfo>
    {
    }

    /// <summary>
    /// Null when no cinematic is active; Update, IsCutsceneRunning and IsPlayingCinematic all key
    /// on it.
    /// </summary>
    private Cinematic _cinematic;
    private GameObject _jasonInstance;
    private GameObject _victimInstance;
    private GameObject _weaponInstance;
    private Action _callbackWhenDone;
    /// <summary>
    /// _state only picks which Update_ method runs. Both are empty, so the cleanup check runs in
    /// every state.
    /// </summary>
    private State _state;
    private VictimSetupBehaviour _victim;

    public float _fadeOutMusicTime = 0.2f;

    private enum State
    {
        Idle,
        Playing,
        WaitingForRatingChoice,
    }

    private void SetState(State state)
    {
        _state = state;
    }

    private void Awake()
    {
        _instance = this;
    }

    public bool IsPlayingCinematic
    {
        get
        {
            if (_cinematic == null || _cinematic._playableDirector == null)
                return false;

            return _cinematic._playableDirector.state == UnityEngine.Playables.PlayState.Playing;
        }
    }

    public void PlayWeaponCinematic(System.Action callbackWhenDone, VictimDesign victimDesign = null)
    {
        // When the weapon has no kill animations, the method logs and returns without playing
        // anything or invoking the callback.
        if (GameStateBehaviour.Instance.UIGameModel.CurrentWeapon.AnimationPrefabs.Length <= 0)
        {
            Debug.LogError("Weapon [" + GameStateBehaviour.Instance.UIGameModel.CurrentWeapon.Name_BabelID + "] does not have any kill animations");
            return;
        }

        var animationPrefab = GameStateBehaviour.Instance.UIGameModel.GetRandomLevelKillCinematic();

        // A random level kill cinematic is used with the current weapon, and the music keeps
        // playing.
        PlayCinematic(animationPrefab, callbackWhenDone, victimDesign, GameStateBehaviour.Instance.UIGameModel.CurrentWeapon, false);
    }

    public void PlayCinematic(GameObject prefab, System.Action callbackWhenDone, VictimDesign victimDesign,
                              WeaponUIModel weapon, bool stopMusic)
    {
        // Any earlier cinematic is destroyed and the overlay hidden before the new one is built.
        CleanupCinematic();

        if (stopMusic)
        {
            AudioManagerBehaviour.Instance.FadeOutMusic(_fadeOutMusicTime);
        }

        GameObject cinematicInstance = Instantiate(prefab);
        cinematicInstance.name = prefab.name;
        // The instance is placed under this manager, which is where CopyMaterials searches for
        // CopyMaterial components.
        cinematicInstance.transform.SetParent(this.gameObject.transform);

        if (cinematicInstance == null)
        {
            Debug.LogError("Cinematic failed to instance prefab");
            return;
        }

        _callbackWhenDone = callbackWhenDone;
        _cinematic = cinematicInstance.GetComponent<Cinematic>();

        // SpawnWeapon returns early unless SpawnJason made a character, and CopyMaterials passes
        // along the _victim that SpawnVictim builds.
        SpawnJason();
        SpawnWeapon(weapon);
        SpawnVictim(victimDesign);
        CopyMaterials();

        MaybeMuteAudioTrack(victimDesign);

        MaybeDisableTaggedObjects();

        MaybeModifyParticleSystemUpdateMode();

        // Stop and then Play restart the timeline from its beginning.
        _cinematic._playableDirector.timeUpdateMode = UnityEngine.Playables.DirectorUpdateMode.UnscaledGameTime;
        _cinematic._playableDirector.Stop();
        _cinematic._playableDirector.Play();

        SetState(State.Playing);

        if (UIManager._instance)
        {
            // The overlay is told whether this cinematic can be skipped.
            UIManager._instance.ShowCinematicOverlay(_cinematic._skippable);
        }
    }

    private void SpawnJason()
    {
        // Without a _jasonRoot the prefab's own character stays, and because _jasonInstance is
        // never set here, SpawnWeapon does nothing.
        if (_cinematic._jasonRoot == null) return;

        _jasonInstance = Instantiate(GameStateBehaviour.Instance.UIGameModel.CurrentCharacter.Prefab.gameObject);
        _jasonInstance.name = "Jason";
        _jasonInstance.transform.SetParent(_cinematic._jasonRoot.transform);

        UIManager.SetLayerRecursively(_jasonInstance, LayerMask.NameToLayer(_cutSceneActorLayer));

        Animator animator = _jasonInstance.GetComponentInChildren<Animator>();
        CharacterBehaviour characterBehaviour = _jasonInstance.GetComponentInChildren<CharacterBehaviour>(true);

        // The copy's Animator is removed, so the prefab's controller no longer runs on it.
        Destroy(animator);

        characterBehaviour.SetMaskVisibility(GameState.GameStateBehaviour.Instance.UIGameModel.CurrentCharacter.IsMaskOn);

        // The prefab's placeholder character is removed only after a replacement has been spawned.
        if (_cinematic._jasonInstance)
        {
            Destroy(_cinematic._jasonInstance);
        }
    }

    private void SpawnWeapon(WeaponUIModel weapon)
    {
        if (_jasonInstance == null) return;

        f13WeaponAssets weapon_assets = (f13WeaponAssets)weapon.WeaponAssets;
        bool unarmed = weapon_assets.WeaponID == GameState.GameStateBehaviour.Instance.UIGameModel.UnarmedWeapon.ID;

        // Anchors are searched across the whole cinematic, so every tagged anchor is handled.
        var weaponAnchors = UIManager.FindObjectsWithTagRecursively(_cinematic.gameObject, "weapon");

        foreach (var anchor in weaponAnchors)
        {
            // The two flags are independent. For example, with _removeExistingWeapons false and
            // _spawnCurrentWeapon true, the new copy sits beside the prefab's weapons; with both
            // false, the anchors are left untouched.
            if (_cinematic._removeExistingWeapons)
            {
                while (anchor.transform.childCount > 0)
                {
                    Transform child = anchor.transform.GetChild(0);
                    child.transform.SetParent(null);
                    Destroy(child.gameObject);
                }
            }

            if (_cinematic._spawnCurrentWeapon && !unarmed)
            {
                _weaponInstance = Instantiate(weapon_assets.Prefab);
                _weaponInstance.name = weapon_assets.Prefab.name;
                _weaponInstance.transform.SetParent(anchor.transform);
                _weaponInstance.transform.localPosition = weapon_assets.Prefab.transform.localPosition;
                _weaponInstance.transform.localRotation = weapon_assets.Prefab.transform.localRotation;
                _weaponInstance.transform.localScale = weapon_assets.Prefab.transform.localScale;

                UIManager.SetLayerRecursively(_weaponInstance, LayerMask.NameToLayer(_cutSceneActorLayer));
            }
        }
    }

    private void SpawnVictim(VictimDesign victimDesign)
    {
        if (victimDesign != null)
        {
            VictimBuilder victimBuilder = new VictimBuilder();
            // The builder gets a null name, and the result is then renamed "Victim".
            _victim = victimBuilder.BuildFromDesign(victimDesign, null);
            _victimInstance = _victim.gameObject;
            _victimInstance.name = "Victim";
            _victimInstance.transform.SetParent(_cinematic._victimRoot.transform);

            UIManager.SetLayerRecursively(_victimInstance, LayerMask.NameToLayer(_cutSceneActorLayer));

            Animator animator = _victimInstance.GetComponentInChildren<Animator>();

            Destroy(animator);
        }

        // The placeholder victim is destroyed even when no design is given, so a null design
        // leaves the cinematic without a victim.
        if (_cinematic._victimInstance)
        {
            Destroy(_cinematic._victimInstance);
        }
    }

    private void CopyMaterials()
    {
        // Passing true includes inactive children. _victim is whatever the last SpawnVictim with a
        // design built.
        CopyMaterial[] copyMaterials = this.gameObject.GetComponentsInChildren<CopyMaterial>(true);

        foreach (var copy in copyMaterials)
        {
            copy.Copy(_victim);
        }
    }

    private void MaybeMuteAudioTrack(VictimDesign victimDesign)
    {
        if (victimDesign != null)
        {
            // The gender that matches gets 0 dB and the other gets the -80 dB floor; a gender that
            // is neither leaves both at -80.
            float maleVolume = victimDesign.Gender == Config.Gender.Male ? 0f : -80f;
            float femaleVolume = victimDesign.Gender == Config.Gender.Female ? 0f : -80f;

            if (AudioManagerBehaviour.Instance)
            {
                AudioManagerBehaviour.Instance.Mixer.SetFloat("maleVolume", maleVolume);
                AudioManagerBehaviour.Instance.Mixer.SetFloat("femaleVolume", femaleVolume);
            }
        }
    }

    private void MaybeDisableTaggedObjects()
    {
        // A missing game state counts as gore off, so objects tagged Gore are the ones hidden.
        bool goreIsOn =
            GameStateBehaviour.Instance != null &&
            GameStateBehaviour.Instance.Settings.GoreOn.Value;

        string tagToFind = goreIsOn ? _noGoreTag : _goreTag;
        List<GameObject> gameObjects = UIManager.FindObjectsWithTagRecursively(_cinematic.gameObject, tagToFind);

        // Each tagged object stays active. Its sprite is hidden, and its particle emission rate
        // and bursts are set to zero, so no new particles are emitted.
        while (gameObjects.Count > 0)
        {
            SpriteRenderer spriteRenderer = gameObjects[0].GetComponent<SpriteRenderer>();

            if (spriteRenderer)
            {
                spriteRenderer.enabled = false;
            }
            UnityEngine.ParticleSystem particleSystem = gameObjects[0].GetComponent<UnityEngine.ParticleSystem>();
            if (particleSystem)
            {
                UnityEngine.ParticleSystem.EmissionModule em = particleSystem.emission;
                em.rateOverTime = 0f;
                em.burstCount = 0;
            }

            gameObjects.RemoveAt(0);
        }
    }

    private void MaybeModifyParticleSystemUpdateMode()
    {
        UnityEngine.ParticleSystem[] particleSystems = _cinematic.GetComponentsInChildren<UnityEngine.ParticleSystem>(true);

        foreach (var particleSystem in particleSystems)
        {
            var mainModule = particleSystem.main;
            // Unscaled particle time keeps particles in step with the director, which also runs on
            // unscaled time.
            mainModule.useUnscaledTime = true;
        }
    }

    private void Update()
    {
        // Nothing happens until PlayCinematic has set a cinematic.
        if (_cinematic == null)
        {
            return;
        }

        switch (_state)
        {
            case State.Idle:
                break;
            case State.Playing:
                Update_Playing();
                break;
            case State.WaitingForRatingChoice:
                Update_WaitingForRatingsChoice();
                break;
        }

        MaybeCleanupCinematic();
    }

    private void Update_Playing()
    {

    }

    private void MaybeCleanupCinematic()
    {
        // Cleanup waits while the graph is valid and not done, which includes a paused director.
        // An invalid graph, such as after Stop, or a finished one ends the cinematic.
        if (_cinematic._playableDirector.playableGraph.IsValid())
        {
            if (!_cinematic._playableDirector.playableGraph.IsDone())
            {
                return;
            }
        }

        CleanupCinematic();
        if (_callbackWhenDone != null)
        {
            // Cleared before the call so it runs only once per cinematic, and a cinematic the call
            // starts keeps its own callback.
            Action callbackWhenDone = _callbackWhenDone;
            _callbackWhenDone = null;
            callbackWhenDone.Invoke();
        }
    }

    private void Update_WaitingForRatingsChoice()
    {

    }

    public void SkipCinematic()
    {
        // While paused, repeated skip calls do nothing, so the popup or transition starts only
        // once.
        if (_cinematic._playableDirector.state == UnityEngine.Playables.PlayState.Paused)
        {
            return;
        }

        _cinematic._playableDirector.Pause();

        // The popup appears only if the cinematic asks for it and the UI agrees; otherwise the
        // blood transition starts at once.
        if (_cinematic._showRatingsSelectOnSkip &&
            UIManager._instance.ShouldShowRatingsSelect())
        {
            SetState(State.WaitingForRatingChoice);
            UIManager._instance.ShowRatingSelectPopup(this.OnGoreChoice);
        }
        else
        {
            DoBloodTransitionSkip();
        }

        // An analytics event is sent for each skip that gets past the paused check.
        GameState.GameStateBehaviour.Instance.Analytics.MenuInteraction(UIManager.PopupType.CinematicOverlayPopup.ToString(),
                                                                        AnalyticsClient.AnalyticsClientManager.MenuInteractionType.Cinematic_Skipped,
                                                                        _cinematic.gameObject.name);
    }

    private void OnGoreChoice(bool gore)
    {
        // Whatever the gore choice, the skip continues with the blood transition.
        DoBloodTransitionSkip();
    }

    private void DoBloodTransitionSkip()
    {
        SetState(State.Idle);

        // Text and NoText pick different transitions, and both report back to
        // OnBloodTransitionComplete.
        if (_cinematic._bloodTransitionForSkip == Cinematic.BloodTransition.Text)
        {
            UIManager._instance.StartBloodTransitionCharacterSelectToLevelIntro(OnBloodTransitionComplete);
        }
        else if (_cinematic._bloodTransitionForSkip == Cinematic.BloodTransition.NoText)
        {
            UIManager._instance.StartBloodTransitionCharacterSelectToLevelIntroNoText(OnBloodTransitionComplete);
        }
    }

    private void OnBloodTransitionComplete()
    {
        // Stopping tears down the playable graph, so the next Update's MaybeCleanupCinematic
        // cleans up and invokes the callback.
        _cinematic._playableDirector.Stop();
    }

    /// <summary>
    /// Only references are cleared here. The cinematic object is destroyed, and Destroy takes
    /// effect at the end of the frame.
    /// </summary>
    public void CleanupCinematic()
    {
        if (UIManager._instance)
        {
            UIManager._instance.HideCinematicOverlay();
        }

        _jasonInstance = null;
        _weaponInstance = null;
        _victimInstance = null;

        if (_cinematic != null)
        {
            Destroy(_cinematic.gameObject);
            _cinematic = null;
        }
    }

    /// <summary>
    /// True from PlayCinematic until cleanup, including while paused or waiting for the ratings
    /// choice.
    /// </summary>
    public bool IsCutsceneRunning()
    {
        return _cinematic != null;
    }
}
