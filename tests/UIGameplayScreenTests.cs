using System.Linq;
using GameState.Levels;
using NUnit.Framework;
using UnityEngine;

public class UIBonusKillTests : UITestBase
{
    UIBonusKillScreen _bonus;

    /// <summary>The slider bar and kill zone as the scene lays them out (left pivots, a 400 unit bar), then shown.</summary>
    void LayOutSlider()
    {
        _bonus = UI._bonusScreen;
        var slider = _bonus._uiBonusSlider;
        slider._sliderBarRectTransform.sizeDelta = new Vector2(400, 40);
        slider._sliderBarRectTransform.pivot = slider._killZone.pivot = new Vector2(0, 0.5f);
        slider._bounceTime = 0.5f;
        slider.Initialize();
    }

    /// <summary>The slider animation shows the slider; the player taps when the skull is in the kill zone (or out of it).</summary>
    void TapSlider(bool inZone)
    {
        var slider = _bonus._uiBonusSlider;
        slider.gameObject.SetActive(true);
        Assert.That(EngineLoop.RunUntil(() => slider.IsSuccesful() == inZone, 600), Is.True);
        Input.PressMouseButton(0);
        EngineLoop.RunFrame();
        // The hit or miss scene ends.
        _bonus._animator.Play(_bonus._animState_Idle);
        EngineLoop.RunFrame();
    }

    /// <summary>The bloodlust animation shows the meter, then reaches the moment it adds the round's worth.</summary>
    void AddValueNow()
    {
        EngineLoop.RunUntil(() => _bonus._bloodLustMeter.isActiveAndEnabled, 10);
        EngineLoop.RunFrame();
        _bonus.OnAddValueNowCallback();
    }

    [Test]
    public void AHitBonusKillFillsTheBloodlustMeterThenStartsTheNextLevel()
    {
        LoadUI();
        StartLevel();
        LayOutSlider();
        var episode = Game.UIGameModel.Series[0].Episodes[0];

        Game.LevelRunner.WinLevel();
        Assert.That(UI.ActiveScreen, Is.SameAs(_bonus));
        Assert.That(UI._hudScreen.gameObject.activeSelf, Is.False);
        // Taps while the screen fades in from black do not count.
        Input.PressMouseButton(0);
        EngineLoop.RunFrames(61);
        Assert.That(_bonus._animator.GetBool(_bonus._animTrigger_ShowHit), Is.False);

        TapSlider(true);
        Assert.That(_bonus._uiBonusSlider._skull.color, Is.EqualTo(new Color(131 / 255f, 0, 0, 1)));
        Assert.That(Logs, Has.Member("UnityAnalytics MenuInteraction: screen=BonusScreen, interaction=BonusGame_Hit, detail=1"));

        AddValueNow();
        EngineLoop.RunFrames(2);
        Assert.That(_bonus._bloodLustMeter._value, Is.EqualTo(Game.UIGameModel.NormalizedBloodlustFillAmount).Within(1e-5));
        Assert.That(_bonus._bloodLustMeter._value, Is.GreaterThan(0f));
        EngineLoop.RunFrames(120);

        Assert.That(Game.LevelRunner.State, Is.EqualTo(LevelState.InPlay));
        Assert.That(Game.LevelRunner.LevelID, Is.EqualTo(episode.Levels[1].ID));
        Assert.That(episode.Levels[0].Completed && !_bonus.gameObject.activeSelf, Is.True);
        Assert.That(Errors, Is.Empty);
    }

    [Test]
    public void TheMurderMarathonGoesOnAfterAHitAndEndsOnTheSecondMissWithTheKillCount()
    {
        LoadUI();
        LayOutSlider();
        _bonus._murderMarathonScoreLocIds.Add(new UIBonusKillScreen.MurderMarathonScoreLocId { _locId = "judgement_low", _score = 3 });
        UI.StartMurderMarathon();
        EngineLoop.RunFrames(62);

        TapSlider(true);
        EngineLoop.RunFrames(2);
        TapSlider(false);
        Assert.That(_bonus._animator.GetBool(_bonus._animTrigger_MurderMarathonKillCount), Is.False);
        EngineLoop.RunFrames(2);
        TapSlider(false);

        Assert.That(_bonus._murderMarathonKillCountValue.text, Is.EqualTo("1"));
        Assert.That(_bonus._murderMarathonKillCountJudgement.text, Is.EqualTo("judgement_low"));
        AddValueNow();
        EngineLoop.RunFrames(120);

        Assert.That(Game.UIGameModel.MurderMarathonHighestKillCount, Is.EqualTo(1));
        Assert.That(UI.ActiveScreen, Is.SameAs(UI._murderMarathonScreen));
        Assert.That(Errors, Is.Empty);
    }
}
