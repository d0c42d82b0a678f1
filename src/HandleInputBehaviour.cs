/*
 * Turns drags, stick and keyboard directions, and scripted moves into single-tile moves for the
 * player or for a mind-controlled actor. OnBegin, OnMoved and OnEnd track the pointer's offset
 * from where the press started. They reduce it to a cardinal direction in _cursorDirection, show
 * or hide the arrow, and on release copy that direction into CurrTileMovement. Update polls the
 * stick and the move actions each frame and calls GoLeft/GoRight/GoUp/GoDown, so every path
 * reaches ActOnEnd. ActOnEnd checks the game state, defers while things are still moving, and then
 * calls ExecuteMove. When the turn ends it also calls MapBehaviour.EndMove. The actor picked in
 * OnBegin is reset to the player after each ActOnEnd.
 */
using System;
using System.Collections.Generic;
using ExtensionMethods;
using DG.Tweening;
using GameState;
using GameState.Levels;
using UnityEngine;
using UnityEngine.EventSystems;
using Assets.Scripts.Levels;
using Rewired;
using UnityEngine.SceneManagement;
using DG.Tweening.Core.Enums;

public class HandleInputBehaviour : SwipeBehaviour, IPlayerInput
{
    /// <summary>
    /// A player is required to move mouse at least by 20 pixels across screen before considering
    /// the movement valid
    /// </summary>
    private const int MouseDeltaMin = 20;
    /// <summary>
    /// Assigned in Awake, so it refers to whichever instance awoke last.
    /// </summary>
    public static HandleInputBehaviour Instance;

    /// <summary>
    /// Gates OnBegin and Update. Start clears it and BumpAtEnd clears it on a cat bump; within this
    /// class it is only ever set back to true by its initializer.
    /// </summary>
    public bool CanMove = true;
    /// <summary>
    /// Throttle for ActOnEnd: it is cleared on each accepted attempt and restored 0.1 s later, or
    /// by a deferred retry.
    /// </summary>
    private bool _canSchedule = true;

    /// <summary>
    /// Set in Awake; while it is true, ActOnEnd drops every move that is not a rewind or a
    /// FakeMove.
    /// </summary>
    public bool IgnoreInput;
    
    public GameObject MovementArrow;

    /// <summary>
    /// The cardinal direction of the current drag, as computed by ChangeFacing. Arrow placement
    /// reads it and OnEnd copies it into CurrTileMovement.
    /// </summary>
    private IntVector2 _cursorDirection = new IntVector2();

    private ActorBehaviour _actor;

    /// <summary>
    /// Pointer position minus press position, in screen pixels.
    /// </summary>
    public Vector2 OriginMouseDelta;

    /// <summary>
    /// color change animation for actor
    /// </summary>
    private Tweener _colorTween;

    private bool _confirmedKeeper = false;
    /// <summary>
    /// Set by FakeMove so the next ActOnEnd skips all of its gates; ActOnEnd clears it again on
    /// that path.
    /// </summary>
    private bool _ignoreChecks;

    /// <summary>
    /// prevents recursively scheduling delayed move
    /// </summary>
    internal bool IsProcessingMove, ScheduledMove;

    private bool _isArrowVisible;
    private ActorBehaviour _mindControlledActor;
    /// <summary>
    /// Number of turn-ending moves still routed to _mindControlledActor; when it reaches zero the
    /// target is dropped.
    /// </summary>
    private int _mindControlling;
    /// <summary>
    /// Facing already queued by ChangeFacing, kept so the same facing is not queued twice. It
    /// returns to (0,0) once the facing is applied.
    /// </summary>
    private IntVector2 _nextFacing = new IntVector2();
    public Animator _movementArrowAnimator;
    private Vector2 _originPos;
    private ActorBehaviour _playerActor;
    private AnimationBehaviour _playerAnimator;
    public bool WaitForFinalVictimFallComplete;
    private bool _dragStarted;
    /// <summary>
    /// Latch that makes a held stick give one move until the stick returns to neutral.
    /// </summary>
    private bool _waitForAxisZero;

