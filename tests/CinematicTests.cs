using System.Collections.Generic;
using System.Linq;
using Config;
using GameState;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

public class CinematicTests : GameTestBase
{
    static GameObject _assets;

    /// <summary>An object of the project's assets: kept asleep and kept across scenes; only its copies wake.</summary>
    public static GameObject Asset(string name, GameObject parent = null)
    {
        if (_assets == null)
        {
            _assets = new GameObject("Assets");
            _assets.SetActive(false);
            Object.DontDestroyOnLoad(_assets);
        }
        var go = new GameObject(name);
        go.transform.SetParent((parent ?? _assets).transform);
        return go;
    }

    public static PlayableDirector Director(GameObject go, double seconds, params PlayableAsset[] clips)
    {
        var timeline = ScriptableObject.CreateInstance<TimelineAsset>();
        foreach (var clip in clips)
        {
            timeline.clips.Add(new TimelineClip { asset = clip, duration = seconds });
        }
        var director = go.AddComponent<PlayableDirector>();
        director.playableAsset = timeline;
        return director;
    }

    /// <summary>
    /// Boots; the config asset gives the episodes' victim (female) its parts (the mock config's victim has none), the current
    /// character a model, and weapon 1 a model and a kill scene.
    /// </summary>
    static void BootWithCast(GameObject killScene)
    {
        Boot();
        var config = StartGameBehaviour.Instance.GameConfig;
        foreach (var victim in config.Series.SelectMany(s => s.Episodes).SelectMany(e => e.RandomVictims).Distinct())
        {
            VictimTests.Dress(victim, false).Gender = Gender.Female;
        }
        Stage.UI();
        Stage.Audio();
        Stage.Live<CinematicManager>();
        config.Characters.First(c => c.InternalID == Game.UIGameModel.CurrentCharacter.ID).Prefab = Stage.Character();
        var weapon = Game.UIGameModel.Weapons[1];
        var weaponConfig = config.WeaponList.AllWeapons.First(w => w.InternalID == weapon.ID);
        weaponConfig.WeaponPrefab = Asset("Machete");
        weaponConfig.AnimationPrefabs = new List<GameObject> { killScene };
        GameStateBehaviour.DevelopmentUseOnlyMuthafuckas.RefreshWeaponFromConfig(weapon, Vector3.zero, Vector3.zero, Vector3.one);
        Game.UIGameModel.UseWeapon(weapon);
    }

    static GameObject Tagged(GameObject parent, string name, string tag)
    {
        var go = Asset(name, parent);
        go.tag = tag;
        return go;
    }

    /// <summary>A one-second kill scene with a baked cast, a weapon anchor with a prop, and gore and no-gore parts.</summary>
    static Cinematic KillScene()
    {
        var root = Asset("KillScene");
        var c = root.AddComponent<Cinematic>();
        c._playableDirector = Director(root, 1, ScriptableObject.CreateInstance<TimelineExtension.TriggerHapticClip>());
        c._jasonRoot = Asset("JasonRoot", root);
        c._victimRoot = Asset("VictimRoot", root);
        c._jasonInstance = Asset("BakedJason", root);
        c._victimInstance = Asset("BakedVictim", root);
        Asset("Prop", Tagged(root, "Hand", "weapon"));
        Tagged(root, "Blood", CinematicManager._goreTag).AddComponent<SpriteRenderer>();
        var clean = Tagged(root, "Clean", CinematicManager._noGoreTag);
        clean.AddComponent<SpriteRenderer>();
        clean.AddComponent<ParticleSystem>();
        root.AddComponent<CopyMaterial>();
        c._skippable = true;
        c._bloodTransitionForSkip = Cinematic.BloodTransition.NoText;
        return c;
    }

    static bool Shown(Cinematic c, string part)
    {
        return c.transform.Find(part).GetComponent<SpriteRenderer>().enabled;
    }

