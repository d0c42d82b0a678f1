// Stand-in for UnityEngine.Input: no device, so nothing touches the screen, and nothing is pressed unless a test presses it through the stand-in members below.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        Backslash = 92
    }

    public static class Input
    {
        // First frame held, and first frame no longer held (int.MaxValue while held).
        private static readonly Dictionary<KeyCode, (int from, int to)> _keys = new Dictionary<KeyCode, (int from, int to)>();
        private static readonly Dictionary<int, (int from, int to)> _mouseButtons = new Dictionary<int, (int from, int to)>();

        // mousePosition has a stand-in setter (Unity reads it from the device).
        public static Vector3 mousePosition { get; set; }
        public static int touchCount { get; }

        // Stand-in only: the key goes down in the next frame and stays held until ReleaseKey.
        public static void PressKey(KeyCode key)
        {
            _keys[key] = (Time.frameCount + 1, int.MaxValue);
        }

        // Stand-in only: the key is no longer held from the next frame.
        public static void ReleaseKey(KeyCode key)
        {
            (int from, int to) held;
            if (_keys.TryGetValue(key, out held))
                _keys[key] = (held.from, Time.frameCount + 1);
        }

        // Stand-in only: the button goes down in the next frame and stays held until ReleaseMouseButton.
        public static void PressMouseButton(int button)
        {
            _mouseButtons[button] = (Time.frameCount + 1, int.MaxValue);
        }

        // Stand-in only: the button is no longer held from the next frame.
        public static void ReleaseMouseButton(int button)
        {
            (int from, int to) held;
            if (_mouseButtons.TryGetValue(button, out held))
                _mouseButtons[button] = (held.from, Time.frameCount + 1);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            (int from, int to) held;
            return _keys.TryGetValue(key, out held) && held.from == Time.frameCount && held.to > Time.frameCount;
        }

        public static bool GetMouseButtonDown(int button)
        {
            (int from, int to) held;
            return _mouseButtons.TryGetValue(button, out held) && held.from == Time.frameCount && held.to > Time.frameCount;
        }

        public static bool GetMouseButton(int button)
        {
            (int from, int to) held;
            return _mouseButtons.TryGetValue(button, out held) && held.from <= Time.frameCount && held.to > Time.frameCount;
        }
    }
}
