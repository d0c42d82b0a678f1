/*
 * Calls the bonus screen's add-value callback once per entry into this animator state: when
 * normalized time first reaches _normalizedTime, or on exit if the state is left earlier.
 */
using UnityEngine;

public class AnimState_FillBloodLustAddValueNow : StateMachineBehaviour
{
	public float _normalizedTime;

	private bool _triggered;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		// Re-arms the one-shot trigger for each entry.
		_triggered = false;
	}

	public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if(_triggered)
			return;
		if (stateInfo.normalizedTime < _normalizedTime)
			return;
		Trigger();
	}

	private void Trigger()
	{
		UIManager._instance._bonusScreen.OnAddValueNowCallback();
		_triggered = true;
	}

	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if(_triggered)
			return;
		Trigger();
	}
}
