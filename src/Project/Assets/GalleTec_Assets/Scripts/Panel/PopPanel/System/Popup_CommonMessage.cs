/*
 * Modal message popup with a title, a message and one to three buttons. A caller passes the title,
 * the message and optionally a MessageType or an action array through SetInfo. SetInfo hides the
 * texts, narrows the title bar and has SetType build the button actions. SetType hands those
 * actions to SetButtonInfo, which decides which buttons show and sets their sprites, positions and
 * handlers. OnIn animates the title bar and texts in and sets m_CanClick only afterwards.
 * OnClicked checks that flag, plays the click sound and calls ExecuteAction, which closes the
 * popup and then runs the action of the clicked button.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using UnityEngine.Events;
using DG.Tweening;
using ElneRo;

/// <summary>
/// 通用訊息視窗
/// CreateDate  2018/12/5  ~ 
/// </summary>
public class Popup_CommonMessage : GamePanel
{
    #region Field

    public Text title_Text;                     // 訊息標題
    public TextPic message_Text;                // 訊息內容
    /// <summary>
    /// Width is set to 150 in SetInfo and tweened to 745 in OnIn; the height stays 129.
    /// </summary>
    public RectTransform title_Rect;            // 標題大小
    public Image title_Image;                   // 標題圖片 (小綠書無標題 - 用圖片表現)

    public GameObject left_Button;             // 左按鈕
    public GameObject middle_Button;           // 中按鈕
    public GameObject right_Button;            // 右按鈕

    /// <summary>
    /// Horizontal offsets of the side buttons from the centre: ±215 when two buttons show and ±300
    /// when three show; see SetButtonPos.
    /// </summary>
    private const float TWO_BUTTONS = 215f;
    private const float THREE_BUTTONS = 300f;

    private const string SHORT = "1";           // 標題字元數較少
    private const string AVERAGE = "2";         // 標題字元數正常(7~10左右)

    #endregion

    #region Property

    // 訊息按鈕長度
    private int m_Length;          

    // 按鈕可否被點擊
    private bool m_CanClick;       
      
    // 左右與中間按鈕的事件
    private UnityAction m_LeftAction;      
    /// <summary>
    /// Filled by SetButtonInfo. A null action still closes the popup on click, because
    /// ExecuteAction requests the close before it checks for null.
    /// </summary>
    private UnityAction m_MiddleAction;    
    private UnityAction m_RightAction;     

    #endregion

    #region Unity Function
    /// <summary>
    /// All three buttons share OnClicked, which tells them apart by comparing the clicked
    /// GameObject with the button fields.
    /// </summary>
    private void Start()
    {
        // 初始化按鈕的事件
        EventListener.Get(left_Button).onClick = OnClicked;
        EventListener.Get(middle_Button).onClick = OnClicked;
        EventListener.Get(right_Button).onClick = OnClicked;
    }
    #endregion

    #region Public Function

    /// <summary>
    /// 設定訊息視窗
    /// </summary>
    public override void SetInfo(params object[] data)
    {
        // With fewer than two entries, the texts, buttons and m_CanClick stay as the previous call
        // left them.
        if (data == null || data.Length < 2)
        {
            Debug.LogError("CommonMessage params data cannot be null or less than 2 objects");
            return;
        }

        // Clicks stay blocked until the OnIn sequence ends.
        m_CanClick = false;

        // 設定基本訊息
        title_Text.text = Utility.LoadString(data[0], string.Empty);
        message_Text.text = Utility.LoadString(data[1], string.Empty);
        // The title bar starts narrow and both texts start transparent so that OnIn can grow and
        // fade them in.
        title_Rect.sizeDelta = new Vector2(150f, 129f);
        Utility.SetAlpha(title_Text.transform, 0f, null);
        Utility.SetAlpha(message_Text.transform, 0f, null);

        // 更新選項
        if (data.Length > 2)
        {
            // An exact runtime type match is required, so data[2] counts as a MessageType only
            // when its type is MessageType itself.
            if (data[2].GetType() == typeof(MessageType))
            {
                MessageType message_type = (MessageType)data[2];
                // These three types read their UnityAction[] from data[3] onward; any other
                // MessageType is passed on without extra arguments.
                if (message_type != MessageType.AssetUpdate && message_type != MessageType.PurchaseFurniture && message_type != MessageType.PurchaseFloor)
                {
                    SetType(message_type);
                }
                else 
                {
                    // Example: {title, message, MessageType.PurchaseFloor, actions} gives a
                    // one-element array whose objs[0] is the UnityAction[] actions.
                    object[] actionArray = new object[data.Length - 3];
                    System.Array.Copy(data, 3, actionArray, 0, data.Length - 3);
                    SetType(message_type, actionArray);
                }
            }
            else 
            {               
                // Without a MessageType, data[2] itself must be the UnityAction[]; it becomes
                // objs[0] for the Custom case.
                object[] actionArray = new object[data.Length - 2];
                System.Array.Copy(data, 2, actionArray, 0, data.Length - 2);
                SetType(MessageType.Custom, actionArray);
            } 
        }
        //沒有選項則預設為confirm按鈕
        else SetType(MessageType.Confirm);   
    }
    #endregion

    #region Protected Function
    protected override void OnIn()
    {
        // This local is captured by the tween's getter and setter; OnUpdate copies its current
        // value onto both texts every frame.
        float alpha = 0f;

        DG.Tweening.Sequence sequence = DOTween.Sequence();
        // Join runs the fade alongside the 0.25 s width growth, and AppendCallback fires only
        // after both have finished, which enables clicks.
        sequence.Append(title_Rect.DOSizeDelta(new Vector2(745f, 129f), 0.25f).SetEase(Ease.OutBack)).
                 Join(DOTween.To(() => alpha, x => alpha = x, 1f, 0.25f).OnUpdate(() =>
                {
                    Utility.SetAlpha(title_Text.transform, alpha, null);
                    Utility.SetAlpha(message_Text.transform, alpha, null);
                })).
                 AppendCallback(() => { m_CanClick = true; });
    }
    #endregion

    #region Private Function

    /// <summary>
    /// 設定訊息類型
    /// </summary>
    private void SetType(MessageType type, object[] objs = null)
    {
        // Each case builds its actions and button labels. With two actions, the first goes to the
        // right button and the second to the left (see SetButtonInfo). The localization keys are
        // passed to Localization.GetString as they are.
        switch (type)
        {
            // 訊息確認(框框)
            case MessageType.Confirm:
                {
                    UnityAction confirm = delegate
                    {
                        MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.CommonMessage);                        
                    };

                    SetButtonInfo(confirm);
                    SetButtonText(middle_Button, Localization.GetString("016000005"));
                }
                break;

            // 離開遊戲(是/否)
            case MessageType.ExitGame:
                {
                    UnityAction yes = delegate
                    {
                        Application.Quit();
                    };

                    UnityAction no = delegate
                    {
                        MonoBehaviourSingleton<PanelManager>.Instance.SetIsExitPop(false);
                        MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.CommonMessage);
                    };

                    // yes lands on the right button and no on the left.
                    SetButtonInfo(yes, no);
                    SetButtonText(left_Button, Localization.GetString("016000006"));
                    SetButtonText(right_Button, Localization.GetString("016000005"));
                }
                break;

            // 購買鑽石(是/否)
            case MessageType.GotoBuyQuartz:
                {
                    UnityAction yes = delegate
                    {
                        // The IAP panel is configured before it is shown, and then
                        // CloseAllPopPanel is called.
                        MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(ENUM.GamePanelType.IAP, ENUM.PanelType.Main, 0);
                        MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.IAP, 0f);
                        MonoBehaviourSingleton<PanelManager>.Instance.CloseAllPopPanel();
                    };

                    UnityAction no = delegate
                    {
                        MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.CommonMessage);
                    };

                    SetButtonInfo(yes, no);
                    SetButtonText(left_Button, Localization.GetString("016000006"));
                    SetButtonText(right_Button, Localization.GetString("016000008"));
                }
                break;

            // 購買金幣(是/否)
            case MessageType.GotoBuyGold:
                {
                    UnityAction yes = delegate
                    {
                        // Opens the BuyGold popup; ExecuteAction has already requested that this
                        // popup close before this runs.
                        MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.BuyGold);
                    };

                    UnityAction no = delegate
                    {
                        MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.CommonMessage);
                    };

                    SetButtonInfo(yes, no);
                    SetButtonText(left_Button, Localization.GetString("016000006"));
                    SetButtonText(right_Button, Localization.GetString("016000008"));
                }
                break;

            // 離開遊戲(是/否)
            case MessageType.ExitGameplay:
                {
                    UnityAction yes = delegate
                    {
                        // The scene-loading coroutine from GameManager is run on this popup's
                        // MonoBehaviour.
                        StartCoroutine(MonoBehaviourSingleton<GameManager>.Instance.LoadScene("Menu"));
                    };

                    UnityAction no = delegate
                    {
                        // Declining unpauses gameplay; the popup itself is closed by
                        // ExecuteAction.
                        MonoBehaviourSingleton<GameplayManager>.Instance.Pause(false);
                    };

                    SetButtonInfo(yes, no);
                    SetButtonText(left_Button, Localization.GetString("016000068"));
                    SetButtonText(right_Button, Localization.GetString("016000069"));
                }
                break;

            // 自訂數量視窗
            case MessageType.Custom:
                {
                    // objs[0] must be a UnityAction[] of one to three entries. All three labels
                    // are set, including those on buttons that SetButtonInfo hides.
                    UnityAction[] actionArray = (UnityAction[])objs[0];
                    SetButtonInfo(actionArray);
                    SetButtonText(left_Button, Localization.GetString("016000006"));
                    SetButtonText(middle_Button, Localization.GetString("016000005"));
                    SetButtonText(right_Button, Localization.GetString("016000005"));
                }
                break;

            // 洞洞更新視窗
            case MessageType.AssetUpdate:
                {
                    // Same layout as Custom, with a different middle label.
                    UnityAction[] actionArray = (UnityAction[])objs[0];
                    SetButtonInfo(actionArray);
                    SetButtonText(left_Button, Localization.GetString("016000006"));
                    SetButtonText(middle_Button, Localization.GetString("015000088"));
                    SetButtonText(right_Button, Localization.GetString("016000005"));
                }
                break;

            // 應用程式更新
            case MessageType.Update:
                {
                    UnityAction confirm = delegate
                    {
                        // Device 0 selects the Apple store URL and any other value selects the
                        // Google one. The URL is read from GameAPI's version master at click time.
                        string url = MonoBehaviourSingleton<GameManager>.Instance.Device == 0 ? 
                                     MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Version_V2().apple_store_url :
                                     MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Version_V2().google_store_url;

                        Application.OpenURL(url);
                    };

                    SetButtonInfo(confirm);
                    SetButtonText(middle_Button, Localization.GetString("016000005"));
                }
                break;

            // 重新遊戲(Game_Start)
            case MessageType.RestartGame:
                {
                    UnityAction confirm = delegate
                    {
                        // 活動執行中重新遊戲則重置活動管理
                        if (MonoBehaviourSingleton<EventManager>.Instance.IsPlaying) MonoBehaviourSingleton<EventManager>.Instance.RestartGame();

                        // The client API state, the chat button and the master data are cleared
                        // before the GalleTecLogo scene is loaded asynchronously.
                        MonoBehaviourSingleton<GameAPI>.Instance.Clear();
                        MonoBehaviourSingleton<ChatManager>.Instance.SetChatBtnActive(false);
                        MonoBehaviourSingleton<MasterDataManager>.Instance.ClearMasterData();

                        UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("GalleTecLogo");
                    };

                    SetButtonInfo(confirm);
                    SetButtonText(middle_Button, Localization.GetString("016000005"));
                }
                break;

            // 關閉目前視窗
            case MessageType.BackPanel:
                {
                    UnityAction confirm = delegate
                    {
                        // Closes this popup and returns to the previously shown panel.
                        MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.CommonMessage);
                        MonoBehaviourSingleton<PanelManager>.Instance.ShowPreviousPanel();
                    };

                    SetButtonInfo(confirm);
                    SetButtonText(middle_Button, Localization.GetString("016000005"));
                }
                break;

            // Api Api再嘗試一次(Error_Message)
            case MessageType.RetryApi:
                {
                    UnityAction retry = MonoBehaviourSingleton<GameAPI>.Instance.GetFinalAction;
                    UnityAction confirm = delegate
                    {                        
                        MonoBehaviourSingleton<GameAPI>.Instance.Clear();                       
                        UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("GalleTecLogo");
                    };

                    // The right button retries; the left button clears GameAPI and loads the
                    // GalleTecLogo scene.
                    SetButtonInfo(retry, confirm);
                    SetButtonText(left_Button, Localization.GetString("016000006"));
                    SetButtonText(right_Button, Localization.GetString("016000005"));
                }
                break;

            // 回到遊戲大廳
            case MessageType.GotoGameLobby:
                {
                    UnityAction yes = delegate
                    {
                        MonoBehaviourSingleton<PanelManager>.Instance.CloseAllPopPanel();
                        MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.GameLobby, 0f);
                    };

                    SetButtonInfo(yes);
                    SetButtonText(middle_Button, Localization.GetString("016000005"));
                }                
                break;

            // 公會島回報
            case MessageType.GotoGuild:
                {
                    UnityAction yes = delegate
                    {
                        MonoBehaviourSingleton<PanelManager>.Instance.CloseAllPopPanel();
                        MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.GuildIsland, 0f);
                    };

                    SetButtonInfo(yes);
                    SetButtonText(middle_Button, Localization.GetString("016000005"));
                }
                break;

            // 購買家具/牆面
            case MessageType.PurchaseFurniture:
                {
                    // With three actions, the first goes to the right button, the second to the
                    // middle and the third to the left.
                    UnityAction[] actionArray = (UnityAction[])objs[0];
                    SetButtonInfo(actionArray);
                    SetButtonText(left_Button, Localization.GetString("016000006"));
                    SetButtonText(middle_Button, Localization.GetString("805020279"));
                    SetButtonText(right_Button, Localization.GetString("016000007"));
                }                
                break;

            // 購買地板
            case MessageType.PurchaseFloor:
                {
                    // Only the left and right labels are set, so this case is laid out for two
                    // actions.
                    UnityAction[] actionArray = (UnityAction[])objs[0];
                    SetButtonInfo(actionArray);
                    SetButtonText(left_Button, Localization.GetString("805020265"));
                    SetButtonText(right_Button, Localization.GetString("805020266"));
                }                
                break;
        }
    }

    /// <summary>
    /// 按鈕更新資訊
    /// </summary>
    private void SetButtonInfo(params UnityAction[] actions)
    {
        // Counts 1 to 3 map actions to buttons: 1 goes to the middle; 2 go to right and left; 3 go
        // to right, middle and left. With zero or more than three actions, all three buttons are
        // hidden.
        m_Length = actions.Length;
        left_Button.SetActive(m_Length == 2 || m_Length == 3);
        middle_Button.SetActive(m_Length == 1 || m_Length == 3);
        right_Button.SetActive(m_Length == 2 || m_Length == 3);

        m_RightAction = m_Length >= 2 ? actions[0] : null;
        m_MiddleAction = (m_Length == 1 || m_Length == 3) ? ((m_Length == 1) ? actions[0] : actions[1]) : null;
        m_LeftAction = (m_Length == 2 || m_Length == 3) ? (m_Length == 2 ? actions[1] : actions[2]) : null;

        // Sprites are set after activation because SetButtonState skips inactive buttons. The
        // middle button passes red for the single-button case and yellow for the three-button
        // case.
        SetButtonState(left_Button, m_Length == 2, CONST.COMMON_BUTTON_BLUE_TYPE_ONE);
        SetButtonState(middle_Button, m_Length == 1, CONST.COMMON_BUTTON_RED_TYPE_ONE, CONST.COMMON_BUTTON_YELLOW_TYPE_ONE);
        SetButtonState(right_Button, m_Length == 2, CONST.COMMON_BUTTON_RED_TYPE_ONE);
        // The middle button keeps its scene position and only the side buttons move. For example,
        // two buttons put left at x = -215 and right at 215, and three put them at -300 and 300,
        // all at y = -268.
        SetButtonPos(left_Button, m_Length == 2, -TWO_BUTTONS, -THREE_BUTTONS);
        SetButtonPos(right_Button, m_Length == 2, TWO_BUTTONS, THREE_BUTTONS);
    }

    /// <summary>
    /// 設定按鈕樣式
    /// </summary>
    private void SetButtonState(GameObject target, bool condition, string colorName_1, string colorName_2 = "")
    {
        if (target.activeSelf)
        {
            // When Utility.StringCheck rejects colorName_2, colorName_1 is used for both outcomes
            // of condition.
            colorName_2 = Utility.StringCheck(colorName_2) ? colorName_2 : colorName_1;
            string state = condition ? colorName_1 : colorName_2;
            target.GetComponent<Image>().sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(state);
        }
    }

    /// <summary>
    /// 設定按鈕位置
    /// </summary>
    private void SetButtonPos(GameObject target,  bool condition, float twoButtons, float threeButtons)
    {
        target.GetComponent<RectTransform>().anchoredPosition = condition ? new Vector2(twoButtons, -268) : new Vector2(threeButtons, -268);
    }

    /// <summary>
    /// 設定按鈕文字
    /// </summary>
    private void SetButtonText(GameObject target, string text)
    {
        // The label is the Text found under the button by the path "Text" through
        // Utility.GetComponent.
        Utility.GetComponent<Text>(target, "Text").text = text;
    }

    /// <summary>
    /// 執行action
    /// </summary>
    private void ExecuteAction(UnityAction action)
    {
        // 關閉訊息
        MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.CommonMessage);
        // The close is requested and the exit-pop flag cleared before the action runs, so an
        // action that opens another panel does so after this close.
        MonoBehaviourSingleton<PanelManager>.Instance.SetIsExitPop(false);

        if (action != null)
        {
            action();
            action = null;
        }
    }
    #endregion

    #region Event Function
    /// <summary>
    /// OnClick
    /// </summary>
    private void OnClicked(GameObject go)
    {
        
        // Clicks are ignored until the OnIn sequence has finished.
        if (m_CanClick == true)
        {
            #region Audio
            if (go.GetComponent<AudioSource>() != null)
            {
                // Volume is 1 or 0 depending on the "Effect" setting in ObscuredPrefs, which
                // defaults to on; the sound still plays when the volume is 0.
                go.GetComponent<AudioSource>().volume = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool("Effect", true) ? 1 : 0;
                go.GetComponent<AudioSource>().Play();
            }
            #endregion

            #region Button
            // Buttons are matched by reference to the fields registered in Start; any other
            // GameObject does nothing.
            if (go == left_Button)
            { 
                ExecuteAction(m_LeftAction);
            }
            else if (go == middle_Button)
            {
                ExecuteAction(m_MiddleAction);
            }
            else if (go == right_Button)
            { 
                ExecuteAction(m_RightAction);
            }
            #endregion
        }
    }
    #endregion

}
