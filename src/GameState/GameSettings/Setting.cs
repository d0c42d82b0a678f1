using System.Collections.Generic;

namespace GameState.GameSettings
{
    /// <summary>
    /// Which settings menu row shows the setting.
    /// </summary>
    public enum SettingType
    {
        ComboBox,
        Slider,
        Toggle,
        GoreToggle
    }

    public abstract class SettingBase
    {
        protected SettingBase(string title_BabelID, SettingType type, bool hideInSettingsMenu)
        {
            Title_BabelID = title_BabelID;
            Type = type;
            HideInSettingsMenu = hideInSettingsMenu;
        }

        public string Title_BabelID { get; private set; }
        public SettingType Type { get; private set; }
        public bool HideInSettingsMenu { get; private set; }
    }

    /// <summary>
    /// One player setting. Range lists the choices of a combo box, or the minimum and maximum of a
    /// slider. A change only records the value; SettingsBundle.Apply hands it on.
    /// </summary>
    public class Setting<T> : SettingBase
    {
        public Setting(string title_BabelID, SettingType type, T value, List<T> range = null, bool hideInSettingsMenu = false)
            : base(title_BabelID, type, hideInSettingsMenu)
        {
            Value = value;
            Range = range;
        }

        public T Value { get; private set; }
        public List<T> Range { get; private set; }

        public void OnChange(T value)
        {
            Value = value;
        }

        /// <summary>
        /// A slider reports its final value here when the pointer is released.
        /// </summary>
        public void OnPointerUp(T value)
        {
            Value = value;
        }
    }
}
