/*
 * Shows one entry of the player's blacklist and lets the player lift it. SetInfo stores the
 * entry's uid and draws the head, nickname, level and last-login text from the blacklist cached by
 * GameAPI. The confirm button sends a cancel request; on success it shows a toast with the
 * nickname, drops the entry from that cached list and asks the Mail panel to remove this slot.
 * Reset blanks the head image so the slot can be filled again.
 */
using UnityEngine;
using UnityEngine.UI;
using ElneRo;


public class BanList_OneSlot : MonoBehaviour, ElneRo.IReset
{
    #region Unity function

    public RawImage charRawImage;
    public Text nicknameText;
    public Text lvText;
    public Text loginStatusText;
    public Text confirmBtnText;
    public GameObject confirmBtnObj;
    #endregion

    #region private
    string uidKey;
    /// <summary>
    /// Looks the entry up in GameAPI's blacklist on every read instead of keeping a copy, so uidKey
    /// must still be a key in that list whenever this is read.
    /// </summary>
    APIClass.Player_Blacklist.List banListData { get { return ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Blacklist().list[uidKey]; } }
    #endregion
    #region private
    void Awake()
    {
        RegisterBtnsEvent();
        SetUILocalizationLabel();
    }

    void SetUILocalizationLabel()
    {
        confirmBtnText.text = ElneRo.Localization.GetString("015000091");
    }

    void RegisterBtnsEvent()
    {
        EventListenerScroll.Get(confirmBtnObj).onClick = OnClickFunction;
    }

    public void OnClickFunction(GameObject clickedObj)
    {
        if (clickedObj == confirmBtnObj)
        {
            ElneRo.MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Common); //共通按鈕聲音
            //Player_Blacklist_Cancel
            ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.Player_Blacklist_Cancel(uidKey, (isSuccess, errorCode, userData) => 
            {
                if (isSuccess)
                {
                    // The toast reads banListData before the Remove below, because after removal
                    // the lookup by uidKey would no longer find the entry.
                    ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(string.Format(ElneRo.Localization.GetString("015000092"), ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetNickName(banListData.nickname)), 1f); //{0}已從影子名單解除！
                    if (ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Blacklist().list.ContainsKey(uidKey))
                    {
                        ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Blacklist().list.Remove(uidKey);
                    }

                    ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Mail_Main>(ENUM.GamePanelType.Mail, ENUM.PanelType.Main).RemovePeopleFromBanList(this.gameObject);
                }
            }, true);  
        }
    }
    #endregion

    #region public
    public void SetInfo(string _uidKey)
    {
        uidKey = _uidKey;
        gameObject.name = _uidKey;
        RefreshUI();
    }
    public void Reset()
    {
        // Hides the head and drops its texture; RefreshUI makes it visible again only once the new
        // head has loaded, so an old head is never shown meanwhile.
        charRawImage.transform.SetAlpha(0);
        charRawImage.texture = null;
    }
    #endregion

    #region UI
    void RefreshUI()
    {
        ElneRo.MonoBehaviourSingleton<ElneRo.AssetBundleManager>.Instance.LoadCharacterHead(banListData.leader_unit, charRawImage, () => 
        {
            charRawImage.transform.SetAlpha(1);
        });

        nicknameText.text = ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetNickName(banListData.nickname);
        lvText.text = ElneRo.Localization.GetString("005000024") + banListData.level;
        loginStatusText.text = GetLastLoginTimeString(banListData.last_login);
    }

    string GetLastLoginTimeString(int lastLoginTime)
    {
        System.DateTime nTime = ElneRo.Utility.ReturnTimestamp(lastLoginTime);
        System.TimeSpan nSpan = System.DateTime.Now.Subtract(nTime);
        // Whole minutes since last login, truncated, pick the format: 90 minutes gives 90 / 60 = 1
        // hour, 3000 minutes gives 3000 / 1440 = 2 days, and a timestamp in the future gives a
        // negative value that falls into the first branch.
        int diffMinutes = (int)nSpan.TotalMinutes;
        string value = "";
        if (diffMinutes < 1) value = string.Format(ElneRo.Localization.GetString("005000034")); // 剛剛
        else if (diffMinutes < 60) value = string.Format(ElneRo.Localization.GetString("005000033"), diffMinutes); // min前
        else if (diffMinutes < 1440) value = string.Format(ElneRo.Localization.GetString("005000032"), diffMinutes / 60); // hr前
        else value = string.Format(ElneRo.Localization.GetString("005000031"), diffMinutes / 1440); //day前
        return value;
    }
    #endregion
}
