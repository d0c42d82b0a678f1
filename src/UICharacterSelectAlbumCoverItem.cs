/*
 * Builds one card in the character-select carousel. Assigning CharacterModel creates the card's
 * parts: it spawns an unmask button and the character prefab under their roots, collects the
 * materials of the character's active renderers, adds a locked panel and applies the model's mask
 * setting. SetState moves the card's display through Locked, Unlocking and Unlocked by driving a
 * grid dot and a screen animator. An unlock is shown as Locked while this card is not the selected
 * one. If the card is selected but its scroll snap has not recentered, the unlock is held in
 * _pendingUnlock and Update replays it later. Update also pushes the sepia settings into every
 * tracked text and character material each frame.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using GameState;
using GameState.UIModels;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UICharacterSelectAlbumCoverItem : UIAlbumCoverItem, ILocalizable
{
   /// <summary>
   /// Each member name is used directly as a trigger name on the character animator by
   /// SetAnimatorState, so every name must match a trigger in that controller.
   /// </summary>
   public enum AnimatorState
   {
      TweenInLeft,
      TweenInRight,
      TweenOutLeft,
      TweenOutRight,
   }

   public TMPro.TextMeshProUGUI          _title;
   public TMPro.TextMeshProUGUI          _description;
   public TMPro.TextMeshProUGUI          _bodyCountTitle;
   public TMPro.TextMeshProUGUI          _bodyCountValue;

   public GameObject _character;
   public Animator _animator;
   public GameObject _characterRoot;
   public GameObject _unmaskButtonRoot;
   public GameObject _unmaskButtonPrefab;
   public UICharacterSelectUnmaskButton _unmaskButton;

   private GameObject _lockedCharacterPanelInstance;
   private UILockedEpisodePanel _lockedCharacterPanel;
   /// <summary>
   /// Set when an unlock had to wait for the scroll snap to recenter; Update clears it and replays
   /// the unlock once HasRecentered is true.
   /// </summary>
   private bool _pendingUnlock;

   public Animator _screenAnimator;
   /// <summary>
   /// Last state whose trigger actually reached _screenAnimator; HandleUnresolvedPendingStates
   /// reads it to finish an unlock that was interrupted.
   /// </summary>
   private UIEpisodeAlbumCoverItem.State _state;
   public string animTrigger_Completing = "Completing";
   public string animTrigger_Unlocking = "Unlocking";

   [HideInInspector]
   private CharacterUIModel _characterModel;

   public UIScrollRectSnap _scrollRectSnap;

   /// <summary>
   /// Copied into every tracked material each frame as the shader's _Intensity value.
   /// </summary>
   public float _sepiatoneIntensity;

   /// <summary>
   /// Filled in the CharacterModel setter; Renderer.materials gives per-renderer material
   /// instances, so setting values on them leaves shared materials alone.
   /// </summary>
   private List<Material> _meshMaterials = new List<Material>();

   public CharacterUIModel CharacterModel
   {
      get
      {
         return _characterModel;
      }
      // Every assignment instantiates another unmask button and character and appends more
      // materials; SpawnAlbumCoverPrefabs assigns it once per card.
      set
      {
         _characterModel = value;
         // DoLocalization reads _characterModel, so the field has to be set before this call.
         DoLocalization();

         GameObject unmaskButtonInstance = Instantiate(_unmaskButtonPrefab);
         unmaskButtonInstance.transform.SetParent(_unmaskButtonRoot.transform);
         unmaskButtonInstance.transform.localPosition = Vector3.zero;
         unmaskButtonInstance.transform.localRotation = Quaternion.identity;
         unmaskButtonInstance.transform.localScale    = Vector3.one;
         _unmaskButton = unmaskButtonInstance.GetComponent<UICharacterSelectUnmaskButton>();

         // This only logs the name id; execution continues to the Instantiate below either way.
         if (_characterModel.Prefab == null)
         {
            Debug.LogError("Character prefab is null: " + _characterModel.Name_BabelID);
         }
         _character = Instantiate(_characterModel.Prefab.gameObject);
         _animator  = _character.GetComponentInChildren<Animator>();
         // The model's override controller supplies this character's animations; UnscaledTime
         // keeps them playing even when Time.timeScale is zero.
         _animator.runtimeAnimatorController = _characterModel.AnimatorOverrideController;
         _animator.updateMode = AnimatorUpdateMode.UnscaledTime;
         _character.transform.SetParent(_characterRoot.transform);
         _character.transform.localPosition = Vector3.zero;
         _character.transform.localRotation = Quaternion.identity;
         _character.transform.localScale    = Vector3.one;
         // The layer is applied to the whole hierarchy, child objects included.
         UIManager.SetLayerRecursively(_character, LayerMask.NameToLayer("UICharacter"));

         // Passing false collects only renderers that are active now; renderers under inactive
         // objects receive no sepia updates.
         SkinnedMeshRenderer[] skinnedMeshRenderers = _character.GetComponentsInChildren<SkinnedMeshRenderer>(false);
         foreach (var renderer in skinnedMeshRenderers)
         {
            _meshMaterials.AddRange(renderer.materials);
         }
         MeshRenderer[] renderers = _character.GetComponentsInChildren<MeshRenderer>(false);
         foreach (var renderer in renderers)
         {
            _meshMaterials.AddRange(renderer.materials);
         }

         // SpawnLockedPanel reads _characterModel, and EnableMask needs both _animator and
         // _unmaskButton, so these two calls must stay after the setup above.
         SpawnLockedPanel();

         EnableMask(_characterModel.IsMaskOn);
      }
   }

   /// <summary>
   /// EnableMask skips the animator while it is inactive, so re-enabling the card re-applies the
   /// model's mask state to the animator.
   /// </summary>
   void OnEnable()
   {
      if (_characterModel != null)
      {
         EnableMask(_characterModel.IsMaskOn);
      }
   }

   /// <summary>
   /// Guarded so that repeated calls create only one panel. It is built from the episode-select
   /// screen's locked prefab.
   /// </summary>
   private void SpawnLockedPanel()
   {
      if (_lockedCharacterPanelInstance != null)
      {
         return;
      }
      _lockedCharacterPanelInstance = Instantiate(UIManager._instance._episodeSelectScreen._lockedEpisodePrefab);
      _lockedCharacterPanelInstance.name = UIManager._instance._episodeSelectScreen._lockedEpisodePrefab.name;
      _lockedCharacterPanelInstance.transform.SetParent(transform);
      _lockedCharacterPanelInstance.transform.localPosition = Vector3.zero;
      _lockedCharacterPanelInstance.transform.localRotation = Quaternion.identity;
      _lockedCharacterPanelInstance.transform.localScale = Vector3.one;
      _lockedCharacterPanel = _lockedCharacterPanelInstance.GetComponent<UILockedEpisodePanel>();
      EpisodeUIModel episode = GameState.GameStateBehaviour.Instance.UIGameModel.GetDefaultEpisodeForCharacter(_characterModel);
      if (episode != null)
      {
         // Without a default episode, _bodyCountRequired keeps the value from the prefab.
         _lockedCharacterPanel._bodyCountRequired = episode.KillsToUnlock;
      }
      // Characters that must be bought get the requires-purchase message; every other locked
      // character gets the plain locked message.
      _lockedCharacterPanel._lockedMessageLocId =
         _characterModel.RequiresPurchase
                          ? UIManager._instance._characterSelectScreen._requiresPurchasLocId
                          : UIManager._instance._characterSelectScreen._lockedMessageLocId;
      _lockedCharacterPanel.DoLocalization();
   }

   /// <summary>
   /// Maps the model's UnlockViewState to a display state, passing canPend true so that SetState
   /// may defer an unlock; any other UnlockViewState value leaves the display unchanged.
   /// </summary>
   public void RefreshState()
   {
      if (_characterModel.UnlockViewState == UnlockViewState.Locked)
      {
         SetState(UIEpisodeAlbumCoverItem.State.Locked, true);
      }
      else if (_characterModel.UnlockViewState == UnlockViewState.PendingUnlock)
      {
         SetState(UIEpisodeAlbumCoverItem.State.Unlocking, true);
      }
      else if (_characterModel.UnlockViewState == UnlockViewState.Unlocked)
      {
         SetState(UIEpisodeAlbumCoverItem.State.Unlocked, true);
      }
   }

   public override bool Locked
   {
      get
      {
         return _characterModel.Locked;
      }
   }

   /// <summary>
   /// The choice is stored on the model first, so OnEnable can restore it. The two buttons are
   /// always shown in opposite states: while the mask is on, only the unmask button is visible.
   /// </summary>
   public void EnableMask(bool enabled)
   {
      _characterModel.SetMask(enabled);
      if (_animator.isActiveAndEnabled)
      {
         _animator.SetBool("MaskEnabled", enabled);
      }
      _unmaskButton._maskButton.gameObject.SetActive(!enabled);
      _unmaskButton._unmaskButton.gameObject.SetActive(enabled);
   }

   /// <summary>
   /// Every AnimatorState trigger is cleared before the new one is set. This stops a trigger left
   /// unconsumed by a quick earlier change from firing afterwards. For example, after a fast left
   /// move and then a right move, only TweenInRight stays armed.
   /// </summary>
   public void SetAnimatorState(AnimatorState state)
   {
      // Triggers set on an inactive animator are dropped. The selection code hides the character
      // root of every card that is not selected.
      if (_animator.isActiveAndEnabled == false)
      {
         return;
      }
      string[] states = Enum.GetNames(typeof(AnimatorState));
      foreach (var animState in states)
      {
         _animator.ResetTrigger(animState);
      }
      _animator.SetTrigger(state.ToString());
   }

   public void DoLocalization()
   {
      _title.text = LocalizationManager.Instance.Translate(_characterModel.Name_BabelID);
      _description.text = LocalizationManager.Instance.Translate(_characterModel.Description_BabelID);
   }

   /// <summary>
   /// The grid dot always gets the requested state, while the screen animator may be given Locked
   /// instead when canPend allows a deferral.
   /// </summary>
   private void SetState(UIEpisodeAlbumCoverItem.State state, bool canPend)
   {
      // Example: the unlocking animation ends, OnUnlockingStateDone asks for Unlocked while the
      // model is still PendingUnlock, and UnlockSequenceViewed is called. A later RefreshState on
      // an Unlocked model skips the call.
      if (state == UIEpisodeAlbumCoverItem.State.Unlocked &&
          _characterModel.UnlockViewState != UnlockViewState.Unlocked)
      {
         _characterModel.UnlockSequenceViewed();
      }
      // The grid dot must be a UILockedAlbumCoverGridDot; the as cast yields null for any other
      // type.
      UILockedAlbumCoverGridDot lockedDot = _uiAlbumCoverGridDot as UILockedAlbumCoverGridDot;
      lockedDot.SetState(state);
      if (canPend && state == UIEpisodeAlbumCoverItem.State.Unlocking)
      {
         // When this card is not the selected one, it shows Locked and _pendingUnlock stays unset.
         // The model stays PendingUnlock, so RefreshState tries again when the card is reselected.
         if (_scrollRectSnap.SelectedItem != this)
         {
            // unlock when you get back to this char
            state = UIEpisodeAlbumCoverItem.State.Locked;
         }
         else if (_scrollRectSnap.HasRecentered == false)
         {
            // hasn't recentered, wait for transition into episode to play nicely
            state = UIEpisodeAlbumCoverItem.State.Locked;
            _pendingUnlock = true;
         }
      }
      // While the screen animator is inactive, the trigger is dropped and _state keeps its old
      // value.
      if (_screenAnimator.isActiveAndEnabled == false)
      {
         return;
      }
      // Trigger names must match the State member names.
      _screenAnimator.SetTrigger(state.ToString());
      _state = state;
   }

   void Update()
   {
      UpdateSepiatone();
      // The unmask button root follows the model's CanUnmask every frame.
      _unmaskButtonRoot.SetActive(_characterModel.CanUnmask);
      // Need to wait for episode scrollsnap to recenter.
      // Due to sfx and explosion vfx spawning being sync(optimization)
      // If you quickly transition away from char screen before new episode recenters
      // you will see the visuals but not hear the sound
      if (_pendingUnlock && _scrollRectSnap.HasRecentered)
      {
         _pendingUnlock = false;
         // canPend is false here, so this replay cannot be deferred a second time.
         SetState(UIEpisodeAlbumCoverItem.State.Unlocking, false);
      }
   }

   /// <summary>
   /// Colours come from the episode-select screen's sepia image, so both screens use the same tint.
   /// </summary>
   private void UpdateSepiatone(Material material)
   {
      material.SetFloat("_Intensity", _sepiatoneIntensity); 
      material.SetColor("_IntensityColor", UIManager._instance._episodeSelectScreen._sepiatone_image._intensityColor);
      material.SetColor("_SepiaConvert", UIManager._instance._episodeSelectScreen._sepiatone_image._sepiaConvert);
   }

   private void UpdateSepiatone()
   {
      UpdateSepiatone(_title.fontMaterial);
      UpdateSepiatone(_description.fontMaterial);
      foreach (var material in _meshMaterials)
      {
         material.SetFloat("_Intensity", _sepiatoneIntensity); 
         material.SetColor("_IntensityColor", UIManager._instance._episodeSelectScreen._sepiatone_image._intensityColor);
         material.SetColor("_SepiaConvert", UIManager._instance._episodeSelectScreen._sepiatone_image._sepiaConvert);
      }
      // TextMeshPro draws fallback-font glyphs in TMP_SubMeshUI children that have their own
      // materials. Inactive children are included so they match when they appear.
      TMP_SubMeshUI[] subMeshUIs = _title.GetComponentsInChildren<TMP_SubMeshUI>(true);
      foreach (var subMesh in subMeshUIs)
      {
         if (subMesh == null)
         {
            continue;
         }
         UpdateSepiatone(subMesh.material);
      }
      foreach (var subMesh in _description.GetComponentsInChildren<TMP_SubMeshUI>(true))
      {
         UpdateSepiatone(subMesh.material);
      }
   }

   public bool CanUnmask()
   {
      return _characterModel.CanUnmask;
   }

   /// <summary>
   /// Asks for Unlocked with canPend false, which also marks the model's unlock sequence as viewed.
   /// </summary>
   public void OnUnlockingStateDone()
   {
      SetState(UIEpisodeAlbumCoverItem.State.Unlocked, false);
   }

   public void OnCompletingStateDone()
   {
   }

   /// <summary>
   /// On deselection, any unlock still in progress is finished first, and then the display is
   /// rebuilt from the model.
   /// </summary>
   protected override void OnSelect(bool select, int index, int previousIndex, bool immediate)
   {
      if (select == false)
      {
         HandleUnresolvedPendingStates();
      }
      RefreshState();
   }

   /// <summary>
   /// Forces Unlocked when an unlock is deferred or was the last trigger sent, so the unlock
   /// sequence counts as viewed even if the animation never finished.
   /// </summary>
   public void HandleUnresolvedPendingStates()
   {
      if (_pendingUnlock || _state == UIEpisodeAlbumCoverItem.State.Unlocking)
      {
         SetState(UIEpisodeAlbumCoverItem.State.Unlocked, false);
      }
   }


   // for playing sfx at the right moments during anim
   // Unlocking
   public void AnimEvent_PlayUnlockingSound()
   {
      // The sound clip comes from the episode-select screen, so both screens share it.
      AudioManagerBehaviour.Instance.PlayUiSound(UIManager._instance._episodeSelectScreen._unlockingSound);
   }

   // Completing
   public void AnimEvent_PlayCompletingSound()
   {
      AudioManagerBehaviour.Instance.PlayUiSound(UIManager._instance._episodeSelectScreen._completingSound);
   }
}