    /// <summary>
    /// IgnoreInput starts true, so ActOnEnd rejects ordinary moves until something else clears it.
    /// </summary>
    protected void Awake()
    {
        base.Awake();
        Instance = this;
        IgnoreInput = true;
    }

    public bool AlreadyChecking { get; set; }

    /// <summary>
    /// The target is only picked up in OnBegin, so it drives swipe moves only. Keyboard and stick
    /// moves act on _actor, which ActOnEnd resets to the player after each attempt.
    /// </summary>
    public void MindControl(ActorBehaviour target, int duration)
    {
        _mindControlledActor = target;
        _mindControlling = duration;
    }

    /// <summary>
    /// Returns true when the game is running slower than normal speed; it then restores normal
    /// speed and zooms out. For example, with SpeedFactor 1 and timeScale 0.3, timeScale becomes 1
    /// and OnEnd swallows that release instead of moving.
    /// </summary>
    public bool BreakAnimation()
    {
        var result = false;
        if (Time.timeScale < 1.0f * AnimationBehaviour.SpeedFactor) {
            Time.timeScale = 1.0f * AnimationBehaviour.SpeedFactor;
            result = true;
            _playerAnimator.ZoomOut();
        } 

        return result;
    }

    /// <summary>
    /// Returns true when the move should end the turn: the actor cannot go on, bumped, sits on a
    /// fence, bumps at the end, or will scare someone. A null dir means the pending
    /// CurrTileMovement.
    /// </summary>
    public bool ExecuteMove(ActorBehaviour actor, IntVector2 dir = null)
    {
        int nx, ny; //bump target
        if (dir == null) {
            dir = CurrTileMovement;
        }
        var animator = actor.Animate;
        // Checks the parameter list first so the DoCantExit trigger is only reset on animators
        // that declare it.
        foreach (var para in animator.parameters) {
            if (para.name == "DoCantExit") {
                animator.ResetTrigger("DoCantExit");
                break;
            }
        }

        // Saved before Walk so the previous vector survives the change Walk makes.
        actor.PreviousMovementVector = actor.MovementVector;
        var hasMoved = actor.Walk(dir);
        actor.Face(dir);
        var isBump = false;


        // A failed walk with no bump target counts as hitting a wall. Otherwise DontTriggerTraps
        // is cleared and a phone bump is tried.
        if (!hasMoved && !actor.CanBump(dir, out nx, out ny)) {
            isBump = actor.BumpIntoWall(dir);
        } else {
            actor.DontTriggerTraps = false;
            isBump = actor.BumpIntoPhoneIfYouCan(dir);
        }

        // The starting result is whether the actor can no longer move this turn.
        var noInput = !actor.CanMove();
        Direction tryFacing = dir.ToDirection();

        if (isBump) {
            noInput = true;
        }

        List<TrapBehaviour> traps = null;
        // On a trap, a fence always ends the turn. A teleport defers its check until movement
        // stops and bumps only if the teleporter is then blocked. Off traps, any bump target ends
        // the turn immediately, because BumpAtEnd always returns true.
        if (actor.IsOnTrap(out traps)) {
            foreach (var trap in traps) {
                //if we left our turn on a fence, we are stuck 
                if (trap.IsFence) {
                    noInput = true;
                } else if (trap.IsTeleport) {
                    actor.ExecuteWhenDoneMoving(delegate {
                        if (trap.Blocked && actor.CanBump(dir, out nx, out ny)) {
                            if (GameStateBehaviour.Instance != null && GameStateBehaviour.Instance.ShowLog) {
                                Debug.Log($"{actor} bumping after stopping on blocked teleporter");
                            }
                            BumpAtEnd(actor, nx, ny);
                        }
                    });
                }
            }
        } else if (actor.CanBump(dir, out nx, out ny)) {
            noInput = BumpAtEnd(actor, nx, ny);
        }

        // Only when nothing else has ended the turn can scaring someone end it.
        if (!noInput) {
            noInput = actor.WillScareSomeone();
        }

        if (noInput) {
            actor.UnmarkTargets();
        }

        return noInput;
    }

