/*
 * Animates one dot of an album page indicator. Selection tilts, scales and recolours it, tilting
 * according to the direction of travel. Every tween uses SetUpdate(true), so the dots animate on
 * unscaled time even when timeScale is zero. Lock shows the locked image in place of the normal
 * one.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UIWeaponSelectAlbumCoverGridDot : UIAlbumCoverGridDotBase
{
	public float _tweenRightRotation;
	public float _tweenLeftRotation;
	public float _tweenInScale;
	public float _tweenInTime;
	public float _tweenOutTime;
	public Color _tweenInColor;
	public Color _origionalColor;

	public Image _targetImage;
	public Image _lockedImage;

	bool _selected = false;
	public void Initialize(Color color)
	{
		// After this call the in-colour and original colour are equal, so the colour tween ends on
		// the same colour until one of them changes.
		_tweenInColor = _lockedImage.color = _targetImage.color = _origionalColor = color;
	}
	public override void Select (bool select, int index, int previousIndex, bool immediate)
	{
		// Tweens start only when the selection state changes; repeated calls just store the state.
		if(_selected != select)
		{
			bool movingRight = index > previousIndex;
			// Example: index 3 after 2 is moving right, so selecting rotates from 0 to
			// _tweenRightRotation. Deselecting starts at _tweenLeftRotation and returns to 0.
			Vector3 startingRotation = select ? new Vector3(0,0,0) : new Vector3 (0, 0, movingRight ? _tweenLeftRotation : _tweenRightRotation);
			Vector3 endingRotation = select ? new Vector3(0,0,movingRight ? _tweenRightRotation : _tweenLeftRotation) : new Vector3 (0, 0, 0);

			_targetImage.transform.rotation = Quaternion.Euler (startingRotation);
			// Immediate gives a zero-length tween, which jumps straight to the end values.
			float time = immediate ? 0 : select ? _tweenInTime : _tweenOutTime;

			_targetImage.transform.DORotate (endingRotation, time).SetUpdate(true);
			_targetImage.transform.DOScale (select ? _tweenInScale * Vector3.one : Vector3.one, time).SetUpdate(true);

			DOTween.To (() => _targetImage.color, x => _targetImage.color = x, select ? _tweenInColor : _origionalColor, time).SetUpdate(true);
		}
		_selected = select;
	}

	public void Lock(bool locked){
		_lockedImage.gameObject.SetActive (locked);
		_targetImage.gameObject.SetActive (!locked);
	}

}
