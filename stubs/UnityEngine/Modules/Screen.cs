// Stand-in for UnityEngine.Screen, Resolution, Cursor and QualitySettings: plain holders of the values set on them (there is no display).
using System;

namespace UnityEngine
{
    public struct Resolution
    {
        public int width;
        public int height;
        public int refreshRate;

        public override string ToString()
        {
            return string.Format("{0} x {1} @ {2}Hz", width, height, refreshRate);
        }
    }

    // Resolutions has a stand-in setter (Unity reads it from the display).
    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        /// <summary>
        /// dpi is always 0 here; Unity reports the display's DPI and gives 0 only when it is
        /// unknown.
        /// </summary>
        public static float dpi { get; }
        public static bool fullScreen { get; set; } = true;

        public static Resolution currentResolution { get; } = new Resolution { width = 1920, height = 1080, refreshRate = 60 };

        public static Resolution[] resolutions { get; set; } = { new Resolution { width = 1920, height = 1080, refreshRate = 60 } };

        /// <summary>
        /// The new size applies at once here, while in Unity the switch happens when the current
        /// frame ends.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }

    public enum ShadowQuality
    {
        Disable = 0,
        All = 2
    }

    public static class QualitySettings
    {
        private static int _level = 5;

        public static string[] names { get; } = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
        public static int vSyncCount { get; set; } = 1;
        public static ShadowQuality shadows { get; set; } = ShadowQuality.All;

        public static int GetQualityLevel()
        {
            return _level;
        }

        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true)
        {
            _level = Math.Max(0, Math.Min(index, names.Length - 1));
        }
    }
}
