/*
 * Runs the chat window. A toggle button opens and closes it, and an alert appears when a message
 * arrives while it is closed. Messages are formatted with NGUI colour markup before they are
 * published. Outgoing text is shown locally first and then sent to other players through
 * RemoteController, while incoming text goes through OnReceivedChat. Game-state events change the
 * chat camera's depth, and Escape from key navigation closes an open window.
 */
using Assets.Scripts.BoardDisplay.BoardPlace;
using UnityEngine;
using System;
using System.Collections.Generic;

public class ChatController : MonoBehaviour 
{
    public static ChatController Get
    {
        get { return instance; }
    }
	private static ChatController instance;
	
	public UIChat chat;
	public UIToggle chatButton;
    public UITweenable chatAlert;
    public UICamera chatCamera;

    public Color chatColorMy = Color.green;
    public Color chatColorDefault = Color.white;

	private UIAnimatedToogle chatWindow;
	private float cameraDepth;
	
	private void Awake()
	{
		if (instance == null)
		{
			instance = this;
            // The camera's starting depth is cached so that onOutGame can restore it after
            // onInGame drops it to zero.
            cameraDepth = chatCamera.camera.depth;
			if (chatWindow == null)
			{			
				chatWindow = chat.GetComponent<UIAnimatedToogle>();
			}
			// With its default argument, Reset leaves the chat cleared and hidden and this
			// GameObject inactive until Reset(true) is called.
			this.Reset();
		}
		else
		{
			Debug.LogWarning(String.Format("Duplicated singleton: {0} on: {1}", instance, this));
			Destroy(this.gameObject);
		}
	}
	
	private void OnEnable()
	{
        // Every handler added here is removed in OnDisable. The two lists must stay matched, or
        // handlers would be added twice after the object is re-enabled.
        EventDelegate.Add(chatButton.onChange, OnChatToogle);
		GameStateController.Get.onStartGame += onInGame;
		GameStateController.Get.onEndGame += onOutGame;
        GameStateController.Get.onMenu += onOutGame;
		this.chat.sendChatMessage += OnSendChat;
        KeyNavigationController.OnChatNavigationEvent += OnNavigationEvent;
	}
	
	private void OnDisable()
	{
        EventDelegate.Remove(chatButton.onChange, OnChatToogle);
		GameStateController.Get.onStartGame -= onInGame;
		GameStateController.Get.onEndGame -= onOutGame;
		GameStateController.Get.onMenu -= onOutGame;
		this.chat.sendChatMessage -= OnSendChat;
        KeyNavigationController.OnChatNavigationEvent -= OnNavigationEvent;
	}

	void onInGame ()
	{
		// The depth is changed while the UICamera component is disabled, and the component is
		// re-enabled afterwards.
		chatCamera.enabled = false;
		chatCamera.camera.depth = 0;
		chatCamera.enabled = true;
	}

	void onOutGame ()
	{
		chatCamera.enabled = false;
		chatCamera.camera.depth = cameraDepth;
		chatCamera.enabled = true;
	}

    void OnChatToogle()
    {
		if (UIToggle.current.value)
		{
			this.chatWindow.expand(false);
			this.chatAlert.colapse();
		}
		else
		{
			this.chatWindow.colapse(false);
		}

		// While the chat is open, the button's tween target shrinks to zero over 0.15 seconds. It
		// grows back to full size when the chat closes.
		TweenScale.Begin(this.chatButton.GetComponent<UIButton>().tweenTarget, 0.15f, !UIToggle.current.value ? Vector3.one : Vector3.zero);
	}

	public void OnSendChat(string message)
	{
        this.BroadcastChatMessage(OnlineGameController.Get.playerName(), message);
	}
	
	public void BroadcastChatMessage(string sender, string message, params object[] args)
	{
        // The sender sees their own message at once, through the same path that remote messages
        // take, before it is broadcast.
        this.OnReceivedChat(sender, message, args);
        RemoteController.Get.BroadcastMessage(new ChatRemoteMessage(sender, message, args), true);
	}

    public void OnReceivedChat(string sender, string message, params object[] args)
    {
        Color characterColor = chatColorDefault;
        Color messageColor = chatColorDefault;
        // The sender's name takes their character's colour when the remote name maps to a
        // character. The message text uses chatColorMy only for the local player's own messages.
        Character character = GameStateController.Get.GetCharacterByRemoteName(sender);
        if (character != null)
        {
            characterColor = character.color;
        }
        if (OnlineGameController.Get.playerName() == sender)
        {
            messageColor = chatColorMy;
        }
        // The published line has the form "[colour]name:[-][colour] text[-]". The message is
        // localized first and then used as a format string for args, so a localized text with {0}
        // placeholders gets its values filled in.
        Get.chat.Publish(string.Format("[{0}]{1}:[-][{2}] {3}[-]", NGUIText.EncodeColor(characterColor), sender, NGUIText.EncodeColor(messageColor), string.Format(DynamicLocalization.Localize(message), args)));
        // The alert appears only while the chat toggle is off, meaning the window is closed.
        if (!chatButton.value)
        {
            chatAlert.expand(false);
        }
    }

	public void Reset(bool show = false)
	{
		this.chat.Clear();

        if (chatWindow != null)
        {
			NGUITools.SetActive(chatWindow.gameObject, false);
        }

        if (chatAlert != null)
        {
			NGUITools.SetActive(chatAlert.gameObject, false);
        }

        if (chatButton != null)
        {
            // Restores the button's full size, because OnChatToogle leaves it at zero while the
            // chat is open.
            chatButton.GetComponent<UIButton>().tweenTarget.transform.localScale = Vector3.one;
            chatButton.value = false;
        }

		NGUITools.SetActive(this.gameObject, show);
	}
    
    private bool OnNavigationEvent(KeyCode keyCode)
    {
        // Returns true when Escape closed an open chat, so the caller can treat the key as
        // handled. Any other case returns false.
        if (keyCode == KeyCode.Escape && chatButton != null && chatButton.value)
        {
            this.chatButton.value = false;
            return true;
        }
        return false;
    }
}
