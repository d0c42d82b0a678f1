/*
 * Animates a blood meter through a small state machine. AddValue queues an amount and enters
 * Pouring, which feeds it into _value at a fixed rate. StopPourAudio then lets the pour sound run
 * briefly before returning to Idle or, when emptying was requested, entering LevelUp, which raises
 * the level and drains the meter to zero. Every frame, Update runs the current state, repositions
 * and wobbles the blood graphic from _value, and rebuilds the rank text. Callers poll IsComplete
 * to learn when a whole sequence has finished.
 */
using TMPro;
using System.Collections.Generic;
using UnityEngine;

public class UIBloodLustMeter : MonoBehaviour
{
    /// <summary>
    /// SetState uses the member names as animator trigger names, so renaming one needs a matching
    /// animator trigger.
    /// </summary>
    public enum State
    {
        Idle,
        Pouring,
        StopPourAudio,
        LevelUp
    }

    /// <summary>
    /// Rates that advance the sway and tilt phases in MaybeMoveBlood; BloodMovement picks which set
    /// applies from the current state.
    /// </summary>
    [System.Serializable]
    public class BloodMovementTunables
    {
        public float _angleChangePerSecond;
        public float _horizontalSpeed;
    }

    public TextMeshProUGUI _rankText;
    public TextMeshProUGUI _rankValText;
    public string _rankLocString;

    public GameObject _verticalPosition;
    public GameObject _horizontalPosition;
    public GameObject _rotation;
    public GameObject _pendingReward;
    public ParticleSystem _bloodPour;
    public UIBloodDrip _bloodDrain;
    public List<GameObject> _bloodDrips = new List<GameObject>();
    public Animator _animator;

    [Header("Audio")]
    public AudioClip _sound_Pouring;
    public AudioClip _sound_LevelUp;
    public AudioClip _sound_Draining;
    public AudioClip _sound_PouringComplete;
    public AudioSource _pouringAudioSource;

    [Header("Meter Tunings")]
    public float _maxValue;
    public float _secondsToFill;
    public float _secondsToEmpty;
    public float _bloodMinYValue;
    public float _bloodMaxYValue;
    public float _maxAngle;

    [Header("Animator Timing")]
    public bool _triggerDrainSequence = false;

    public int _level = 1;
    public string _rankToken = "[rank]";
    public float _value;
    private float _horizontalMovementAccumulator;
    private float _rotationalMovementAccumulator;

    public float ValueNormalized => _value / _maxValue;

    /// <summary>
    /// Amount still queued for pouring. It drops by the full per-frame step, so it can end below
    /// zero.
    /// </summary>
    public float _valueToAdd;
    public bool _shouldEmpty;
    
    public BloodMovementTunables _bloodMovementIdle;
    public BloodMovementTunables _bloodMovementAdding;
    public BloodMovementTunables _bloodMovementEmptying;
    public float _maxHorizontalOffset;
    public bool _useBloodMotionWhenIdle;

    /// <summary>
    /// Set on entering LevelUp and cleared by each OnEnable, so it tells whether a level-up
    /// happened since the meter was last enabled.
    /// </summary>
    public bool _didLevelUp;
    public float _minValueForBloodDrips;

    /// <summary>
    /// Defaults to Idle, so Start's SetState(Idle) runs Idle's exit and enter handlers and fires
    /// the Idle trigger.
    /// </summary>
    private State _state;
    private float _secondsRemainingBeforeStoppingPourAudio;
    public float _pourSoundPlayDelay = 0.5f;
    public float _secondsToStopPourAudio = 1f;

    private BloodMovementTunables BloodMovement
    {
        get
        {
            switch (_state)
            {
                // Pouring with nothing left to add falls back to the idle motion; LevelUp and
                // StopPourAudio share the emptying motion.
                default:
                case State.Idle:
                    return _bloodMovementIdle;
                case State.Pouring:
                    return _valueToAdd > 0f ? _bloodMovementAdding : _bloodMovementIdle;
                case State.LevelUp:
                case State.StopPourAudio:
                    return _bloodMovementEmptying;
            }
        }
    }

    private void Start()
    {
        _pendingReward.SetActive(false);
        SetState(State.Idle);
    }

