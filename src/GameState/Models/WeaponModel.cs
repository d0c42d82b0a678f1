/*
 * Models one weapon's owned count and equip count, reading its type, tier, assets and animations
 * from its WeaponConfig. Gaining a copy checks tier-wide achievements and the weapon's own unlock
 * achievement on the parent game model. Configure must run first, since the game model and config
 * it stores are used by nearly every member.
 */
using Config;
using GameState.Persistence.Models;
using GameState.Weapons;
using System;
using System.Linq;
using UnityEngine;

namespace GameState.Models
{
	public class WeaponModel : ModelBase, GameState.Loot.ILootItem
	{

		#region Properties

		private GameModel _gameModel;
		private WeaponConfig _weaponConfig;

		public int Quantity { get; protected set; }
		public int NumTimesEquipped { get; protected set; }

		public WeaponType Type { get { return _weaponConfig.Type; } }
		public WeaponTier Tier { get { return _weaponConfig.Tier; } }
		public GameState.Loot.LootType LootType { get { return Loot.LootType.Weapon; } }
		public WeaponAssetsBase WeaponAssets { get; protected set; }
		/// <summary>
		/// Both animation properties build a new array from the config list on every read.
		/// </summary>
		public GameObject[] AnimationPrefabs { get { return _weaponConfig.AnimationPrefabs.ToArray(); } }
		public BonusKillInfo[] BonusKillAnimations { get { return _weaponConfig.BonusKillAnimations.ToArray(); } }

		#endregion

		#region Constructors

		public WeaponModel() { }
		#endregion


		#region Methods
		public void IncrementQuantity()
		{
			Quantity++;

			// Quantity is raised first so this weapon counts toward its own tier check. The unlock
			// achievement is reported on every increment, not just the first.
			CheckAllInTierAchievement();

			if (_weaponConfig.UnlockAchievement != null)
			{
				_gameModel.ReportUniqueAchievement(_weaponConfig.UnlockAchievement.Type);
			}
		}
		public void DecrementQuantity()
		{
			// Quantity never goes below zero; decrementing at zero throws and leaves it unchanged.
			if (Quantity - 1 < 0)
			{
				throw new Exception("Cannot decrement weapon count below zero");
			}

			Quantity--;
		}

		public void Equip()
		{
			NumTimesEquipped++;
		}

		#endregion

		#region Persistance
		
		public override PersistableObjectBase ToPersistableObject()
		{
			return new PersistWeapon()
			{
				ID = this.ID,
				Locked = this.Locked,
				Quantity = this.Quantity,
				NumTimesEquipped = this.NumTimesEquipped,
			};
		}

		protected override void FromPersistableObjectImplementation(PersistableObjectBase persistableObject)
		{
			var persistWeapon = (PersistWeapon)persistableObject;
			this.Locked = persistWeapon.Locked;
			this.Quantity = persistWeapon.Quantity;
			this.NumTimesEquipped = persistWeapon.NumTimesEquipped;
		}

		#endregion

		protected override void Configure(ConfigBase config, ModelBase parent, int? setIndex)
		{
			base.Configure(config, parent, setIndex);
			_gameModel = (GameModel)parent;
			_weaponConfig = (WeaponConfig)config;

			Quantity = 0;
			NumTimesEquipped = 0;

			// Assets are built once from the config at configuration time.
			WeaponAssets = new f13WeaponAssets(_weaponConfig);
		}


		#region Achievements
		private void CheckAllInTierAchievement()
		{
			//Check if all weapons in this tier are unlocked
			var sameTierWeapons = _gameModel.AllWeapons.Where(w => w.Tier == this.Tier);
			// Every weapon of this tier, this one included, must be unlocked with a quantity above
			// zero. For example, in a tier of three weapons where one still has quantity 0,
			// nothing is reported.
			bool allUnlocked = sameTierWeapons.All(w => !w.Locked && w.Quantity > 0);
			if (allUnlocked)
			{
				Config.AchievementType achieve;
				switch (this.Tier)
				{
					case WeaponTier.Tier1:
						achieve = AchievementType.BronzeWeapon;
						break;
					case WeaponTier.Tier2:
						achieve = AchievementType.SilverWeapon;
						break;
					case WeaponTier.Tier3:
						achieve = AchievementType.GoldWeapon;
						break;
					// Any tier other than the three listed maps to the bronze achievement.
					default:
						achieve = AchievementType.BronzeWeapon;
						break;
				}

				_gameModel.ReportUniqueAchievement(achieve);
			}
		}

        #endregion
    }
}
