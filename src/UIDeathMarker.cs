/*
 * Destroys its own GameObject in the first frame that the Animator's base layer is in the state
 * named by _animState_Idle.
 */
using UnityEngine;
using TMPro;

public class UIDeathMarker : MonoBehaviour
{
	public TextMeshPro _text;
	public Animator _animator;
	public string _animState_Idle = "Idle";

	void Update()
	{
		MaybeDestroyGameObject();
	}

	private void MaybeDestroyGameObject()
	{
		if (!_animator.GetCurrentAnimatorStateInfo(0).IsName(_animState_Idle))
		{
			return;
		}
		Destroy(gameObject);
	}
}
