using System;
using System.Collections.Generic;
using Rewired;
using UnityEngine;

/// <summary>
/// The game's input over Rewired: each Action is the Rewired action of the same name on one player.
/// </summary>
public class InputManager : MonoBehaviour
{
    public enum Action
    {
        None,
        Confirm,
        Cancel,
        Navigate_Up,
        Navigate_Down,
        Navigate_Left,
        Navigate_Right,
        Navigate_TabLeft,
        Navigate_TabRight,
        Setting_NextValue,
        Setting_PreviousValue,
        EpisodeSelect_LevelSelect,
        CharacterSelect_ToggleMask,
        WeaponSelect_WeaponCrate,
        WeaponSelect_Equip,
        WeaponSelect_SelectForTrade,
        RewardCrate_Equip,
        RewardCrate_Ok,
        RewardCrate_OkAll,
        Gameplay_Pause,
        Gameplay_Rewind,
        Gameplay_Restart,
        Gameplay_WeaponSelect,
        Gameplay_MotherHelp,
        Gameplay_MoveLeft,
        Gameplay_MoveRight,
        Gameplay_MoveUp,
        Gameplay_MoveDown,
        Gameplay_MoveHorizontal,
        Gameplay_MoveVertical,
        Develop_FinishLevel,
    }

    public enum InputMode
    {
        Mouse,
        Keyboard,
        Controller,
    }

    [Serializable]
    public class ActionGlyph
    {
        public Action _action;
        public Sprite _glyph;
    }

    public static InputManager _instance;

    public int _playerId = 0;
    public List<ActionGlyph> _actionGlyphs = new List<ActionGlyph>();

    public event System.Action<ControllerStatusChangedEventArgs> _controllerPreDisconnectEvent;

    private Player _player;

    private void Awake()
    {
        _instance = this;
        _player = ReInput.players.GetPlayer(_playerId);
        ReInput.ControllerPreDisconnectEvent += OnControllerPreDisconnect;
    }

    private void OnDestroy()
    {
        ReInput.ControllerPreDisconnectEvent -= OnControllerPreDisconnect;
    }

    /// <summary>
    /// The handler runs on the frame the action's button goes down.
    /// </summary>
    public void AddPressEvent(Action action, System.Action<InputActionEventData> handler)
    {
        _player.AddInputEventDelegate(handler, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, action.ToString());
    }

    public void RemovePressEvent(System.Action<InputActionEventData> handler)
    {
        _player.RemoveInputEventDelegate(handler);
    }

    public bool GetActionDown(Action action)
    {
        return _player.GetButtonDown(action.ToString());
    }

    public bool GetActionRepeating(Action action)
    {
        return _player.GetButtonRepeating(action.ToString());
    }

    public float GetAxis(Action action)
    {
        return _player.GetAxis(action.ToString());
    }

    /// <summary>
    /// True while a gamepad is assigned to the player.
    /// </summary>
    public bool IsControllerActive()
    {
        return _player.controllers.joystickCount > 0;
    }

    /// <summary>
    /// The mode of the controller used last; mouse until anything is used.
    /// </summary>
    public InputMode GetInputMode()
    {
        Controller controller = _player.controllers.GetLastActiveController();
        if (controller == null)
        {
            return InputMode.Mouse;
        }

        switch (controller.type)
        {
            case ControllerType.Keyboard:
                return InputMode.Keyboard;
            case ControllerType.Joystick:
                return InputMode.Controller;
            default:
                return InputMode.Mouse;
        }
    }

    /// <summary>
    /// Selection is shown and moved by buttons unless the mouse was used last.
    /// </summary>
    public bool IsButtonNavigation()
    {
        return GetInputMode() != InputMode.Mouse;
    }

    /// <summary>
    /// True when any button of any controller went down this frame; a gamepad pressed that way
    /// becomes the player's.
    /// </summary>
    public bool FindActiveControllerOnButtonPress()
    {
        foreach (Controller controller in ReInput.controllers.Controllers)
        {
            if (!controller.GetAnyButtonDown())
            {
                continue;
            }

            if (controller.type == ControllerType.Joystick)
            {
                _player.controllers.AddController(controller, true);
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// The glyph sprite set for the action, or null when it has none.
    /// </summary>
    public Sprite GetActionGlyph(Action action)
    {
        foreach (ActionGlyph actionGlyph in _actionGlyphs)
        {
            if (actionGlyph._action == action)
            {
                return actionGlyph._glyph;
            }
        }
        return null;
    }

    private void OnControllerPreDisconnect(ControllerStatusChangedEventArgs args)
    {
        // Only a controller the player is using matters.
        if (!_player.controllers.ContainsController(args.controllerType, args.controllerId))
        {
            return;
        }

        if (_controllerPreDisconnectEvent != null)
        {
            _controllerPreDisconnectEvent(args);
        }
    }
}
