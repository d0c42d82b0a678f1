/*
 * Passes the slider's current value to _onPointerUpAction when a pointer press on this object is
 * released; pointer down does nothing.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UISettingsSliderEventHandler : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IEventSystemHandler
{
	public Slider _slider;
	public Action<float> _onPointerUpAction;

	public void OnPointerDown(PointerEventData eventData)
	{
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		if (_onPointerUpAction != null)
		{
			_onPointerUpAction(_slider.value);
		}
	}

}
