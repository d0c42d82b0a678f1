using System.Linq;
using Config;
using GameState.Levels;
using GameState.Weapons;
using NUnit.Framework;
using UnityEngine;

public class BoardTests : GameTestBase
{
    /// <summary>A one-row board from a picture: P player, V victim, C cat, F fence, T phone, # wall, . floor.</summary>
    static ActorBehaviour Row(string picture)
    {
        var map = Stage.Board(picture.Length, 1);
        ActorBehaviour player = null;
        for (int x = 0; x < picture.Length; x++)
        {
            switch (picture[x])
            {
                case 'P': player = map.NewActor(x, 0, ActorType.Crewman, true); break;
                case 'V': map.NewActor(x, 0, ActorType.Victim1, false); break;
                case 'C': map.NewActor(x, 0, ActorType.Cat, false); break;
                case 'F': map.NewTrap(x, 0, TrapType.FenceN, false); break;
                case 'T': map.NewTrap(x, 0, TrapType.PhoneBlue, false); break;
                case '#': map.GetTile(x, 0).Type = TileType.Wall; break;
            }
        }
        return player;
    }

    static void Swipe(float fromX, float fromY, float toX, float toY)
    {
        Input.mousePosition = new Vector3(fromX, fromY, 0f);
        Input.PressMouseButton(0);
        EngineLoop.RunFrame();
        Input.mousePosition = new Vector3(toX, toY, 0f);
        EngineLoop.RunFrame();
        Input.ReleaseMouseButton(0);
        EngineLoop.RunFrames(7);
    }

    static string At(ActorBehaviour a)
    {
        return a.LogicalGridX + "," + a.LogicalGridY;
    }

    [Test]
    public void SwipesMoveThePlayerOneTurnEachAndQueueOrHandOverTheMove()
    {
        Boot();
        var ui = Stage.UI();
        Stage.Live<InputManager>();
        Stage.Live<CinematicManager>();
        Stage.Live<SolutionPlayerBehaviour>();
        Stage.Live<RewindBehaviour>();
        var map = Stage.Board(3, 3);
        map.TurnsLeft = 5;
        var player = map.NewActor(0, 0, ActorType.Crewman, true);
        var victim = map.NewActor(2, 0, ActorType.Victim1, false);
        map.NewActor(2, 2, ActorType.Cat, false);
        var input = player.gameObject.AddComponent<HandleInputBehaviour>();
        input.MovementArrow = new GameObject("Arrow");
        input._movementArrowAnimator = input.MovementArrow.AddComponent<Animator>();
        Game.LevelRunner.SetLevel(Game.UIGameModel.Series[0].Episodes[0].Levels[0]);
        Game.LevelRunner.StartPlay();
        EngineLoop.RunFrame();
        // The board hands control to the player once the level is set up.
        input.CanMove = true;
        input.IgnoreInput = false;

        // Right: a step, then a bump into the victim ends the turn.
        Swipe(100, 100, 160, 110);
        Assert.That(At(player) + " " + map.TurnsLeft, Is.EqualTo("1,0 4"));
        Assert.That(player.FacingVector.X == 1 && !input._movementArrowAnimator.GetBool("ArrowVisible"), Is.True);
        // A tap inside the dead zone is no move.
        Swipe(100, 100, 110, 110);
        Assert.That(At(player) + " " + map.TurnsLeft, Is.EqualTo("1,0 4"));
        // Mostly down: the edge of the board is a wall to bump.
        Swipe(100, 100, 110, 40);
        Assert.That(At(player) + " " + map.TurnsLeft + " " + player.FacingVector.Y, Is.EqualTo("1,0 3 -1"));

        // While something moves, the move waits until everyone is done.
        victim.IsInMotion = true;
        Swipe(100, 100, 100, 160);
        Assert.That(At(player), Is.EqualTo("1,0"));
        victim.IsInMotion = false;
        EngineLoop.RunFrames(7);
        Assert.That(At(player), Is.EqualTo("1,1"));

        // A mind-controlled victim takes the move; when its move ends the turn the player follows, and control
        // comes back.
        input.MindControl(victim, 1);
        Swipe(100, 100, 100, 160);
        Assert.That(At(victim) + " " + At(player) + " " + map.TurnsLeft, Is.EqualTo("2,1 1,2 2"));
        Swipe(100, 100, 40, 100);
        Assert.That(At(victim) + " " + At(player), Is.EqualTo("2,1 0,2"));

        // The development key wins the level.
        Game.DevelopmentMode = true;
        Input.PressKey(KeyCode.Backslash);
        EngineLoop.RunFrame();
        Input.ReleaseKey(KeyCode.Backslash);
        Assert.That(Game.LevelRunner.State, Is.EqualTo(LevelState.ReadyToPlay));
        Assert.That(ui.ActiveScreen, Is.SameAs(ui._bonusScreen));
        Stage.AssertNoErrors();
    }

