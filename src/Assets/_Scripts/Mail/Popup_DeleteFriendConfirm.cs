/*
 * Asks the player to confirm removing a friend. SetInfo must run before In: it takes the uid,
 * nickname, level text and last-login text from _data in that order. In uses that uid to find the
 * friend's leader unit and load its head image before showing the panel. Confirm calls
 * Friend_Remove. On success, the local friend dictionary and count are updated and the Mail
 * panel's friend list and title labels are redrawn. The popup closes whether or not the call
 * succeeds.
 */
using UnityEngine;
using UnityEngine.UI;
using ElneRo;

public class Popup_DeleteFriendConfirm : GamePanel
{
    public GameObject closeBtn;
    public GameObject confirmBtn;
    public Text playerNickNameText;
    public GameObject playerLvObj;
    public GameObject lastLoginTimeObj;
    public Text deleteFriendConfirmText;
    public RawImage charHeadRawImage;

    private string uid;

    #region UI
    private void Awake()
    {
        RegisterBtnsEvent();
        SetUILocalizationLabel();
    }

    private void RegisterBtnsEvent()
    {
        EventListenerScroll.Get(closeBtn).onClick = OnClick;
        EventListenerScroll.Get(confirmBtn).onClick = OnClick;
    }

    private void SetUILocalizationLabel()
    {
        Utility.GetComponent<Text>(playerLvObj, "Title_Text").text = Localization.GetString("005000024");
        Utility.GetComponent<Text>(lastLoginTimeObj, "Title_Text").text = Localization.GetString("005000025");
        deleteFriendConfirmText.text = Localization.GetString("005000023");
        Utility.GetComponent<Text>(confirmBtn, "Text").text = Localization.GetString("016000005");
    }
    #endregion


    #region Button Event
    private void OnClick(GameObject go)
    {
        string seStr = (go == closeBtn) ? CONST.SE_Close : CONST.SE_Common;
        AudioManager.Instance.PlayEffect(seStr);

        if (go == closeBtn)
        {
            PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.DeleteFriendConfirm);
        }
        else if(go == confirmBtn)
        {
            // The local list is edited only after a successful reply, so a failed removal leaves
            // friend_list_data and friend_count unchanged.
            GameAPI.Instance.Friend_Remove(uid, (isSuccess, errorCode, userData) => 
            {
                if (isSuccess) 
                {
                    GameAPI.Instance.GetFriend_List().friend_list_data.Remove(uid);
                    GameAPI.Instance.GetFriend_List().friend_count--;

                    PanelManager.Instance.GetPanelScript<Mail_Main>(ENUM.GamePanelType.Mail, ENUM.PanelType.Main).RefreshFriendList();
                    PanelManager.Instance.GetPanelScript<Mail_Main>(ENUM.GamePanelType.Mail, ENUM.PanelType.Main).RefreshFriendInfoTitleLabels();

                    PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.DeleteFriendConfirm);
                }
                else
                {
                    PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.DeleteFriendConfirm);
                }
            },lockButton: true);
        }
    }

    #endregion

    #region implements

    public override void SetInfo(params object[] _data)
    {
        // The casts expect _data to hold four strings in this order; a shorter array or another
        // type throws.
        uid = (string)_data[0];

        playerNickNameText.text = (string)_data[1];
        Utility.GetComponent<Text>(playerLvObj, "Value_Text").text = (string)_data[2];
        Utility.GetComponent<Text>(lastLoginTimeObj, "Value_Text").text = (string)_data[3];
    }

    public override void In()
    {
        // A friend missing from the local list skips the head load and the panel shows at once.
        // Otherwise the panel appears only after the head image finishes loading, and the image is
        // made fully opaque first.
        if (GameAPI.Instance.GetFriend_List().friend_list_data.ContainsKey(uid))
        {
            string charId = GameAPI.Instance.GetFriend_List().friend_list_data[uid].leader_unit;

            AssetBundleManager.Instance.LoadCharacterHead(charId, charHeadRawImage, () => 
            {
                Utility.SetAlpha(charHeadRawImage.transform, 1.0f);
                base.In();
            });
        }
        else
        {
            base.In();
        }
    }

    protected override void OnOut()
    {
        //可把當前的面版隱藏後，再清除資源以便減少資料的閃爍感
        GameManager.Instance.SetTextureNull(isUnloadUnusedAsset:true, rawImages: charHeadRawImage);
    }

    #endregion
}
