/*
 * Drives the weapon select popup through its grid cells, drag handlers, trade slots and pages. It
 * checks equipping, three-for-one trading, page selection and pad navigation, model layers and the
 * weapon pack store. Cell finds the one grid cell bound to a weapon model, inactive ones included,
 * and DragToTrade replays the begin-drag, drop and end-drag calls the event system would make.
 * Loot from EarnLootDrop supplies owned weapons. The reward, waiting and message popups are
 * stepped by firing animation events or reaching animator states.
 */
using System.Collections.Generic;
using System.Linq;
using GameState;
using GameState.UIModels;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.EventSystems;

public class UIWeaponTests : UIWorkflowTestBase
{
    UIWeaponSelectPopup Popup { get { return UI._weaponSelectPopup; } }

    UIWeaponSelectGridItem Cell(WeaponUIModel weapon)
    {
        // Single throws unless exactly one cell shows the weapon, so a test fails at once when the
        // grid and the model list disagree; true also searches inactive cells, such as those on
        // hidden pages.
        return Popup.GetComponentsInChildren<UIWeaponSelectGridItem>(true).Single(c => c._weaponUIModel == weapon);
    }

    /// <summary>The event system's drag of a weapon cell onto a trade slot.</summary>
    void DragToTrade(UIWeaponSelectGridItem cell, UIWeaponSelectTradeItem slot)
    {
        // One event object is passed to all three calls, with pointerDrag set to the dragged
        // handler's object.
        var drag = new PointerEventData(EventSystem.current) { pointerDrag = cell._dragHandler.gameObject };
        cell._dragHandler.OnBeginDrag(drag);
        // The drop comes between begin and end, as in a real drag; the trade test shows that
        // leaving out the drop changes nothing.
        slot._dropHandler.OnDrop(drag);
        cell._dragHandler.OnEndDrag(drag);
    }

    [Test]
    public void TappingAWeaponEquipsItAndTappingItAgainGoesBackToUnarmed()
    {
        LoadUI();
        var owned = EarnLootDrop()[0];
        Popup.Show();
        // The last weapon in the list is expected to be locked, so tapping it must leave the
        // unarmed weapon equipped.
        Cell(Game.UIGameModel.Weapons.Last())._button.onClick.Invoke();
        Assert.That(Game.UIGameModel.CurrentWeapon, Is.SameAs(Game.UIGameModel.UnarmedWeapon), "a locked weapon does not equip");

        var cell = Cell(owned);
        cell._button.onClick.Invoke();
        Assert.That(Game.UIGameModel.CurrentWeapon, Is.SameAs(owned));
        Assert.That(cell._equippedBackground.activeSelf, Is.True);
        // Tapping the equipped weapon again unequips it rather than leaving it on.
        cell._button.onClick.Invoke();
        Assert.That(Game.UIGameModel.CurrentWeapon, Is.SameAs(Game.UIGameModel.UnarmedWeapon));
        Assert.That(cell._equippedBackground.activeSelf, Is.False);

        Popup._backButton.onClick.Invoke();
        EngineLoop.RunFrame();
        Assert.That(Popup.IsEnabled(), Is.False);
    }

    [Test]
    public void DraggingThreeWeaponsOntoTheTradeSlotsTradesThemForARevealedReward()
    {
        LoadUI();
        // Three loot drops are flattened in order, and the first three entries fill the three
        // slots.
        var loot = EarnLootDrop().Concat(EarnLootDrop()).Concat(EarnLootDrop()).ToList();
        var before = Game.UIGameModel.Weapons.Sum(w => w.Quantity);
        // Equipping one of the traded weapons lets the test check that trading it unequips it.
        UIManager._instance.OnWeaponChanged(loot[2]);
        Popup.Show();
        // Opening the popup here sets the auto-trade message flag. The message popup is then
        // cleared and two frames run so it is out of the way.
        Assert.That(Game.UIGameModel.GetFlag(GameUIModel.SerializableFlag.HasSeen_MotherMessage_WeaponSelect_AutoTrade.ToString()), Is.True);
        UI._motherMessagePopup.ClearQueueAndHide();
        EngineLoop.RunFrames(2);
        // One trade slot per locator, in locator order, so slot i receives loot[i].
        var slots = Popup._tradeItemLocators.Select(l => l.GetComponentInChildren<UIWeaponSelectTradeItem>()).ToArray();

        for (var i = 0; i < 3; i++)
        {
            DragToTrade(Cell(loot[i]), slots[i]);
        }
        Assert.That(slots.All(s => s._draggedItem != null), Is.True);
        Assert.That(Game.UIGameModel.CurrentWeapon, Is.SameAs(Game.UIGameModel.UnarmedWeapon), "the equipped weapon went into the trade");

        // A slot's button gives its weapon back; a drag with no drop target changes nothing.
        slots[1]._button.onClick.Invoke();
        Assert.That(slots[1]._draggedItem, Is.Null);
        var cell = Cell(loot[1]);
        var drag = new PointerEventData(EventSystem.current) { pointerDrag = cell._dragHandler.gameObject };
        cell._dragHandler.OnBeginDrag(drag);
        cell._dragHandler.OnEndDrag(drag);
        Assert.That(slots[1]._draggedItem, Is.Null);
        // Only two slots are filled, so completing the trade opens no reward.
        Popup._completeTradeButton.onClick.Invoke();
        Assert.That(UI._rewardRevealPopup.IsEnabled(), Is.False, "two weapons are no trade");
        // The same cell goes back into the emptied slot, filling all three again.
        DragToTrade(cell, slots[1]);

        Popup._completeTradeButton.onClick.Invoke();
        Assert.That(UI._rewardRevealPopup.IsEnabled(), Is.True);
        // Three weapons go and one comes back, so the count ends at before - 3 + 1 = before - 2.
        Assert.That(Game.UIGameModel.Weapons.Sum(w => w.Quantity), Is.EqualTo(before - 2));
        // Cells whose weapon ran out can no longer be equipped, and cells with copies left still
        // can.
        Assert.That(loot.All(w => Cell(w).CanEquip() == w.Quantity > 0), Is.True);
        // Firing the animation event by hand spawns the reward, and after one frame all slots are
        // empty.
        UI._rewardRevealPopup.AnimEvent_SpawnNextItem();
        EngineLoop.RunFrame();
        Assert.That(slots.All(s => s._draggedItem == null), Is.True);
        Reach(UI._rewardRevealPopup._animator, "Complete");
        Assert.That(UI._rewardRevealPopup.IsEnabled(), Is.False);
    }

