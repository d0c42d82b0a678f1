using UnityEngine;

// StateMachineBehaviours are called by Unity when animating
public class AnimState_TitleScreenIdle : StateMachineBehaviour
{
	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		// Assumes the title screen is a UITitleScreen; the cast gives null otherwise.
		UITitleScreen titleScreen = UIManager._instance._titleScreen as UITitleScreen;
		titleScreen.OnTitleScreenIdle();
	}
}
