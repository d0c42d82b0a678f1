// Stand-in for Rewired (input): no controller is attached and nothing fires on its own; input event delegates are
// stored, and the stand-in-only Simulate*/Raise* members let a test connect a joystick or press an action or button.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public enum ControllerType
    {
        Keyboard,
        Joystick,
    }

    public enum UpdateLoopType
    {
        Update,
    }

    public enum InputActionEventType
    {
        ButtonJustPressed,
    }

    public struct InputActionEventData
    {
    }

    public class ControllerStatusChangedEventArgs : EventArgs
    {
        internal ControllerStatusChangedEventArgs(int controllerId, ControllerType controllerType)
        {
            this.controllerId = controllerId;
            this.controllerType = controllerType;
        }

        public int controllerId { get; private set; }
        public ControllerType controllerType { get; private set; }
    }

    public class Controller
    {
        internal Controller(int id, ControllerType type)
        {
            this.id = id;
            this.type = type;
        }

        public int id { get; private set; }
        public ControllerType type { get; private set; }

        internal int _buttonDownFrame = -1;

        // No device: no button goes down unless a test presses one.
        public bool GetAnyButtonDown()
        {
            return _buttonDownFrame == Time.frameCount;
        }

        // Stand-in only: a button of the controller goes down for one frame, this one if inside a frame, else the next.
        public void SimulateAnyButtonDown()
        {
            _buttonDownFrame = PressFrame();
        }

        internal static int PressFrame()
        {
            return EngineLoop.inFrame ? Time.frameCount : Time.frameCount + 1;
        }
    }

    public class Joystick : Controller
    {
        internal Joystick(int id) : base(id, ControllerType.Joystick)
        {
        }
    }

    public static class ReInput
    {
        public static event Action<ControllerStatusChangedEventArgs> ControllerPreDisconnectEvent;

        public static PlayerHelper players { get; private set; } = new PlayerHelper();
        public static ControllerHelper controllers { get; private set; } = new ControllerHelper();

        // Stand-in only: Rewired as a new run of the program finds it, with no players, controllers or handlers.
        public static void Reset()
        {
            players = new PlayerHelper();
            controllers = new ControllerHelper();
            ControllerPreDisconnectEvent = null;
        }

        public class PlayerHelper
        {
            private readonly Dictionary<int, Player> _players = new Dictionary<int, Player>();

            public Player GetPlayer(int playerId)
            {
                Player player;
                if (!_players.TryGetValue(playerId, out player))
                {
                    player = new Player();
                    _players[playerId] = player;
                }
                return player;
            }

            internal IEnumerable<Player> AllPlayers
            {
                get { return _players.Values; }
            }
        }

        public class ControllerHelper
        {
            private readonly List<Controller> _controllers = new List<Controller>();
            private int _nextJoystickId;

            public IEnumerable<Controller> Controllers
            {
                get { return _controllers; }
            }

            // Stand-in only: a joystick is plugged in.
            public Joystick SimulateJoystickConnected()
            {
                var joystick = new Joystick(_nextJoystickId++);
                _controllers.Add(joystick);
                return joystick;
            }

            // Stand-in only: the joystick is unplugged; ControllerPreDisconnectEvent is raised while it is still assigned,
            // then it is removed from every player.
            public void SimulateJoystickDisconnected(Joystick joystick)
            {
                if (ControllerPreDisconnectEvent != null)
                {
                    ControllerPreDisconnectEvent(new ControllerStatusChangedEventArgs(joystick.id, joystick.type));
                }
                _controllers.Remove(joystick);
                foreach (Player player in players.AllPlayers)
                {
                    player.controllers.RemoveController(joystick);
                }
            }
        }
    }

    public class Player
    {
        private class InputEventDelegate
        {
            public Action<InputActionEventData> callback;
            public InputActionEventType eventType;
            public string actionName;
        }

        private readonly List<InputEventDelegate> _delegates = new List<InputEventDelegate>();
        // Action name -> the frame its button went down in.
        private readonly Dictionary<string, int> _pressFrames = new Dictionary<string, int>();

        internal Player()
        {
            controllers = new ControllerHelper();
        }

        public ControllerHelper controllers { get; private set; }

        public class ControllerHelper
        {
            private readonly List<Controller> _controllers = new List<Controller>();

            public int joystickCount
            {
                get { return _controllers.FindAll(c => c.type == ControllerType.Joystick).Count; }
            }

            public void AddController(Controller controller, bool removeFromOtherPlayers)
            {
                if (removeFromOtherPlayers)
                {
                    foreach (Player player in ReInput.players.AllPlayers)
                    {
                        player.controllers.RemoveController(controller);
                    }
                }
                if (!_controllers.Contains(controller))
                {
                    _controllers.Add(controller);
                }
            }

            internal bool RemoveController(Controller controller)
            {
                return _controllers.Remove(controller);
            }

            public bool ContainsController(ControllerType controllerType, int controllerId)
            {
                return _controllers.Exists(c => c.type == controllerType && c.id == controllerId);
            }

            // The assigned controller whose button went down last; none before a press.
            public Controller GetLastActiveController()
            {
                Controller last = null;
                foreach (Controller controller in _controllers)
                {
                    if (controller._buttonDownFrame >= 0 && (last == null || controller._buttonDownFrame > last._buttonDownFrame))
                    {
                        last = controller;
                    }
                }
                return last;
            }
        }

        public void AddInputEventDelegate(Action<InputActionEventData> callback, UpdateLoopType updateLoop, InputActionEventType eventType, string actionName)
        {
            _delegates.Add(new InputEventDelegate { callback = callback, eventType = eventType, actionName = actionName });
        }

        public void RemoveInputEventDelegate(Action<InputActionEventData> callback)
        {
            _delegates.RemoveAll(d => d.callback == callback);
        }

        public bool GetButtonDown(string actionName)
        {
            int frame;
            return _pressFrames.TryGetValue(actionName, out frame) && frame == Time.frameCount;
        }

        // A press counts as the first repeat; the stand-in holds no button longer than a frame.
        public bool GetButtonRepeating(string actionName)
        {
            return GetButtonDown(actionName);
        }

        public float GetAxis(string actionName)
        {
            return 0f;
        }

        // Stand-in only: the action's button goes down; the delegates registered for it with ButtonJustPressed run, and
        // GetButtonDown/GetButtonRepeating answer true for one frame (this one if inside a frame, else the next).
        public void RaiseButtonPressed(string actionName)
        {
            _pressFrames[actionName] = Controller.PressFrame();
            foreach (InputEventDelegate d in _delegates.ToArray())
            {
                if (d.actionName == actionName && d.eventType == InputActionEventType.ButtonJustPressed)
                {
                    d.callback(new InputActionEventData());
                }
            }
        }
    }
}
