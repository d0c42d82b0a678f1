/*
 * Drives the scenes' small UI helper components inside a loaded UIWorkflow and checks what they
 * show or do as input, pointer events and frames arrive. Each test calls LoadUI, builds a helper
 * under the workflow with Place, and fills its serialized fields. Only then does the test activate
 * the helper, so its start-up code sees a complete setup. Frames are stepped by EngineLoop, so
 * every timed check counts frames rather than waiting.
 */
using System.Linq;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>The scenes' helper components, placed on objects of the loaded UIWorkflow as the scenes place them.</summary>
public class UIHelperTests : UIWorkflowTestBase
{
    /// <summary>
    /// Creates T on a new, inactive RectTransform object under parent. Because the object starts
    /// inactive, Unity holds back the component's Awake and OnEnable until the caller has set its
    /// fields and called SetActive(true). Activating any earlier would run them against empty
    /// fields.
    /// </summary>
    static T Place<T>(Transform parent) where T : Component
    {
        var go = new GameObject(typeof(T).Name, typeof(RectTransform));
        go.SetActive(false);
        go.transform.SetParent(parent);
        return go.AddComponent<T>();
    }

    /// <summary>
    /// A bare child of owner, used as a root or target that a helper shows, hides or moves. A new
    /// GameObject starts active, so a hidden state in the asserts can only come from the helper.
    /// </summary>
    static GameObject Part(Component owner)
    {
        var go = new GameObject("part");
        go.transform.SetParent(owner.transform);
        return go;
    }

    [Test]
    public void GlyphsAndControllerOnlyPartsShowWhileAPadIsThePlayers()
    {
        LoadUI();
        var glyph = Place<UIButtonGlyph>(UI.transform);
        glyph._root = Part(glyph);
        glyph._image = glyph._root.AddComponent<Image>();
        glyph._action = InputManager.Action.Confirm;
        var sprite = new Sprite();
        // Gives only Confirm a glyph in the InputManager's table, which leaves Cancel without one
        // for the end of the test.
        InputManager._instance._actionGlyphs.Add(new InputManager.ActionGlyph { _action = InputManager.Action.Confirm, _glyph = sprite });
        var gamepad = Place<UIEnableForGamepad>(UI.transform);
        gamepad._root = Part(gamepad);
        var controller = Place<UIEnableForController>(UI.transform);
        controller._enableList.Add(Part(controller));
        controller._invertEnableList.Add(Part(controller));
        var mouse = Place<UIEnableForInputMode>(UI.transform);
        mouse._root = Part(mouse);
        foreach (var helper in new Component[] { glyph, gamepad, controller, mouse })
        {
            helper.gameObject.SetActive(true);
        }
        // With no pad assigned to player 0, the pad-only roots stay hidden while the inverted list
        // and the input-mode root show.
        EngineLoop.RunFrame();
        Assert.That(glyph._root.activeSelf || gamepad._root.activeSelf || controller._enableList[0].activeSelf, Is.False);
        Assert.That(controller._invertEnableList[0].activeSelf && mouse._root.activeSelf, Is.True);

        // Connecting a simulated joystick and assigning it to player 0 switches every helper to
        // its pad state within one frame, and the glyph takes Confirm's sprite.
        var joystick = Rewired.ReInput.controllers.SimulateJoystickConnected();
        Rewired.ReInput.players.GetPlayer(0).controllers.AddController(joystick, true);
        EngineLoop.RunFrame();
        Assert.That(glyph._root.activeSelf && glyph._image.sprite == sprite, Is.True);
        Assert.That(gamepad._root.activeSelf && controller._enableList[0].activeSelf, Is.True);
        Assert.That(controller._invertEnableList[0].activeSelf, Is.False);
        glyph._action = InputManager.Action.Cancel;
        EngineLoop.RunFrame();
        Assert.That(glyph._root.activeSelf, Is.False, "an action with no glyph shows none");
        // Leaves no simulated joystick connected for the tests that follow.
        Rewired.ReInput.controllers.SimulateJoystickDisconnected(joystick);
    }

