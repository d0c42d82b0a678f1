/*
 * Keeps the waiting popup on screen until its exit animation finishes. OnHide clears the Waiting
 * flag, and Update calls the base hide only once layer 0 of the animator is back in the Idle
 * state.
 */
using UnityEngine;

public class UIWaitingIconPopup : UIPopup
{
	public enum State
	{
		Idle,
		Showing,
		TweenOut
	}

	public Animator _animator;

	private State _state;

	public string _animParam_Waiting = "Waiting";

	public string _animState_Idle = "Idle";

	public override void Initialize()
	{
		base.Initialize();
		_state = State.Idle;
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		_animator.SetBool(_animParam_Waiting, value: true);
		_state = State.Showing;
	}

	public override void OnHide()
	{
		// SetBool is skipped when the animator is inactive; the state still moves to TweenOut.
		if (_animator.isActiveAndEnabled)
		{
			_animator.SetBool(_animParam_Waiting, value: false);
		}
		_state = State.TweenOut;
	}

	private void Update()
	{
		MaybeHide();
	}

	private void MaybeHide()
	{
		if (_state != State.TweenOut)
		{
			return;
		}
		AnimatorStateInfo currentAnimatorStateInfo = _animator.GetCurrentAnimatorStateInfo(0);
		if (currentAnimatorStateInfo.IsName(_animState_Idle))
		{
			_state = State.Idle;
			base.OnHide();
		}
	}
}
