/*
 * Keeps chat state locally in a scene singleton: message lists per channel key capped at MAX_CHAT,
 * a notification flag per channel, and channel keys built from the logged-in player's server,
 * guild and nickname. Connect runs from OnAwake and then from every Update until login and player
 * data exist; it fills the keys and raises onConnect, and it can succeed only once because nothing
 * here clears m_IsConnected. Messages are published through OnGetMessage, which parses the JSON,
 * stores the message through SetChatDict (which filters blacklisted senders and trims the oldest),
 * flags other channels and raises onMessage. The update methods re-key channels when the guild or
 * nickname changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ElneRo;
using Newtonsoft.Json;

/// <summary>
/// 聊天室的管理: 開啟聊天視窗的按鈕 (聊天視窗開啟、劇情輸入名稱、重新遊戲時隱藏)
/// 頻道與訊息由本管理保存: 發佈到頻道的訊息加入該頻道的列表並通知 onMessage (聊天伺服器不在此處提供)
/// </summary>
public class ChatManager : MonoBehaviourSingleton<ChatManager>
{
    // 聊天視窗的分頁
    public enum Channel
    {
        /// <summary>
        /// Connect appends Channel.World and Channel.System to the server prefix, and their
        /// ToString gives the text World and System in those keys.
        /// </summary>
        World,
        Guild,
        Private,
        System,
    }

    // 訊息種類 (message_type 1: 文字, 2: 貼圖), Invite 以後為系統訊息
    public enum PhotonMessageType
    {
        /// <summary>
        /// message_type integers from the JSON are cast to this enum without a check; a number
        /// outside 1 to 4 still casts and simply has no name.
        /// </summary>
        Message = 1,
        Sticker = 2,
        Self = 3,
        Invite = 4,
    }

    /// <summary>
    /// 聊天視窗顯示的一則訊息
    /// </summary>
    public class Message
    {
        public string name;
        public string uid;
        public string message;
        public long timestamp;
        public PhotonMessageType type;

        public Message(string name, string uid, string message, long timestamp, PhotonMessageType type)
        {
            this.name = name;
            this.uid = uid;
            this.message = message;
            this.timestamp = timestamp;
            this.type = type;
        }
    }

    /// <summary>
    /// 發佈到頻道的訊息內容 (JSON)
    /// </summary>
    public class PhotonMessageResponseV3
    {
        public string message;
        public string sender_name;
        public string sender_id;
        public int sent_at;
        public int message_type;
        public string target_id;
    }

    /// <summary>
    /// Receives the channel and its new red-point state; SetNotification and CheckNotification are
    /// the callers in this class.
    /// </summary>
    public delegate void OnNotification(Channel channel, bool isOn);

    // 每個頻道保留的訊息數
    public const int MAX_CHAT = 50;
    /// <summary>
    /// SendMessageToMonitor stores copies under the server prefix plus this text. That key is not
    /// in m_ChannelDict, so these copies never raise a red point.
    /// </summary>
    private const string MONITOR = "Monitor";

    // 開啟聊天視窗的按鈕
    [SerializeField] private GameObject chat_btn;

    /// <summary>
    /// These are plain delegate fields, not events, so any caller can overwrite or clear them with
    /// =. Each is invoked with ?., so an unset one is skipped.
    /// </summary>
    public Action onMessage;
    public Action onConnect;
    public Action onGuildNotice;
    public OnNotification onNotification;

    private bool m_IsConnected;
    private string m_UID = string.Empty;
    private string m_ServerID = string.Empty;
    private string m_PlayerName = string.Empty;
    private string m_GuildName = string.Empty;
    /// <summary>
    /// Holds a full key such as 3_World, not a Channel value. PublishMessage sends to it, and
    /// OnGetMessage uses it to decide which messages raise a red point.
    /// </summary>
    private string m_CurrentChannel = string.Empty;
    private Dictionary<Channel, string> m_ChannelDict = new Dictionary<Channel, string>();
    private Dictionary<Channel, bool> m_NotificationDict = new Dictionary<Channel, bool>();
    /// <summary>
    /// Keyed by channel key string rather than Channel, so keys outside m_ChannelDict, such as the
    /// monitor key or a pre-rename private key, keep their own lists.
    /// </summary>
    private Dictionary<string, List<Message>> m_ChatDict = new Dictionary<string, List<Message>>();

    public bool IsConnected { get { return m_IsConnected; } }
    public string UID { get { return m_UID; } }
    public string ServerID { get { return m_ServerID; } }
    public string PlayerName { get { return m_PlayerName; } }
    public string GuildName { get { return m_GuildName; } }
    public string CurrentChannel { get { return m_CurrentChannel; } }
    /// <summary>
    /// Both dictionary properties return the live objects, not copies, so callers can change the
    /// stored keys and lists.
    /// </summary>
    public Dictionary<Channel, string> ChannelDict { get { return m_ChannelDict; } }
    public Dictionary<string, List<Message>> ChatDict { get { return m_ChatDict; } }

    /// <summary>
    /// Seeds all four channels first, so UpdatePlayerName's read of the Private key and the loop in
    /// CheckNotification find every channel even before Connect succeeds.
    /// </summary>
    protected override void OnAwake()
    {
        foreach (Channel item in Enum.GetValues(typeof(Channel)))
        {
            m_ChannelDict[item] = string.Empty;
            m_NotificationDict[item] = false;
        }
        Connect();
    }

    void Start()
    {
        if (chat_btn != null)
        {
            // Assigning with = replaces any click handler already set on this listener.
            EventListener.Get(chat_btn).onClick = OnClick;
        }
    }

    void Update()
    {
        if (!m_IsConnected)
        {
            Connect();
        }
    }

    /// <summary>
    /// 登入後以玩家資料加入各頻道
    /// </summary>
    void Connect()
    {
        APIClass.Login login = MonoBehaviourSingleton<GameAPI>.Instance.GetLogin();
        APIClass.Player_Me me = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me();
        // Leaves m_IsConnected false when login or player data is missing, so the next Update
        // tries again.
        if (login == null || me == null || me.user_data == null)
        {
            return;
        }
        m_UID = login.uid;
        // The trailing underscore separates server and name. merged_server_id 3 gives the prefix
        // 3_, so the world key is 3_World and a player named Hero gets 3_Hero.
        m_ServerID = login.merged_server_id + "_";
        m_PlayerName = MonoBehaviourSingleton<DataManager>.Instance.GetPlayerNickname();
        m_GuildName = Utility.LoadString(me.user_data.guild_name, string.Empty);
        m_ChannelDict[Channel.World] = m_ServerID + Channel.World;
        // With an empty guild name the Guild key is only the prefix, such as 3_. Keys are plain
        // concatenations, so a guild or nickname spelled World or System yields that channel's
        // key, and OnGetMessage then flags both channels.
        m_ChannelDict[Channel.Guild] = m_ServerID + m_GuildName;
        m_ChannelDict[Channel.Private] = m_ServerID + m_PlayerName;
        m_ChannelDict[Channel.System] = m_ServerID + Channel.System;
        m_IsConnected = true;
        onConnect?.Invoke();
    }

    void OnClick(GameObject obj)
    {
        if (obj == chat_btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Common);
            // The button is hidden before the popup opens; CloseChatWindow closes the popup but
            // does not show the button again.
            SetChatBtnActive(false);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.Chat);
        }
    }

    /// <summary>
    /// 顯示或隱藏聊天按鈕
    /// </summary>
    public void SetChatBtnActive(bool isActive)
    {
        if (chat_btn != null)
        {
            chat_btn.SetActive(isActive);
        }
    }

    /// <summary>
    /// 截圖時隱藏聊天按鈕
    /// </summary>
    public void HideButton(bool isHide)
    {
        // Inverts its argument: HideButton(true) calls SetChatBtnActive(false).
        SetChatBtnActive(!isHide);
    }

    public void CloseChatWindow()
    {
        MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.Chat);
    }

    public void SetCurrentChannel(string channel)
    {
        m_CurrentChannel = channel;
    }

    /// <summary>
    /// 確認目前頻道與各頻道都有訊息列表
    /// </summary>
    public void CheckChatDict()
    {
        // Adds an empty list for every channel key and for the current channel, so callers can
        // index ChatDict without a KeyNotFoundException. Existing lists are left alone. Keys that
        // are still equal before Connect share one entry, and the ContainsKey check stops a
        // duplicate Add from throwing.
        foreach (var item in m_ChannelDict.Values)
        {
            if (!m_ChatDict.ContainsKey(item))
            {
                m_ChatDict.Add(item, new List<Message>());
            }
        }
        if (!m_ChatDict.ContainsKey(m_CurrentChannel))
        {
            m_ChatDict.Add(m_CurrentChannel, new List<Message>());
        }
    }

    /// <summary>
    /// 將訊息加入頻道的列表 (黑名單玩家的訊息不加入)
    /// </summary>
    public void SetChatDict(string uid, string channel, Message message)
    {
        var blacklist = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Blacklist();
        // The player's own messages skip the blacklist check. Any other sender whose uid is a key
        // of the blacklist is dropped before a list is even created.
        if (uid != m_UID && blacklist != null && blacklist.list != null && blacklist.list.ContainsKey(uid))
        {
            return;
        }
        if (!m_ChatDict.ContainsKey(channel))
        {
            m_ChatDict.Add(channel, new List<Message>());
        }
        m_ChatDict[channel].Add(message);
        // Adds first and then trims one from the front, so after each call a channel holds at most
        // MAX_CHAT messages in arrival order; the 51st message removes the oldest and leaves 50.
        if (m_ChatDict[channel].Count > MAX_CHAT)
        {
            m_ChatDict[channel].RemoveAt(0);
        }
    }

    public void SetNotification(Channel channel, bool isOn)
    {
        // Stores the flag so CheckNotification can replay it later.
        m_NotificationDict[channel] = isOn;
        onNotification?.Invoke(channel, isOn);
    }

    public void CheckNotification()
    {
        // Replays every stored flag, so a view that subscribes late can catch up on all four
        // channels at once.
        foreach (var item in m_NotificationDict)
        {
            onNotification?.Invoke(item.Key, item.Value);
        }
    }

    /// <summary>
    /// 發佈訊息到目前頻道
    /// </summary>
    public void PublishMessage(string messageJson)
    {
        // Nothing is published before Connect succeeds or while no current channel is set; the
        // message is delivered locally through OnGetMessage.
        if (m_IsConnected && Utility.StringCheck(m_CurrentChannel))
        {
            OnGetMessage(m_CurrentChannel, messageJson);
        }
    }

    /// <summary>
    /// 私訊: 對方的私人頻道收到訊息
    /// </summary>
    public void SendPrivateMessage(string target, string messageJson)
    {
        // Delivers only when the target is this player's own nickname, putting the message into
        // the local Private channel; any other target is ignored without feedback.
        if (m_IsConnected && target == m_PlayerName)
        {
            OnGetMessage(m_ServerID + target, messageJson);
        }
    }

    /// <summary>
    /// 私訊的副本留在監看頻道
    /// </summary>
    public void SendMessageToMonitor(PhotonMessageResponseV3 messageResponse, string target)
    {
        // The display name becomes sender > target, as in Hero > Mage. Routing through SetChatDict
        // applies the same blacklist filter and MAX_CHAT cap, but onMessage is not raised.
        var message = new Message(messageResponse.sender_name + " > " + target, messageResponse.sender_id, messageResponse.message, messageResponse.sent_at, (PhotonMessageType)messageResponse.message_type);
        SetChatDict(messageResponse.sender_id, m_ServerID + MONITOR, message);
    }

    /// <summary>
    /// 頻道收到訊息: 加入列表, 非目前頻道時亮紅點
    /// </summary>
    void OnGetMessage(string channel, string messageJson)
    {
        var response = JsonConvert.DeserializeObject<PhotonMessageResponseV3>(messageJson);
        // sent_at widens from int to the long timestamp without loss, and message_type is cast
        // unchecked.
        var message = new Message(response.sender_name, response.sender_id, response.message, response.sent_at, (PhotonMessageType)response.message_type);
        SetChatDict(response.sender_id, channel, message);
        // A message for the channel on screen raises no red point. Otherwise every Channel whose
        // key equals this one is flagged, which is none for keys outside m_ChannelDict.
        if (channel != m_CurrentChannel)
        {
            foreach (var item in m_ChannelDict)
            {
                if (item.Value == channel)
                {
                    SetNotification(item.Key, true);
                }
            }
        }
        // Raised even when SetChatDict dropped a blacklisted sender, so listeners should redraw
        // from ChatDict rather than assume a new entry exists.
        onMessage?.Invoke();
    }

    /// <summary>
    /// 加入或離開公會時更換公會頻道
    /// </summary>
    public void UpdateGuildChannel(string guildName)
    {
        // Only the key in m_ChannelDict moves; messages under the old guild key stay in ChatDict.
        // UpdatePlayerName, by contrast, carries the history over.
        m_GuildName = Utility.LoadString(guildName, string.Empty);
        m_ChannelDict[Channel.Guild] = m_ServerID + m_GuildName;
        onGuildNotice?.Invoke();
    }

    /// <summary>
    /// 改名後更換私人頻道
    /// </summary>
    public void UpdatePlayerName()
    {
        // Captured before the nickname is reread, because the next lines overwrite the Private
        // key.
        var oldChannel = m_ChannelDict[Channel.Private];
        m_PlayerName = MonoBehaviourSingleton<DataManager>.Instance.GetPlayerNickname();
        m_ChannelDict[Channel.Private] = m_ServerID + m_PlayerName;
        // The history moves only if the new key has no list yet; otherwise both lists remain.
        // Renaming Hero to Mage on server 3 moves the list from 3_Hero to 3_Mage.
        if (m_ChatDict.ContainsKey(oldChannel) && !m_ChatDict.ContainsKey(m_ChannelDict[Channel.Private]))
        {
            m_ChatDict.Add(m_ChannelDict[Channel.Private], m_ChatDict[oldChannel]);
            m_ChatDict.Remove(oldChannel);
        }
        // Keeps an open window on the private channel after the rename instead of on the old key.
        if (m_CurrentChannel == oldChannel)
        {
            m_CurrentChannel = m_ChannelDict[Channel.Private];
        }
    }
}