    [Test]
    public void DroppingAWeaponOnThePlaneButtonEquipsIt()
    {
        LoadUI();
        var owned = EarnLootDrop()[0];
        var popup = UI._weaponSelectPopup;
        popup.Show();
        // The grid cell that holds the looted weapon supplies the drag handler, whose object the
        // event carries as pointerDrag.
        var cell = popup.GetComponentsInChildren<UIWeaponSelectGridItem>(true).Single(c => c._weaponUIModel == owned);
        var plane = Place<UIPlaneButton>(popup.transform);
        plane._material = new Material((Shader)null);
        plane._pressedColor = Color.red;
        plane._normalColor = Color.white;
        plane.gameObject.SetActive(true);

        // One event object passes through press, begin drag, drop, end drag and release, in the
        // order Unity's event system sends them. The tint follows the press and the release, and
        // the weapon is expected to be equipped once the sequence ends.
        var drag = new PointerEventData(EventSystem.current) { pointerDrag = cell._dragHandler.gameObject };
        plane.OnPointerDown(drag);
        Assert.That(plane._material.color, Is.EqualTo(Color.red));
        cell._dragHandler.OnBeginDrag(drag);
        plane.OnDrop(drag);
        cell._dragHandler.OnEndDrag(drag);
        plane.OnPointerUp(drag);
        Assert.That(plane._material.color, Is.EqualTo(Color.white));
        Assert.That(Game.UIGameModel.CurrentWeapon, Is.SameAs(owned));
    }

    [Test]
    public void SwipingTheWeaponPagesMovesOnePageAndStopsAtTheFirst()
    {
        LoadUI();
        UI._weaponSelectPopup.Show();
        var snap = UI._weaponSelectPopup._weaponSelectScrollViewScrollRectSnap;
        Assert.That(snap.SelectedIndex, Is.EqualTo(0));
        // A swipe is a begin/end drag pair whose end lies dx pixels from a press at x 500. With dx
        // -300 the drag ends at 200, a leftward drag that the test expects to advance one page,
        // from index 0 to 1.
        System.Action<float> swipe = dx =>
        {
            var e = new PointerEventData(EventSystem.current) { pressPosition = new Vector2(500, 0), position = new Vector2(500 + dx, 0) };
            snap.OnBeginDrag(e);
            snap.OnEndDrag(e);
        };
        swipe(-300);
        Assert.That(snap.SelectedIndex, Is.EqualTo(1));
        // Two rightward swipes from page 1: the first returns to page 0, and the second finds no
        // earlier page, so the index stays at 0.
        swipe(300);
        swipe(300);
        Assert.That(snap.SelectedIndex, Is.EqualTo(0));
        Assert.That(snap.HasRecentered, Is.False);
    }

    [Test]
    public void TweensMoveTheirTargetsAndCallBackAndThePulseAndParallaxFollowTime()
    {
        LoadUI();
        var target = Part(UI).transform;
        var done = 0;
        // Scale tween from (1,1,1) to (2,2,2) over 0.5 s. TweenIn(false, ...) does not jump to the
        // in value, so the scale still reads one right after the call.
        var scale = new UITweenVector3 { _type = UITweenVector3.Type.Scale, _tweenTarget = target, _tweenIn = Vector3.one * 2, _tweenOut = Vector3.one, _secondsToEaseIn = 0.5f };
        scale.TweenIn(false, t => done++);
        Assert.That(target.localScale, Is.EqualTo(Vector3.one));
        // At the 60 frames per second that the FPS test reads, 40 frames is about 0.67 s. That is
        // past the 0.5 s ease, so the tween has reached its in value.
        EngineLoop.RunFrames(40);
        Assert.That(target.localScale, Is.EqualTo(Vector3.one * 2));
        var image = target.gameObject.AddComponent<Image>();
        var color = new UITweenColor { _targetImage = image, _tweenIn = Color.red, _tweenOut = Color.clear, _secondsToEaseIn = 0.5f };
        color.TweenIn(false, i => done++);
        Assert.That(image.color, Is.EqualTo(Color.clear));
        EngineLoop.RunFrames(40);
        Assert.That(image.color, Is.EqualTo(Color.red));
        // TweenOut with true sets the out colour at once, so done stays at 2: one callback from
        // each eased tween.
        color.TweenOut(true, i => done++);
        Assert.That(image.color, Is.EqualTo(Color.clear));
        Assert.That(done, Is.EqualTo(2), "an immediate colour change calls nothing back");

        var pulse = Place<UITransformPulse>(UI.transform);
        pulse._pulseTime = 1;
        pulse._scaleMin = 1;
        pulse._scaleMax = 3;
        pulse.gameObject.SetActive(true);
        // The pulse ranges over scales 1 to 3. The test waits until real time modulo 2 s is just
        // under 1 s and expects a scale near the top. It then waits until just after a multiple of
        // 2 s and expects a scale near the bottom.
        EngineLoop.RunUntil(() => Time.realtimeSinceStartup % 2f > 0.95f && Time.realtimeSinceStartup % 2f < 1f, 200);
        Assert.That(pulse.transform.localScale.x, Is.GreaterThan(2.5f));
        EngineLoop.RunUntil(() => Time.realtimeSinceStartup % 2f < 0.05f, 200);
        Assert.That(pulse.transform.localScale.x, Is.LessThan(1.5f));

        var paralax = Place<UIParalax>(target);
        paralax._positionMultiplier = 0.5f;
        paralax.gameObject.SetActive(true);
        // With the parent at (100, 50, 0) and a multiplier of 0.5, the parallax child is expected
        // at (50, 25, 0) after one frame.
        target.position = new Vector3(100, 50, 0);
        EngineLoop.RunFrame();
        Assert.That(paralax.transform.position, Is.EqualTo(new Vector3(50, 25, 0)));
    }

