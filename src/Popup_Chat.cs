/*
 * Runs the chat popup panel on top of the ChatManager singleton. It shows the current channel's
 * messages as pooled slot objects, switches between tabs and opens a small info popup for other
 * players, from which they can be friended, blacklisted, inspected or sent a private message. It
 * also sends text and sticker messages. In registers the ChatManager callbacks and refreshes the
 * blacklist when flagged. It then checks the chat ban, and only after that does StartUp reset the
 * list, select the World tab and call base.In. World sends are limited by a local cooldown and
 * replaced by a local-only notice when the player is banned.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using ElneRo;
using ENUM;
using Newtonsoft.Json;
using System;

public class Popup_Chat : GamePanel
{
	/// <summary>
	/// Template for chat slots: the pool spawns copies of it, and each copy is parented under the
	/// template's own parent so it joins the same layout.
	/// </summary>
	public GameObject chat_Obj;
	public GameObject close_Button;
	public GameObject send_Button;
	public GameObject sticker_Button;
	/// <summary>
	/// OnClick treats these buttons as stickers because their names contain "Sticker", and the
	/// GameObject name itself is sent as the message text.
	/// </summary>
	public GameObject[] send_sticker_Buttons;
	/// <summary>
	/// Each name must be "Tab_" plus a ChatManager.Channel member name, because LanguageCheck
	/// parses it with Enum.Parse, which throws on any other name.
	/// </summary>
	public GameObject[] tab_Buttons;
	public GameObject addFriend_Button;
	public GameObject blacklist_Button;
	public GameObject playerInfo_Button;
	public GameObject privateMessage_Button;
	public GameObject sticker_Window;
	public Transform loading_Transform;
	public ScrollRect scroll_Rect;
	public InputField chat_InputField;
	public InputField name_InputField;
	string m_PlayerName;
	string m_GuildName;
	string m_UID;
	string m_ServerID;
	/// <summary>
	/// Enum tab the panel considers selected; ChatManager.CurrentChannel instead holds the channel
	/// id string taken from ChannelDict.
	/// </summary>
	ChatManager.Channel m_CurrentChannel;
	bool m_HasInit;
	/// <summary>
	/// When true, PopulateMessage scrolls to the bottom after adding slots. OnPress clears it while
	/// the list is pressed, and Reset or a release at the bottom sets it again.
	/// </summary>
	bool m_CanResetScroll;
	/// <summary>
	/// Scale tween of the info popup; if it is still playing when another user is clicked, it is
	/// killed and the popup is reset first.
	/// </summary>
	Sequence m_PopupSequence;
	public RectTransform popupInfo_Rect;
	string m_CurrentUID;
	/// <summary>
	/// Message whose sender the info popup acts on; each OnInfo action reads it and clears it on
	/// success.
	/// </summary>
	ChatManager.Message m_CurrentMessage;
	/// <summary>
	/// Keyed by "name_timestamp" to skip messages that already have a slot; it must stay in step
	/// with m_ChatObjList.
	/// </summary>
	Dictionary<string, GameObject> m_ChatObjDict = new Dictionary<string, GameObject>();
	/// <summary>
	/// Slots in insertion order, so index 0 is always the oldest and is the one evicted when the
	/// cap is reached.
	/// </summary>
	List<GameObject> m_ChatObjList = new List<GameObject>();
	readonly string TAB = "Tab_";
	readonly string CHAT_ITEM_TAG = "CHAT_ITEM_TAG";
	readonly string SYSTEM_MESSAGE_TAG = "SYSTEM_MESSAGE_TAG";
	// World chat cd!
	readonly float CD = 5f;
	/// <summary>
	/// Timestamp of the last accepted world message; 0 means none has been sent yet, so the first
	/// send skips the cooldown check.
	/// </summary>
	long m_WorldTimestamp;

	void Start()
	{
		EventListener.Get(close_Button).onClick = OnClick;
		EventListener.Get(send_Button).onClick = OnClick;
		foreach (var item in send_sticker_Buttons)
		{
			EventListener.Get(item).onClick = OnClick;
		}
		EventListener.Get(sticker_Button).onClick = OnClick;
		EventListener.Get(scroll_Rect.gameObject).onPress = OnPress;
		EventListener.Get(addFriend_Button).onClick = OnInfo;
		EventListener.Get(blacklist_Button).onClick = OnInfo;
		EventListener.Get(playerInfo_Button).onClick = OnInfo;
		EventListener.Get(privateMessage_Button).onClick = OnInfo;
		foreach (var item in tab_Buttons)
		{
			EventListener.Get(item).onClick = OnTab;
		}
		// Spins the loading icon one full turn per second with linear easing, looping forever
		// (-1).
		loading_Transform.DORotate(new Vector3(0f, 0f, -360f), 1f, RotateMode.LocalAxisAdd).SetEase(Ease.Linear).SetLoops(-1);
		// Runs on end of edit, so the check fires when the field loses focus or is submitted, not
		// on every keystroke.
		name_InputField.onEndEdit.AddListener((a) =>
		{
			ValueCheck(name_InputField);
		});
		chat_InputField.onEndEdit.AddListener((a) =>
		{
			ValueCheck(chat_InputField);
		});
	}

	public override void In()
	{
		// Plain assignment replaces any handler set earlier, so only this panel receives these
		// ChatManager events.
		MonoBehaviourSingleton<ChatManager>.Instance.onMessage = PopulateMessage;
		MonoBehaviourSingleton<ChatManager>.Instance.onConnect = OnConnect;
		MonoBehaviourSingleton<ChatManager>.Instance.onGuildNotice = OnGuildNotice;
		MonoBehaviourSingleton<ChatManager>.Instance.onNotification = OnNotification;
		MonoBehaviourSingleton<ChatManager>.Instance.CheckNotification();
		LanguageCheck();
		if (MonoBehaviourSingleton<GameManager>.Instance.ShouldCheckBL)
		{
			// When the blacklist must be refreshed, CheckBan, and so StartUp, runs only after that
			// request succeeds.
			MonoBehaviourSingleton<GameAPI>.Instance.Player_Blacklist((s, i, o) => {
				if (s)
				{
					MonoBehaviourSingleton<GameManager>.Instance.SetShouldCheckBL(false);
					CheckBan();
				}
			}, true);
		}
		else
		{
			CheckBan();
		}
	}

	protected override void OnIn()
	{
		PopulateMessage();
	}

	void LanguageCheck()
	{
		Utility.GetComponent<Text>(addFriend_Button, "Btn_Text").text = Localization.GetString("015000100");
		Utility.GetComponent<Text>(blacklist_Button, "Btn_Text").text = Localization.GetString("015000101");
		Utility.GetComponent<Text>(playerInfo_Button, "Btn_Text").text = Localization.GetString("015000102");
		Utility.GetComponent<Text>(privateMessage_Button, "Btn_Text").text = Localization.GetString("015000103");
		Utility.GetComponent<Text>(send_Button, "Btn_Text").text = Localization.GetString("015000097");
		Utility.GetComponent<Text>(sticker_Button, "Btn_Text").text = Localization.GetString("015000098");
		Utility.GetComponent<Text>(chat_InputField.gameObject, "Placeholder").text = Localization.GetString("015000099");
		Utility.GetComponent<Text>(name_InputField.gameObject, "Title_Text").text = Localization.GetString("015000117");
		foreach (var item in tab_Buttons)
		{
			// Replace removes every "Tab_" in the name, e.g. "Tab_Guild" becomes "Guild", which
			// parses to Channel.Guild and gets title key "015000094". A channel with no case here
			// keeps an empty key.
			var itemName = item.name.Replace(TAB, string.Empty);
			string title = string.Empty;
			switch ((ChatManager.Channel)Enum.Parse(typeof(ChatManager.Channel), itemName))
			{
				case ChatManager.Channel.World:
					title = "015000093";
					break;
				case ChatManager.Channel.Guild:
					title = "015000094";
					break;
				case ChatManager.Channel.Private:
					title = "015000095";
					break;
				case ChatManager.Channel.System:
					title = "015000096";
					break;
			}
			Utility.GetComponent<Text>(item, "Text").text = Localization.GetString(title);
		}
	}

	/// <summary>
	/// A ban only shows a notice: StartUp still runs, and the ban is enforced later in OnClick by
	/// replacing world messages locally.
	/// </summary>
	void CheckBan()
	{
		MonoBehaviourSingleton<GameAPI>.Instance.Player_Chatroom_Ban((s, i, o) => {
			if (s)
			{
				if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Chatroom_Ban().is_ban)
				{
					MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("015000115"), MessageType.Confirm);
				}
				StartUp();
			}
		}, true);
	}

	/// <summary>
	/// Reset has to clear the old slots before SetTab fills the list again. The spinner stays
	/// visible while disconnected until OnConnect hides it.
	/// </summary>
	void StartUp()
	{
		Reset();
		SetTab(ChatManager.Channel.World);
		loading_Transform.gameObject.SetActive(!MonoBehaviourSingleton<ChatManager>.Instance.IsConnected);
		base.In();
	}

	protected override void OnOut()
	{
		MonoBehaviourSingleton<ChatManager>.Instance.SetChatBtnActive(true);
		Reset();
	}

	public void OnConnect()
	{
		if (loading_Transform.gameObject.activeSelf)
		{
			loading_Transform.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Switches both ChatManager's active channel and the panel UI to the given tab. If ChatManager
	/// is already on that channel's id, only m_CurrentChannel is synced, with no reset or
	/// repopulate.
	/// </summary>
	void SetTab(ChatManager.Channel channel)
	{
		if (MonoBehaviourSingleton<ChatManager>.Instance.CurrentChannel == MonoBehaviourSingleton<ChatManager>.Instance.ChannelDict[channel])
		{
			m_CurrentChannel = channel;
			return;
		}
		// Check already in guild or not.
		if (channel == ChatManager.Channel.Guild && MonoBehaviourSingleton<ChatManager>.Instance.ChannelDict[channel].Equals(MonoBehaviourSingleton<ChatManager>.Instance.ServerID))
		{
			return;
		}
		MonoBehaviourSingleton<ChatManager>.Instance.SetCurrentChannel(MonoBehaviourSingleton<ChatManager>.Instance.ChannelDict[channel]);
		MonoBehaviourSingleton<ChatManager>.Instance.SetNotification(channel, false);
		m_CurrentChannel = channel;
		Reset();
		SetButton(channel);
		// 0 is the bottom of the scroll view, where the newest messages are.
		scroll_Rect.verticalNormalizedPosition = 0f;
		PopulateMessage();
		name_InputField.gameObject.SetActive(channel == ChatManager.Channel.Private ? true : false);
		// The System channel is read-only: the input shows a fixed localized text, and ValueCheck
		// keeps putting it back.
		if (channel == ChatManager.Channel.System)
		{
			chat_InputField.text = Localization.GetString("015000110");
			Utility.GetComponent<Image>(send_Button, "Btn_Image").color = Color.grey;
		}
		else
		{
			chat_InputField.text = string.Empty;
			Utility.GetComponent<Image>(send_Button, "Btn_Image").color = Color.white;
		}
	}

	/// <summary>
	/// Gives the "on" sprite and text color to the tab whose name matches the channel, and "off" to
	/// all the others.
	/// </summary>
	void SetButton(ChatManager.Channel channel)
	{
		foreach (var item in tab_Buttons)
		{
			var image = Utility.GetComponent<Image>(item, "Tab_Image");
			var text = Utility.GetComponent<Text>(item, "Text");
			var spriteName = item.name == TAB + channel.ToString() ? CONST.TAB_H_ON_SPRITE_NAME : CONST.TAB_H_OFF_SPRITE_NAME;
			var color = item.name == TAB + channel.ToString() ? Utility.HexToColor(CONST.TAB_ON_TEXT_COLOR) : Utility.HexToColor(CONST.TAB_OFF_TEXT_COLOR);
			image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(spriteName);
			text.color = color;
		}
	}

	/// <summary>
	/// Despawns every slot and empties both collections, so the next PopulateMessage rebuilds the
	/// list from ChatManager's history.
	/// </summary>
	void Reset()
	{
		CloseInfo();
		m_CanResetScroll = true;
		foreach (var item in m_ChatObjList)
		{
			MonoBehaviourSingleton<PoolManager>.Instance.Despawn(CHAT_ITEM_TAG, item);
		}
		m_ChatObjDict.Clear();
		m_ChatObjList.Clear();
	}

	/// <summary>
	/// Called on end of edit. A non-empty name in the name field is sent to Player_Chatroom_Check
	/// with no callback.
	/// </summary>
	void ValueCheck(InputField target)
	{
		if (target == chat_InputField)
		{
			if (m_CurrentChannel == ChatManager.Channel.System)
			{
				chat_InputField.text = Localization.GetString("015000110");
			}
		}
		else if (target == name_InputField)
		{
			if (Utility.StringCheck(name_InputField.text))
			{
				MonoBehaviourSingleton<GameAPI>.Instance.Player_Chatroom_Check(name_InputField.text, null, true);
			}
		}
	}

	void RemoveGameObject(GameObject obj)
	{
		// Finds the key by linear search on the value; the break right after Remove stops the loop
		// before it continues over the changed dictionary, which would throw.
		foreach (var item in m_ChatObjDict.Keys)
		{
			if (m_ChatObjDict[item] == obj)
			{
				m_ChatObjDict.Remove(item);
				break;
			}
		}
		m_ChatObjList.Remove(obj);
	}

	/// <summary>
	/// Waits one frame so newly spawned slots exist in the layout, then forces a rebuild so the
	/// content height is current before snapping to the bottom.
	/// </summary>
	IEnumerator ResetScroll()
	{
		yield return null;
		LayoutRebuilder.ForceRebuildLayoutImmediate(scroll_Rect.GetComponent<RectTransform>());
		scroll_Rect.verticalNormalizedPosition = 0f;
	}

	/// <summary>
	/// Can be called over and over: it adds slots only for messages not yet keyed in m_ChatObjDict,
	/// so existing slots stay and only new ones are appended.
	/// </summary>
	void PopulateMessage()
	{
		if (!Utility.StringCheck(MonoBehaviourSingleton<ChatManager>.Instance.CurrentChannel))
		{
			return;
		}
		// Expects the channel id to contain '_' with the channel kind after it, since
		// channelArray[1] is read below.
		var channelArray = MonoBehaviourSingleton<ChatManager>.Instance.CurrentChannel.Split('_');
		MonoBehaviourSingleton<ChatManager>.Instance.CheckChatDict();
		foreach (var item in MonoBehaviourSingleton<ChatManager>.Instance.ChatDict[MonoBehaviourSingleton<ChatManager>.Instance.CurrentChannel])
		{
			// Outside the System channel, when system messages are turned off, only Message,
			// Sticker and Self types are shown.
			if (channelArray[1] != "System" && !MonoBehaviourSingleton<GameManager>.Instance.IsShowSystemMessage && item.type != ChatManager.PhotonMessageType.Message && item.type != ChatManager.PhotonMessageType.Sticker && item.type != ChatManager.PhotonMessageType.Self)
			{
				continue;
			}
			// Two messages with the same name and timestamp share a key, so only the first gets a
			// slot.
			var key = item.name + "_" + item.timestamp;
			if (!m_ChatObjDict.ContainsKey(key))
			{
				// Caps the list at MAX_CHAT: with a cap of 50, adding the 51st slot first despawns
				// m_ChatObjList[0] and drops it from both collections.
				if (m_ChatObjDict.Count >= ChatManager.MAX_CHAT)
				{
					var first = m_ChatObjList[0];
					MonoBehaviourSingleton<PoolManager>.Instance.Despawn(CHAT_ITEM_TAG, first);
					RemoveGameObject(first);
				}
				var obj = MonoBehaviourSingleton<PoolManager>.Instance.Spawn(CHAT_ITEM_TAG, chat_Obj);
				obj.name = item.timestamp.ToString();
				obj.transform.SetParent(chat_Obj.transform.parent);
				// Resets scale after reparenting, since parenting under a scaled transform can
				// change the local scale.
				obj.transform.localScale = Vector3.one;
				// The slot calls OnUser with its message and a screen position when tapped.
				obj.GetComponent<Chat_OneSlot>().SetInfo(item, OnUser);
				obj.SetActive(true);
				m_ChatObjDict.Add(key, obj);
				m_ChatObjList.Add(obj);
			}
		}
		if (m_CanResetScroll)
		{
			// Only allow reset m_CanResetScroll the bottom.
			StartCoroutine("ResetScroll");
		}
	}

	/// <summary>
	/// Opens the info popup for the tapped message's sender.
	/// </summary>
	void OnUser(ChatManager.Message message, Vector2 position)
	{
		if (message.uid.Equals(m_UID))
		{
			return;
		}
		m_CurrentMessage = message;
		if (m_PopupSequence != null && m_PopupSequence.IsPlaying())
		{
			m_PopupSequence.Kill();
			CloseInfo();
		}
		var obj = popupInfo_Rect.gameObject;
		var nameText = Utility.GetComponent<Text>(obj, "Name_Text");
		nameText.text = message.name;
		// Add friend is hidden for players already in the cached friend list, and blacklist for
		// those already in the cached blacklist.
		addFriend_Button.SetActive(!MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_List().friend_list_data.ContainsKey(message.uid));
		blacklist_Button.SetActive(!MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Blacklist().list.ContainsKey(message.uid));
		// Moves the popup to the tap position, then zeroes its local z so it stays on the canvas
		// plane.
		popupInfo_Rect.position = new Vector3(position.x, position.y, 0f);
		popupInfo_Rect.localPosition = new Vector3(popupInfo_Rect.localPosition.x, popupInfo_Rect.localPosition.y, 0f);
		m_PopupSequence = DOTween.Sequence();
		// Grows the popup from the zero scale set by CloseInfo to full size over 0.25 s with an
		// OutBack overshoot.
		m_PopupSequence.Append(popupInfo_Rect.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutBack));
	}

	void CloseInfo()
	{
		popupInfo_Rect.localScale = Vector3.zero;
		sticker_Window.SetActive(false);
	}

	/// <summary>
	/// Shows or hides the red dot on the tab whose name is "Tab_" plus the channel name; null
	/// arrays and entries are skipped.
	/// </summary>
	void OnNotification(ChatManager.Channel channel, bool isOn)
	{
		if (tab_Buttons != null)
		{
			foreach (var item in tab_Buttons)
			{
				if (item != null && item.name.Equals((TAB + channel).ToString()))
				{
					Utility.GetGameObject(item, "RedPoint_Image").SetActive(isOn);
				}
			}
		}
	}

	/// <summary>
	/// Runs when ChatManager reports a guild notice. If the guild name is empty, the Guild tab is
	/// left for World, or the tabs are re-highlighted, and a message is shown.
	/// </summary>
	void OnGuildNotice()
	{
		if (!Utility.StringCheck(MonoBehaviourSingleton<ChatManager>.Instance.GuildName))
		{
			if (m_CurrentChannel == ChatManager.Channel.Guild)
			{
				SetTab(ChatManager.Channel.World);
			}
			else
			{
				SetButton(m_CurrentChannel);
			}
			MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("015000119"), MessageType.Confirm);
		}
	}

	/// <summary>
	/// Tab clicks do nothing while disconnected. A player with no guild gets a toast instead of the
	/// Guild tab.
	/// </summary>
	void OnTab(GameObject obj)
	{
		if (!MonoBehaviourSingleton<ChatManager>.Instance.IsConnected)
		{
			return;
		}
		if ((TAB + MonoBehaviourSingleton<ChatManager>.Instance.CurrentChannel).Equals(obj.name))
		{
			return;
		}
		if (obj.name == TAB + ChatManager.Channel.Guild.ToString() && MonoBehaviourSingleton<ChatManager>.Instance.ChannelDict[ChatManager.Channel.Guild].Equals(MonoBehaviourSingleton<ChatManager>.Instance.ServerID))
		{
			MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("005000092"), 1f);
			return;
		}
		// Maps the clicked button's name back to its enum member and switches to that tab.
		foreach (ChatManager.Channel item in Enum.GetValues(typeof(ChatManager.Channel)))
		{
			if ((TAB + item.ToString()).Equals(obj.name))
			{
				SetTab(item);
			}
		}
	}

	/// <summary>
	/// Any press on the list closes the popup and sticker window. Pressing stops auto-scroll so new
	/// messages don't move the view; releasing at the bottom (position 0 or less) turns it back on.
	/// </summary>
	public void OnPress(GameObject obj, bool isPressed)
	{
		if (obj == scroll_Rect.gameObject)
		{
			CloseInfo();
			if (isPressed)
			{
				m_CanResetScroll = false;
			}
			else if (!isPressed && scroll_Rect.verticalNormalizedPosition <= 0f)
			{
				m_CanResetScroll = true;
			}
		}
	}

	void OnInfo(GameObject obj)
	{
		if (!MonoBehaviourSingleton<ChatManager>.Instance.IsConnected)
		{
			return;
		}
		// Plays the click sound and closes the popup before acting. m_CurrentMessage stays set
		// until a request succeeds.
		MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Common);
		CloseInfo();
		if (obj == addFriend_Button)
		{
			if (m_CurrentMessage != null && Utility.StringCheck(m_CurrentMessage.uid))
			{
				MonoBehaviourSingleton<GameAPI>.Instance.Friend_Apply(m_CurrentMessage.uid, (s, i, o) => {
					if (s)
					{
						m_CurrentMessage = null;
						MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("015000107"), MessageType.Confirm);
					}
				}, true);
			}
		}
		else if (obj == blacklist_Button)
		{
			if (m_CurrentMessage != null && Utility.StringCheck(m_CurrentMessage.uid))
			{
				MonoBehaviourSingleton<GameAPI>.Instance.Player_Blacklist_Add(m_CurrentMessage.uid, (s, i, o) => {
					if (s)
					{
						MonoBehaviourSingleton<GameManager>.Instance.SetShouldCheckBL(true);
						// Adds the uid to the cached blacklist so the blacklist button is hidden
						// next time without a fetch. The flag set above makes the next In fetch
						// the full list again.
						MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Blacklist().list.Add(m_CurrentMessage.uid, null);
						m_CurrentMessage = null;
						MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("015000106"), MessageType.Confirm);
					}
				}, true);
			}
		}
		else if (obj == playerInfo_Button)
		{
			if (m_CurrentMessage != null && Utility.StringCheck(m_CurrentMessage.uid))
			{
				MonoBehaviourSingleton<GameAPI>.Instance.Player_User_Info(m_CurrentMessage.uid, (s, i, o) => {
					if (s)
					{
						MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(PopPanelType.LeaderboardPlayerInfo, 1, m_CurrentMessage.uid);
						MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(PopPanelType.LeaderboardPlayerInfo);
						m_CurrentMessage = null;
					}
				}, true);
			}
		}
		else if (obj == privateMessage_Button)
		{
			if (m_CurrentMessage != null && Utility.StringCheck(m_CurrentMessage.name))
			{
				// The name is set before SetTab, which clears only the chat field, so the target
				// name stays filled in on the Private tab.
				name_InputField.text = m_CurrentMessage.name;
			}
			if (m_CurrentChannel != ChatManager.Channel.Private)
			{
				SetTab(ChatManager.Channel.Private);
			}
		}
	}

	void OnClick(GameObject obj)
	{
		// Sticker buttons are recognised only by "Sticker" in their name. Close and the sticker
		// toggle work even while disconnected; sending needs a connection.
		var isSticker = obj.name.Contains("Sticker");
		var effectName = obj == close_Button ? CONST.SE_Close : CONST.SE_Common;
		MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(effectName);
		if (obj == close_Button)
		{
			CloseInfo();
			MonoBehaviourSingleton<ChatManager>.Instance.CloseChatWindow();
		}
		else if (obj == sticker_Button)
		{
			sticker_Window.SetActive(!sticker_Window.activeSelf);
		}
		else
		{
			if (MonoBehaviourSingleton<ChatManager>.Instance.IsConnected)
			{
				if (obj == send_Button || isSticker)
				{
					// This branch handles World and Guild and always returns; Private is handled
					// by the block below, and System sends nothing.
					if (m_CurrentChannel != ChatManager.Channel.System && m_CurrentChannel != ChatManager.Channel.Private)
					{
						if (!Utility.StringCheck(chat_InputField.text) && !isSticker)
						{
							MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("005000091"), 1f);
							return;
						}
						if (Utility.StringCheck(chat_InputField.text) || isSticker)
						{
							if (m_CurrentChannel != ChatManager.Channel.System && MonoBehaviourSingleton<ChatManager>.Instance.IsConnected)
							{
								var messageResponse = new ChatManager.PhotonMessageResponseV3();
								var message = isSticker ? obj.name : chat_InputField.text;
								messageResponse.message = message;
								messageResponse.sender_name = MonoBehaviourSingleton<DataManager>.Instance.GetNickName(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.nickname);
								messageResponse.sender_id = MonoBehaviourSingleton<ChatManager>.Instance.UID;
								messageResponse.sent_at = (int)Utility.GetUtcTimestamp();
								// message_type 2 : sticker
								int messageType = isSticker ? 2 : 1;
								messageResponse.message_type = messageType;
								bool used = true;
								// Special case : World chat!
								if (m_CurrentChannel == ChatManager.Channel.World)
								{
									if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Chatroom_Ban().is_ban)
									{
										messageResponse.message = Localization.GetString("015000114");
										used = false;
									}
									else
									{
										if (m_WorldTimestamp > 0)
										{
											TimeSpan span = DateTime.Now.Subtract(Utility.ReturnTimestamp(m_WorldTimestamp));
											if (span.TotalSeconds <= CD)
											{
												messageResponse.message = Localization.GetString("015000104", (CD - span.TotalSeconds).ToString("N2"));
												used = false;
											}
											else
											{
												m_WorldTimestamp = Utility.GetUtcTimestamp();
											}
										}
										else
										{
											m_WorldTimestamp = Utility.GetUtcTimestamp();
										}
									}
								}
								if (used)
								{
									string messageJson = JsonConvert.SerializeObject(messageResponse);
									MonoBehaviourSingleton<ChatManager>.Instance.PublishMessage(messageJson);
								}
								else
								{
									// A rejected world send becomes a local-only Self message with
									// an empty name, stored in the World channel history and shown
									// right away.
									var chatMessage = new ChatManager.Message(string.Empty, MonoBehaviourSingleton<ChatManager>.Instance.UID, Utility.LoadString(messageResponse.message, string.Empty), Utility.GetUtcTimestamp(), ChatManager.PhotonMessageType.Self);
									MonoBehaviourSingleton<ChatManager>.Instance.SetChatDict(MonoBehaviourSingleton<ChatManager>.Instance.UID, MonoBehaviourSingleton<ChatManager>.Instance.ChannelDict[ChatManager.Channel.World], chatMessage);
									PopulateMessage();
								}
								// The input is cleared whether the message was published or
								// replaced.
								chat_InputField.text = string.Empty;
							}
						}
						return;
					}
				}
			}
			// Private branch: it needs a target name, then sends to the monitor and to the target
			// as a private message.
			if (MonoBehaviourSingleton<ChatManager>.Instance.IsConnected)
			{
				if (obj == send_Button || isSticker)
				{
					if (m_CurrentChannel == ChatManager.Channel.Private)
					{
						if (!Utility.StringCheck(name_InputField.text))
						{
							MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("015000112"), MessageType.Confirm);
							return;
						}
						if (Utility.StringCheck(chat_InputField.text) || isSticker)
						{
							if (!Utility.StringCheck(chat_InputField.text) && !isSticker)
							{
								MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("005000091"), 1f);
								return;
							}
							if (m_CurrentChannel != ChatManager.Channel.System && MonoBehaviourSingleton<ChatManager>.Instance.IsConnected)
							{
								var messageResponse = new ChatManager.PhotonMessageResponseV3();
								var message = isSticker ? obj.name : chat_InputField.text;
								messageResponse.message = message;
								messageResponse.sender_name = MonoBehaviourSingleton<DataManager>.Instance.GetNickName(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.nickname);
								messageResponse.sender_id = MonoBehaviourSingleton<ChatManager>.Instance.UID;
								messageResponse.sent_at = (int)Utility.GetUtcTimestamp();
								messageResponse.target_id = name_InputField.text;
								// message_type 2 : sticker
								int messageType = isSticker ? 2 : 1;
								messageResponse.message_type = messageType;
								string messageJson = JsonConvert.SerializeObject(messageResponse);
								MonoBehaviourSingleton<ChatManager>.Instance.SendMessageToMonitor(messageResponse, name_InputField.text);
								MonoBehaviourSingleton<ChatManager>.Instance.SendPrivateMessage(name_InputField.text, messageJson);
								var toString = Localization.GetString("015000113") + " ";
								// Private messages are not echoed back here, so a local copy named
								// "to" + target is stored under ServerID + PlayerName and rendered
								// for the sender.
								var remoteMessage = new ChatManager.Message(toString + name_InputField.text, MonoBehaviourSingleton<ChatManager>.Instance.UID, message, Utility.GetUtcTimestamp(), (ChatManager.PhotonMessageType)messageType);
								MonoBehaviourSingleton<ChatManager>.Instance.SetChatDict(MonoBehaviourSingleton<ChatManager>.Instance.UID, MonoBehaviourSingleton<ChatManager>.Instance.ServerID + MonoBehaviourSingleton<ChatManager>.Instance.PlayerName, remoteMessage);
								PopulateMessage();
								chat_InputField.text = string.Empty;
							}
						}
					}
				}
			}
		}
	}
}
