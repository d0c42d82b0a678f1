/*
 * Reveals the next mother message once per entry into this animator state, when normalized time
 * reaches _normalizedTime.
 */
using UnityEngine;

// Called by Unity when animating
public class AnimState_MotherMessageReveal : StateMachineBehaviour
{
	public float _normalizedTime;

	private bool _triggered;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		_triggered = false;
	}

	public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if(_triggered)
			return;

		if(stateInfo.normalizedTime < _normalizedTime)
			return;

		Trigger();
	}

	private void Trigger()
	{
		UIManager._instance._motherMessagePopup.AnimationEvent_RevealNextMessage();
		_triggered = true;
	}

	/// <summary>
	/// If the state is left before the threshold, for example at 0.3 with _normalizedTime 0.5, the
	/// reveal still fires here.
	/// </summary>
	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if(_triggered)
			return;

		Trigger();
	}
}
