/*
 * Plays the board through HandleInputBehaviour. Mouse swipes and a Rewired button are turned into
 * moves, and ExecuteMove is checked against each kind of obstacle on one-row boards. Character
 * weapon swaps, the smart cop's models and the camera roles are checked on staged objects. Stage
 * builds boards and live behaviours, StartWithInput starts the first level and gives the player
 * control, and RunFrame advances the engine loop, so each swipe must be followed by enough frames
 * to clear the input lockout before the next one.
 */
using System.Linq;
using Config;
using GameState.Levels;
using GameState.Weapons;
using NUnit.Framework;
using UnityEngine;
using static UnityEngine.EngineLoop;

public class BoardTests : GameTestBase
{
    /// <summary>A one-row board from a picture: P player, V victim, C cat, F fence, T phone, # wall, . floor.</summary>
    static ActorBehaviour Row(string picture)
    {
        // V and C become non-player actors, F and T become traps, # becomes a wall tile and '.'
        // stays floor; the player actor is added last, at the index of 'P', and returned.
        var map = Stage.Board(picture.Length, 1);
        for (int x = 0; x < picture.Length; x++)
        {
            if ("VC".Contains(picture[x]))
                map.NewActor(x, 0, picture[x] == 'V' ? ActorType.Victim1 : ActorType.Cat, false);
            if ("FT".Contains(picture[x]))
                map.NewTrap(x, 0, picture[x] == 'F' ? TrapType.FenceN : TrapType.PhoneBlue, false);
            if (picture[x] == '#')
                map.GetTile(x, 0).Type = TileType.Wall;
        }
        return map.NewActor(picture.IndexOf('P'), 0, ActorType.Crewman, true);
    }

    /// <summary>Presses, drags by (dx, dy) pixels and releases, then waits out the input's 0.1 s lockout.</summary>
    static void Swipe(float dx, float dy)
    {
        // The press and the drag fall on separate frames, so the input reads a start position
        // before the moved one; the seven frames after release cover the lockout.
        Input.mousePosition = new Vector3(100f, 100f, 0f);
        Input.PressMouseButton(0);
        RunFrame();
        Input.mousePosition = new Vector3(100f + dx, 100f + dy, 0f);
        RunFrame();
        Input.ReleaseMouseButton(0);
        RunFrames(7);
    }

    /// <summary>The player's input on the board, the first level started and control handed to the player.</summary>
    static HandleInputBehaviour StartWithInput(ActorBehaviour player)
    {
        var input = player.gameObject.AddComponent<HandleInputBehaviour>();
        // The arrow and its animator are set by hand, because the tests read ArrowVisible from
        // that animator.
        input.MovementArrow = new GameObject("Arrow");
        input._movementArrowAnimator = input.MovementArrow.AddComponent<Animator>();
        Game.LevelRunner.SetLevel(Game.UIGameModel.Series[0].Episodes[0].Levels[0]);
        Game.LevelRunner.StartPlay();
        RunFrame();
        // The board hands control to the player once the level is set up.
        input.CanMove = true;
        input.IgnoreInput = false;
        return input;
    }

    static string At(params ActorBehaviour[] actors)
    {
        // Formats each actor as "x,y" and joins them with spaces, for example "2,1 1,2".
        return string.Join(" ", actors.Select(a => a.LogicalGridX + "," + a.LogicalGridY));
    }

