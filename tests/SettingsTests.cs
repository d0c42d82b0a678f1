/*
 * Tests of the settings store. A first boot must write the configured defaults to settings.dat.
 * Changes handed over as the settings popup hands them must reach the audio mixer, screen and
 * quality settings when applied, and must come back after a restart. An unreadable file must be
 * replaced. The TearDown resets the engine's screen and quality settings after each test, because
 * Apply changes them globally.
 */
using System.IO;
using GameState;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.Audio;

/// <summary>Settings: the defaults on the first start, a change applied to the engine, saved and loaded back.</summary>
public class SettingsTests : GameTestBase
{
    [TearDown]
    public void RestoreEngineSettings()
    {
        Screen.SetResolution(1920, 1080, true);
        QualitySettings.SetQualityLevel(5);
        QualitySettings.vSyncCount = 1;
        QualitySettings.shadows = ShadowQuality.All;
    }

    [Test]
    public void FirstStartWritesTheDefaultsAndAnAppliedChangeIsKept()
    {
        Boot();
        var defaults = StartGameBehaviour.Instance.GameConfig.StandaloneDefaultSettings;
        var settings = Game.Settings;
        Assert.That(File.Exists(Path.Combine(DataFolder, "settings.dat")), Is.True);
        Assert.That(settings.MusicVolume.Value, Is.EqualTo(defaults.MusicVolume));
        Assert.That(settings.GoreOn.Value, Is.EqualTo(defaults.GoreOn));
        Assert.That(settings.Language.Value, Is.EqualTo("English"));

        // As the settings popup does: each row hands its value to the setting, closing the popup applies them all.
        var audio = new GameObject("AudioManager").AddComponent<AudioManagerBehaviour>();
        // The audio manager needs a mixer for the volume changes to land on.
        audio._mixer = new AudioMixer();
        settings.MusicVolume.OnChange(0.5f);
        // The SFX volume goes in through OnPointerUp, as on releasing the slider, rather than
        // OnChange.
        settings.SFXVolume.OnPointerUp(0f);
        settings.GoreOn.OnChange(true);
        settings.ShadowsOn.OnChange(true);
        settings.VSyncOn.OnChange(true);
        settings.WindowedModeOn.OnChange(true);
        settings.GFXQuality.OnChange("Low");
        settings.Resolution.OnChange(new Resolution { width = 1280, height = 720 });
        // Apply pushes every handed value to the mixer, screen and quality settings checked below.
        settings.Apply();

        float music, sfx;
        audio._mixer.GetFloat("musicVolume", out music);
        audio._mixer.GetFloat("sfxVolume", out sfx);
        // Mixer volumes are in decibels: 0.5 gives 20 × log10(0.5) ≈ −6.02, and a volume of 0 is
        // expected at −80.
        Assert.That(music, Is.EqualTo(-6.02f).Within(0.01f));
        Assert.That(sfx, Is.EqualTo(-80f));
        Assert.That(Screen.width, Is.EqualTo(1280));
        Assert.That(Screen.fullScreen, Is.False);
        // The quality named Low is expected at quality level 1.
        Assert.That(QualitySettings.GetQualityLevel(), Is.EqualTo(1));
        Assert.That(QualitySettings.vSyncCount, Is.EqualTo(1));
        Assert.That(QualitySettings.shadows, Is.EqualTo(ShadowQuality.All));

        Restart();
        settings = Game.Settings;
        // The shadows and resolution changes aren't checked after the restart, only the values
        // below.
        Assert.That(settings.MusicVolume.Value, Is.EqualTo(0.5f));
        Assert.That(settings.SFXVolume.Value, Is.EqualTo(0f));
        Assert.That(settings.GoreOn.Value, Is.True);
        Assert.That(settings.VSyncOn.Value, Is.True);
        Assert.That(settings.WindowedModeOn.Value, Is.True);
        Assert.That(settings.GFXQuality.Value, Is.EqualTo("Low"));
    }

    [Test]
    public void AnUnreadableSettingsFileIsReplacedByTheDefaults()
    {
        Directory.CreateDirectory(DataFolder);
        var file = Path.Combine(DataFolder, "settings.dat");
        // Broken JSON that can't be read as settings.
        File.WriteAllText(file, "{ not settings");
        Boot();

        // The music volume falls back to 1, and the file is rewritten with the setting names.
        Assert.That(Game.Settings.MusicVolume.Value, Is.EqualTo(1f));
        Assert.That(File.ReadAllText(file), Does.Contain("\"MusicVolume\""));
    }
}