    private void OnEnable()
    {
        _didLevelUp = false;
        _bloodPour.gameObject.SetActive(false);
    }

    private void Update()
    {
        switch (_state)
        {
            case State.Idle:
                UpdateState_Idle();
                break;

            case State.Pouring:
                UpdateState_Pouring();
                break;

            case State.StopPourAudio:
                UpdateState_StopPourAudio();
                break;

            case State.LevelUp:
                UpdateState_LevelUp();
                break;
        }

        MaybeMoveBlood();

        // Rebuilt every frame from the translated string, with _rankToken replaced by the level.
        // For example, "Rank [rank]" at level 3 becomes "Rank 3".
        _rankText.text = LocalizationManager.Instance.Translate(_rankLocString);
        _rankText.text = _rankText.text.Replace(_rankToken, _level.ToString());

        if (_rankValText != null)
        {
            _rankValText.text = _level.ToString();
        }
    }

    private void SetState(State state)
    {
        // The old state's exit handler runs before _state changes; the new state's enter handler
        // runs after its animator trigger fires.
        switch (_state)
        {
            case State.Idle:
                OnExitState_Idle();
                break;

            case State.Pouring:
                OnExitState_Pouring();
                break;

            case State.StopPourAudio:
                OnExitState_StopPourAudio();
                break;

            case State.LevelUp:
                OnExitState_LevelUp();
                break;
        }

        _state = state;

        if (_animator)
        {
            _animator.SetTrigger(_state.ToString());
        }

        switch (_state)
        {
            case State.Idle:
                OnEnterState_Idle();
                break;

            case State.Pouring:
                OnEnterState_Pouring();
                break;

            case State.StopPourAudio:
                OnEnterState_StopPourAudio();
                break;

            case State.LevelUp:
                OnEnterState_LevelUp();
                break;
        }
    }

    /// <summary>
    /// Replaces any pending amount rather than adding to it. Calling it while already pouring runs
    /// Pouring's exit and enter again, restarting the effect and the sound.
    /// </summary>
    public void AddValue(float value, bool shouldEmpty)
    {
        Debug.Log("Bloodlust value: " + _value.ToString() + ", To Add: " + value.ToString() + ", Should empty: " + shouldEmpty.ToString());
        _valueToAdd = value;
        _shouldEmpty = shouldEmpty;
        SetState(State.Pouring);
    }

    public bool IsAddingValue()
    {
        return _valueToAdd > 0f;
    }

    public bool IsComplete()
    {
        // Needs _shouldEmpty cleared too, so a requested empty counts as complete only after
        // LevelUp has fully drained the meter.
        return _valueToAdd <= 0f && !_shouldEmpty && _state == State.Idle;
    }

    private void MaybeMoveBlood()
    {
        // update the height
        var pos = _verticalPosition.transform.localPosition;
        // Linear map of the fill onto the height range; for example, min -100, max 100 and _value
        // 50 of 100 give y 0.
        pos.y = _bloodMinYValue + (_value / _maxValue) * (_bloodMaxYValue - _bloodMinYValue);
        _verticalPosition.transform.localPosition = pos;

        // update the wobbly horizontal motion
        var horizontalPos = _horizontalPosition.transform.localPosition;
        // Unscaled time keeps the wobble moving even when Time.timeScale is zero. The sine keeps x
        // within plus or minus _maxHorizontalOffset.
        _horizontalMovementAccumulator += Time.unscaledDeltaTime * BloodMovement._horizontalSpeed;
        horizontalPos.x = _maxHorizontalOffset * Mathf.Sin(_horizontalMovementAccumulator);
        _horizontalPosition.transform.localPosition = horizontalPos;

        // wobbly tilt
        _rotationalMovementAccumulator += Time.unscaledDeltaTime * BloodMovement._angleChangePerSecond;
        _rotation.transform.rotation = Quaternion.Euler(0f, 0f, _maxAngle * Mathf.Sin(_rotationalMovementAccumulator));

        foreach (var bloodDrip in _bloodDrips)
        {
            // Drips show only while the fill is at or above the threshold.
            bloodDrip.SetActive(_value >= _minValueForBloodDrips);
        }
    }

