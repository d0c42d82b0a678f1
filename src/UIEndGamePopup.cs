/*
 * Shows the end screen and opens the credits on a touch or a Confirm press once the animator
 * reaches Idle. When the credits fade out, it shows the title screen and hides itself.
 */
using System;
using UnityEngine;
using TMPro;

public class UIEndGamePopup : UIPopup
{
	public enum State
	{
		TheEnd,
		Credits,
	}

	public Animator _animator;
	public string _animState_Idle = "Idle";

	private State _state;

	protected override void OnEnable()
	{
		base.OnEnable();
		UIManager._instance._creditsPopup._onCreditsFadeoutTriggeredEvent += OnCreditsFadoutTriggered;
		// Each enable starts again at TheEnd, so the credits can be reached again on a later
		// showing.
		_state = State.TheEnd;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		UIManager._instance._creditsPopup._onCreditsFadeoutTriggeredEvent -= OnCreditsFadoutTriggered;
	}

	void Update()
	{
		switch (_state)
		{
			case State.TheEnd:
				// Input given before the intro animation reaches Idle is ignored.
				if (!_animator.GetCurrentAnimatorStateInfo(0).IsName(_animState_Idle))
				{
					break;
				}

				if (!UIManager._instance.GetNextTouchDown() && !InputManager._instance.GetActionDown(InputManager.Action.Confirm))
				{
					break;
				}
				UIManager._instance._creditsPopup.Show();
				_state = State.Credits;
				break;
			case State.Credits:
				break;
		}
	}

	private void OnCreditsFadoutTriggered()
	{
		UIManager._instance._titleScreen.Show();
		Hide();
	}
}
