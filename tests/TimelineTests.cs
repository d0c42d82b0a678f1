using System.Linq;
using GameState.UIModels;
using NUnit.Framework;
using TimelineExtension;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using VacuumShaders.TextureAdjustments;

public class TimelineTests : GameTestBase
{
    static PlayableDirector Play(params (PlayableAsset clip, double start, double duration)[] clips)
    {
        var timeline = ScriptableObject.CreateInstance<TimelineAsset>();
        foreach (var c in clips)
        {
            timeline.clips.Add(new TimelineClip { asset = c.clip, start = c.start, duration = c.duration });
        }
        var director = Stage.Live<PlayableDirector>(d => d.playableAsset = timeline);
        director.Play();
        EngineLoop.RunFrame();
        return director;
    }

    static T Clip<T>(System.Action<T> init = null) where T : ScriptableObject
    {
        var clip = ScriptableObject.CreateInstance<T>();
        if (init != null)
        {
            init(clip);
        }
        return clip;
    }

    [Test]
    public void ClipsShowTheirCaptionsAndTransitionsWhilePlayedAndGoreSelectWaitsForTheRatingChoice()
    {
        Boot();
        var ui = Stage.UI();
        Stage.Audio();
        var overlay = ui._cinematicOverlayPopup;
        Play((Clip<TriggerCutsceneIntroClip>(c => { c._cutsceneIntroLocID1 = "intro_1"; c._cutsceneIntroLocID2 = "intro_2"; c._yOffset = 5; }), 0, 0.5),
            (Clip<TriggerSubtitleClip>(c => { c._subtitleLocID1 = "line_1"; c._subtitleLocID2 = "line_2"; }), 0, 0.5),
            (Clip<TriggerHapticClip>(), 0, 0.5),
            (Clip<TriggerBloodTransitionClip>(), 0.5, 0.1),
            (Clip<TriggerBloodTransitionClip>(c => c._showText = true), 0.5, 0.1));
        Assert.That(overlay._cutsceneIntroText.text + "|" + overlay._subtitleText.text, Is.EqualTo("<size=60>intro_1\n<size=92>intro_2|line_1\nline_2"));
        Assert.That(overlay._cutsceneIntroText.transform.localPosition.y, Is.EqualTo(5f));
        Assert.That(ui._bloodTransitionCharacterSelectToLevelIntroNoText.gameObject.activeSelf, Is.False);
        Assert.That(EngineLoop.RunUntil(() => ui._bloodTransitionCharacterSelectToLevelIntroNoText.gameObject.activeSelf && ui._levelIntroScreen.gameObject.activeSelf, 40), Is.True);
        Assert.That(overlay._cutsceneIntroText.text + "|" + overlay._subtitleText.text, Is.EqualTo("<size=60>\n<size=92>|\n"));
        Assert.That(ui._levelIntroScreen._levelText.text, Is.EqualTo(Game.UIGameModel.PlayingLevel.Name_BabelID));

        // The first cutscene with a gore select stops for the rating choice: R plays on.
        ui._ratingSelectPopup.Initialize();
        var director = Play((Clip<TriggerGoreSelectClip>(), 0, 1));
        Assert.That(director.state == PlayState.Paused && ui._ratingSelectPopup.gameObject.activeSelf, Is.True);
        ui._ratingSelectPopup._rButton.onClick.Invoke();
        Assert.That(director.state == PlayState.Playing && Game.Settings.GoreOn.Value, Is.True);
        // Once chosen, it is not asked again.
        director = Play((Clip<TriggerGoreSelectClip>(), 0, 1));
        Assert.That(director.state, Is.EqualTo(PlayState.Playing));
        // PG, confirmed, ends the cutscene behind the level intro.
        Game.UIGameModel.SetFlag(GameUIModel.SerializableFlag.HasSeen_RatingSelect.ToString(), false);
        director = Play((Clip<TriggerGoreSelectClip>(), 0, 1));
        ui._ratingSelectPopup._pgButton.onClick.Invoke();
        Assert.That(ui._genericPopup.gameObject.activeSelf, Is.True);
        ui._genericPopup.OnConfirmButtonClick();
        Assert.That(Game.Settings.GoreOn.Value, Is.False);
        EngineLoop.RunFrames(3);
        Assert.That(director.state == PlayState.Paused && !director.playableGraph.IsValid(), Is.True);
        Assert.That(ui._ratingSelectPopup.gameObject.activeSelf, Is.False);
        Stage.AssertNoErrors();
    }