    private void OnEnterState_Idle()
    {
        _bloodPour.gameObject.SetActive(false);
    }

    private void UpdateState_Idle()
    {
    }

    private void OnExitState_Idle()
    {
    }

    private void OnEnterState_Pouring()
    {
        // Deactivating and then reactivating resets the pour object each time pouring begins.
        _bloodPour.gameObject.SetActive(false);
        _bloodPour.gameObject.SetActive(true);
        _pouringAudioSource.clip = _sound_Pouring;
        _pouringAudioSource.time = 0f;
        // Rewinds the clip and starts it after _pourSoundPlayDelay.
        _pouringAudioSource.PlayDelayed(_pourSoundPlayDelay);
    }

    private void UpdateState_Pouring()
    {
        // An AddValue of zero or less skips filling and goes straight to StopPourAudio.
        if (_valueToAdd <= 0f)
        {
            SetState(State.StopPourAudio);
            return;
        }

        // One full meter per _secondsToFill; for example, _maxValue 100, _secondsToFill 2 and a
        // 0.02 s frame give 1 unit.
        var thisFrameValue = (1f / _secondsToFill) * Time.unscaledDeltaTime * _maxValue;

        var remainingValueToAdd = Mathf.Min(_valueToAdd, thisFrameValue);

        float remainingValueForMaxValue = _maxValue - _value;

        // The added amount is capped at the room left, so _value never exceeds _maxValue and any
        // excess is dropped. For example, _value 99.5 with a step of 1 adds only 0.5.
        bool willLevelUp = remainingValueToAdd > remainingValueForMaxValue;
        float valToAdd = willLevelUp ? remainingValueForMaxValue : remainingValueToAdd;

        // Subtracts the whole step, not the amount actually added. For example, 0.3 queued and a
        // step of 1 leaves -0.7, which ends pouring.
        _valueToAdd -= thisFrameValue;
        _value += valToAdd;

        if (_valueToAdd > 0f)
        {
            return;
        }

        SetState(State.StopPourAudio);
    }

    private void OnExitState_Pouring()
    {
        // Stops emission when leaving Pouring, including when AddValue re-enters it.
        _bloodPour.Stop();
    }

    private void OnEnterState_StopPourAudio()
    {
        _secondsRemainingBeforeStoppingPourAudio = _secondsToStopPourAudio;
    }

    private void UpdateState_StopPourAudio()
    {
        _secondsRemainingBeforeStoppingPourAudio -= Time.unscaledDeltaTime;

        if (_secondsRemainingBeforeStoppingPourAudio > 0f)
        {
            return;
        }

        // Only a requested empty leads to LevelUp; otherwise the meter keeps its fill and goes
        // idle.
        if (_shouldEmpty)
        {
            SetState(State.LevelUp);
        }
        else
        {
            SetState(State.Idle);
        }
    }

    private void OnExitState_StopPourAudio()
    {
        // The pour sound therefore stops only after the _secondsToStopPourAudio delay.
        _pouringAudioSource.Stop();
    }

    private void OnEnterState_LevelUp()
    {
        _didLevelUp = true;
        _level++;
        AudioManagerBehaviour.Instance.PlayUiSound(_sound_LevelUp);
    }

    private bool IsIdle()
    {
        // Looks at animator layer 0 only, so draining waits until that layer is in a state named
        // Idle.
        return _animator.GetCurrentAnimatorStateInfo(0).IsName("Idle");
    }

    private void UpdateState_LevelUp()
    {
        if (!IsIdle())
        {
            return;
        }

        // The meter then empties over _secondsToEmpty.
        _value = Mathf.Max(0f, _value - (1f / _secondsToEmpty) * Time.unscaledDeltaTime * _maxValue);
        if (_value > 0f)
        {
            return;
        }

        // Check for meter achievements
        if (GameState.GameStateBehaviour.Instance != null)
        {
            // Achievements are reported only once the meter is fully empty.
            GameState.GameStateBehaviour.Instance.SocialLiaison.ReportAnyWonAchievements();
        }

        // Clearing the flag lets IsComplete report true once back in Idle.
        _shouldEmpty = false;
        SetState(State.Idle);
    }

    private void OnExitState_LevelUp()
    {
    }
}
