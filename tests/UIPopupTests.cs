using System.Collections.Generic;
using System.Linq;
using GameState.Levels;
using GameState.UIModels;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.UI;
using Msg = UIMotherMessagePopup.Message;

/// <summary>The game booted and UIWorkflow loaded; the player acts through buttons, input actions and taps.</summary>
public abstract class UIWorkflowTestBase : GameTestBase
{
    protected UIManager UI;

    protected void LoadUI()
    {
        Boot();
        UI = UIWorkflowScene.Load();
    }

    protected static void Press(InputManager.Action action)
    {
        Rewired.ReInput.players.GetPlayer(0).RaiseButtonPressed(action.ToString());
    }

    protected static void Tap()
    {
        Input.PressMouseButton(0);
        EngineLoop.RunFrame();
        Input.ReleaseMouseButton(0);
        EngineLoop.RunFrame();
    }

    /// <summary>A bonus-kill loot drop, as the bonus kill screen earns it (five ads fill the meter).</summary>
    protected List<WeaponUIModel> EarnLootDrop()
    {
        for (var i = 0; i < 5; i++)
        {
            Game.UIGameModel.WatchedAd();
        }
        return Game.UIGameModel.GetWeaponLootDrop();
    }

    /// <summary>The animator's controller reaches a state (the controllers are assets, not in the source).</summary>
    protected static void Reach(Animator animator, string state, int layer = 0)
    {
        animator.Play(state, layer);
        EngineLoop.RunFrame();
    }
}

public class UIPopupTests : UIWorkflowTestBase
{
    [Test]
    public void RewardRevealOpensTheCrateByTapsThenEquipsOkaysAndOkaysAllTheLoot()
    {
        LoadUI();
        var loot = EarnLootDrop().Concat(EarnLootDrop()).Concat(EarnLootDrop()).ToList();
        var popup = UI._rewardRevealPopup;
        popup.ShowRewardDrop(new List<WeaponUIModel>(loot));
        Reach(popup._animator, "Idle");

        for (var i = 0; i < 11; i++)
        {
            Tap();
        }
        Assert.That(popup._animator.GetInteger("DamageState"), Is.EqualTo(4));
        Tap();
        Assert.That(popup._animator.GetInteger("DamageState"), Is.EqualTo(5));

        popup.AnimEvent_SpawnNextItem();
        Reach(popup._animator, "Item_Idle");
        Assert.That(popup._title.text, Is.EqualTo(loot[0].Name_BabelID));
        Assert.That(popup._okAllButton.gameObject.activeSelf, Is.True);
        popup._equipButton.onClick.Invoke();
        Assert.That(Game.UIGameModel.CurrentWeapon, Is.SameAs(loot[0]));

        popup.AnimEvent_SpawnNextItem();
        popup._okButton.onClick.Invoke();
        Assert.That(Game.UIGameModel.CurrentWeapon, Is.SameAs(loot[0]));
        Assert.That(popup.GetRemainingLootItemsToReveal(), Is.EqualTo(1));

        popup.AnimEvent_SpawnNextItem();
        Assert.That(popup._title.text, Is.EqualTo(loot[2].Name_BabelID));
        popup._okAllButton.onClick.Invoke();
        Assert.That(popup._animator.GetBool("Complete"), Is.True);
        Reach(popup._animator, "Complete");
        Assert.That(popup.IsEnabled(), Is.False);
    }

    [Test]
    public void MotherMessageRevealsQueuedMessagesAndTheirButtonsCancelConfirmOrTimeThemOut()
    {
        LoadUI();
        var popup = UI._motherMessagePopup;
        var dismissed = new List<string>();
        Msg.OnMessageDismissed record = (m, state) => dismissed.Add(m._message + ":" + state);
        popup.QueueMessage("ask", UIMotherMessagePopup.Emote.Happy, "yes", UIMotherMessagePopup.Emote.Excited, "no", UIMotherMessagePopup.Emote.Grumpy, true, record);
        popup.QueueMessage("tell", UIMotherMessagePopup.Emote.Happy, "ok", UIMotherMessagePopup.Emote.Sleepy, true, record);
        EngineLoop.RunFrame();
        popup.AnimationEvent_RevealNextMessage();
        Assert.That(popup.IsShowingMessage(), Is.True);
        Assert.That(popup._motherMessageText.text, Is.EqualTo("ask"));
        Assert.That(popup._cancelButton.gameObject.activeSelf, Is.True);

        // Cancel answers the question only; the next message takes its place and waits for its own answer.
        Press(InputManager.Action.Cancel);
        Assert.That(dismissed, Is.EqualTo(new[] { "ask:CancelClicked" }));
        popup.AnimationEvent_RevealNextMessage();
        Assert.That(popup._motherMessageText.text, Is.EqualTo("tell"));
        Assert.That(popup._cancelButton.gameObject.activeSelf, Is.False);

        // On an Ok-only message Cancel confirms; with nothing left, the popup plays its dismiss.
        Press(InputManager.Action.Cancel);
        Assert.That(dismissed.Last(), Is.EqualTo("tell:ConfirmClicked"));
        Assert.That(popup.IsMessageQueued(), Is.False);
        popup.AnimationEvent_DismissMessageComplete();
        Assert.That(popup.IsShowingMessage(), Is.False);

        popup.QueueMessage("wait", UIMotherMessagePopup.Emote.Sleepy, 0.5f, UIMotherMessagePopup.Emote.Worried, false, record);
        EngineLoop.RunFrames(20);
        Press(InputManager.Action.Confirm);
        Assert.That(dismissed.Last(), Is.EqualTo("tell:ConfirmClicked"), "a timer message has no button to press");
        EngineLoop.RunFrames(20);
        Assert.That(dismissed.Last(), Is.EqualTo("wait:Timeout"));
    }
}
