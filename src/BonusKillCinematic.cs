/*
 * Stages one bonus kill scene that has three timelines: idle, hit and miss. Initialize replaces
 * the placeholder character with the current character, puts the chosen weapon on every anchor
 * tagged "weapon", builds the victim in place of its placeholder, copies materials onto it, sets
 * the gender mixer volumes and caches the color effects. PlayIdle, PlayHit and PlayMiss each call
 * Stop before they activate their own director, so only one timeline runs at a time.
 * BlendColorModeToNormal reads the cached effects, so it needs Initialize to have run first.
 */
using UnityEngine;
using UnityEngine.Playables;
using GameState.Weapons;
using Victims;
using GameState.UIModels;
using ExtensionMethods;

public class BonusKillCinematic : MonoBehaviour
{
    /// <summary>
    /// At most one of these three director objects is active, because every Play method first calls
    /// Stop, which deactivates all three.
    /// </summary>
    public PlayableDirector _idle;
    public PlayableDirector _hit;
    public PlayableDirector _miss;

    public GameObject _animate;
    public GameObject _defaultJason;
    public GameObject _defaultVictim;

    private AmplifyColorEffect[] _colorEffects;
    private GameObject _jasonInstance = null;
    private GameObject _weaponInstance = null;

    private VictimSetupBehaviour _victim;
    /// <summary>
    /// When set, Awake returns early, so the directors keep their scene state and are not stopped
    /// or hidden.
    /// </summary>
    public bool _editorPreview = false;

    // Use this for initialization
    public void Awake()
    {
        if (_editorPreview)
            return;
      
        // All three director objects start stopped and inactive, so nothing plays until one of the
        // Play methods is called.
        Stop();
   
    }

    public void Initialize(VictimDesign victimDesign, WeaponUIModel weapon)
    {
        // With unscaled game time the timelines keep advancing even when Time.timeScale is 0.
        _idle.timeUpdateMode = DirectorUpdateMode.UnscaledGameTime;
        _hit.timeUpdateMode = DirectorUpdateMode.UnscaledGameTime;
        _miss.timeUpdateMode = DirectorUpdateMode.UnscaledGameTime;

        // The order matters. SpawnWeapons returns early if SpawnJason left _jasonInstance null,
        // and CopyMaterials passes along the _victim that UseVictimDesign builds.
        SpawnJason();
        SpawnWeapons(weapon);
        UseVictimDesign(victimDesign);
        CopyMaterials();

        MaybeMuteAudioTrack(victimDesign);
        MaybeMuteAudioTrack(victimDesign);
        MaybeMuteAudioTrack(victimDesign);

        // The effects are cached here and read by BlendColorModeToNormal.
        _colorEffects = this.gameObject.GetComponentsInChildren<AmplifyColorEffect>();
    }

    /// <summary>
    /// Only the spawned character is destroyed here; the reference is cleared so nothing points at
    /// the destroyed object.
    /// </summary>
    public void Cleanup()
    {
        Destroy(_jasonInstance);
        _jasonInstance = null;
    }

    public void PlayIdle()
    {
        Stop();
        _idle.gameObject.SetActive(true);
        _idle.Play();
    }

    public void PlayHit()
    {
        Stop();
        _hit.gameObject.SetActive(true);
        _hit.Play();
    }

    public void PlayMiss()
    {
        Stop();
        _miss.gameObject.SetActive(true);
        _miss.Play();
    }

    public void Stop()
    {
        _idle.Stop();
        _idle.gameObject.SetActive(false);
        _hit.Stop();
        _hit.gameObject.SetActive(false);

        _miss.Stop();
        _miss.gameObject.SetActive(false);
    }

    /// <summary>
    /// Returns true if any one of the three directors is in the Playing state.
    /// </summary>
    public bool IsPlaying()
    {
        return _idle.state == PlayState.Playing || _hit.state == PlayState.Playing || _miss.state == PlayState.Playing;
    }

    private void SpawnJason()
    {
        // With no game state, the placeholder stays in place and _jasonInstance stays null, which
        // also makes SpawnWeapons do nothing.
        if (GameState.GameStateBehaviour.Instance == null) return;

        _jasonInstance = Instantiate(GameState.GameStateBehaviour.Instance.UIGameModel.CurrentCharacter.Prefab.gameObject);
        // The new character takes the placeholder's name, parent and local position, rotation and
        // scale, so it stands where the placeholder stood.
        _jasonInstance.name = _defaultJason.name;
        _jasonInstance.transform.SetParent(_defaultJason.transform.parent.transform);
        _jasonInstance.transform.localPosition = _defaultJason.transform.localPosition;
        _jasonInstance.transform.localRotation = _defaultJason.transform.localRotation;
        _jasonInstance.transform.localScale = _defaultJason.transform.localScale;
        // The code expects at least one object tagged "weapon" under the placeholder and empties
        // only the first one it finds.
        GameObject weapon = UIManager.FindObjectsWithTagRecursively(_defaultJason, "weapon")[0];
        while (weapon.transform.childCount > 0)
        {
            Transform child = weapon.transform.GetChild(0);
            // Destroy is deferred until the end of the frame. Detaching the child first makes
            // childCount drop at once, which is what lets this loop end.
            child.SetParent(null);
            Destroy(child.gameObject);
        }

        Destroy(_defaultJason);

        // The whole spawned hierarchy moves to the cutscene actor layer.
        UIManager.SetLayerRecursively(_jasonInstance, LayerMask.NameToLayer(CinematicManager._cutSceneActorLayer));

        Animator animator = _jasonInstance.GetComponentInChildren<Animator>();
        CharacterBehaviour characterBehaviour = _jasonInstance.GetComponentInChildren<CharacterBehaviour>(true);

        // The copy's own Animator is removed, so the prefab's controller no longer runs on it.
        Destroy(animator);

        // Masked or unmasked meshes are shown according to the current character's IsMaskOn.
        characterBehaviour.SetMaskVisibility(GameState.GameStateBehaviour.Instance.UIGameModel.CurrentCharacter.IsMaskOn);
    }

