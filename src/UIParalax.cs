/*
 * Each LateUpdate moves this RectTransform to its parent's world position times
 * _positionMultiplier; for example, (100, 50, 0) times 0.5 gives (50, 25, 0).
 */
using GameState.UIModels;
using UnityEngine;

public class UIParalax : MonoBehaviour
{
    public float _positionMultiplier;

    public bool _debug;

    private void Start()
    {
    }

    private void LateUpdate()
    {
        RectTransform rect = this.transform as RectTransform;
        rect.position = transform.parent.transform.position * _positionMultiplier;

        if (_debug)
        {
            Debug.Log(transform.parent.transform.position);
        }
    }
}
