/*
 * Each time the state is entered, sets the animator integer named by _paramName to a random index
 * from 0 up to but not including _animationCount.
 */
using UnityEngine;

public class AnimatorRandomID : StateMachineBehaviour
{
    public int _animationCount;
    public string _paramName;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SetInteger(_paramName, Random.Range(0, _animationCount));
    }
}
