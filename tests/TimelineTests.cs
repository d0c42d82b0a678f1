/*
 * Tests of the timeline clips and animator state behaviours that drive the game's UI, run on a
 * Stage started without the full boot. Play builds a timeline asset from clip assets, plays it on
 * a live director and steps one frame so the clips have reached the UI before the assertions.
 * Later frames run through RunFrame, RunFrames or RunUntil. The state-behaviour tests call
 * OnStateEnter, OnStateUpdate and OnStateExit by hand in the animator's order, advancing its time
 * with Update between calls. Each test ends by checking that the stage logged no errors.
 */
using System.Linq;
using GameState.UIModels;
using NUnit.Framework;
using TimelineExtension;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using static UnityEngine.EngineLoop;

public class TimelineTests : GameTestBase
{
    /// <summary>
    /// Clip and state-behaviour assets are ScriptableObjects, so they are made with CreateInstance
    /// and set up through the optional callback.
    /// </summary>
    static T Clip<T>(System.Action<T> init = null) where T : ScriptableObject
    {
        var clip = ScriptableObject.CreateInstance<T>();
        init?.Invoke(clip);
        return clip;
    }

    /// <summary>Plays a one-second timeline of the clips (each from start, for half a second) for a frame.</summary>
    static PlayableDirector Play(params (PlayableAsset clip, double start)[] clips)
    {
        var timeline = ScriptableObject.CreateInstance<TimelineAsset>();
        // Each clip lasts half a second from its start, so the two clips at 0.5 begin after the
        // first frame.
        timeline.clips.AddRange(clips.Select(c => new TimelineClip { asset = c.clip, start = c.start, duration = 0.5 }));
        var director = Stage.Live<PlayableDirector>(d => d.playableAsset = timeline);
        director.Play();
        RunFrame();
        return director;
    }

    [Test]
    public void ClipsShowTheirCaptionsAndTransitionsWhilePlayedAndGoreSelectWaitsForTheRatingChoice()
    {
        var ui = Stage.Start();
        var overlay = ui._cinematicOverlayPopup;
        Play((Clip<TriggerCutsceneIntroClip>(c => { c._cutsceneIntroLocID1 = "intro_1"; c._cutsceneIntroLocID2 = "intro_2"; c._yOffset = 5; }), 0),
            (Clip<TriggerSubtitleClip>(c => { c._subtitleLocID1 = "line_1"; c._subtitleLocID2 = "line_2"; }), 0),
            (Clip<TriggerHapticClip>(), 0),
            (Clip<TriggerBloodTransitionClip>(), 0.5),
            (Clip<TriggerBloodTransitionClip>(c => c._showText = true), 0.5));
        // The intro text wraps its two lines in size tags, while the subtitle joins its two lines
        // with a newline.
        Assert.That(overlay._cutsceneIntroText.text + "|" + overlay._subtitleText.text, Is.EqualTo("<size=60>intro_1\n<size=92>intro_2|line_1\nline_2"));
        Assert.That(overlay._cutsceneIntroText.transform.localPosition.y, Is.EqualTo(5f));
        Assert.That(ui._bloodTransitionCharacterSelectToLevelIntroNoText.gameObject.activeSelf, Is.False);
        // Waits up to 40 frames for the blood transition and the level intro to show once the
        // clips at 0.5 start.
        Assert.That(RunUntil(() => ui._bloodTransitionCharacterSelectToLevelIntroNoText.gameObject.activeSelf && ui._levelIntroScreen.gameObject.activeSelf, 40), Is.True);
        // After their clips end, the texts are cleared but keep their tags and newline.
        Assert.That(overlay._cutsceneIntroText.text + "|" + overlay._subtitleText.text, Is.EqualTo("<size=60>\n<size=92>|\n"));
        Assert.That(ui._levelIntroScreen._levelText.text, Is.EqualTo(Game.UIGameModel.PlayingLevel.Name_BabelID));

        // The first cutscene with a gore select stops for the rating choice: R plays on; it is not asked again.
        ui._ratingSelectPopup.Initialize();
        // The first gore select pauses the director and shows the rating popup.
        var director = Play((Clip<TriggerGoreSelectClip>(), 0));
        Assert.That(director.state == PlayState.Paused && ui._ratingSelectPopup.gameObject.activeSelf, Is.True);
        ui._ratingSelectPopup._rButton.onClick.Invoke();
        // Choosing R resumes playback and turns gore on.
        Assert.That(director.state == PlayState.Playing && Game.Settings.GoreOn.Value, Is.True);
        // A second gore select doesn't pause.
        Assert.That(Play((Clip<TriggerGoreSelectClip>(), 0)).state, Is.EqualTo(PlayState.Playing));
        // PG, confirmed, ends the cutscene behind the level intro.
        Game.UIGameModel.SetFlag(GameUIModel.SerializableFlag.HasSeen_RatingSelect.ToString(), false);
        director = Play((Clip<TriggerGoreSelectClip>(), 0));
        ui._ratingSelectPopup._pgButton.onClick.Invoke();
        // PG asks for confirmation through the generic popup first.
        Assert.That(ui._genericPopup.gameObject.activeSelf, Is.True);
        ui._genericPopup.OnConfirmButtonClick();
        RunFrames(3);
        // Three frames after confirming, gore is off, the director's graph is no longer valid and
        // the rating popup is closed.
        Assert.That(!Game.Settings.GoreOn.Value && !director.playableGraph.IsValid() && !ui._ratingSelectPopup.gameObject.activeSelf, Is.True);
        Stage.AssertNoErrors();
    }