    [Test]
    public void SwipesMoveThePlayerOneTurnEachAndQueueOrHandOverTheMove()
    {
        var ui = Stage.Start();
        Stage.Live<InputManager>();
        Stage.Live<UnityEngine.EventSystems.EventSystem>();
        Stage.Live<CinematicManager>();
        Stage.Live<SolutionPlayerBehaviour>();
        Stage.Live<RewindBehaviour>();
        var map = Stage.Board(3, 3);
        // Five turns, so each ended turn shows up as TurnsLeft dropping by one.
        map.TurnsLeft = 5;
        var player = map.NewActor(0, 0, ActorType.Crewman, true);
        var victim = map.NewActor(2, 0, ActorType.Victim1, false);
        map.NewActor(2, 2, ActorType.Cat, false);
        var input = StartWithInput(player);

        // Right: a step, then a bump into the victim ends the turn.
        Swipe(60, 10);
        Assert.That(At(player) + " " + map.TurnsLeft + " " + player.FacingVector.X, Is.EqualTo("1,0 4 1"));
        Assert.That(input._movementArrowAnimator.GetBool("ArrowVisible"), Is.False);
        // A tap inside the dead zone is no move; mostly down, the edge of the board is a wall to bump.
        Swipe(10, 10);
        Assert.That(At(player) + " " + map.TurnsLeft, Is.EqualTo("1,0 4"));
        Swipe(10, -60);
        Assert.That(At(player) + " " + map.TurnsLeft + " " + player.FacingVector.Y, Is.EqualTo("1,0 3 -1"));

        // While something moves, the move waits until everyone is done.
        victim.IsInMotion = true;
        // While the victim is in motion the upward swipe is held; once it stops, the queued move
        // takes the player from 1,0 to 1,1.
        Swipe(0, 60);
        Assert.That(At(player), Is.EqualTo("1,0"));
        victim.IsInMotion = false;
        RunFrames(7);
        Assert.That(At(player), Is.EqualTo("1,1"));

        // A mind-controlled victim takes the move; as it bumps the cat, ending the turn, the player follows; then
        // control comes back.
        input.MindControl(victim, 1);
        // The victim goes from 2,0 to 2,1 and bumps the cat at 2,2, the player follows from 1,1 to
        // 1,2, and TurnsLeft drops from 3 to 2; the next swipe left moves only the player, to 0,2.
        Swipe(0, 60);
        Assert.That(At(victim, player) + " " + map.TurnsLeft, Is.EqualTo("2,1 1,2 2"));
        Swipe(-60, 0);
        Assert.That(At(victim, player), Is.EqualTo("2,1 0,2"));

        // The development key wins the level.
        Game.DevelopmentMode = true;
        // With development mode on, backslash wins the level: the runner returns to ReadyToPlay
        // and the bonus screen becomes active.
        Input.PressKey(KeyCode.Backslash);
        RunFrame();
        Input.ReleaseKey(KeyCode.Backslash);
        Assert.That(Game.LevelRunner.State == LevelState.ReadyToPlay && ui.ActiveScreen == ui._bonusScreen, Is.True);
        Stage.AssertNoErrors();
    }

    [Test]
    public void ExecuteMoveEndsTheTurnOnAWallAnActorAFenceAPhoneOrAScare()
    {
        var input = Stage.Live<HandleInputBehaviour>();
        var right = new IntVector2(1, 0);
        // Each case holds a picture, the expected return of ExecuteMove and the player's X after
        // one move right; "P#. True 0" means the wall ends the turn and the player stays at 0,
        // while "P.V True 1" means one step, then the victim ends the turn.
        foreach (var c in new[] { "P.. False 1", "P#. True 0", "PV. True 0", "P.V True 1", "PF. True 1", "P.T True 1", "P.C True 1" })
        {
            var player = Row(c.Split(' ')[0]);
            // The trigger is set first, so the test can see that ExecuteMove clears DoCantExit in
            // every case.
            player.Animate.SetTrigger("DoCantExit");
            Assert.That(input.ExecuteMove(player, right) + " " + player.LogicalGridX, Is.EqualTo(c.Substring(4)), c);
            Assert.That(player.Animate.GetBool("DoCantExit"), Is.False);
            // Only the cat case leaves CanMove false.
            Assert.That(input.CanMove, Is.EqualTo(!c.Contains("C")), "bumping the cat stops the player: " + c);
        }
        var scarer = Row("P..");
        // An actor with ScaresSomeone set ends its turn even when moving over open floor.
        scarer.ScaresSomeone = true;
        Assert.That(input.ExecuteMove(scarer, right), Is.True);
    }

