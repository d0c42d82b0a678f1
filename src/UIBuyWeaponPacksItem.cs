/*
 * One purchasable weapon pack entry: Initialize binds the pack model and a click callback, sets
 * the crate image and translated title, and the buy button reports this item back through the
 * callback. Each frame its height switches between two serialized values depending on whether
 * button navigation is active.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UIBuyWeaponPacksItem : MonoBehaviour , ILocalizable
{
	public delegate void OnButtonClickEvent(UIBuyWeaponPacksItem item);

	public float _gamePadHeight;
	public float _normalHeight;
	public UIButton _buyButton;
	public TextMeshProUGUI _title;
	public TextMeshProUGUI _price;
	public Image _image;

	private GameState.UIModels.WeaponPackUIModel _weaponPackModel;
	public GameState.UIModels.WeaponPackUIModel WeaponPackModel
	{
		get { return _weaponPackModel; }
	}

	private OnButtonClickEvent _onButtonClickEvent;

	public void Initialize(GameState.UIModels.WeaponPackUIModel weaponPackModel, OnButtonClickEvent onButtonClickEvent)
	{
		_weaponPackModel = weaponPackModel;
		_onButtonClickEvent = onButtonClickEvent;

		_buyButton.onClick.AddListener(OnButtonClick);

		_image.sprite = _weaponPackModel.CrateSprite;

		DoLocalization();
	}

	void OnEnable()
	{
		// Reads the model, so it relies on Initialize having run first; LateUpdate is called here
		// so the height is right before the first frame.
		_price.text = _weaponPackModel.LocalizedPriceString;
		LateUpdate();
	}

	private void OnButtonClick()
	{
		if(_onButtonClickEvent == null)
		    return;

		_onButtonClickEvent(this);
	}

	public void DoLocalization()
	{
		if(LocalizationManager.Instance == null)
			return;

		if(_weaponPackModel == null)
			return;
		
		_title.text = LocalizationManager.Instance.Translate(_weaponPackModel.Name_BabelID);
	}

	void LateUpdate()
    {
		var rectTransform = transform as RectTransform;
		bool isGamePadNavigation = InputManager._instance.IsButtonNavigation();
        var sizeDelta = rectTransform.sizeDelta;
        sizeDelta.y = isGamePadNavigation ? _gamePadHeight : _normalHeight;
		rectTransform.sizeDelta = sizeDelta;
    }
}