    [Test]
    public void ATweenInDuringATweenOutEndsShownWithoutTheOutCallback()
    {
        LoadUI();
        var target = Part(UI).transform;
        // The in and out poses are separate children at the origin. The out pose is moved to x
        // -100 so that the out tween has a path to travel.
        var tween = new UITweenTransformInOutSettings { _inTransform = Part(UI).transform, _outTransform = Part(UI).transform, _secondsToEaseIn = 0.5f, _secondsToEaseOut = 0.5f };
        tween._outTransform.localPosition = new Vector3(-100, 0, 0);
        var outs = 0;
        tween.TweenIn(target, null);
        EngineLoop.RunFrames(40);
        // The out callback hides the target, so a callback that fired late would show up as an
        // inactive target.
        tween.TweenOut(t => { outs++; t.gameObject.SetActive(false); });
        EngineLoop.RunFrames(10);
        // Ten frames is about a sixth of a second, inside the 0.5 s out ease. Tweening in at this
        // point must drop the out tween, so its callback never runs and the target ends at the in
        // pose, the origin.
        tween.TweenIn(null);
        EngineLoop.RunFrames(40);
        Assert.That(outs, Is.EqualTo(0));
        Assert.That(target.gameObject.activeSelf, Is.True);
        Assert.That(target.localPosition, Is.EqualTo(Vector3.zero));
    }

    [Test]
    public void AUIButtonTintsAndScalesItsGraphicsByState()
    {
        LoadUI();
        var button = Place<UIButton>(UI.transform);
        var graphic = Part(button).AddComponent<Image>();
        var block = new UIButton.SimpleColorBlock { _normalColor = Color.white, _disabledColor = Color.red, _disabledScale = 0.5f };
        button._targetGraphics.Add(new UIButton.TargetGraphic { _graphic = graphic, _colorBlock = block });
        button.gameObject.SetActive(true);
        EngineLoop.RunFrame();
        // The block's normal colour is white, so multiplying by it leaves the Selectable's own
        // normal colour, and the graphic keeps unit scale.
        Assert.That(graphic.crossFadeColor, Is.EqualTo(button.colors.normalColor * button.colors.colorMultiplier));
        Assert.That(graphic.transform.localScale, Is.EqualTo(Vector3.one));

        // Once disabled, the block's red multiplies the Selectable's disabled colour and its 0.5
        // disabled scale halves the graphic. The 30 frames give the cross-fade time to settle
        // before the check.
        button.interactable = false;
        EngineLoop.RunFrames(30);
        Assert.That(graphic.crossFadeColor, Is.EqualTo(button.colors.disabledColor * Color.red * button.colors.colorMultiplier));
        Assert.That(graphic.transform.localScale, Is.EqualTo(Vector3.one * 0.5f));
    }
}
