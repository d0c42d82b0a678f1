/*
 * Holds a card's paired mask and unmask buttons; EnableMask shows only one of them at a time.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICharacterSelectUnmaskButton : MonoBehaviour
{
   public Button _maskButton;
   public Button _unmaskButton;
}