    /// <summary>
    /// Declines to start a drag while sliding is blocked, movement is off, the level is paused, or
    /// the final kill is playing. Otherwise it records the press point and picks which actor this
    /// drag will move.
    /// </summary>
    protected override void OnBegin(Vector2 position, float deltaTime)
    {
        if (UIManager._instance.ShouldBlockSliding()) {
            return;
        }

        if (!CanMove) {
            return;
        }

        if (GameStateBehaviour.Instance != null && GameStateBehaviour.Instance.LevelRunner.IsPaused) {
            return;
        }

        // ignore mouse clicks on first kill death scene
        if (MapBehaviour.Instance.Player._finalKillState._isFinalKill) {
            return;
        }

        _dragStarted = true;

        FpsThrottleBehaviour.SetFullFps();

        _originPos = position;

        // Mind control lapses when the target is gone or dead, so control falls back to the
        // player.
        if (_mindControlledActor == null || _mindControlledActor.Health <= 0)
        {
            _mindControlling = 0;
        }
        if (_mindControlling == 0) {
            _actor = _playerActor;
        } else {
            _actor = _mindControlledActor;
        }

        base.OnBegin(position, deltaTime);
        // Facing is left alone while the killer is spawning.
        if (!MapBehaviour.Instance.SpawningKiller) {
            ChangeFacing();
        }
    }

    protected override void OnMoved(Vector2 position, Vector2 deltaPosition, float deltaTime)
    {
        if (!_dragStarted) {
            return;
        }

        if (GameStateBehaviour.Instance != null && GameStateBehaviour.Instance.LevelRunner.IsPaused) {
            return;
        }

        // ignore mouse clicks on first kill death scene
        if (MapBehaviour.Instance.Player._finalKillState._isFinalKill) {
            return;
        }

        // Multi-touch gestures are ignored.
        if (Input.touchCount > 1) {
            return;
        }

        if (_actor == null || _actor.IsDead) {
            return;
        }

        base.OnMoved(position, deltaPosition, deltaTime);
        // Get difference between target and origin 
        SetOriginMouseDelta();

        ChangeFacing(); //tap not swipe, still want player to face


        // Under 20 pixels from the press point, the drag counts as a tap. For example, (12,9) has
        // magnitude 15 and is a tap, while (18,12) is about 21.6 and is a swipe.
        var sameSpot = OriginMouseDelta.magnitude < MouseDeltaMin;
        if (sameSpot) //tap not swipe
        {
            ArrowInvisible();
            return;
        }

        // The arrow is only shown while time runs at normal speed and not over UI elements.
        if (Time.timeScale >= 1.0f * AnimationBehaviour.SpeedFactor && !EventSystem.current.IsPointerOverGameObject()) {
            ArrowVisible();
        }

        if (!_isArrowVisible) {
            if (Time.timeScale < 1.0f * AnimationBehaviour.SpeedFactor || EventSystem.current.IsPointerOverGameObject()) {
                return;
            }

            ArrowVisible();
        }
    }