    [Test]
    public void StateBehavioursCallTheirScreensOnceWhenTheirStateReachesItsTimeOrIsLeft()
    {
        var ui = Stage.Start();
        var animator = Stage.Live<Animator>();
        System.Func<AnimatorStateInfo> state = () => animator.GetCurrentAnimatorStateInfo(0);
        // With three animations, the picks range over 0 to 2.
        var random = Clip<AnimatorRandomID>(r => { r._paramName = "Pick"; r._animationCount = 3; });
        var picks = Enumerable.Range(0, 30).Select(i =>
        {
            random.OnStateEnter(animator, state(), 0);
            return animator.GetInteger("Pick");
        });
        // Thirty picks must cover all three values.
        Assert.That(picks.Distinct().OrderBy(i => i), Is.EqualTo(new[] { 0, 1, 2 }));

        // Mother's reveal shows the queued message when the state reaches its time; the dismiss ends the showing.
        var mother = ui._motherMessagePopup;
        Stage.Wake(mother);
        mother.QueueMessage("mother_hi", UIMotherMessagePopup.Emote.Happy, false, null);
        RunFrame();
        var reveal = Clip<AnimState_MotherMessageReveal>(r => r._normalizedTime = 0.5f);
        animator.Play("Reveal");
        reveal.OnStateEnter(animator, state(), 0);
        reveal.OnStateUpdate(animator, state(), 0);
        // The first update, at the start of the state, must not show the message yet.
        Assert.That(mother._motherMessageText.text, Is.Not.EqualTo("mother_hi"));
        // Advancing 0.6 seconds moves the state past its 0.5 time, so the next update shows the
        // message.
        animator.Update(0.6f);
        reveal.OnStateUpdate(animator, state(), 0);
        Assert.That(mother._motherMessageText.text == "mother_hi" && mother.IsShowingMessage(), Is.True);
        // The dismiss completes on its state's exit, hiding the message and its background.
        Clip<AnimState_MotherMessageDismissComplete>().OnStateExit(animator, state(), 0);
        Assert.That(mother.IsShowingMessage() || mother._backgroundParent.activeSelf, Is.False);

        // The bonus screen's add-value callback fires once a visit: at its time, or on leaving before it.
        Stage.Fill(ui._bonusScreen._bloodLustMeter);
        var fill = Clip<AnimState_FillBloodLustAddValueNow>(f => f._normalizedTime = 0.5f);
        animator.Play("Fill");
        fill.OnStateEnter(animator, state(), 0);
        animator.Update(0.6f);
        // On the first visit the callback fires at its time on the first update, and not again on
        // the second update or the exit.
        fill.OnStateUpdate(animator, state(), 0);
        fill.OnStateUpdate(animator, state(), 0);
        fill.OnStateExit(animator, state(), 0);
        // The second visit leaves before its time, so the exit fires the callback, for two log
        // lines in all.
        animator.Play("Fill");
        fill.OnStateEnter(animator, state(), 0);
        fill.OnStateExit(animator, state(), 0);
        Assert.That(Stage.Log.Count(l => l.Contains("Bloodlust value")), Is.EqualTo(2));
        Stage.AssertNoErrors();
    }

    [Test]
    public void TextureExampleShowsItsMaterialsTextureAdjustedEachFrameIntoOneTexture()
    {
        var example = Stage.Live<Example_1_Texture>(e =>
            e.gameObject.AddComponent<MeshRenderer>().material = new Material((Shader)null) { mainTexture = new Texture2D(4, 4) });
        var material = example.GetComponent<Renderer>().material;
        var original = material.mainTexture;
        // After one frame the material shows a new texture of the same width, and a second frame
        // must keep that same texture instead of making another.
        RunFrame();
        var adjusted = material.mainTexture;
        RunFrame();
        Assert.That(adjusted != original && adjusted.width == 4 && material.mainTexture == adjusted, Is.True);
    }
}
