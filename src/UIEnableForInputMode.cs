using UnityEngine;
using UnityEngine.UI;
using TMPro;

//enables the gameobject if the current input mode matches
public class UIEnableForInputMode : MonoBehaviour
{
	public GameObject _root;
	public InputManager.InputMode _mode;
	public bool _invert;

	private void Awake()
	{
		// Starts hidden; the first Update sets the real visibility.
		_root.SetActive(false);
	}

	// Update is called once per frame
	void Update ()
	{
		var mode = InputManager._instance.GetInputMode();
		// Shown when the mode matches, or when it differs if _invert is set.
		var show = (_invert && (_mode != mode)) || (!_invert && (_mode == mode));
		_root.SetActive(show);
	}
}