    [Test]
    public void KillCinematicCastsTheCurrentCharacterWeaponAndVictimHidesGoreAndCallsBackOnceAtTheEndOrOnSkip()
    {
        var scene = KillScene();
        BootWithCast(scene.gameObject);
        var ui = UIManager._instance;
        var cinematics = CinematicManager._instance;
        var design = Game.GetVictimDesign(Game.UIGameModel.Series[0].Episodes[0].ID);
        Game.Settings.GoreOn.OnChange(true);
        int done = 0;

        cinematics.PlayWeaponCinematic(() => done++, design);
        var playing = cinematics.GetComponentInChildren<Cinematic>();
        var jason = playing._jasonRoot.transform.GetChild(0).gameObject;
        Assert.That(jason.name + " " + jason.layer, Is.EqualTo("Jason " + LayerMask.NameToLayer(CinematicManager._cutSceneActorLayer)));
        Assert.That(jason.GetComponent<CharacterBehaviour>().MaskedMeshList[0].activeSelf, Is.EqualTo(Game.UIGameModel.CurrentCharacter.IsMaskOn));
        Assert.That(playing.transform.Find("Hand").Cast<Transform>().Select(t => t.name), Is.EqualTo(new[] { "Machete" }));
        var victim = playing._victimRoot.transform.GetChild(0);
        Assert.That(victim.name, Is.EqualTo("Victim"));
        Assert.That(playing.GetComponent<CopyMaterial>().Source.transform, Is.SameAs(victim));
        float male, female;
        AudioManagerBehaviour.Instance.Mixer.GetFloat("maleVolume", out male);
        AudioManagerBehaviour.Instance.Mixer.GetFloat("femaleVolume", out female);
        Assert.That(male + " " + female, Is.EqualTo("-80 0"));
        var clean = playing.transform.Find("Clean").GetComponent<ParticleSystem>();
        Assert.That(Shown(playing, "Blood") && !Shown(playing, "Clean") && clean.emission.rateOverTime.constant == 0f && clean.main.useUnscaledTime, Is.True);
        Assert.That(playing._playableDirector.timeUpdateMode, Is.EqualTo(DirectorUpdateMode.UnscaledGameTime));
        Assert.That(ui._cinematicOverlayPopup.gameObject.activeSelf && ui._cinematicOverlayPopup._skipEnabled.activeSelf, Is.True);
        EngineLoop.RunFrame();
        Assert.That(playing._jasonInstance == null && playing._victimInstance == null && jason.GetComponent<Animator>() == null, Is.True);
        Assert.That(EngineLoop.RunUntil(() => done > 0, 90), Is.True);
        EngineLoop.RunFrames(3);
        Assert.That(done == 1 && !cinematics.IsCutsceneRunning() && cinematics.transform.childCount == 0, Is.True);
        Assert.That(ui._cinematicOverlayPopup.gameObject.activeSelf, Is.False);

        // Gore off; a skip asks for the rating first, then ends behind a blood transition.
        Game.Settings.GoreOn.OnChange(false);
        scene._showRatingsSelectOnSkip = true;
        ui._ratingSelectPopup.Initialize();
        cinematics.PlayCinematic(scene.gameObject, () => done++, design, Game.UIGameModel.CurrentWeapon, true);
        playing = cinematics.GetComponentInChildren<Cinematic>();
        Assert.That(!Shown(playing, "Blood") && Shown(playing, "Clean"), Is.True);
        cinematics.SkipCinematic();
        cinematics.SkipCinematic();
        Assert.That(ui._ratingSelectPopup.gameObject.activeSelf && playing._playableDirector.state == PlayState.Paused, Is.True);
        ui._ratingSelectPopup._rButton.onClick.Invoke();
        Assert.That(Game.Settings.GoreOn.Value, Is.True);
        Assert.That(EngineLoop.RunUntil(() => done == 2, 10), Is.True);
        Assert.That(Stage.Log.Count(l => l.Contains("UnityAnalytics MenuInteraction") && l.Contains("Cinematic_Skipped")), Is.EqualTo(1));
        Stage.AssertNoErrors();
    }

