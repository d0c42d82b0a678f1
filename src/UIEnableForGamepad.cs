using UnityEngine;
using UnityEngine.UI;
using TMPro;

//enables the gameobject if the controller is connected
public class UIEnableForGamepad : MonoBehaviour
{
	public GameObject _root;
	public bool _invert;

	private void Awake()
	{
		// Starts hidden; the first Update sets the real visibility.
		_root.SetActive(false);
	}

	// Update is called once per frame
	void Update ()
	{
		var isControllerActive = InputManager._instance.IsControllerActive();
		// Equivalent to _invert != isControllerActive.
		var show = (_invert && !isControllerActive) || (!_invert && isControllerActive);
		_root.SetActive(show);
	}
}
