/*
 * Moves a controller-driven highlight across Unity UI Selectables, for a caller that runs Update
 * each frame. GetDirection turns four configurable input actions into a vector with components of
 * -1, 0 or 1. UpdateSelection steps the current Selectable along its navigation links and plays a
 * select sound when the selection changes. HighlightSelected then shows that selection.
 * _defaultSelection is used whenever no selection is held. When IsButtonNavigation returns false,
 * the held selection is deselected but kept, so navigation resumes from it later.
 */
using System;
using System.Linq;
using Rewired;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class ControllerNavigation
{
    public Selectable _defaultSelection;
    public InputManager.Action _horizontalNegative = InputManager.Action.Navigate_Left;
    public InputManager.Action _horizontalPositive = InputManager.Action.Navigate_Right;
    public InputManager.Action _verticalNegative = InputManager.Action.Navigate_Down;
    public InputManager.Action _verticalPositive = InputManager.Action.Navigate_Up;

    private Selectable _selection;
    public Selectable Selection
    {
        get => _selection;
        set => _selection = value;
    }

    /// <summary>
    /// Each axis checks its negative action first, so pressing both directions on an axis gives -1.
    /// Holding left and up gives (-1, 1).
    /// </summary>
    public Vector2 GetDirection()
    {
        var x = InputManager._instance.GetActionRepeating(_horizontalNegative)
            ? -1
            : InputManager._instance.GetActionRepeating(_horizontalPositive)
                ? 1
                : 0;

        var y = InputManager._instance.GetActionRepeating(_verticalNegative)
            ? -1
            : InputManager._instance.GetActionRepeating(_verticalPositive)
                ? 1
                : 0;

        return new Vector2(x, y);
    }

    private void UpdateSelection()
    {
        var direction = GetDirection();
        // Each component is -1, 0 or 1, so the magnitude is 0, 1 or about 1.41; only 0 means no
        // direction was pressed.
        if (direction.magnitude < 1.0f) return;

        var previousSelection = _selection;

        // Horizontal wins over vertical: for (1, 1) the selection moves right if a right neighbour
        // exists, otherwise up. With no neighbour in the pressed direction, the selection stays
        // and no sound plays.
        if (direction.x > 0.0f && _selection.FindSelectableOnRight() != null)
            _selection = _selection.FindSelectableOnRight();
        else if (direction.x < 0.0f && _selection.FindSelectableOnLeft() != null)
            _selection = _selection.FindSelectableOnLeft();
        else if (direction.y > 0.0f && _selection.FindSelectableOnUp() != null)
            _selection = _selection.FindSelectableOnUp();
        else if (direction.y < 0.0f && _selection.FindSelectableOnDown() != null)
            _selection = _selection.FindSelectableOnDown();

        if (previousSelection != _selection && _selection != null) UIManager.PlaySelect();
    }

    public void Update()
    {
        // Input is ignored while the application window lacks focus.
        if (!Application.isFocused)
            return;

        if (!InputManager._instance.IsButtonNavigation())
        {
            if (_selection)
            {
                // This runs every frame while not in button navigation, and _selection is not
                // cleared.
                _selection.OnDeselect(null);
            }

            return;
        }

        // UpdateSelection dereferences _selection, so it must be set first; without a default
        // there is nothing to navigate.
        if (_selection == null)
        {
            if (_defaultSelection == null) return;
            _selection = _defaultSelection;
        }

        UpdateSelection();
        HighlightSelected();
    }

    public void HighlightSelected()
    {
        if (!InputManager._instance.IsButtonNavigation()) return;

        if (_selection == null) _selection = _defaultSelection;
        if (_selection == null) return;

        var asToggle = _selection as Toggle;
        // A Toggle is switched on instead of being selected, so moving onto a toggle turns it on.
        if (asToggle)
        {
            asToggle.isOn = true;
        }
        else
        {
            _selection.Select();
            _selection.OnSelect(null);
        }
    }
}