    /// <summary>A bonus kill scene: idle, hit and miss timelines, a placeholder cast, a colour grade.</summary>
    static GameObject BonusKillScene()
    {
        var root = Asset("BonusKill");
        var b = root.AddComponent<BonusKillCinematic>();
        b._idle = Director(Asset("Idle", root), 1, ScriptableObject.CreateInstance<TimelineExtension.TriggerHapticClip>());
        b._hit = Director(Asset("Hit", root), 1, ScriptableObject.CreateInstance<TimelineExtension.TriggerHapticClip>());
        b._miss = Director(Asset("Miss", root), 1, ScriptableObject.CreateInstance<TimelineExtension.TriggerHapticClip>());
        b._animate = Asset("Animate", root);
        b._defaultJason = Asset("Jason", root);
        Asset("Prop", Tagged(b._defaultJason, "Hand", "weapon"));
        b._defaultVictim = Asset("Victim", root);
        Asset("Grade", root).AddComponent<AmplifyColorEffect>();
        return root;
    }

    [Test]
    public void WeaponAnimationHelperShowsTheBonusKillWhichPlaysIdleHitAndMissOrTheKillScene()
    {
        var killScene = KillScene();
        BootWithCast(killScene.gameObject);
        var helper = Stage.Live<UIWeaponAnimationHelper>(h => h._animationRoot = new GameObject("Preview"));

        helper.Setup(Game.UIGameModel.CurrentWeapon, BonusKillScene());
        var bonus = helper._bonusKillCinematic;
        EngineLoop.RunFrame();
        var scene = bonus.transform;
        Assert.That(scene.parent, Is.SameAs(helper._animationRoot.transform));
        Assert.That(bonus.IsPlaying() && bonus._idle.gameObject.activeSelf && !bonus._hit.gameObject.activeSelf && !bonus._miss.gameObject.activeSelf, Is.True);
        var cast = scene.Cast<Transform>().Where(t => t.name == "Jason").ToArray();
        Assert.That(cast.Length == 1 && cast[0].GetComponent<CharacterBehaviour>() != null, Is.True);
        Assert.That(scene.Find("Jason").GetComponentInChildren<Animator>(), Is.Null);
        var victim = bonus._animate.transform.Find("Victim");
        Assert.That(victim.GetComponent<Animator>().enabled || victim.GetComponent<AnimationBehaviour>().enabled || victim.GetComponent<ShakeObject>().enabled, Is.False);
        Assert.That(scene.GetComponentsInChildren<Transform>().Count(t => t.name == "Machete(Clone)" || t.name == "Prop"), Is.EqualTo(0));
        Assert.That(scene.GetComponentsInChildren<Transform>().Count(t => t.name == "Machete"), Is.EqualTo(1));
        bonus.PlayHit();
        Assert.That(bonus._hit.state == PlayState.Playing && !bonus._idle.gameObject.activeSelf, Is.True);
        bonus.PlayMiss();
        Assert.That(bonus._miss.state == PlayState.Playing && bonus._hit.state != PlayState.Playing, Is.True);
        Assert.That(EngineLoop.RunUntil(() => !bonus.IsPlaying(), 90), Is.True);
        var grade = scene.GetComponentInChildren<AmplifyColorEffect>();
        var normal = new Texture2D(1, 1);
        bonus.BlendColorModeToNormal(normal, 0.1f);
        EngineLoop.RunFrames(10);
        Assert.That(grade.LutTexture, Is.SameAs(normal));

        helper._mode = UIWeaponAnimationHelper.Mode.KillScene;
        helper.Setup(Game.UIGameModel.CurrentWeapon, killScene.gameObject);
        EngineLoop.RunFrame();
        Assert.That(bonus == null && helper._animationRoot.transform.childCount == 0, Is.True);
        Assert.That(CinematicManager._instance.IsPlayingCinematic, Is.True);
        Stage.AssertNoErrors();
    }
}
