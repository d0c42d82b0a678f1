/*
 * Plays kill scenes, chained cinematics and the weapon preview through the cinematic manager and
 * the weapon animation helper, stepping the engine loop frame by frame. Asset builds template
 * objects under an inactive root that outlives scene loads. Director gives a template a timeline
 * with one clip, and BootWithCast builds the test's kill scene, boots the game, keeps a
 * CinematicManager live and equips a weapon. Each test then starts a play, advances it with
 * RunFrame, RunFrames or RunUntil, and checks the copy the manager or helper made through its
 * fields, its children and Stage's log.
 */
using System.Linq;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using static UnityEngine.EngineLoop;

public class CinematicTests : GameTestBase
{
    static GameObject _assets;

    /// <summary>An object of the project's assets (tagged when a tag is given): kept asleep across scenes; only its copies wake.</summary>
    public static GameObject Asset(string name, GameObject parent = null, string tag = null)
    {
        // The root is made on first use and kept in a static field, so every asset made in these
        // tests hangs under the same object; each call still adds a fresh child, so two calls with
        // one name give two objects.
        if (_assets == null)
        {
            _assets = new GameObject("Assets");
            _assets.SetActive(false);
            Object.DontDestroyOnLoad(_assets);
        }
        var go = new GameObject(name);
        go.transform.SetParent((parent ?? _assets).transform);
        // With no tag given, go.tag is assigned its own value, so the object keeps the tag it was
        // created with.
        go.tag = tag ?? go.tag;
        return go;
    }

    /// <summary>A director of a one-second timeline.</summary>
    public static PlayableDirector Director(GameObject go)
    {
        // Each call makes a new TimelineAsset, so directors from separate calls never share a
        // timeline.
        var timeline = ScriptableObject.CreateInstance<TimelineAsset>();
        timeline.clips.Add(new TimelineClip { asset = ScriptableObject.CreateInstance<TimelineExtension.TriggerHapticClip>(), duration = 1 });
        var director = go.AddComponent<PlayableDirector>();
        director.playableAsset = timeline;
        return director;
    }

    /// <summary>
    /// Boots and takes weapon 1 (weapon 0 is the unarmed one), whose model and kill scene are the start's config's;
    /// returns a kill scene of the test's own.
    /// </summary>
    static Cinematic BootWithCast()
    {
        // KillScene runs before Stage.Start; its objects survive the boot's scene changes because
        // they hang under the persistent Assets root.
        var scene = KillScene();
        Stage.Start();
        Stage.Live<CinematicManager>();
        Game.UIGameModel.UseWeapon(Game.UIGameModel.Weapons[1]);
        return scene;
    }

    /// <summary>A kill scene with a baked cast, a weapon anchor holding a prop, and gore and no-gore parts.</summary>
    static Cinematic KillScene()
    {
        var root = Asset("KillScene");
        var c = root.AddComponent<Cinematic>();
        c._playableDirector = Director(root);
        c._jasonRoot = Asset("JasonRoot", root);
        c._victimRoot = Asset("VictimRoot", root);
        c._jasonInstance = Asset("BakedJason", root);
        c._victimInstance = Asset("BakedVictim", root);
        // The weapon-tagged Hand starts out holding a Prop; the first test expects the played
        // copy's anchor to hold only Weapon_Tier1, so the prop is replaced by the current weapon's
        // model.
        Asset("Prop", Asset("Hand", root, "weapon"));
        // Blood is tagged as gore and Clean as no-gore, each with a SpriteRenderer that Shown
        // reads; Clean also has a ParticleSystem whose emission the first test checks when gore is
        // on.
        Asset("Blood", root, CinematicManager._goreTag).AddComponent<SpriteRenderer>();
        Asset("Clean", root, CinematicManager._noGoreTag).AddComponent<SpriteRenderer>().gameObject.AddComponent<ParticleSystem>();
        // The first test checks that the played copy's CopyMaterial takes its Source from the cast
        // victim.
        root.AddComponent<CopyMaterial>();
        c._skippable = true;
        c._bloodTransitionForSkip = Cinematic.BloodTransition.NoText;
        return c;
    }

