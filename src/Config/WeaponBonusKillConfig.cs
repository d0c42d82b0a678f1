/*
 * Stores bonus-kill prefabs per weapon type. GetList maps a WeaponType to its list, and Add
 * appends a prefab to that list unless the same prefab is already there.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Config
{
    [System.Serializable]
    public class BonusKillInfo
    {
        public GameObject Prefab;
    }

    [CreateAssetMenu(fileName = "Weapon Bonus Kill Config", menuName = "Game Config/Weapon Bonus Kill Config", order = 200)]
    public class WeaponBonusKillConfig : ScriptableObject
    {
        /// <summary>
        /// Each list starts empty, so Add can append to a freshly created instance without a null
        /// list.
        /// </summary>
        public List<BonusKillInfo> Unarmed = new List<BonusKillInfo>();
        public List<BonusKillInfo> Blade = new List<BonusKillInfo>();
        public List<BonusKillInfo> Blunt = new List<BonusKillInfo>();
        public List<BonusKillInfo> Fist = new List<BonusKillInfo>();
        public List<BonusKillInfo> SmallWeapon = new List<BonusKillInfo>();
        public List<BonusKillInfo> Spear = new List<BonusKillInfo>();

        public List<BonusKillInfo> GetList(WeaponType type)
        {
            // Unique and any type not listed here give null, so callers must check the result
            // before using it.
            switch (type)
            {
                case WeaponType.Unarmed:
                    return Unarmed;
                case WeaponType.Blade:
                    return Blade;
                case WeaponType.Blunt:
                    return Blunt;
                case WeaponType.FistWeapon:
                    return Fist;
                case WeaponType.SmallWeapon:
                    return SmallWeapon;
                case WeaponType.Spear:
                    return Spear;
                case WeaponType.Unique:
                    return null;
            }

            return null;
        }

        public void Add(WeaponType type, GameObject prefab)
        {
            // list is null for Unique or unmapped types, and the foreach below then throws a
            // NullReferenceException.
            List<BonusKillInfo> list = GetList(type);

            foreach (BonusKillInfo animInfo in list)
            {
                // Compares prefabs by reference, so a duplicate is logged as an error and not
                // added a second time.
                if (animInfo.Prefab == prefab)
                {
                    Debug.LogError( "Animation already in list");
                    return;
                }
            }

            BonusKillInfo newInfo = new BonusKillInfo();
            newInfo.Prefab = prefab;
            list.Add(newInfo);
        }
    }
}