    /// <summary>
    /// Completes a drag: release again after a slowed animation only restores speed, taps and hint
    /// playback do nothing, and a real swipe moves in the last cursor direction.
    /// </summary>
    protected override void OnEnd(Vector2 position)
    {
        if (!_dragStarted) {
            return;
        }

        // Cleared before the early returns, so every release ends the drag even when no move
        // follows.
        _dragStarted = false;

        // Unlike OnMoved, this also bails out when no GameStateBehaviour exists.
        if (GameStateBehaviour.Instance == null || GameStateBehaviour.Instance.LevelRunner.IsPaused) {
            return;
        }

        // ignore mouse clicks on first kill death scene
        if (MapBehaviour.Instance.Player._finalKillState._isFinalKill) {
            return;
        }

        if (BreakAnimation()) {
            return;
        }

        if (SolutionPlayerBehaviour.Instance.PlayingHint) {
            ArrowInvisible();
            return;
        }

        if (OriginMouseDelta.magnitude < MouseDeltaMin) {
            ArrowInvisible();
            return;
        }

        ArrowInvisible();

        CurrTileMovement.X = _cursorDirection.X;
        CurrTileMovement.Y = _cursorDirection.Y;

        // Bypass threshold
        Speed = SwipeSpeedThreshold + 1;

        ActOnEnd();
    }

    /// <summary>
    /// Grid Y grows upward; UpdateMovementArrows places +Y at +z in world space.
    /// </summary>
    internal void GoUp()
    {
        CurrTileMovement.X = 0;
        CurrTileMovement.Y = 1;
        ActOnEnd();
    }

    internal void GoDown()
    {
        CurrTileMovement.X = 0;
        CurrTileMovement.Y = -1;
        ActOnEnd();
    }

    internal void GoLeft()
    {
        CurrTileMovement.X = -1;
        CurrTileMovement.Y = 0;
        ActOnEnd();
    }

    internal void GoRight()
    {
        CurrTileMovement.X = 1;
        CurrTileMovement.Y = 0;
        ActOnEnd();
    }

    /// <summary>
    /// Zeroes the pending movement and sets Speed from the base swipe threshold before a GoX call
    /// sets the direction.
    /// </summary>
    internal void PreOverrideSwipe()
    {
        Speed = SwipeThreshold * 2;
        CurrTileMovement.X = CurrTileMovement.Y = 0;
    }

    /// <summary>
    /// Scripted move: the next ActOnEnd skips every gate and acts on the given vector.
    /// </summary>
    internal void FakeMove(IntVector2 move)
    {
        CurrTileMovement = move;
        _ignoreChecks = true;
        ActOnEnd();
    }

    private void Start()
    {
        // Movement stays disabled after Start until something external enables it.
        CanMove = false;

        _playerActor = _actor = GetComponent<ActorBehaviour>();
        _playerAnimator = GetComponentInChildren<AnimationBehaviour>();

        _nextFacing = new IntVector2();
        _cursorDirection = new IntVector2();
    }

    /// <summary>
    /// Places the arrow one tile from the player at height 0.01 and turns it toward the cursor
    /// direction. For example, (0,-1) puts it at z-1 with a yaw of 90. A (0,0) direction keeps the
    /// last rotation.
    /// </summary>
    private void UpdateMovementArrows()
    {
        var theArrowX = _playerActor.transform.position.x + _cursorDirection.X;
        var theArrowZ = _playerActor.transform.position.z + _cursorDirection.Y;
        var theArrowY = .01f;
        MovementArrow.transform.position = new Vector3(theArrowX, theArrowY, theArrowZ);

        if (_cursorDirection.X < 0) {
            MovementArrow.transform.eulerAngles = new Vector3(0, 180, 0);
        }
        else if (_cursorDirection.X > 0) {
            MovementArrow.transform.eulerAngles = new Vector3(0, 0, 0);
        }
        else if (_cursorDirection.Y < 0) {
            MovementArrow.transform.eulerAngles = new Vector3(0, 90, 0);
        }
        else if (_cursorDirection.Y > 0) {
            MovementArrow.transform.eulerAngles = new Vector3(0, 270, 0);
        }
    }


