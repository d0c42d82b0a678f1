/*
 * Runtime state of one playable character, configured from a CharacterConfig under a GameModel
 * parent. It tracks lock and purchase state, body count, mask state and whether the unlock was
 * seen. It links to the episode that uses it as default and to its default weapon among the game's
 * weapons. Configure needs Game.AllWeapons already filled with a weapon matching the config's
 * default weapon ID. Only the mutable fields round-trip through PersistCharacter; the rest comes
 * from config again.
 */
using System;
using System.Linq;
using Config;
using GameState.Interfaces;
using GameState.Persistence.Models;
using UnityEngine;

namespace GameState.Models
{
    public class CharacterModel : ModelBase, INonConsumable
    {
        private CharacterConfig _characterConfig;
        private EpisodeModel _defaultForEpisode;
        private bool _isHidden;

        public GameModel Game { get; private set; }
        public string Description_BabelID { get; protected set; }
        public bool RequiresPurchase { get; protected set; }
        public int BodyCount { get; protected set; }
        public bool IsMaskOn { get; protected set; }
        public WeaponModel DefaultWeapon { get; protected set; }

        /// <summary>
        /// The episode this character is the default character of, or null if none.
        /// </summary>
        public EpisodeModel DefaultForEpisode
        {
            get
            {
                // The cache only keeps a non-null result. For a character that is no episode's
                // default, the search over all episodes runs again on every access.
                if (_defaultForEpisode == null)
                {
                    _defaultForEpisode = Game.AllEpisodes.FirstOrDefault(e => e.DefaultCharacter == this);
                }
                return _defaultForEpisode;
            }
        }

        /// <summary>
        /// This character is not available to the player.
        /// </summary>
        public bool IsHidden
        {
            // For an episode default, the episode's hidden state wins over the character's own
            // config flag.
            get { return DefaultForEpisode != null? DefaultForEpisode.IsHidden : _isHidden; }
        }

        public CharacterBehaviour Prefab
        {
            get { return _characterConfig.Prefab; }
        }

        public AnimatorOverrideController AnimatorOverrideController
        {
            get { return _characterConfig.AnimatorOverrideController; }
        }

        public RuntimeAnimatorController InGameAnimatorController
        {
            get { return _characterConfig.InGameAnimatorController; }
        }

        public bool ViewedUnlock { get; protected set; }
        public bool IsPurchased { get; private set; }

        /// <summary>
        /// Guards run in order. An episode default stays locked while its episode is locked. Other
        /// characters that need purchase stay locked until bought. An already unlocked character is
        /// left as is. An episode default unlocks with its episode even if RequiresPurchase is set.
        /// </summary>
        public override void Unlock()
        {
            if (DefaultForEpisode != null && DefaultForEpisode.Locked)
            {
                return;
            }

            if (DefaultForEpisode == null && RequiresPurchase && !IsPurchased)
            {
                return;
            }

            if (!Locked)
            {
                return;
            }

            base.Unlock();
        }

        public void Purchase(bool isRestoring = false)
        {
            if (!Locked)
            {
                throw new Exception("Cannot purchase an unlocked character");
            }

            // Set before Unlock so the purchase guard lets it through. For an episode default
            // whose episode is still locked, Unlock returns early and the character stays locked
            // while marked purchased.
            IsPurchased = true;
            Unlock();
            // Restoring skips the weapon grant, so restored purchases don't hand out another copy.
            if (!isRestoring)
            {
                TryGiveDefaultWeapon();
            }
        }

        public void RevokePurchase()
        {
            IsPurchased = false;
            // Relocks directly, bypassing the guards in Unlock.
            Locked = true;
            // Removes one unit only if any is held, so quantity never drops below zero here.
            if (DefaultWeapon.Quantity > 0)
            {
                DefaultWeapon.DecrementQuantity();    
            }
            if (Game.CurrentWeapon == DefaultWeapon)
            {
                Game.ChangeCurrentWeapon(Game.UnarmedWeapon);
            }
        }

        public void TryGiveDefaultWeapon()
        {
            // Only a locked default weapon is granted. If the weapon was already unlocked, for
            // example through another character sharing it, nothing is added and the current
            // weapon is not changed.
            if (!DefaultWeapon.Locked)
            {
                return;
            }

            DefaultWeapon.Unlock();
            DefaultWeapon.IncrementQuantity();
            Game.ChangeCurrentWeapon(DefaultWeapon);
        }

        public void AddToBodyCount(int count)
        {
            // Zero is accepted and changes nothing.
            if (count < 0)
            {
                throw new Exception("Cannot add negative body count");
            }
            BodyCount += count;
        }

        public void UnlockViewed()
        {
            if (Locked)
            {
                throw new Exception("Cannot mark viewed unlock on a locked character");
            }

            ViewedUnlock = true;
        }

        public void SetMasked(bool isMaskOn)
        {
            IsMaskOn = isMaskOn;
        }

        protected override void Configure(ConfigBase config, ModelBase parent, int? setIndex)
        {
            base.Configure(config, parent, setIndex);
            _characterConfig = (CharacterConfig) config;
            Game = (GameModel) Parent;
            Description_BabelID = _characterConfig.Description_BabelID;
            RequiresPurchase = _characterConfig.RequiresPurchase;
            // Characters unlocked from the start count as already seen, so only later unlocks are
            // pending.
            ViewedUnlock = !config.Locked;
            IsMaskOn = true;
            _isHidden = _characterConfig.IsHidden;
            // First throws if no weapon has the configured default weapon's ID.
            DefaultWeapon = Game.AllWeapons.First(w => w.ID == _characterConfig.DefaultWeapon.InternalID);
        }

        public override PersistableObjectBase ToPersistableObject()
        {
            return new PersistCharacter
            {
                ID = ID,
                Locked = Locked,
                IsPurchased = IsPurchased,
                BodyCount = BodyCount,
                ViewedUnlock = ViewedUnlock,
                IsMaskless = IsMaskOn,
            };
        }

        protected override void FromPersistableObjectImplementation(PersistableObjectBase persistableObject)
        {
            var persist = (PersistCharacter) persistableObject;
            Locked = persist.Locked;
            IsPurchased = persist.IsPurchased;
            BodyCount = persist.BodyCount;
            ViewedUnlock = persist.ViewedUnlock;
            IsMaskOn = persist.IsMaskless;
        }
    }
}