    /// <summary>
    /// Reads the copy's two parts as one string, "&lt;Blood enabled&gt; &lt;Clean enabled&gt;";
    /// with gore off only the no-gore part shows, giving "False True".
    /// </summary>
    static string Shown(Cinematic c)
    {
        return c.transform.Find("Blood").GetComponent<SpriteRenderer>().enabled + " " + c.transform.Find("Clean").GetComponent<SpriteRenderer>().enabled;
    }

    [Test]
    public void KillCinematicCastsTheCurrentCharacterWeaponAndVictimHidesGoreAndCallsBackOnceAtTheEndOrOnSkip()
    {
        var scene = BootWithCast();
        var ui = UIManager._instance;
        var cinematics = CinematicManager._instance;
        var design = Game.GetVictimDesign(Game.UIGameModel.Series[0].Episodes[0].ID);
        Game.Settings.GoreOn.OnChange(true);
        // done counts calls of the done callback over all plays in this test: 1 after the first, 2
        // after the skipped one, and the last play passes null.
        int done = 0;

        // This plays the kill scene picked for the current weapon rather than the test's own
        // scene; the asserts read whatever Cinematic the manager parents under itself.
        cinematics.PlayWeaponCinematic(() => done++, design);
        var playing = cinematics.GetComponentInChildren<Cinematic>();
        var jason = playing._jasonRoot.transform.GetChild(0).gameObject;
        // The cast character is the first child of the copy's Jason root, named Jason and put on
        // the cutscene actor layer; joining name and layer index lets one assert check both.
        Assert.That(jason.name + " " + jason.layer, Is.EqualTo("Jason " + LayerMask.NameToLayer(CinematicManager._cutSceneActorLayer)));
        Assert.That(jason.GetComponent<CharacterBehaviour>(), Is.Not.Null);
        var anchor = UIManager.FindObjectsWithTagRecursively(playing.gameObject, "weapon").Single();
        Assert.That(anchor.transform.Cast<Transform>().Select(t => t.name), Is.EqualTo(new[] { "Weapon_Tier1" }));
        Assert.That(playing._victimRoot.transform.GetChild(0).name, Is.EqualTo("Victim"));
        // For this victim design the manager leaves the male group at -80 dB, the mixer's floor,
        // and the female group at 0 dB; the string "-80 0" checks both at once.
        AudioManagerBehaviour.Instance.Mixer.GetFloat("maleVolume", out var male);
        AudioManagerBehaviour.Instance.Mixer.GetFloat("femaleVolume", out var female);
        Assert.That(male + " " + female, Is.EqualTo("-80 0"));
        // UnscaledGameTime keeps the timeline running whatever the game's time scale is.
        Assert.That(playing._playableDirector.timeUpdateMode, Is.EqualTo(DirectorUpdateMode.UnscaledGameTime));
        Assert.That(ui._cinematicOverlayPopup.gameObject.activeSelf, Is.True);
        RunFrame();
        Assert.That(jason.GetComponentInChildren<Animator>(), Is.Null);
        // RunUntil gives the one-second timeline up to 90 frames to end and returns whether done
        // rose in time; the three further frames let the manager remove its copy and hide the
        // overlay before these are checked.
        Assert.That(RunUntil(() => done > 0, 90), Is.True);
        RunFrames(3);
        Assert.That(done == 1 && !cinematics.IsCutsceneRunning() && cinematics.transform.childCount == 0, Is.True);
        Assert.That(ui._cinematicOverlayPopup.gameObject.activeSelf, Is.False);

        // Gore off; a skip asks for the rating first, then ends behind a blood transition.
        Game.Settings.GoreOn.OnChange(false);
        // With this flag set, a skip opens the rating popup instead of ending at once.
        scene._showRatingsSelectOnSkip = true;
        ui._ratingSelectPopup.Initialize();
        cinematics.PlayCinematic(scene.gameObject, () => done++, design, Game.UIGameModel.CurrentWeapon, true);
        playing = cinematics.GetComponentInChildren<Cinematic>();
        Assert.That(Shown(playing), Is.EqualTo("False True"));
        Assert.That(ui._cinematicOverlayPopup._skipEnabled.activeSelf, Is.True);
        // Skip is asked for twice, yet the analytics check below expects one Cinematic_Skipped
        // line, so a second skip while the popup is open must not count again.
        cinematics.SkipCinematic();
        cinematics.SkipCinematic();
        // While the popup waits for an answer the director is paused, not stopped.
        Assert.That(ui._ratingSelectPopup.gameObject.activeSelf && playing._playableDirector.state == PlayState.Paused, Is.True);
        // Clicking the popup's R button sets GoreOn back on and lets the skip finish, so done goes
        // from 1 to 2 within 10 frames.
        ui._ratingSelectPopup._rButton.onClick.Invoke();
        Assert.That(Game.Settings.GoreOn.Value && RunUntil(() => done == 2, 10), Is.True);
        // Stage.Log holds the logged lines; the analytics event is matched by two substrings.
        Assert.That(Stage.Log.Count(l => l.Contains("UnityAnalytics MenuInteraction") && l.Contains("Cinematic_Skipped")), Is.EqualTo(1));

        // Gore on hides the no-gore parts; the victim's materials are copied, the baked cast removed.
        RunFrames(3);
        // This play passes null for the done callback.
        cinematics.PlayCinematic(scene.gameObject, null, design, Game.UIGameModel.CurrentWeapon, false);
        playing = cinematics.GetComponentInChildren<Cinematic>();
        Assert.That(Shown(playing), Is.EqualTo("True False"));
        var clean = playing.transform.Find("Clean").GetComponent<ParticleSystem>();
        // The hidden no-gore particles are silenced by a zero emission rate and set to unscaled
        // time, like the director.
        Assert.That(clean.emission.rateOverTime.constant == 0f && clean.main.useUnscaledTime, Is.True);
        // The source is the cast victim, the first child of the copy's victim root, so the
        // victim's materials are taken from the cast.
        Assert.That(playing.GetComponent<CopyMaterial>().Source.transform, Is.SameAs(playing._victimRoot.transform.GetChild(0)));
        RunFrame();
        // After one frame the baked placeholder cast has been destroyed, so both fields compare
        // equal to null.
        Assert.That(playing._jasonInstance == null && playing._victimInstance == null, Is.True);
        Stage.AssertNoErrors();
    }

