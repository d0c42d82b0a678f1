/*
 * Shows a queue of character messages in a popup, one at a time, and drives two animators: one for
 * the popup and one for the character's emotes. Callers queue messages through the QueueMessage
 * overloads. Update takes the head of the queue once no message is showing, and fires a reveal
 * trigger. An animation event then fills in the text and buttons. A message ends through a button,
 * Cancel or Confirm input, or a timer. Each end runs the message's callback and either reveals the
 * next queued message or plays the dismiss animation. Emotes fall back to Sleepy after an idle
 * countdown, and kill events set random emotes while no message is pending.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System;
using EZObjectPools;
using TMPro;
using GameState.Levels.Events;
using Rewired;

public class UIMotherMessagePopup : UIPopup, ILocalizable
{
	/// <summary>
	/// SetEmote uses each member's name, through ToString and Enum.GetNames, as a trigger on
	/// _animator_MrsVoorhees, so that animator needs a trigger named exactly like every member,
	/// TweenOut and the Kill_ members included.
	/// </summary>
	public enum Emote
	{
		Astonished,
		Crazy,
		Excited,
		Grumpy,
		Happy,
		Scared,
		Sleepy,
		Unimpressed,
		Worried,
		TweenOut,
		Kill_Crazy,
		Kill_Excited,
		Kill_Happy,
	}

	/// <summary>
	/// None and Timer show no buttons; Ok shows confirm only; OkAndCancel shows both.
	/// </summary>
	public enum MessageDismissOptions
	{
		None,
		Ok,
		OkAndCancel,
		Timer
	}

	/// <summary>
	/// A plain mutable record; during a Timer message, _dismissTime is decremented in place as the
	/// countdown.
	/// </summary>
	public class Message
	{
		public enum DismissState
		{
			ConfirmClicked,
			CancelClicked,
			Timeout,
			Dismissed
		}
		public delegate void OnMessageDismissed( Message message, DismissState dismissState );

		public event OnMessageDismissed _onMessageDismissedEvent;
		public string _message;
		public Emote _messageEmote;
		public Emote _responseOkEmote;
		public Emote _responseCancelEmote;
		public Emote _timeoutEmote;
		public MessageDismissOptions _dismissOption;
		public string _responseOk;
		public string _responseCancel;
		public float _dismissTime;
		public bool _showBackground;

		/// <summary>
		/// A null callback leaves the event null, so OnDismiss then does nothing.
		/// </summary>
		public Message( string message, Emote messageEmote, MessageDismissOptions dismissOption, string responseOk, Emote responseOkEmote, string responseCancel, Emote responseCancelEmote, float dismissTime, Emote timeoutEmote, bool showBackground, OnMessageDismissed onMessageDismissedCallback )
		{
			_message = message;
			_messageEmote = messageEmote;
			_dismissOption = dismissOption;
			_responseOk = responseOk;
			_responseOkEmote = responseOkEmote;
			_responseCancel = responseCancel;
			_responseCancelEmote = responseCancelEmote;
			_dismissTime = dismissTime;
			_timeoutEmote = timeoutEmote;
			_showBackground = showBackground;

			_onMessageDismissedEvent += onMessageDismissedCallback;
		}

		public void OnDismiss( DismissState dismissState )
		{
			if( _onMessageDismissedEvent != null )
			{
				_onMessageDismissedEvent( this, dismissState );
			}
		}
	}

	public GameObject _motherMessageRoot;
	public GameObject _backgroundParent;
	public TextMeshProUGUI _motherMessageText;
	public GameObject _motherMessageResponseRoot;
	public GameObject _motherMessageResponseText;
	public Button _cancelButton;
	public Button _cancelButtonController;
	public TextMeshProUGUI _cancelButtonText;
	public TextMeshProUGUI _cancelButtonTextController;
	public Button _confirmButton;
	public Button _confirmButtonController;
	public TextMeshProUGUI _confirmButtonText;
	public TextMeshProUGUI _confirmButtonTextController;
	public Animator _animator_Popup;
	public Animator _animator_MrsVoorhees;
	public string _animParam_TriggerTweenIn;
	public string _animParam_TriggerTweenOut;
	public string _animParam_TriggerSnapOut;
	public string _animParam_RevealMessage;
	public string _animParam_DismissMessage;

	/// <summary>
	/// Set true when a message is taken from the queue, and stays true until the dismiss animation
	/// event, a hide, or a dismiss that finds more messages queued; while it is true, nothing else
	/// is dequeued.
	/// </summary>
	private bool _showingMessage = false;
	private List<Message> _queuedMessages = new List<Message>();
	private Message _currentMessage = null;
	private bool _hidden = true;

	public List<Emote> _killEmotes = new List<Emote>();
	private Emote _currentEmote = Emote.Sleepy;
	public float _secondsIdleBeforeSleep = 0;
	private float _secondsRemainingBeforeSleep = 0;

	public string _animState_Idle = "Idle";
	public string _animState_RevealIdle = "Revealed_Idle";
	public string _animState_Dismiss = "DismissMessage";

	private float _helpRevealTime = 0;
	private bool _helpPromptRevealed = false;
	public string _animParam_RevealHelpPrompt = "RevealHelpPrompt";
	public string _animParam_DismissHelpPrompt = "DismissHelpPrompt";
	public float _secondsBeforeAutoHideHelpPrompt = 5f;

	public bool _tradeTutorialMessageShown = false;

	/// <summary>
	/// Both the on-screen buttons and the Cancel/Confirm input actions lead to the same dismiss
	/// path; the input versions first check focus and the dismiss option.
	/// </summary>
	override public void Initialize()
	{
		_cancelButton.onClick.AddListener( OnCancelButtonClick );
		_confirmButton.onClick.AddListener( OnConfirmButtonClick );

		InputManager._instance.AddPressEvent( InputManager.Action.Cancel, OnCancelButtonClick );
		InputManager._instance.AddPressEvent( InputManager.Action.Confirm, OnConfirmButtonClick );

		_hidden = true;
		_motherMessageRoot.SetActive( false );
        GameState.GameStateBehaviour.Instance.LevelRunner.PlayEvent += LevelRunner_InGameEvent;
	}

	/// <summary>
	/// Re-runs the reveal fill so the current texts are translated again; this also re-applies the
	/// message emote and restarts the sleep countdown.
	/// </summary>
	public void DoLocalization()
	{
		if( _currentMessage == null )
		{
			return;
		}

		AnimationEvent_RevealNextMessage();
	}

	override public void OnShow()
	{
		base.OnShow();

		_hidden = false;

		// Triggers are set only while the animator's GameObject is active.
		if( _animator_Popup.gameObject.activeSelf == true )
		{
			_animator_Popup.SetTrigger( _animParam_TriggerTweenIn );
		}
	}

	override public void OnHide()
	{
		_showingMessage = false;
		_hidden = true;

		if( _animator_Popup.gameObject.activeSelf == true )
		{
			_animator_Popup.SetTrigger( _animParam_TriggerTweenOut );
		}
	}

	/// <summary>
	/// Runs the current message's callback with Dismissed, which leaves the emote as it is. It then
	/// resets the DismissMessage trigger that DismissMessage set on an empty queue, so the snap-out
	/// is not followed by a dismiss animation.
	/// </summary>
	public void SnapHide()
	{
		_queuedMessages.Clear();
		DismissMessage( Message.DismissState.Dismissed );
		_animator_Popup.ResetTrigger( _animParam_DismissMessage );
		HideHelpPrompt();

		_showingMessage = false;
		_hidden = true;

		if( _animator_Popup.gameObject.activeSelf == true )
		{
			_animator_Popup.SetTrigger( _animParam_TriggerSnapOut );
		}
	}

	/// <summary>
	/// Unlike SnapHide, this leaves the DismissMessage trigger set and hides through Hide rather
	/// than the snap-out trigger.
	/// </summary>
	public void ClearQueueAndHide()
	{
		_queuedMessages.Clear();
		DismissMessage( Message.DismissState.Dismissed );
		HideHelpPrompt();
		Hide();
	}

	/// <summary>
	/// Keeps controller input from dismissing a message while the controller-disconnect or generic
	/// popup is open over it.
	/// </summary>
	bool HasFocus()
	{
		if (!IsEnabled())
		{
			return false;
		}

		if (UIManager._instance._controllerDisconnectPopup.IsEnabled())
		{
			return false;
		}

		if (UIManager._instance._genericPopup.IsEnabled())
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// With OkAndCancel the Cancel input cancels; with Ok it confirms, since there is no cancel
	/// choice; with Timer or None it is ignored.
	/// </summary>
	void OnCancelButtonClick(InputActionEventData data)
	{
		if  (!HasFocus() )
		{
		    return;
		}

		if( _currentMessage == null )
		{
			return;
		}
		if( _currentMessage._dismissOption == MessageDismissOptions.OkAndCancel )
		{
			OnCancelButtonClick();
		}
		else if( _currentMessage._dismissOption == MessageDismissOptions.Ok )
		{
			OnConfirmButtonClick();
		}
	}

	void OnConfirmButtonClick(InputActionEventData data)
	{
		if  (!HasFocus() )
		{
		    return;
		}

		if( _currentMessage == null )
		{
			return;
		}
		if( _currentMessage._dismissOption != MessageDismissOptions.Ok && _currentMessage._dismissOption != MessageDismissOptions.OkAndCancel )
		{
			return;
		}

		OnConfirmButtonClick();
	}

	/// <summary>
	/// Has no focus check; with no current message it still plays the click sound, but
	/// DismissMessage returns at once.
	/// </summary>
	public void OnCancelButtonClick()
	{
		UIManager.PlayButtonClick();
		DismissMessage( Message.DismissState.CancelClicked );
	}

	public void OnConfirmButtonClick()
	{
		UIManager.PlayButtonClick();
		DismissMessage( Message.DismissState.ConfirmClicked );
	}

	/// <summary>
	/// Repeat calls while the prompt is up neither restart the auto-hide clock nor re-fire the
	/// trigger. The opposite trigger is reset so a pending dismiss does not play after the reveal.
	/// </summary>
	public void ShowHelpPrompt()
	{
		if( _helpPromptRevealed == true )
		{
			return;
		}

		_helpPromptRevealed = true;
		_helpRevealTime = Time.realtimeSinceStartup;

		_animator_Popup.ResetTrigger( _animParam_DismissHelpPrompt );
		_animator_Popup.SetTrigger( _animParam_RevealHelpPrompt );
	}

	private void HideHelpPrompt()
	{
		_helpPromptRevealed = false;

		_animator_Popup.ResetTrigger( _animParam_RevealHelpPrompt );
		_animator_Popup.SetTrigger( _animParam_DismissHelpPrompt );
	}

	private void MaybeAutoHideHelpPrompt()
	{
		if( _helpPromptRevealed == false )
		{
			return;
		}

		// Real time since startup, so a paused or slowed timeScale does not delay the hide; with
		// the default 5, a prompt shown at 10.0 s hides on the first Update at or after 15.0 s.
		float timePassed = Time.realtimeSinceStartup - _helpRevealTime;
		if( timePassed < _secondsBeforeAutoHideHelpPrompt )
		{
			return;
		}

		HideHelpPrompt();
	}

	/// <summary>
	/// The popup is shown when the first message arrives; messages leave the queue in the order
	/// they were added.
	/// </summary>
	private void QueueMessage( Message message )
	{
		if( _hidden == true )
		{
			Show();
		}

		_queuedMessages.Add( message );
	}

	public void QueueMessage( string message, Emote messageEmote, string responseOk, Emote responseOkEmote, string responseCancel, Emote responseCancelEmote, bool showBackground, Message.OnMessageDismissed onMessageDismissedCallback )
	{
		// Emotes and times that the chosen dismiss option never reads are filled with Astonished
		// and -1; _dismissTime is only counted down for Timer.
		QueueMessage( new Message( message, messageEmote, MessageDismissOptions.OkAndCancel, responseOk, responseOkEmote, responseCancel, responseCancelEmote, -1, Emote.Astonished, showBackground, onMessageDismissedCallback ) );
	}

	public void QueueMessage( string message, Emote messageEmote, string responseOk, Emote responseOkEmote, bool showBackground, Message.OnMessageDismissed onMessageDismissedCallback )
	{
		QueueMessage( new Message( message, messageEmote, MessageDismissOptions.Ok, responseOk, responseOkEmote, string.Empty, Emote.Astonished, -1, Emote.Astonished, showBackground, onMessageDismissedCallback ) );
	}

	public void QueueMessage( string message, Emote messageEmote, float dismissTime, Emote timeoutEmote, bool showBackground, Message.OnMessageDismissed onMessageDismissedCallback )
	{
		QueueMessage( new Message( message, messageEmote, MessageDismissOptions.Timer, string.Empty, Emote.Astonished, string.Empty, Emote.Astonished, dismissTime, timeoutEmote, showBackground, onMessageDismissedCallback ) );
	}

	public void QueueMessage( string message, Emote messageEmote, bool showBackground, Message.OnMessageDismissed onMessageDismissedCallback )
	{
		QueueMessage( new Message( message, messageEmote, MessageDismissOptions.None, string.Empty, Emote.Astonished, string.Empty, Emote.Astonished, -1, Emote.Astonished, showBackground, onMessageDismissedCallback ) );
	}

	private bool IsInIdleState()
	{
		// Layer 0 only; a state that is still in transition does not count as idle.
		return ( _animator_Popup.GetCurrentAnimatorStateInfo( 0 ).IsName( _animState_Idle ) == true && _animator_Popup.IsInTransition( 0 ) == false );
	}

	private bool IsInDismissState()
	{
		return _animator_Popup.GetCurrentAnimatorStateInfo( 0 ).IsName( _animState_Dismiss );
	}

	private bool IsInRevealIdleState()
	{
		return ( _animator_Popup.IsInTransition( 0 ) == false && _animator_Popup.GetCurrentAnimatorStateInfo( 0 ).IsName( _animState_RevealIdle ) );
	}

	/// <summary>
	/// Order matters: a timer expiry is handled before the dequeue step, so a message that ends
	/// this frame can be replaced in the same frame.
	/// </summary>
	void Update()
	{
		MaybeUpdateCurrentMessage();
		MaybeDequeueNextMessage();
		MaybeGoToSleep();
		MaybeAutoHideHelpPrompt();
	}

	private void MaybeUpdateCurrentMessage()
	{
		if( _currentMessage == null )
		{
			return;
		}

		if( _currentMessage._dismissOption == MessageDismissOptions.Timer )
		{
			// Unscaled time, so timers run while the game is paused; a 3-second message at 60 fps
			// ends after about 180 frames. Counting starts at dequeue, not when the text is
			// revealed.
			_currentMessage._dismissTime -= Time.unscaledDeltaTime;
			if( _currentMessage._dismissTime <= 0 )
			{
				// Dismissed as the buttons dismiss: the message is cleared before the callback runs,
				// so a callback that queues or dismisses sees no current message and the timeout
				// fires only once.
				DismissMessage( Message.DismissState.Timeout );
			}
		}
	}

	private void MaybeDequeueNextMessage()
	{
		if( IsShowingMessage() == true )
		{
			return;
		}
		if( _queuedMessages.Count <= 0 )
		{
			return;
		}

		HideHelpPrompt();

		// Only the reveal trigger fires here; the text, buttons and emote are filled in later by
		// AnimationEvent_RevealNextMessage.
		_currentMessage = _queuedMessages[0];
		_queuedMessages.RemoveAt( 0 );

		_animator_Popup.SetTrigger( _animParam_RevealMessage );
		_motherMessageRoot.SetActive( true );

		_showingMessage = true;
	}

	private void MaybeGoToSleep()
	{
		if( _currentEmote == Emote.Sleepy )
		{
			return;
		}

		// SetEmote resets this to _secondsIdleBeforeSleep. With that at its default of 0, any
		// non-Sleepy emote turns back to Sleepy on the next Update.
		_secondsRemainingBeforeSleep -= Time.unscaledDeltaTime;
		if( _secondsRemainingBeforeSleep > 0 )
		{
			return;
		}

		SetEmote( Emote.Sleepy );
	}

	/// <summary>
	/// Called from the reveal animation; the mouse and controller button variants get the same
	/// translated text.
	/// </summary>
	public void AnimationEvent_RevealNextMessage()
	{
		if( _currentMessage == null )
		{
			return;
		}

		_motherMessageText.text = LocalizationManager.Instance.Translate( _currentMessage._message );
		_confirmButtonText.text = _confirmButtonTextController.text = LocalizationManager.Instance.Translate( _currentMessage._responseOk );
		_cancelButtonText.text = _cancelButtonTextController.text = LocalizationManager.Instance.Translate( _currentMessage._responseCancel );

		bool enableCancel = ( _currentMessage._dismissOption == MessageDismissOptions.OkAndCancel );
		_cancelButton.gameObject.SetActive( enableCancel );
		_cancelButtonController.gameObject.SetActive( enableCancel );

		bool enableConfirm = ( _currentMessage._dismissOption == MessageDismissOptions.Ok || _currentMessage._dismissOption == MessageDismissOptions.OkAndCancel );
		_confirmButton.gameObject.SetActive( enableConfirm );
		_confirmButtonController.gameObject.SetActive( enableConfirm );

		_motherMessageResponseRoot.SetActive( _currentMessage._dismissOption == MessageDismissOptions.Ok || _currentMessage._dismissOption == MessageDismissOptions.OkAndCancel );

		SetEmote( _currentMessage._messageEmote );

		_backgroundParent.SetActive( _currentMessage._showBackground );
	}

	/// <summary>
	/// Reached through the dismiss animation; only after this can Update reveal the next queued
	/// message.
	/// </summary>
	public void AnimationEvent_DismissMessageComplete()
	{
		_showingMessage = false;
		_backgroundParent.SetActive( false );
	}

	public void SetEmote( Emote emote )
	{
		// Every emote trigger is reset first, so a trigger set earlier but not yet consumed cannot
		// fire after the new one.
		string[] allEmoteNames = Enum.GetNames( typeof( Emote ) );
		for( int i = 0; i < allEmoteNames.Length; ++i)
		{
			_animator_MrsVoorhees.ResetTrigger( allEmoteNames[ i ] );
		}

		_secondsRemainingBeforeSleep = _secondsIdleBeforeSleep;
		_animator_MrsVoorhees.SetTrigger( emote.ToString() );
		_currentEmote = emote;
	}

	public bool IsShowingMessage()
	{
		return _showingMessage;
	}

	public bool IsMessageQueued()
	{
		// True from dequeue until dismissal, and also while messages wait in the queue.
		return ( _currentMessage != null || _queuedMessages.Count > 0 );
	}

	public bool IsInRevealedState()
	{
		return IsInRevealIdleState();
	}

	public void DismissMessage( Message.DismissState dismissState )
	{
		if( _currentMessage == null )
		{
			return;
		}

		// Dismissed leaves the emote unchanged.
		switch( dismissState )
		{
		case Message.DismissState.CancelClicked:
			SetEmote( _currentMessage._responseCancelEmote );
			break;
		case Message.DismissState.ConfirmClicked:
			SetEmote( _currentMessage._responseOkEmote );
			break;
		case Message.DismissState.Timeout:
			SetEmote( _currentMessage._timeoutEmote );
			break;
		}

		Message dismissedMessage = _currentMessage;
		_currentMessage = null;

        // With more messages waiting, the next one becomes current at once and skips the dismiss
        // animation. So when the callback below runs, that next message is already current.
        if (_queuedMessages.Count > 0)
        {
            _showingMessage = false;
            MaybeDequeueNextMessage();
        }
        else
        {
            _animator_Popup.SetTrigger(_animParam_DismissMessage);
        }

        dismissedMessage.OnDismiss(dismissState);
    }

    public void ShowTradeTutorialMessage()
	{
        // Shown at most once while _tradeTutorialMessageShown stays true; the null callback means
        // the dismiss does nothing but animate.
        if( _tradeTutorialMessageShown == true )
        {
            return;
        }

        _tradeTutorialMessageShown = true;
        QueueMessage("Trade in 3 of your old weapons for a new rarer one!!", Emote.Excited, "Cool!", Emote.Sleepy, true, null);
    }

    public void ShowBloodLustTutorial()
    {
        // Activates the GameObject so Update runs and can dequeue; there is no once-flag, so each
        // call queues another copy.
        gameObject.SetActive(true);

        QueueMessage("BloodLust Is a thing",
                     Emote.Astonished,
                     "That's cool...",
                     Emote.Grumpy,
                     false,
                     null);
    }

    private void LevelRunner_InGameEvent(object sender, PlayEventArgs e)
    {
        switch (e.Type)
        { 
		case PlayEventType.Kill:
			if ( IsMessageQueued() == false )
			{
				// Random.Range with int bounds excludes the upper bound, so any index in the list
				// can be picked; _killEmotes needs at least one entry.
				Emote emote = _killEmotes[ UnityEngine.Random.Range( 0, _killEmotes.Count ) ];
				SetEmote( emote );
			}
			break;
        }
    }
}