    [Test]
    public void StateBehavioursCallTheirScreensOnceWhenTheirStateReachesItsTimeOrIsLeft()
    {
        Boot();
        var ui = Stage.UI();
        var animator = Stage.Live<Animator>();
        var random = Clip<AnimatorRandomID>(r => { r._paramName = "Pick"; r._animationCount = 3; });
        var picks = Enumerable.Range(0, 30).Select(i =>
        {
            random.OnStateEnter(animator, animator.GetCurrentAnimatorStateInfo(0), 0);
            return animator.GetInteger("Pick");
        }).Distinct().OrderBy(i => i);
        Assert.That(picks, Is.EqualTo(new[] { 0, 1, 2 }));

        // Mother's reveal shows the queued message when the state reaches its time; the dismiss ends the showing.
        Stage.Wake(ui._motherMessagePopup);
        ui._motherMessagePopup.QueueMessage("mother_hi", UIMotherMessagePopup.Emote.Happy, false, null);
        EngineLoop.RunFrame();
        var reveal = Clip<AnimState_MotherMessageReveal>(r => r._normalizedTime = 0.5f);
        animator.Play("Reveal");
        reveal.OnStateEnter(animator, animator.GetCurrentAnimatorStateInfo(0), 0);
        reveal.OnStateUpdate(animator, animator.GetCurrentAnimatorStateInfo(0), 0);
        Assert.That(ui._motherMessagePopup._motherMessageText.text, Is.Not.EqualTo("mother_hi"));
        animator.Update(0.6f);
        reveal.OnStateUpdate(animator, animator.GetCurrentAnimatorStateInfo(0), 0);
        Assert.That(ui._motherMessagePopup._motherMessageText.text, Is.EqualTo("mother_hi"));
        Assert.That(ui._motherMessagePopup.IsShowingMessage(), Is.True);
        Clip<AnimState_MotherMessageDismissComplete>().OnStateExit(animator, animator.GetCurrentAnimatorStateInfo(0), 0);
        Assert.That(ui._motherMessagePopup.IsShowingMessage() || ui._motherMessagePopup._backgroundParent.activeSelf, Is.False);

        // The bonus screen's add-value callback fires once a visit: at its time, or on leaving before it.
        Stage.Fill(ui._bonusScreen._bloodLustMeter);
        var fill = Clip<AnimState_FillBloodLustAddValueNow>(f => f._normalizedTime = 0.5f);
        System.Func<int> calls = () => Stage.Log.Count(l => l.Contains("Bloodlust value"));
        animator.Play("Fill");
        fill.OnStateEnter(animator, animator.GetCurrentAnimatorStateInfo(0), 0);
        animator.Update(0.6f);
        fill.OnStateUpdate(animator, animator.GetCurrentAnimatorStateInfo(0), 0);
        fill.OnStateUpdate(animator, animator.GetCurrentAnimatorStateInfo(0), 0);
        fill.OnStateExit(animator, animator.GetCurrentAnimatorStateInfo(0), 0);
        Assert.That(calls(), Is.EqualTo(1));
        animator.Play("Fill");
        fill.OnStateEnter(animator, animator.GetCurrentAnimatorStateInfo(0), 0);
        fill.OnStateExit(animator, animator.GetCurrentAnimatorStateInfo(0), 0);
        Assert.That(calls(), Is.EqualTo(2));
        Stage.AssertNoErrors();
    }

    [Test]
    public void TextureExampleShowsItsMaterialsTextureAdjustedEveryFrame()
    {
        var example = Stage.Live<Example_1_Texture>(e =>
        {
            e.gameObject.AddComponent<MeshRenderer>().material = new Material((Shader)null) { mainTexture = new Texture2D(4, 4) { name = "Original" } };
        });
        var material = example.GetComponent<Renderer>().material;
        EngineLoop.RunFrame();
        Assert.That(material.mainTexture, Is.InstanceOf<Texture2D>());
        Assert.That(material.mainTexture.name, Is.Not.EqualTo("Original"));
        Assert.That(material.mainTexture.width, Is.EqualTo(4));
        var adjusted = material.mainTexture;
        EngineLoop.RunFrame();
        Assert.That(material.mainTexture, Is.SameAs(adjusted), "each frame renders into the same texture");
    }
}
