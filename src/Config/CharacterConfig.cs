/*
 * Character asset made from the Game Config menu, holding its description text ID, visibility and
 * purchase flags, default weapon, the prefab that cinematics instantiate, and its animator
 * controllers.
 */
using UnityEngine;
using Sirenix.OdinInspector;

namespace Config
{
    [CreateAssetMenu(fileName = "New Character", menuName = "Game Config/Character Config", order = 2)]
    public class CharacterConfig : ConfigBase
    {
        public string Description_BabelID;

        public bool IsHidden;
        public bool RequiresPurchase;

        public WeaponConfig DefaultWeapon;

        public CharacterBehaviour Prefab;
        public RuntimeAnimatorController InGameAnimatorController;
        public AnimatorOverrideController AnimatorOverrideController;
    }
}