    /// <summary>
    /// One move per stick push. When the stick is held right, the first frame gives (1,0) and sets
    /// the latch, later frames give (0,0), and a neutral frame clears the latch.
    /// </summary>
    IntVector2 GetJoystickMovement()
    {
        Vector2 theMovement = new Vector2(InputManager._instance.GetAxis(InputManager.Action.Gameplay_MoveHorizontal), 
                                            InputManager._instance.GetAxis(InputManager.Action.Gameplay_MoveVertical));
        IntVector2 result = new IntVector2(0, 0);
        SwipeBehaviour.DetermineDirection(theMovement, result, true);

        if (_waitForAxisZero && result.X == 0 && result.Y == 0)
        {
            _waitForAxisZero = false;
        }
        if (_waitForAxisZero)
        {
            result.X = 0;
            result.Y = 0;
        }
        if (result.X != 0 || result.Y != 0)
        {
            _waitForAxisZero = true;
        }

        

        return result;
    }

    /// <summary>
    /// The arrow is positioned every frame, even during undo. During hint playback, Cancel returns
    /// to the game only once everyone has stopped moving.
    /// </summary>
    private void Update()
    {
        UpdateMovementArrows();
        if (MapBehaviour.Instance.IsUndoing) {
            return;
        }
        if(SolutionPlayerBehaviour.Instance.PlayingHint)
        {
            if(InputManager._instance.GetActionDown(InputManager.Action.Cancel))
            {
                MapBehaviour.Instance.ExecuteWhenEveryoneDoneMoving(() =>
                {
                    SolutionPlayerBehaviour.Instance.ReturnToGame();
                });    
            }
            return;
        }

        if (ActorBehaviour.FinishedLevel || !CanMove) {
            return;
        }

        if (RewindBehaviour.Instance.RewindPressed) {
            return;
        }

        if (UIManager._instance._controllerDisconnectPopup.IsEnabled()) {
            return;
        }

        if (GameStateBehaviour.Instance != null) {
            // A paused level still takes directions when a test level is present.
            if (!GameStateBehaviour.Instance.LevelRunner.IsPaused || (TestLevelBehaviour.Instance != null)) {
                var joystickResult = GetJoystickMovement();
                // Left
                if (joystickResult.X < 0 || InputManager._instance.GetActionDown(InputManager.Action.Gameplay_MoveLeft)) {
                    PreOverrideSwipe();
                    GoLeft();
                }
                // Right
                else if (joystickResult.X > 0 || InputManager._instance.GetActionDown(InputManager.Action.Gameplay_MoveRight)) {
                    PreOverrideSwipe();
                    GoRight();
                }
                // Up
                else if (joystickResult.Y > 0 || InputManager._instance.GetActionDown(InputManager.Action.Gameplay_MoveUp)) {
                    PreOverrideSwipe();
                    GoUp();
                }
                // Down
                else if (joystickResult.Y < 0 || InputManager._instance.GetActionDown(InputManager.Action.Gameplay_MoveDown)) {
                    PreOverrideSwipe();
                    GoDown();
                }

                // Development or editor shortcut: win the level, and then win the episode too if
                // the level state says the episode is ending.
                if (GameStateBehaviour.DevelopmentUseOnlyMuthafuckas.IsDevelopmentMode || Application.isEditor) {
                    if (InputManager._instance.GetActionDown(InputManager.Action.Develop_FinishLevel) || Input.GetKeyDown(KeyCode.Backslash)) {
                        if (GameStateBehaviour.Instance != null) {
                            GameStateBehaviour.Instance.LevelRunner.WinLevel();
                            if (GameStateBehaviour.Instance.LevelRunner.State == LevelState.EndingEpisode) {
                                GameStateBehaviour.Instance.LevelRunner.WinEpisode();
                            }
                        }
                    }
                }
            }
        }

        // The base class update runs only once all the earlier gates have passed.
        MoveUpdate();
    }

    private void SetOriginMouseDelta()
    {
        // Reads the live mouse position, not the position passed to the swipe callbacks.
        OriginMouseDelta = Input.mousePosition - new Vector3(_originPos.x, _originPos.y, 0.0f);
    }