    private void SpawnWeapons(WeaponUIModel weapon)
    {
        if (_jasonInstance == null || GameState.GameStateBehaviour.Instance == null) return;
        
        f13WeaponAssets weapon_assets = (f13WeaponAssets)weapon.WeaponAssets;

        // For the unarmed weapon the anchors are only emptied and nothing is spawned on them.
        bool unarmed = weapon_assets.WeaponID == GameState.GameStateBehaviour.Instance.UIGameModel.UnarmedWeapon.ID;

        // The search covers this whole object, not only the character, so every tagged anchor gets
        // its own copy. _weaponInstance keeps only the last copy made.
        var weaponAnchors = UIManager.FindObjectsWithTagRecursively(this.gameObject, "weapon");

        foreach (var anchor in weaponAnchors)
        {
            while (anchor.transform.childCount > 0)
            {
                Transform child = anchor.transform.GetChild(0);
                child.transform.SetParent(null);
                Destroy(child.gameObject);
            }

            if (!unarmed)
            {
                // Each copy uses the prefab's own local position, rotation and scale relative to
                // its anchor.
                _weaponInstance = Instantiate(weapon_assets.Prefab);
                _weaponInstance.name = weapon_assets.Prefab.name;
                _weaponInstance.transform.SetParent(anchor.transform);
                _weaponInstance.transform.localPosition = weapon_assets.Prefab.transform.localPosition;
                _weaponInstance.transform.localRotation = weapon_assets.Prefab.transform.localRotation;
                _weaponInstance.transform.localScale = weapon_assets.Prefab.transform.localScale;

                UIManager.SetLayerRecursively(_weaponInstance, LayerMask.NameToLayer(CinematicManager._cutSceneActorLayer));
            }

        }
    }

    /// <summary>
    /// A null design leaves _defaultVictim in place and _victim null.
    /// </summary>
    public void UseVictimDesign(VictimDesign victimDesign)
    {
        if (victimDesign != null)
        {
            string name = _defaultVictim.name;
            // The placeholder's name is read before the placeholder is destroyed, then handed to
            // the builder.
            Destroy(_defaultVictim);

            VictimBuilder victimBuilder = new VictimBuilder();
            _victim = victimBuilder.BuildFromDesign(victimDesign, name);

            // Each of these lookups assumes the built victim has an Animator, an
            // AnimationBehaviour and a ShakeObject somewhere in its children.
            _victim.gameObject.GetComponentInChildren<Animator>().enabled = false;
            _victim.gameObject.GetComponentInChildren<AnimationBehaviour>().enabled = false;
            _victim.gameObject.GetComponentInChildren<ShakeObject>().enabled = false;

            var victimSetupBehaviour = _victim.GetComponent<VictimSetupBehaviour>();

            // The victim's Scale transform is reset to unit scale, whatever the design set.
            victimSetupBehaviour.Scale.transform.localScale = Vector3.one;

            // The victim is attached to _animate at its local origin.
            _victim.transform.SetParent(_animate.transform);

            _victim.transform.localPosition = Vector3.zero;
            _victim.gameObject.SetLayer("Cutscene Actor");
        }
    }

    private void CopyMaterials()
    {
        // Passing true includes inactive children, so CopyMaterial components under the currently
        // disabled director objects are reached too.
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
            // The gender that matches gets 0 dB and the other gets -80 dB, the mixer's floor. For
            // a female victim, maleVolume is -80 and femaleVolume is 0; a gender that is neither
            // sets both to -80.
            float maleVolume = victimDesign.Gender == Config.Gender.Male ? 0f : -80f;
            float femaleVolume = victimDesign.Gender == Config.Gender.Female ? 0f : -80f;

            if (AudioManagerBehaviour.Instance)
            {
                AudioManagerBehaviour.Instance.Mixer.SetFloat("maleVolume", maleVolume);
                AudioManagerBehaviour.Instance.Mixer.SetFloat("femaleVolume", femaleVolume);
            }
        }
    }

    /// <summary>
    /// Blends every cached color effect toward the given texture over blendTime.
    /// </summary>
    public void BlendColorModeToNormal(Texture texture, float blendTime)
    {
        foreach (var colorMode in _colorEffects)
        {
            colorMode.BlendTo(texture, blendTime, null);
        }
    }
}
