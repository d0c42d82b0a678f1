/*
 * Plays a drip animation through animator triggers. Drip and Complete fire them on demand. When
 * _randomDrip is set, Update also fires drips by itself at random real-time intervals, each with a
 * random playback speed.
 */
using UnityEngine;

public class UIBloodDrip : MonoBehaviour
{
    public Animator _animator;
    public string _param_TriggerDrip;
    public string _param_TriggerComplete;
    public string _param_SpeedMultiplier;

    public bool _randomDrip;
    public float _randomDripMinFrequency;
    public float _randomDripMaxFrequency;
    public float _speedMultiplierMin;
    public float _speedMultiplierMax;

    private float _nextDripTime;

    private void Start()
    {
    }

    public void Drip()
    {
        _animator.SetTrigger(_param_TriggerDrip);
    }

    public void Complete()
    {
        _animator.SetTrigger(_param_TriggerComplete);
    }

    private void Update()
    {
        if (!_randomDrip)
        {
            return;
        }

        // _nextDripTime starts at zero, so the first random drip fires on the first Update. With a
        // min of 2 and a max of 5, the next drip then comes 2 to 5 real seconds later.
        if (_nextDripTime <= Time.realtimeSinceStartup)
        {
            _animator.SetFloat(_param_SpeedMultiplier, Random.Range(_speedMultiplierMin, _speedMultiplierMax));
            Drip();
            _nextDripTime = Time.realtimeSinceStartup + Random.Range(_randomDripMinFrequency, _randomDripMaxFrequency);
        }
    }
}
