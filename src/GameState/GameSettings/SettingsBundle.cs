using System;
using System.Collections.Generic;
using System.Linq;
using Config;
using GameState.Persistence.Settings;
using UnityEngine;

namespace GameState.GameSettings
{
    /// <summary>
    /// The player's settings. Those kept in SettingsConfig start from the platform defaults and are
    /// loaded from and saved to the settings file; resolution, window mode and graphics quality are
    /// read from the engine, which keeps them itself.
    /// </summary>
    public class SettingsBundle
    {
        private readonly SettingsPersister _persister = new SettingsPersister();

        public SettingsBundle(SettingsConfig defaults)
        {
            if (defaults == null)
            {
                throw new ArgumentNullException("defaults", "Default settings config is null");
            }

            SetFromConfig(defaults);

            Resolution = new Setting<Resolution>("setting_resolution", SettingType.ComboBox, Screen.currentResolution, Screen.resolutions.ToList());
            WindowedModeOn = new Setting<bool>("setting_windowed_mode", SettingType.Toggle, !Screen.fullScreen);
            GFXQuality = new Setting<string>("setting_gfx_quality", SettingType.ComboBox,
                QualitySettings.names[QualitySettings.GetQualityLevel()], QualitySettings.names.ToList());
        }

        public Setting<float> MusicVolume { get; private set; }
        public Setting<float> SFXVolume { get; private set; }
        public Setting<string> Language { get; private set; }
        public Setting<bool> SubtitlesOn { get; private set; }
        public Setting<bool> ShadowsOn { get; private set; }
        public Setting<bool> ColorFiltersOn { get; private set; }
        public Setting<bool> GoreOn { get; private set; }
        public Setting<bool> VSyncOn { get; private set; }

        public Setting<Resolution> Resolution { get; private set; }
        public Setting<bool> WindowedModeOn { get; private set; }
        public Setting<string> GFXQuality { get; private set; }

        /// <summary>
        /// Returns false when there is no settings file or it cannot be read; the settings then
        /// keep their defaults.
        /// </summary>
        public bool Load()
        {
            SettingsConfig saved;
            try
            {
                saved = _persister.Load();
            }
            catch (Exception e)
            {
                Debug.Log("Could not load the settings: " + e.Message);
                return false;
            }

            if (saved == null)
            {
                return false;
            }

            SetFromConfig(saved);
            return true;
        }

        public void Save()
        {
            var config = ScriptableObject.CreateInstance<SettingsConfig>();
            config.MusicVolume = MusicVolume.Value;
            config.SFXVolume = SFXVolume.Value;
            config.Language = Language.Value;
            config.SubtitlesOn = SubtitlesOn.Value;
            config.ShadowsOn = ShadowsOn.Value;
            config.ColorFiltersOn = ColorFiltersOn.Value;
            config.GoreOn = GoreOn.Value;
            config.VSyncOn = VSyncOn.Value;
            _persister.Save(config);
        }

        /// <summary>
        /// Hands the settings to the engine, the audio mixer and the localization, then saves them.
        /// Subtitles, colour filters and gore are read where they are used.
        /// </summary>
        public void Apply()
        {
            if (AudioManagerBehaviour.Instance != null)
            {
                AudioManagerBehaviour.Instance.Mixer.SetFloat("musicVolume", ToDecibels(MusicVolume.Value));
                AudioManagerBehaviour.Instance.Mixer.SetFloat("sfxVolume", ToDecibels(SFXVolume.Value));
            }

            Screen.SetResolution(Resolution.Value.width, Resolution.Value.height, !WindowedModeOn.Value);
            QualitySettings.SetQualityLevel(Math.Max(0, Array.IndexOf(QualitySettings.names, GFXQuality.Value)));
            QualitySettings.vSyncCount = VSyncOn.Value ? 1 : 0;
            QualitySettings.shadows = ShadowsOn.Value ? ShadowQuality.All : ShadowQuality.Disable;

            LocalizationManager.Instance.SetLocale(Language.Value);

            Save();
        }

        private void SetFromConfig(SettingsConfig config)
        {
            var languages = Enum.GetNames(typeof(Languages)).ToList();

            MusicVolume = new Setting<float>("setting_music_volume", SettingType.Slider, config.MusicVolume, new List<float> { 0f, 1f });
            SFXVolume = new Setting<float>("setting_sfx_volume", SettingType.Slider, config.SFXVolume, new List<float> { 0f, 1f });
            // With a single language there is nothing to choose, so the row is hidden.
            Language = new Setting<string>("setting_language", SettingType.ComboBox, config.Language, languages, languages.Count < 2);
            SubtitlesOn = new Setting<bool>("setting_subtitles", SettingType.Toggle, config.SubtitlesOn);
            ShadowsOn = new Setting<bool>("setting_shadows", SettingType.Toggle, config.ShadowsOn);
            ColorFiltersOn = new Setting<bool>("setting_color_filters", SettingType.Toggle, config.ColorFiltersOn);
            GoreOn = new Setting<bool>("setting_gore", SettingType.GoreToggle, config.GoreOn);
            VSyncOn = new Setting<bool>("setting_vsync", SettingType.Toggle, config.VSyncOn);
        }

        /// <summary>
        /// Mixer volumes are in decibels: 1 gives 0 dB, 0.5 about -6 dB, and 0 the mixer's floor of
        /// -80 dB.
        /// </summary>
        private static float ToDecibels(float volume)
        {
            return volume > 0.0001f ? 20f * (float)Math.Log10(volume) : -80f;
        }
    }
}
