/*
 * Shows the input glyph sprite for one action only while a controller is active and the input
 * manager returns a sprite for it; otherwise, and until the first Update, its root stays hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIButtonGlyph : MonoBehaviour 
{
    public InputManager.Action _action = InputManager.Action.None;
    public Image _image;
    public GameObject _root;

    private void Awake()
    {
        _root.SetActive(false);
    }

    private void Update()
    {
        var isController = InputManager._instance.IsControllerActive();
        _root.SetActive(isController);

        if(!isController)
            return;

        if (_action == InputManager.Action.None)
            return;

        _image.sprite = InputManager._instance.GetActionGlyph(_action);
        _root.SetActive(_image.sprite != null);
        
    }

}
