/*
 * Shows the game-over popup with the cause of death. Initialize maps each death type to a
 * localization ID; OnDeath looks up that ID, translates it into _deathText and shows the popup
 * through UIManager. While enabled, it queues one mother message after _secondsBeforeMotherPopup
 * of real time, and hiding dismisses a message that is still showing. Initialize uses
 * Dictionary.Add, so a second call throws on the duplicate keys.
 */
using UnityEngine;
using TMPro;
using System.Collections.Generic;

public class UIGameOverPopup : UIPopup, ILocalizable
{
    public float _secondsBeforeMotherPopup;
    public string _motherMessageLocId;
    public UIMotherMessagePopup.Emote _motherMessageEmote;
    public TextMeshProUGUI _deathText;

    float _motherPopupTime;
    bool _motherShown;

    public string _deathTypeLocID_Uknown;
    public string _deathTypeLocID_WrongWeapon;
    public string _deathTypeLocID_Hole;
    public string _deathTypeLocID_Water;
    public string _deathTypeLocID_Fire;
    public string _deathTypeLocID_Mine;
    public string _deathTypeLocID_Fridge;
    public string _deathTypeLocID_Fence;
    public string _deathTypeLocID_DumbCop;
    public string _deathTypeLocID_SwatCop;
    public string _deathTypeLocID_EscapedVictim;
    public string _deathTypeLocID_NoMoreTurns;
    public string _deathTypeLocID_CatDeath;
    public string _deathTypeLocID_EscapedCat;
    public string _deathTypeLocID_BearTrap;

    /// <summary>
    /// This emote is applied to the mother popup in OnEnable, while _motherMessageEmote is passed
    /// along with the queued message.
    /// </summary>
    public UIMotherMessagePopup.Emote _motherEmote;

    string _deathTypeLocString;

    Dictionary<MapBehaviour.DeathType, string> _deathLocStringsDictionary = new Dictionary<MapBehaviour.DeathType, string>();

    public override void Initialize()
    {
        _deathLocStringsDictionary.Add(MapBehaviour.DeathType.Unknown, _deathTypeLocID_Uknown);
        _deathLocStringsDictionary.Add(MapBehaviour.DeathType.WrongWeapon, _deathTypeLocID_WrongWeapon);
        _deathLocStringsDictionary.Add(MapBehaviour.DeathType.Hole, _deathTypeLocID_Hole);
        _deathLocStringsDictionary.Add(MapBehaviour.DeathType.Water, _deathTypeLocID_Water);
        _deathLocStringsDictionary.Add(MapBehaviour.DeathType.Fire, _deathTypeLocID_Fire);
        _deathLocStringsDictionary.Add(MapBehaviour.DeathType.Mine, _deathTypeLocID_Mine);
        _deathLocStringsDictionary.Add(MapBehaviour.DeathType.Fridge, _deathTypeLocID_Fridge);
        _deathLocStringsDictionary.Add(MapBehaviour.DeathType.Fence, _deathTypeLocID_Fence);
        _deathLocStringsDictionary.Add(MapBehaviour.DeathType.DumbCop, _deathTypeLocID_DumbCop);
        _deathLocStringsDictionary.Add(MapBehaviour.DeathType.SwatCop, _deathTypeLocID_SwatCop);
        _deathLocStringsDictionary.Add(MapBehaviour.DeathType.EscapedVictim, _deathTypeLocID_EscapedVictim);
        _deathLocStringsDictionary.Add(MapBehaviour.DeathType.NoMoreTurns, _deathTypeLocID_NoMoreTurns);
        _deathLocStringsDictionary.Add(MapBehaviour.DeathType.CatDeath, _deathTypeLocID_CatDeath);
        _deathLocStringsDictionary.Add(MapBehaviour.DeathType.EscapedCat, _deathTypeLocID_EscapedCat);
        _deathLocStringsDictionary.Add(MapBehaviour.DeathType.BearTrap, _deathTypeLocID_BearTrap);
    }

    /// <summary>
    /// The deadline uses realtimeSinceStartup, so a paused time scale does not delay the mother
    /// message. The restart button is re-enabled on every show.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        UIManager._instance._motherMessagePopup.SetEmote(_motherEmote);

        _motherPopupTime = Time.realtimeSinceStartup + _secondsBeforeMotherPopup;
        _motherShown = false;

        // reset restart button so it is enabled again
        UIManager._instance._hudScreen.EnableRestartButton(true, true);
    }

    /// <summary>
    /// Dismisses only when this popup has already queued its message and a message is still
    /// showing.
    /// </summary>
    public override void OnHide()
    {
        base.OnHide();

        if (_motherShown && UIManager._instance._motherMessagePopup.IsShowingMessage())
        {
            UIManager._instance._motherMessagePopup.DismissMessage(UIMotherMessagePopup.Message.DismissState.Dismissed);
        }
    }

    /// <summary>
    /// Re-translates the stored ID, so the text can be rebuilt without knowing the death type
    /// again.
    /// </summary>
    public void DoLocalization()
    {
        _deathText.text = LocalizationManager.Instance.Translate(_deathTypeLocString);
    }

    /// <summary>
    /// On a missing key, TryGetValue sets the out field to null and an error is logged, so the
    /// string.Empty assignment is overwritten either way.
    /// </summary>
    public void OnDeath(MapBehaviour.DeathType deathType)
    {
        _deathTypeLocString = string.Empty;
        if (!_deathLocStringsDictionary.TryGetValue(deathType, out _deathTypeLocString))
        {
            Debug.LogError("Bad death type");
        }

        DoLocalization();

        // show game over
        UIManager._instance.Show(this);
    }

    private void Update()
    {
        MaybeShowMotherMessage();
    }

    /// <summary>
    /// Queues the message at most once per enable: _motherShown stays true until OnEnable resets
    /// it.
    /// </summary>
    private void MaybeShowMotherMessage()
    {
        if (_motherShown)
        {
            return;
        }

        if (Time.realtimeSinceStartup < _motherPopupTime)
        {
            return;
        }

        // show mother message
        ShowMotherMessage();
    }

    /// <summary>
    /// Sets the flag before queuing, so Update will not queue the message again.
    /// </summary>
    public void ShowMotherMessage()
    {
        _motherShown = true;
        UIManager._instance._motherMessagePopup.QueueMessage(_motherMessageLocId, _motherMessageEmote, false, null);
    }
}
