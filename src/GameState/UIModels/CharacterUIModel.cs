/*
 * Exposes a character model to the UI, mostly by forwarding its fields. It derives price, unmask
 * eligibility and unlock view state from the model and its optional default episode. The purchase
 * flow goes through the game's store and triggers a save, sends analytics, then calls the caller
 * back.
 */
using System.Linq;
using UnityEngine;

namespace GameState.UIModels
{
    public class CharacterUIModel : UIModelBase, IViewableUnlock
    {
        private Models.CharacterModel _characterModel;

        public CharacterUIModel(Models.CharacterModel model) : base(model)
        {
            _characterModel = model;
        }
        
        /// <summary>
        /// A character that is an episode's default takes that episode's price instead of its own
        /// Price.
        /// </summary>
        public int KillsToUnlock
        {
            get
            {
                if (_characterModel.DefaultForEpisode != null)
                {
                    return _characterModel.DefaultForEpisode.Price;
                } 
                else
                {
                    return _characterModel.Price;
                }
                
            }
        }

        public int BodyCount
        {
            get { return _characterModel.BodyCount; }
        }

        public string Description_BabelID
        {
            get { return _characterModel.Description_BabelID; }
        }

        public bool IsHidden
        {
            get { return _characterModel.IsHidden; }
        }

        public bool RequiresPurchase
        {
            get { return _characterModel.RequiresPurchase; }
        }

        /// <summary>
        /// Checked in order: an episode's default character can unmask only once that episode is
        /// completed, whatever its purchase state. Otherwise, a character that requires purchase
        /// can unmask only after it is bought, and every other character can.
        /// </summary>
        public bool CanUnmask
        {
            get
            {
                if (_characterModel.DefaultForEpisode != null)
                {
                    return _characterModel.DefaultForEpisode.Completed;
                }
                else if (_characterModel.RequiresPurchase && ! _characterModel.IsPurchased)
                {
                    return false;
                }
                else
                {
                    return true;    
                }
            }
        }

        public CharacterBehaviour Prefab
        {
            get { return _characterModel.Prefab; }
        }

        public AnimatorOverrideController AnimatorOverrideController
        {
            get { return _characterModel.AnimatorOverrideController; }
        }

        public RuntimeAnimatorController InGameAnimatorController
        {
            get { return _characterModel.InGameAnimatorController; }
        }
        
        /// <summary>
        /// Locked takes priority; once unlocked, PendingUnlock is reported while the model's
        /// ViewedUnlock is false, and Unlocked after that.
        /// </summary>
        public UnlockViewState UnlockViewState
        {
            get
            {
                if (_characterModel.Locked)
                {
                    return UnlockViewState.Locked;
                }

                return _characterModel.ViewedUnlock == false ? UnlockViewState.PendingUnlock : UnlockViewState.Unlocked;
            }
        }

        public bool IsMaskOn
        {
            get { return _characterModel.IsMaskOn; }
        }

        /// <summary>
        /// Both callbacks are required up front and a missing one throws immediately, even though
        /// the failure callback is only handed straight to the store.
        /// </summary>
        public void Buy(System.Action<CharacterUIModel> successCallback, System.Action failureCallback)
        {
            if (successCallback == null)
            {
                throw new System.Exception("No success callback for purchase episode");
            }
            if (failureCallback == null)
            {
                throw new System.Exception("No failure callback for purchase episode");
            }
            
            System.Action<object> storeSuccessCallback = (object output) =>
            {
                // The save is triggered before analytics and before the caller's callback runs.
                _characterModel.Game.TriggerSaveGame();

                // Both counts are taken after the store reported success and each is reduced by
                // one; with 4 unlocked and 2 purchased characters at that point, 3 and 1 are
                // reported.
                GameStateBehaviour.Instance.Analytics.BoughtCharacter(ID, _characterModel.Game.AllCharacters.Count(e => e.Locked == false) - 1, _characterModel.Game.AllCharacters.Count(e => e.IsPurchased) - 1);

                successCallback.Invoke(this);
            };

            _characterModel.Game.Store.PurchaseCharacter(_characterModel, storeSuccessCallback, failureCallback);
        }

        public void UnlockSequenceViewed()
        {
            _characterModel.UnlockViewed();
        }

        public void SetMask(bool isMaskOn)
        {
            _characterModel.SetMasked(isMaskOn);
        }
    }
}
