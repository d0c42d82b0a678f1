/*
 * Plays a streak mark animation by firing the Animator trigger named after the requested State.
 */
using UnityEngine;

public class UIDailyDeathScreen_StreakMark : MonoBehaviour
{
	public enum State
	{
		Initial,
		ToComplete,
		Complete,
	}

	public Animator _animator;

	public void SetState(State state)
	{
		_animator.SetTrigger(state.ToString());
	}
}
