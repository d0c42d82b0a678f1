/*
 * Shows the remaining turns of a countdown level as a slider, a row of marker images, a number and
 * a badge. Initialize subscribes to the level runner's PlayEvent. StartingCountdownLevel rebuilds
 * the display through SetupCountdown, TurnCompleted stores the new number of turns left, and
 * StartingLevelSetup hides the object. UpdateTurnCount redraws everything from _maxTurnCount and
 * _turnsLeft and pulses the animator. The debug fields let the inspector set up a countdown and
 * step through turns.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using GameState.Levels.Events;

public class UICountdown : MonoBehaviour
{
    public Slider _slider;

    public GameObject _countdownMarkerPrefab;
    public GameObject _countdownMarkerRoot;
    public Color _countdownMarkerTurnComplete;
    public Color _countdownMarkerTurnIncomplete;
    public GridLayoutGroup _gridLayoutGroup;

    public bool _debug;
    public int _debugTurnCount = 5;
    public bool _debugTakeTurn;

    public Sprite _badgeIncomplete;
    public Sprite _badgeComplete;

    public TMPro.TextMeshProUGUI _turnCountValue;

    public Image _badge;

    public Animator _animator;

    public string _animParam_Pulse;

    // Internal
    private int _maxTurnCount;
    private int _turnsLeft;

    public void Initialize()
    {
        // Level events raised before Initialize runs are not received.
        GameState.GameStateBehaviour.Instance.LevelRunner.PlayEvent += LevelRunner_InGameEvent;

        if (_debug)
        {
            SetupCountdown(
                _debugTurnCount);
        }
    }

    private void Update()
    {
        MaybeDebugTakeTurn();
    }

    private void MaybeDebugTakeTurn()
    {
        if (!_debugTakeTurn) return;

        _debugTakeTurn = false;
        // The inspector toggle is reset here, so each tick of it steps exactly one turn.
        _turnsLeft--;
        UpdateTurnCount();
    }

    private void LevelRunner_InGameEvent(object sender, PlayEventArgs e)
    {
        switch (e.Type)
        {
            case PlayEventType.StartingLevelSetup:
                gameObject.SetActive(false);
                break;
            case PlayEventType.StartingCountdownLevel:
                // The cast assumes this event type carries PlayEventArgsGeneric<int>; any other
                // args type throws InvalidCastException.
                var countdown = (PlayEventArgsGeneric<int>) e;
                SetupCountdown(countdown.Value);
                break;
            case PlayEventType.TurnCompleted:
                var turn = (PlayEventArgsGeneric<int>) e;
                // The event value is the number of turns remaining, not turns taken.
                _turnsLeft = turn.Value;
                UpdateTurnCount();
                break;
        }
    }

    private void SetupCountdown(int turnCount)
    {
        _slider.maxValue = _turnsLeft = _maxTurnCount = turnCount;
        _slider.value = 0;
        gameObject.SetActive(true);

        // set spacing so that children are spaced out automatically, and properly fill the layouy
        var rect = (RectTransform) _gridLayoutGroup.transform;
        var spacing = _gridLayoutGroup.spacing;
        // Example: a width of 500 and a cell width of 40 with 10 turns gives (500 - 400) / 10 = 10
        // spacing.
        spacing.x = (rect.rect.width - _gridLayoutGroup.cellSize.x * turnCount) / turnCount;
        _gridLayoutGroup.spacing = spacing;

        // One marker per turn plus one extra, which UpdateTurnCount makes fully transparent; 10
        // turns create 11 markers.
        _gridLayoutGroup.constraintCount = turnCount + 1;
        while (_countdownMarkerRoot.transform.childCount > 0)
        {
            var child = _countdownMarkerRoot.transform.GetChild(0);
            // Destroy is deferred to the end of the frame, so the child is unparented first;
            // otherwise childCount would never drop and the loop would not end.
            child.SetParent(null);
            Destroy(child.gameObject);
        }

        for (var i = 0; i < _gridLayoutGroup.constraintCount; i++)
        {
            var marker = Instantiate(_countdownMarkerPrefab);
            marker.transform.SetParent(_countdownMarkerRoot.transform);
            // The local transform is reset so the marker sits cleanly inside the layout at unit
            // scale.
            marker.transform.localPosition = Vector3.zero;
            marker.transform.localRotation = Quaternion.identity;
            marker.transform.localScale = Vector3.one;

            var image = marker.GetComponent<Image>();
            image.color = _countdownMarkerTurnIncomplete;
        }

        UpdateTurnCount();
    }

    private int TurnsRemaining()
    {
        return _turnsLeft;
    }

    private int CurrentTurn()
    {
        return _maxTurnCount - _turnsLeft;
    }

    private void UpdateTurnCount()
    {
        // Nothing is drawn before a countdown has been set up, so a debug step taken earlier only
        // changes _turnsLeft.
        if (_maxTurnCount <= 0) return;

        var turnsLeft = TurnsRemaining();
        _turnCountValue.text = turnsLeft.ToString();

        var current = CurrentTurn();
        _slider.value = current;

        for (var i = 0; i < _countdownMarkerRoot.transform.childCount; i++)
        {
            var child = _countdownMarkerRoot.transform.GetChild(i);
            var image = child.GetComponent<Image>();
            // Marker i is complete once the current turn reaches i, so marker 0 is already
            // coloured complete at setup. With 5 turns and 2 left, current is 3: markers 0 to 3
            // are complete, 4 is incomplete and 5 is transparent.
            image.color = current >= i ? _countdownMarkerTurnComplete : _countdownMarkerTurnIncomplete;

            if (i == _gridLayoutGroup.constraintCount - 1)
                image.color = new Color(0, 0, 0, 0);
        }

        // The badge switches to the complete sprite and colour once no turns are left, including
        // negative counts.
        _badge.sprite = turnsLeft > 0 ? _badgeIncomplete : _badgeComplete;
        _badge.color = turnsLeft > 0 ? _countdownMarkerTurnIncomplete : _countdownMarkerTurnComplete;

        _animator.SetTrigger(_animParam_Pulse);
    }
}
