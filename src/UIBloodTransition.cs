/*
 * Popup that plays a timed transition each time it is enabled. OnEnable stamps two real-time
 * deadlines. Update fires the stored callback once the offset deadline passes and deactivates the
 * object at the end of the sequence.
 */
using UnityEngine;

public class UIBloodTransition : UIPopup
{
    public float _sequenceLength;
    public float _transitionOffset;

    private float _sequenceEndTime;
    private float _transitionTime;
    private UIManager.OnTransitionCompleteEvent _onTransitionCompleteEvent;

    public virtual void StartTransition(UIManager.OnTransitionCompleteEvent onTransitionCompleteEvent)
    {
        // Start the transition
        gameObject.SetActive(false);
        // Toggling forces OnEnable to run even if the object was already active, resetting both
        // deadlines measured from this call.
        gameObject.SetActive(true);

        _onTransitionCompleteEvent = onTransitionCompleteEvent;
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        _sequenceEndTime = Time.realtimeSinceStartup + _sequenceLength;
        _transitionTime = Time.realtimeSinceStartup + _transitionOffset;
    }

    private void Update()
    {
        MaybeCallTransitionCompleteEvent();
        MaybeDisableGameObject();
    }

    private void MaybeCallTransitionCompleteEvent()
    {
        if (_onTransitionCompleteEvent == null)
        {
            return;
        }

        if (Time.realtimeSinceStartup < _transitionTime)
        {
            return;
        }

        if (_onTransitionCompleteEvent != null)
        {
            _onTransitionCompleteEvent();
            // Cleared so each StartTransition callback fires only once.
            _onTransitionCompleteEvent = null;
        }
    }

    private void MaybeDisableGameObject()
    {
        if (Time.realtimeSinceStartup < _sequenceEndTime)
        {
            return;
        }

        // If _transitionOffset exceeds _sequenceLength, this disables the object before the
        // callback fires; the callback then waits for a later enable.
        gameObject.SetActive(false);
    }
}
