/*
 * Localizes the locked-episode message, replacing UIManager's body-count token with the number of
 * kills needed to unlock; a null translation or a missing title leaves the label unchanged.
 */
using System;
using UnityEngine;
using TMPro;

public class UILockedEpisodePanel : MonoBehaviour, ILocalizable 
{
	#region Inspector Variables
	
	public TextMeshProUGUI _title;
	
	public string _lockedMessageLocId;
	public int _bodyCountRequired;
	
	#endregion	

    #region Unity Methods
	
    public void Awake()
    {
        
    }
	#endregion
	
	#region ILocalizable

	public void DoLocalization()
	{
        string lockedMessageText = LocalizationManager.Instance.Translate(_lockedMessageLocId);
        if(lockedMessageText == null)
		{
			return;
		}

		if(_title == null)
		{
			return;
		}

		_title.text = lockedMessageText.Replace(UIManager._bodyCountToken, _bodyCountRequired.ToString());
	}

	#endregion
}