    [Test]
    public void ExecuteMoveEndsTheTurnOnAWallAnActorAFenceAPhoneOrAScare()
    {
        var input = Stage.Live<HandleInputBehaviour>();
        var right = new IntVector2(1, 0);
        foreach (var c in new[] { "P.. False 1", "P#. True 0", "PV. True 0", "P.V True 1", "PF. True 1", "P.T True 1", "P.C True 1" })
        {
            var player = Row(c.Split(' ')[0]);
            player.Animate.SetTrigger("DoCantExit");
            Assert.That(input.ExecuteMove(player, right) + " " + player.LogicalGridX, Is.EqualTo(c.Substring(4)), c);
            Assert.That(player.Animate.GetBool("DoCantExit"), Is.False);
            Assert.That(input.CanMove, Is.EqualTo(!c.Contains("C")), "bumping the cat stops the player: " + c);
        }
        var scarer = Row("P..");
        scarer.ScaresSomeone = true;
        Assert.That(input.ExecuteMove(scarer, right), Is.True);
    }

    [Test]
    public void CharacterSwapsItsWeaponModelAndAnimatorParametersAndSmartCopAndCamerasFollowTheirRoles()
    {
        Boot();
        var ui = Stage.UI();
        var character = Stage.Character();
        new GameObject("Old weapon").transform.SetParent(character.WeaponParent);
        var config = ScriptableObject.CreateInstance<WeaponConfig>();
        config.WeaponPrefab = new GameObject("Knife");
        config.Type = WeaponType.Blade;
        config.NameHashID = 42;
        var knife = new f13WeaponAssets(config) { WeaponID = Game.UIGameModel.Weapons[1].ID };

        character.ChangeWeapon(knife);
        EngineLoop.RunFrame();
        var held = character.WeaponParent.Cast<Transform>().Single().gameObject;
        Assert.That(held.name + " " + held.layer, Is.EqualTo("Knife(Clone) " + LayerMask.NameToLayer("Player")));
        Assert.That(Game.UIGameModel.CurrentWeapon, Is.SameAs(Game.UIGameModel.Weapons[1]));
        var animator = character.CharacterAnimator;
        Assert.That(animator.GetBool("WeaponIsBlade") && !animator.GetBool("WeaponIsUnarmed") && animator.GetInteger("WeaponID") == 42, Is.True);
        character.ChangeWeapon((f13WeaponAssets)Game.UIGameModel.UnarmedWeapon.WeaponAssets);
        EngineLoop.RunFrame();
        Assert.That(character.WeaponParent.childCount, Is.EqualTo(0));
        Assert.That(animator.GetBool("WeaponIsUnarmed") && !animator.GetBool("WeaponIsBlade"), Is.True);
        // A copy in a cinematic has its animator off: its parameters are left alone.
        animator.enabled = false;
        character.RefreshWeaponParams(knife);
        Assert.That(animator.GetBool("WeaponIsBlade"), Is.False);
        character.SetMaskVisibility(false);
        Assert.That(!character.MaskedMeshList[0].activeSelf && character.UnmaskedMeshList[0].activeSelf, Is.True);

        var cop = Stage.Live<SmartCopBehaviour>(c =>
        {
            c.SwatCopModel = new GameObject("Swat");
            c.TimeCopModel = new GameObject("TimeCop");
        });
        cop.SetCopType(SmartCopType.TimeCop);
        Assert.That(cop.TimeCopModel.activeSelf && !cop.SwatCopModel.activeSelf, Is.True);
        cop.SetCopType(SmartCopType.SwatCop);
        Assert.That(!cop.TimeCopModel.activeSelf && cop.SwatCopModel.activeSelf, Is.True);

        Stage.Live<CameraManager>();
        var cameras = new[] { CameraInstance.Type.UI, CameraInstance.Type.Characters, CameraInstance.Type.Level, CameraInstance.Type.Cutscene }
            .Select(t => Stage.Live<CameraInstance>(c =>
            {
                c._camera = c.gameObject.AddComponent<Camera>();
                c._type = t;
            }).GetComponent<Camera>()).ToArray();
        Camera uiCamera = cameras[0], characters = cameras[1], level = cameras[2], cutscene = cameras[3];
        Assert.That(uiCamera.clearFlags + " " + uiCamera.depth + " " + characters.depth, Is.EqualTo("Nothing 3 4"));
        Assert.That(!level.enabled && !characters.enabled && cutscene.clearFlags == CameraClearFlags.SolidColor, Is.True);
        cutscene.gameObject.SetActive(false);
        CameraManager._instance.DoFinalKill(true);
        Assert.That(level.enabled && characters.enabled, Is.True);
        level.gameObject.SetActive(false);
        Assert.That(uiCamera.clearFlags, Is.EqualTo(CameraClearFlags.SolidColor));
        Stage.AssertNoErrors();
    }
}