    [Test]
    public void PagingFromAFullPageToAPartlyFilledOneKeepsTheSelectionOnThatPage()
    {
        LoadUI();
        Popup.Show();
        EngineLoop.RunFrame();
        var snap = Popup._weaponSelectScrollViewScrollRectSnap;
        var pages = snap.Items.Cast<UIWeaponSelectAlbumCoverItem>().ToList();
        // The first page holding fewer cells than a full page; the page before it is full.
        var partly = pages.FindIndex(p => p._gridItems.Count < Popup._itemCountPerPage);
        // The event system selects the last cell of the page before by pad navigation, then the pad pages on.
        Popup.OnItemSelected(pages[partly - 1]._gridItems.Last());
        // Paging on from the last cell must select the last cell of the shorter page, since the
        // same index may not exist there.
        snap.OnNextButtonClicked();
        Assert.That(snap.SelectedIndex, Is.EqualTo(partly));
        Assert.That(EventSystem.current.currentSelectedGameObject, Is.SameAs(pages[partly]._gridItems.Last().gameObject));
    }

    [Test]
    public void OnlyTheSelectedPagesCellsTakePadNavigationOnceShown()
    {
        LoadUI();
        Popup.Show();
        var pages = Popup._weaponSelectScrollViewScrollRectSnap.Items.Cast<UIWeaponSelectAlbumCoverItem>().ToList();
        // Once shown, cells on the first, selected page use automatic navigation and the next
        // page's cells have navigation switched off.
        Assert.That(pages[0]._gridItems[0]._button.navigation.mode, Is.EqualTo(UnityEngine.UI.Navigation.Mode.Automatic));
        Assert.That(pages[1]._gridItems[0]._button.navigation.mode, Is.EqualTo(UnityEngine.UI.Navigation.Mode.None));
    }

    [Test]
    public void SwitchingTheShownWeaponPutsItsWholeModelOnTheUILayer()
    {
        LoadUI();
        Popup.Show();
        var weapons = Game.UIGameModel.Weapons;
        var prefab = ((GameState.Weapons.f13WeaponAssets)weapons.Last().WeaponAssets).Prefab;
        // A child mesh is added to the prefab so the layer check covers children as well as the
        // root.
        new GameObject("blade").AddComponent<MeshRenderer>().transform.SetParent(prefab.transform);
        // A standalone helper aimed at the first weapon's cell is switched to the last weapon's
        // model.
        var helper = new GameObject("Helper").AddComponent<UIWeaponSelectGridItemHelper>();
        helper._uiWeaponSelectGridItem = Cell(weapons[0]);
        helper.SwitchWeapon(weapons.Length - 1);
        var layers = helper._uiWeaponSelectGridItem._weaponMesh.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject.layer);
        var ui = LayerMask.NameToLayer("UI");
        // Exactly two transforms, the model root and the added child, both on the UI layer.
        Assert.That(layers, Is.EqualTo(new[] { ui, ui }), "the model and its child mesh");
    }

    [Test]
    public void WeaponPacksAreOfferedOnlyWhenTheStoreSellsAndAnUnpaidOrderGrantsNothing()
    {
        LoadUI();
        Popup.Show();
        // With in-app purchase disabled, the button shows the generic popup's disabled message
        // instead of opening the store.
        Popup._buyWeaponPackButton.onClick.Invoke();
        Assert.That(UI._buyWeaponPacksPopup.IsEnabled(), Is.False);
        Assert.That(UI._genericPopup._message.text, Is.EqualTo(UI._genericPopup._inAppPurchaseDisabledMessage));

        var popup = UI._buyWeaponPacksPopup;
        popup.Show();
        var buy = popup._buyWeaponPackItemRoot.GetComponentInChildren<UIBuyWeaponPacksItem>()._buyButton;
        var owned = Game.UIGameModel.Weapons.Sum(w => w.Quantity);
        buy.onClick.Invoke();
        Assert.That(UI._waitingIconPopup.IsEnabled(), Is.True);
        // The waiting icon is up, but its Waiting flag is already false because the billing
        // answered unpaid.
        Assert.That(UI._waitingIconPopup._animator.GetBool("Waiting"), Is.False, "the billing answered unpaid");
        // Reaching Idle lets the icon close; no reward reveal opens and the weapon count stays the
        // same.
        Reach(UI._waitingIconPopup._animator, "Idle");
        Assert.That(UI._waitingIconPopup.IsEnabled() || UI._rewardRevealPopup.IsEnabled(), Is.False);
        Assert.That(Game.UIGameModel.Weapons.Sum(w => w.Quantity), Is.EqualTo(owned));
        popup._backButton.onClick.Invoke();
        EngineLoop.RunFrame();
        Assert.That(popup.IsEnabled(), Is.False);
    }
}
