/*
 * Drives a character prefab. ChangeWeapon swaps the model under WeaponParent, tells the UI, and
 * then sets the animator's weapon parameters. SetMaskVisibility toggles between the masked and
 * unmasked mesh sets.
 */
using UnityEngine;
using System.Collections.Generic;
using GameState.Weapons;
using GameState;

public class CharacterBehaviour : MonoBehaviour
{
    public Animator CharacterAnimator;
    public Transform Scale;
    public Transform WeaponParent;
    public List<GameObject> MaskedMeshList = new List<GameObject>();
    public List<GameObject> UnmaskedMeshList = new List<GameObject>();

    public void ChangeWeapon(f13WeaponAssets weaponAssets)
    {
        // Destroy is deferred, so destroying children while iterating over them leaves the
        // iteration intact.
        foreach (Transform child in WeaponParent)
        {
            Destroy(child.gameObject);
        }

        var unarmed = weaponAssets.WeaponID == GameStateBehaviour.Instance.UIGameModel.UnarmedWeapon.ID;
        if (!unarmed)
        {
            var weaponInstance = Instantiate(weaponAssets.Prefab.gameObject);
            // Passing false keeps the prefab's local transform relative to WeaponParent instead of
            // its world pose.
            weaponInstance.transform.SetParent(WeaponParent, false);
            weaponInstance.layer = LayerMask.NameToLayer("Player");
        }

        UIManager._instance.OnWeaponChanged(GameStateBehaviour.Instance.UIGameModel.FindWeapon(weaponAssets.WeaponID));

        RefreshWeaponParams(weaponAssets);
    }

    public void RefreshWeaponParams(f13WeaponAssets weaponAssets)
    {
        // Nothing is set while the animator is disabled.
        if(!CharacterAnimator.enabled) {
            return;
        }
        // Every WeaponIs<type> bool is cleared first, so after this step only the bool for the
        // current weapon type is true.
        foreach (var wt in System.Enum.GetValues(typeof(Config.WeaponType)))
        {
            CharacterAnimator.SetBool("WeaponIs" + wt.ToString(), false);
        }
        CharacterAnimator.SetBool("WeaponIs" + weaponAssets.WeaponType.ToString(), true);
        CharacterAnimator.SetInteger("WeaponID", weaponAssets.NameHashID);
    }

    /// <summary>
    /// true shows the masked meshes and hides the unmasked ones; false does the reverse.
    /// </summary>
    public void SetMaskVisibility(bool visible)
    {
        foreach (GameObject maskedMesh in MaskedMeshList)
        {
            maskedMesh.SetActive(visible);
        }

        foreach (GameObject unmaskedMesh in UnmaskedMeshList)
        {
            unmaskedMesh.SetActive(!visible);
        }
    }

    void Awake() {
    }

}
