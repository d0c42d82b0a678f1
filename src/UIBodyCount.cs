/*
 * Shows the game model's total body count in a text field, refreshed every LateUpdate while a game
 * state instance exists.
 */
using GameState;
using TMPro;
using UnityEngine;

public class UIBodyCount : MonoBehaviour
{
    public TextMeshProUGUI _value;

    private void Start()
    {
    }

    private void LateUpdate()
    {
        if (GameStateBehaviour.Instance == null)
        {
            return;
        }

        _value.text = GameStateBehaviour.Instance.UIGameModel.TotalBodyCount.ToString();
    }
}
