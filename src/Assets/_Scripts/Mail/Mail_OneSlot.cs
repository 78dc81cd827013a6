/*
 * Drives one row of the mail list. SetInfo stores the mail id, clears the tick and calls
 * RefreshMailUI. RefreshMailUI reads the matching entry from GameAPI's mail list and redraws the
 * status icon, unread dot, date and title from it. Clicking the check box flips the tick and
 * passes the row's GameObject to the Mail_Main panel. Clicking the row opens the MailDetail popup
 * with the parsed id and this GameObject, which the popup later uses to call RefreshMailUI again.
 */
using UnityEngine;
using UnityEngine.UI;

public class Mail_OneSlot : MonoBehaviour 
{
    public Image    redPointImage;
    public Image    statusImage;
    public Text     titleText;
    public Text     createTimeText;
    public Text     alreadyReceiveText;
    public GameObject checkBoxObj;
    public GameObject mailDetailBtn;
    public GameObject checkBoxTickObj;

    /// <summary>
    /// Cached copy of the list entry. It is replaced on every RefreshMailUI, so it follows
    /// GameAPI's current data.
    /// </summary>
    [HideInInspector]
    public APIClass.Mail_List.Mail_List_Data mailListData;

    private const string MAIL_TIME_LIMIT_ICON_NAME = "Mail_icon_time";
    private const string MAIL_HAS_ATTACHMENT_ICON_NAME = "Mail_icon_mail";
    private string mailId;

    #region UI

    private void Awake()
    {
        RegisterBtnsEvent();
        SetUILocalizationLabel();
    }

    private void SetUILocalizationLabel()
    {
        alreadyReceiveText.text = ElneRo.Localization.GetString("005000042");
    }

    private void RegisterBtnsEvent()
    {
        EventListenerScroll.Get(checkBoxObj).onClick = OnClick;
        EventListenerScroll.Get(mailDetailBtn).onClick = OnClick;
    }

    #endregion

    #region Button Event

    /// <summary>
    /// The check box and the detail button share this handler and are told apart by reference.
    /// </summary>
    private void OnClick(GameObject go)
    {
        if (go == checkBoxObj)
        {
            checkBoxTickObj.SetActive(!checkBoxTickObj.activeSelf);
            PanelManager.Instance.GetPanelScript<Mail_Main>(ENUM.GamePanelType.Mail,ENUM.PanelType.Main).tickMailCheckBox(this.gameObject);
        }
        else if (go == mailDetailBtn)
        {
            AudioManager.Instance.PlayEffect(CONST.SE_Common);
            
            // mailId must be a numeric string here, because int.Parse turns it into the popup's
            // int id. The row's GameObject goes along so the popup can refresh this row.
            PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.MailDetail, int.Parse(mailId), this.gameObject);
            PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.MailDetail);
        }
    }

    #endregion

    public void SetInfo(string _mailId)
    {
        checkBoxTickObj.SetActive(false);

        mailId = _mailId;
        // The GameObject is renamed to the mail id, so each row in the hierarchy carries its id.
        name = mailId;

        RefreshMailUI();
    }

    public void RefreshMailUI()
    {
        mailListData = ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetMail_List().mail_list_data[mailId];

        SetStatusIcon();
        SetRedPointIcon();
        SetMailCreateTime();
        SetTitlteText();
    }

    private void SetTitlteText()
    {
        // Battle mails get an orange title (252, 129, 77) and all other types a green one (143,
        // 219, 84).
        titleText.color = mailListData.mail_type == (int)ENUM.OfficialMailType.Battle ? new Color(252 / 255f, 129 / 255f, 77 / 255f, 255 / 255f) : new Color(143 / 255f, 219 / 255f, 84 / 255f, 255 / 255f);
        titleText.text = ElneRo.Localization.GetString(mailListData.subject);
    }

    private void SetMailCreateTime()
    {
        createTimeText.text = ElneRo.Utility.ReturnTimestamp(mailListData.created_at).ToString("yyyy/MM/dd HH:mm");
    }

    /// <summary>
    /// 是否未讀,有紅點表示未讀
    /// </summary>
    private void SetRedPointIcon()
    {
        redPointImage.gameObject.SetActive(mailListData.state == (int)ENUM.MailState.IsNotRead);
    }
    /// <summary>
    /// 郵件有(無)附加物,時效性
    /// </summary>
    private void SetStatusIcon()
    {
        // Visibility, color and text are reset before the checks below, since a row is redrawn on
        // every refresh. The expiry icon wins over the attachment icon: any non-zero expired_at
        // shows the time icon even when attachments exist, and a mail with neither hides the icon.
        statusImage.gameObject.gameObject.SetActive(true);
        alreadyReceiveText.gameObject.SetActive(false);
        statusImage.color = Color.white;

        if (mailListData.expired_at != 0)
        {
            statusImage.sprite = SpriteManager.Instance.LoadSprite(MAIL_TIME_LIMIT_ICON_NAME);
        }
        else
        {
            if (mailListData.is_attach)
                statusImage.sprite = SpriteManager.Instance.LoadSprite(MAIL_HAS_ATTACHMENT_ICON_NAME);
            else
                statusImage.gameObject.gameObject.SetActive(false);
        }

        // A received mail grays the icon and shows the received label; an icon hidden above stays
        // hidden.
        if (mailListData.state == (int)ENUM.MailState.IsReceived)
        {
            statusImage.color = Color.gray;
            alreadyReceiveText.gameObject.SetActive(true);
        }
    }

    public void ClearTicked()
    {
        checkBoxTickObj.SetActive(false);
    }
}
