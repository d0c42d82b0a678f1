/*
 * Extends the UI button so that, for colour-tint transitions, each selection state is faded onto a
 * list of target graphics, each with its own colour and scale per state and an optional second
 * block used under button navigation. Update watches the input manager's navigation mode and, when
 * it flips, reapplies the current state instantly so the matching block shows at once. The state
 * colour is multiplied by the per-graphic block colour and the colour multiplier, and scale is
 * tweened alongside the fade.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIButton : Button 
{
    /// <summary>
    /// Last navigation mode seen; compared each frame to detect a switch between pointer and button
    /// navigation.
    /// </summary>
    private bool _wasShowSelectionState;

    [SerializeField]
    public List<TargetGraphic> _targetGraphics = new List<TargetGraphic>();

    #region Mono Behaviour

    protected override void OnEnable()
    {
        base.OnEnable();
        // Snaps the graphics to the current state as soon as the button becomes active, since
        // transitions are skipped while it is inactive.
        ForceReset();
    }

    void Update()
    {
        // Without an input manager the mode cannot be read, so the last applied look stays.
        if (InputManager._instance == null)
            return;

        var isShowSelectionState = InputManager._instance.IsButtonNavigation();
        if (isShowSelectionState != _wasShowSelectionState)
        {
            _wasShowSelectionState = isShowSelectionState;
            ForceReset();
        }
    }

    #endregion
    #region Public Methods

    public void ForceReset()
    {
        // Storing the current mode here keeps Update from triggering a second reset for the same
        // change.
        if (InputManager._instance)
            _wasShowSelectionState = InputManager._instance.IsButtonNavigation();

        // Passing instant as true gives a fade duration of 0, so colours and scale jump straight
        // to the state's values.
        DoStateTransition(currentSelectionState, true);
    }

    #endregion
    #region Protected Methods

    protected override void DoStateTransition(SelectionState state, bool instant)
    {
        Color tintColor;
        Sprite transitionSprite;
        string triggerName;

        switch (state)
        {
            case SelectionState.Normal:
                tintColor = colors.normalColor;
                transitionSprite = null;
                triggerName = animationTriggers.normalTrigger;
                break;
            case SelectionState.Highlighted:
                tintColor = colors.highlightedColor;
                transitionSprite = spriteState.highlightedSprite;
                triggerName = animationTriggers.highlightedTrigger;
                break;
            case SelectionState.Pressed:
                tintColor = colors.pressedColor;
                transitionSprite = spriteState.pressedSprite;
                triggerName = animationTriggers.pressedTrigger;
                break;
            case SelectionState.Disabled:
                tintColor = colors.disabledColor;
                transitionSprite = spriteState.disabledSprite;
                triggerName = animationTriggers.disabledTrigger;
                break;
            default:
                // Any state other than the four listed falls back to a black tint with no sprite
                // or trigger.
                tintColor = Color.black;
                transitionSprite = null;
                triggerName = string.Empty;
                break;
        }
        
        // Nothing is applied while inactive in the hierarchy; OnEnable reapplies the state on
        // activation.
        if(gameObject.activeInHierarchy)
        {
            switch (transition)
            {
                case (Transition.ColorTint):
                    for ( var i = 0;  i < _targetGraphics.Count; i++)
                    {
                        var targetGraphic = _targetGraphics[i];
                        // The state is cast by its underlying integer to the nested enum, so both
                        // enums must list Normal, Highlighted, Pressed and Disabled at the same
                        // positions.
                        targetGraphic.CrossFadeColor((TargetGraphic.SelectionState)state, tintColor, colors.colorMultiplier, instant ? 0 : colors.fadeDuration, true, true);
                    }
                    break;
                case (Transition.SpriteSwap):
                    break;
                case (Transition.Animation):
                    break;
            }
            
        }
    }
    #endregion
    #region Nested Types

    [Serializable]
    public class SimpleColorBlock 
    {
        public Color _normalColor;
        public Color _highlightedColor;
        public Color _pressedColor;
        public Color _disabledColor;
        public float _normalScale = 1f;
        public float _highlightedScale = 1f;
        public float _pressedScale = 1f;
        public float _disabledScale = 1f;

        /// <summary>
        /// Each read builds a new block with all four colours opaque white and all scales 1, so it
        /// leaves tint and size unchanged.
        /// </summary>
        public static SimpleColorBlock defaultColorBlock
        {
            get
            {
                var colorBlock = new SimpleColorBlock
                {
                    _normalColor       = new Color32(255, 255, 255, 255),
                    _highlightedColor  = new Color32(255, 255, 255, 255),
                    _pressedColor      = new Color32(255, 255, 255, 255),
                    _disabledColor     = new Color32(255, 255, 255, 255)
                    
                };
                return colorBlock;
            }
        }
    }

    [Serializable]
    public class TargetGraphic
    {
        public enum SelectionState
        {
            Normal,
            Highlighted,
            Pressed,
            Disabled,
        }

        public Graphic _graphic;
        public SimpleColorBlock _colorBlock;
        /// <summary>
        /// Used in place of the main block only when the flag below is set and the input manager
        /// reports button navigation.
        /// </summary>
        public SimpleColorBlock _controllerColorBlock;
        public bool _useControllerColorBlock;
        /// <summary>
        /// Extra graphics that receive the same colour and scale as the main graphic.
        /// </summary>
        public List<Graphic> _graphics = new List<Graphic>();

        public void CrossFadeColor( SelectionState state, Color targetColor, float colorMultiplier , float duration, bool ignoreTimescale, bool useAlpha)
        {
            var isControllerActive = InputManager._instance ? InputManager._instance.IsButtonNavigation() : false;
            // Without an input manager the controller block is never chosen.
            var colorBlock = _useControllerColorBlock && isControllerActive ? _controllerColorBlock : _colorBlock;
            var color = Color.white;
            float scale = 1;

            switch (state)
            {
                case SelectionState.Normal:
                    color = colorBlock._normalColor;
                    scale = colorBlock._normalScale;
                    break;

                case SelectionState.Highlighted:
                    color = colorBlock._highlightedColor;
                    scale = colorBlock._highlightedScale;
                    break;

                case SelectionState.Pressed:
                    color = colorBlock._pressedColor;
                    scale = colorBlock._pressedScale;
                    break;

                case SelectionState.Disabled:
                    color = colorBlock._disabledColor;
                    scale = colorBlock._disabledScale;
                    break;
            }

            // Colours multiply component-wise, then by the multiplier in CrossFadeSpecific; e.g.
            // tint (1,1,1,1) times block (0.5,0.5,0.5,1) times multiplier 2 gives (1,1,1,2).
            var finalColor = targetColor * color;
            CrossFadeSpecific( _graphic, finalColor,  colorMultiplier, duration, ignoreTimescale, useAlpha, scale);

            for ( int i = 0; i < _graphics.Count; i++ )
                CrossFadeSpecific( _graphics[i], finalColor, colorMultiplier, duration, ignoreTimescale, useAlpha, scale);
        }

        private void CrossFadeSpecific(Graphic graphic, Color targetColor, float colorMultiplier, float duration, bool ignoreTImeScale, bool useAlpha, float scale)
        {
            // Null entries, in the main slot or in the list, are skipped.
            if(graphic == null)
                return;

            var color = targetColor * colorMultiplier;
            
            graphic.CrossFadeColor(color, duration, ignoreTImeScale, useAlpha);
            // Scale tweens over the same duration and timescale as the colour fade; duration 0 snaps both.
            graphic.transform.DOScale(scale, duration).SetUpdate(ignoreTImeScale);
            
        }

        public void Initialize()
        {

        }
    }

    #endregion
}