    [Test]
    public void ACinematicThatTheDoneCallbackStartsCallsBackWhenItEnds()
    {
        var scene = BootWithCast();
        var cinematics = CinematicManager._instance;
        var design = Game.GetVictimDesign(Game.UIGameModel.Series[0].Episodes[0].ID);
        int done = 0;
        // playNext starts the same scene again from inside the first play's done callback; done
        // counts only the second play's end, and no cutscene may be running afterwards.
        System.Action playNext = () => cinematics.PlayCinematic(scene.gameObject, () => done++, design, Game.UIGameModel.CurrentWeapon, false);

        cinematics.PlayCinematic(scene.gameObject, playNext, design, Game.UIGameModel.CurrentWeapon, false);
        // 180 frames is twice the single-play limit used above, for two plays back to back.
        Assert.That(RunUntil(() => done > 0, 180), Is.True);
        Assert.That(cinematics.IsCutsceneRunning(), Is.False);
        Stage.AssertNoErrors();
    }

    [Test]
    public void WeaponAnimationHelperShowsTheBonusKillWhichPlaysIdleHitAndMissOrTheKillScene()
    {
        var killScene = BootWithCast();
        // The lambda gives the helper a Preview object as _animationRoot; the bonus scene is
        // expected to be parented under it.
        var helper = Stage.Live<UIWeaponAnimationHelper>(h => h._animationRoot = new GameObject("Preview"));
        // A bonus kill scene: idle, hit and miss timelines, a placeholder cast, a colour grade.
        var prefab = Asset("BonusKill");
        var b = prefab.AddComponent<BonusKillCinematic>();
        b._idle = Director(Asset("Idle", prefab));
        b._hit = Director(Asset("Hit", prefab));
        b._miss = Director(Asset("Miss", prefab));
        b._animate = Asset("Animate", prefab);
        // The placeholder Jason has its own weapon-tagged Hand and the prefab's Hand holds a Prop;
        // the check below expects exactly one Weapon_Tier1 and no Prop, so the placeholder is
        // swapped for the real character and the prop for the weapon.
        b._defaultJason = Asset("Jason", prefab);
        Asset("Hand", b._defaultJason, "weapon");
        Asset("Prop", Asset("Hand", prefab, "weapon"));
        b._defaultVictim = Asset("Victim", prefab);
        // This colour grade is what BlendColorModeToNormal changes at the end of the test.
        Asset("Grade", prefab).AddComponent<AmplifyColorEffect>();

        // The helper's mode is still its default here, which shows the bonus kill; the second
        // Setup switches it to KillScene.
        helper.Setup(Game.UIGameModel.CurrentWeapon, prefab);
        var bonus = helper._bonusKillCinematic;
        RunFrame();
        var scene = bonus.transform;
        Assert.That(scene.parent, Is.SameAs(helper._animationRoot.transform));
        // At first only the idle timeline's object is active.
        Assert.That(bonus.IsPlaying() && bonus._idle.gameObject.activeSelf && !bonus._hit.gameObject.activeSelf && !bonus._miss.gameObject.activeSelf, Is.True);
        // Jason is looked up among the scene root's direct children; as in the kill scene, the
        // cast character has a CharacterBehaviour and no Animator under it.
        var jason = scene.Cast<Transform>().Single(t => t.name == "Jason");
        Assert.That(jason.GetComponent<CharacterBehaviour>() != null && jason.GetComponentInChildren<Animator>() == null, Is.True);
        var victim = bonus._animate.transform.Find("Victim");
        // The three enabled flags are ORed, so this passes only when the victim copy's Animator,
        // AnimationBehaviour and ShakeObject are all disabled.
        Assert.That(victim.GetComponent<Animator>().enabled || victim.GetComponent<AnimationBehaviour>().enabled || victim.GetComponent<ShakeObject>().enabled, Is.False);
        Assert.That(string.Join(" ", scene.GetComponentsInChildren<Transform>().Select(t => t.name).Where(n => n == "Weapon_Tier1" || n == "Prop")), Is.EqualTo("Weapon_Tier1"));
        // PlayHit switches from idle to the hit timeline and deactivates idle.
        bonus.PlayHit();
        Assert.That(bonus._hit.state == PlayState.Playing && !bonus._idle.gameObject.activeSelf, Is.True);
        // PlayMiss stops the hit, so only one reaction timeline plays at a time.
        bonus.PlayMiss();
        Assert.That(bonus._miss.state == PlayState.Playing && bonus._hit.state != PlayState.Playing, Is.True);
        Assert.That(RunUntil(() => !bonus.IsPlaying(), 90), Is.True);
        var normal = new Texture2D(1, 1);
        // The blend lasts 0.1 seconds; ten frames later the grade's LUT must be the given texture
        // itself.
        bonus.BlendColorModeToNormal(normal, 0.1f);
        RunFrames(10);
        Assert.That(scene.GetComponentInChildren<AmplifyColorEffect>().LutTexture, Is.SameAs(normal));

        // Set up again in KillScene mode, the helper destroys the bonus scene, so bonus compares
        // equal to null, empties the preview root and has the cinematic manager play the kill
        // scene.
        helper._mode = UIWeaponAnimationHelper.Mode.KillScene;
        helper.Setup(Game.UIGameModel.CurrentWeapon, killScene.gameObject);
        RunFrame();
        Assert.That(bonus == null && helper._animationRoot.transform.childCount == 0 && CinematicManager._instance.IsPlayingCinematic, Is.True);
        Stage.AssertNoErrors();
    }
}