    /// <summary>
    /// Queues at most one facing change per new drag direction and applies it once everyone has
    /// stopped moving. Taps, standing on an exit that leads on, and a finished level leave facing
    /// unchanged.
    /// </summary>
    private void ChangeFacing()
    {
        SetOriginMouseDelta();
        if (OriginMouseDelta.magnitude < MouseDeltaMin) //tap, not a swipe
        {
            return;
        }
        else if ((MapBehaviour.Instance.OnExit(_playerActor) && _playerActor.CanGoToNextLevel) || ActorBehaviour.FinishedLevel) {
            return;
        }
        else {
            _cursorDirection.X = _cursorDirection.Y = 0; //default to 0, 0

            DetermineDirection(OriginMouseDelta, _cursorDirection);
        }

        if (_nextFacing.Equals(_cursorDirection)) {
            return;
        }

        if (_playerActor.FacingVector.Equals(_cursorDirection)) {
            return;
        }

        _nextFacing.Set(_cursorDirection);

        // The lambda reads _cursorDirection when it runs, so the player faces the latest drag
        // direction at that moment.
        MapBehaviour.Instance.ExecuteWhenEveryoneDoneMoving(() => {
            _playerActor.Face(_cursorDirection);
            _nextFacing.Set(0, 0);
        });
    }

    private void ArrowVisible()
    {
        // The animator is only touched when visibility actually changes.
        if (_isArrowVisible) {
            return;
        }
        _isArrowVisible = true;
        _movementArrowAnimator.SetBool("ArrowVisible", _isArrowVisible);
    }
    private void ArrowInvisible()
    {
        if (!_isArrowVisible)
        {
            return;
        }
        _isArrowVisible = false;
        _movementArrowAnimator.SetBool("ArrowVisible", _isArrowVisible);
    }

    /// <summary>
    /// A player bumping into a tile that holds a cat disables movement. The bump itself is deferred
    /// until the actor stops moving. If the actor then stands more than one tile from the target on
    /// either axis, as after a teleport, the bump is cancelled. For example, target (5,3) with the
    /// actor at (2,3) gives a difference of 3 and no bump.
    /// </summary>
    private bool BumpAtEnd(ActorBehaviour actor, int nx, int ny)
    {
        foreach (var t in MapBehaviour.Instance.GetTile(nx, ny).Actors) {
            if (actor.IsPlayer && t.Type == ActorType.Cat) {
                if (GameStateBehaviour.Instance != null && GameStateBehaviour.Instance.ShowLog) {
                    Debug.Log(actor + " bumped into cat");
                }
                CanMove = false;
            }
        }

        actor.IsBumping = true;
        actor.ExecuteWhenDoneMoving(() =>
        {
            //jank to prevent bumping after certain definitions of teleportation
            if (Mathf.Abs(nx - actor.LogicalGridX) > 1 || Mathf.Abs(ny - actor.LogicalGridY) > 1) {
                actor.IsBumping = false;
            } else {
                actor.Bump(nx, ny);
            }
        }, false);

        return true;
    }