    [Test]
    public void CharacterSwapsItsWeaponModelAndAnimatorParametersAndSmartCopAndCamerasFollowTheirRoles()
    {
        Stage.Start();
        var character = Stage.Character();
        // A child stands in for the weapon already held; after ChangeWeapon exactly one child
        // remains, the new clone on the Player layer.
        Stage.Child(character.WeaponParent, "Old weapon");
        var config = ScriptableObject.CreateInstance<WeaponConfig>();
        config.WeaponPrefab = new GameObject("Knife");
        config.Type = WeaponType.Blade;
        config.NameHashID = 42;
        var knife = new f13WeaponAssets(config) { WeaponID = Game.UIGameModel.Weapons[1].ID };

        character.ChangeWeapon(knife);
        RunFrame();
        var held = character.WeaponParent.Cast<Transform>().Single().gameObject;
        Assert.That(held.name + " " + held.layer, Is.EqualTo("Knife(Clone) " + LayerMask.NameToLayer("Player")));
        Assert.That(Game.UIGameModel.CurrentWeapon, Is.SameAs(Game.UIGameModel.Weapons[1]));
        var animator = character.CharacterAnimator;
        // The animator gets the blade flag, and the config's NameHashID, 42, becomes WeaponID.
        Assert.That(animator.GetBool("WeaponIsBlade") && !animator.GetBool("WeaponIsUnarmed") && animator.GetInteger("WeaponID") == 42, Is.True);
        // Switching to the unarmed weapon empties WeaponParent and swaps the blade and unarmed
        // flags.
        character.ChangeWeapon((f13WeaponAssets)Game.UIGameModel.UnarmedWeapon.WeaponAssets);
        RunFrame();
        Assert.That(character.WeaponParent.childCount == 0 && animator.GetBool("WeaponIsUnarmed") && !animator.GetBool("WeaponIsBlade"), Is.True);
        // A copy in a cinematic has its animator off: its parameters are left alone.
        animator.enabled = false;
        character.RefreshWeaponParams(knife);
        Assert.That(animator.GetBool("WeaponIsBlade"), Is.False);
        // Hiding the mask turns the masked meshes off and the unmasked meshes on.
        character.SetMaskVisibility(false);
        Assert.That(!character.MaskedMeshList[0].activeSelf && character.UnmaskedMeshList[0].activeSelf, Is.True);

        var cop = Stage.Live<SmartCopBehaviour>(c => Stage.Fill(c));
        // Each SetCopType call shows one model and hides the other.
        cop.SetCopType(SmartCopType.TimeCop);
        Assert.That(cop.TimeCopModel.activeSelf && !cop.SwatCopModel.activeSelf, Is.True);
        cop.SetCopType(SmartCopType.SwatCop);
        Assert.That(!cop.TimeCopModel.activeSelf && cop.SwatCopModel.activeSelf, Is.True);

        Stage.Live<CameraManager>();
        // Creates one CameraInstance per role, in UI, Characters, Level, Cutscene order, each
        // given its own Camera before it wakes.
        var cameras = new[] { CameraInstance.Type.UI, CameraInstance.Type.Characters, CameraInstance.Type.Level, CameraInstance.Type.Cutscene }
            .Select(t => Stage.Live<CameraInstance>(c =>
            {
                c._camera = c.gameObject.AddComponent<Camera>();
                c._type = t;
            })._camera).ToArray();
        Camera uiCamera = cameras[0], characters = cameras[1], level = cameras[2], cutscene = cameras[3];
        // At start the UI camera clears nothing at depth 3 beneath the character camera at depth
        // 4, the level and character cameras are off, and the cutscene camera clears to a solid
        // colour.
        Assert.That(uiCamera.clearFlags + " " + uiCamera.depth + " " + characters.depth, Is.EqualTo("Nothing 3 4"));
        Assert.That(!level.enabled && !characters.enabled && cutscene.clearFlags == CameraClearFlags.SolidColor, Is.True);
        cutscene.gameObject.SetActive(false);
        // DoFinalKill(true) turns the level and character cameras on; once the level camera is
        // deactivated, the UI camera clears to a solid colour itself.
        CameraManager._instance.DoFinalKill(true);
        Assert.That(level.enabled && characters.enabled, Is.True);
        level.gameObject.SetActive(false);
        Assert.That(uiCamera.clearFlags, Is.EqualTo(CameraClearFlags.SolidColor));
        Stage.AssertNoErrors();
    }

    [Test]
    public void AKeyMoveOnTheBoardMovesThePlayerOneTile()
    {
        Stage.Start();
        Stage.Live<InputManager>();
        Stage.Live<CinematicManager>();
        Stage.Live<SolutionPlayerBehaviour>();
        Stage.Live<RewindBehaviour>();
        var map = Stage.Board(3, 1);
        map.TurnsLeft = 5;
        var player = map.NewActor(0, 0, ActorType.Crewman, true);
        StartWithInput(player);

        // Raises the Rewired move-right button for player 0 directly, so the key path is checked
        // without mouse input; seven frames let the move finish.
        Rewired.ReInput.players.GetPlayer(0).RaiseButtonPressed(InputManager.Action.Gameplay_MoveRight.ToString());
        RunFrames(7);
        Assert.That(At(player), Is.EqualTo("1,0"));
        Stage.AssertNoErrors();
    }
}
