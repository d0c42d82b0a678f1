using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

//enables a list of gameobjects if the controller is connected
public class UIEnableForController : MonoBehaviour
{
	public List<GameObject> _enableList = new List<GameObject>();
	public List<GameObject> _invertEnableList = new List<GameObject>();

	private void Awake()
	{
		Refresh();
	}

	// Update is called once per frame
	void Update ()
	{
		Refresh();
	}

	/// <summary>
	/// Runs every frame, so these objects follow the controller state and any other script setting
	/// their active flag is overridden.
	/// </summary>
	void Refresh()
	{
		var isControllerActive = InputManager._instance.IsControllerActive();

		foreach (var target in _enableList)
		{
			target.SetActive(isControllerActive);
		}
		foreach (var target in _invertEnableList)
		{
			target.SetActive(!isControllerActive);
		}
	}
}