    /// <summary>
    /// Central move handler. Ordinary calls pass a series of gates, while rewinds and FakeMove skip
    /// them. The handler then executes the move for the player or the mind-controlled actor and
    /// either ends the turn or drops back to resting FPS.
    /// </summary>
    private void ActOnEnd()
    {
        if (!_ignoreChecks && !RewindBehaviour.Instance.RewindPressed) //still act on rewinds regardless of the conditions
        {
            if (MapBehaviour.Instance.IsRewindingLevel || MapBehaviour.Instance.LevelDone || MapBehaviour.Instance.IsGameOver) {
                return;
            }

            if (WaitForFinalVictimFallComplete) {
                return;
            }

            if (IgnoreInput) {
                return;
            }

            if (Input.touchCount > 1) {
                return;
            }

            // Out of turns while DropSwat is set blocks further moves.
            if (MapBehaviour.Instance.TurnsLeft < 1 && MapBehaviour.Instance.DropSwat != null) {
                return;
            }

            // Non-player animations block input unless a hint is playing.
            foreach (var actor in MapBehaviour.Instance.Actors) {
                if (actor.IsAnimationRunning && !actor.IsPlayer) {
                    if(!SolutionPlayerBehaviour.Instance.PlayingHint)
                    {
                        return;
                    }                    
                }
            }

            if (!_canSchedule){
                if(!SolutionPlayerBehaviour.Instance.PlayingHint)
                {
                    return;
                }                
            }

            _canSchedule = false;
            // The throttle is released after 0.1 s, so repeated calls within that window are
            // dropped.
            LeanTween.delayedCall(.1f, () => { _canSchedule = true; });


            // While things move, exactly one deferred retry is queued. The retry reopens the
            // throttle so that its own call is not rejected.
            if (Utils.IsStuffMoving()) {
                if (ScheduledMove) {
                    if (GameStateBehaviour.Instance != null && GameStateBehaviour.Instance.ShowLog) {
                        Debug.Log("don't schedule delayed move more than once");
                    }
                    return;
                }
                ScheduledMove = true;
                MapBehaviour.Instance.ExecuteWhenEveryoneDoneMoving(() => {
                    _canSchedule = true;
                    ActOnEnd();
                    ScheduledMove = false;
                });
                return;
            }

            var isCutSceneStuff = false;
            List<TrapBehaviour> traps = null;
            foreach (var actor in MapBehaviour.Instance.Actors) {
                if (actor.IsOnTrap(out traps)) {
                    var foundCutsceneTrap = false;
                    foreach (var trap in traps) {
                        if (trap.HasCutscene && MapBehaviour.Instance.CutScenePlaying) {
                            isCutSceneStuff = true;
                            foundCutsceneTrap = true;
                            break;
                        }
                    }
                    if (foundCutsceneTrap) {
                        break;
                    }
                }
            }

            // A cutscene on an occupied trap keeps retrying every 0.1 s until it stops playing.
            if (isCutSceneStuff) {
                LeanTween.delayedCall(.1f, () => {
                    ActOnEnd();
                });
                return;
            }

            if (_actor == null) {
                return;
            }

            if (_actor.IsDead) {
                return;
            }
        }
        else {
            // The bypass applies to one call only.
            _ignoreChecks = false;
        }
        AlreadyChecking = false;

        IsProcessingMove = true;

        var shouldEndMove = false;

        // Only the player or the current mind-control target can act.
        if (_actor.IsPlayer || _actor == _mindControlledActor) {
            var playerMakeMove = (CurrTileMovement.X != 0 || CurrTileMovement.Y != 0);
            var swipeFastEnough = Speed > SwipeSpeedThreshold;
            if (playerMakeMove && swipeFastEnough) {
                shouldEndMove = ExecuteMove(_actor);
                // When the controlled actor's move ends the turn, the player also moves in the
                // same direction.
                if (shouldEndMove && _mindControlling > 0 && _actor != _playerActor) {
                    ExecuteMove(_playerActor);
                }
            }

            // Re-applies the current facing of both actors.
            _actor.Face(_actor.FacingVector);
            _playerActor.Face(_playerActor.FacingVector);

            _playerActor.ExecuteWhenDoneMoving(_playerActor.ExitIfYouCan);

            // One control charge is used per turn-ending move, clamped at zero. For example, a
            // duration of 1 drops the target after its first ended turn.
            if (shouldEndMove) {
                _mindControlling -= 1;
                if (_mindControlling < 0) {
                    _mindControlling = 0;
                }
                if (_mindControlling == 0) {
                    _mindControlledActor = null;
                }
            }
        }

        // The next attempt defaults to the player unless OnBegin picks the target again.
        _actor = _playerActor;

        if (shouldEndMove) {
            MapBehaviour.Instance.EndMove();
        }
        else {
            FpsThrottleBehaviour.SetRestingFps();
        }


        IsProcessingMove = false;
    }
}
