/*
 * Shows the first-purchase event panel from the single record returned by
 * GameAPI.Instance.GetEvent_First_Transaction(): a banner, a title, a hint and a reward row on
 * each side, and one confirm button. In() loads master data and builds the whole UI before running
 * the base entry. Out() releases that master data, and OnOut() despawns the pooled buttons and
 * reward slots and clears the banner texture. The confirm button's click handler and the button's
 * look both depend on the record's received_status, so the button opens either the IAP panel or
 * the event panel. The help button and the two character-detail buttons open an information popup
 * or the character info panel.
 */
using System.Collections.Generic;
using System.Linq;
using APIClass;
using ENUM;
using MasterClass;
using UnityEngine.Events;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;
using System.Text;
using System;

public class FirstPurchase_Main : GamePanel
{
    /// <summary>
    /// 按鈕領取狀態
    /// </summary>
    private enum BUTTON_RECEVIE_STATUS
    {
        /// <summary>
        /// 未開啟
        /// </summary>
        WAIT_FOR_RECEIVE = 1,
        /// <summary>
        /// 未購買
        /// </summary>
        GOTO_PURCHASE = 0,
        /// <summary>
        /// 已領取
        /// </summary>
        RECEIVED = 2
    }
    /// <summary>
    /// 網頁圖
    /// </summary>
    public RawImage bannerRawImage;
    /// <summary>
    /// 標題
    /// </summary>
    public Text titleText;
    /// <summary>
    /// 幫助按鈕
    /// </summary>
    public GameObject helpBtnObj;
    /// <summary>
    /// 左側按鈕
    /// </summary>
    public GameObject leftCharDetailInfoBtnObj;
    /// <summary>
    /// 左側文字
    /// </summary>
    public Text leftHintText;
    /// <summary>
    /// 左側物件
    /// </summary>
    public GameObject leftRewardItemObj;
    /// <summary>
    /// 右側按鈕
    /// </summary>
    public GameObject rightCharDetailInfoBtnObj;
    /// <summary>
    /// 右側文字
    /// </summary>
    public Text rightHintText;
    /// <summary>
    /// 點擊按鈕
    /// </summary>
    public GameObject confirmBtnObj;
    /// <summary>
    /// 右側物件
    /// </summary>
    public GameObject rightRewardItemObj;
    /// <summary>
    /// 點擊按鈕物件
    /// </summary>
    private List<GameObject> m_ConfirmBtnObjList = new List<GameObject>();
    /// <summary>
    /// TAG
    /// </summary>
    private readonly string FIRST_PURCHASE_CONFIRM_BUTTON_OBJECT_TAG = "FIRST_PURCHASE_CONFIRM_BUTTON_OBJECT_TAG";
    /// <summary>
    /// 物件List
    /// </summary>
    private List<GameObject> m_FirstPurchaseRewardList = new List<GameObject>();
    /// <summary>
    /// TAG
    /// </summary>
    private readonly string FIRST_PURCHASE_REWARD_ITEM_OBJECT_TAG = "FIRST_PURCHASE_REWARD_ITEM_OBJECT_TAG";
    /// <summary>
    /// Collects the master tables requested in SetMasterData so that Out() can release the same set
    /// through ResetMasterData.
    /// </summary>
    private List<MasterData> masterDataList = new List<MasterData>();
    /// <summary>
    /// 寶物Master
    /// </summary>
    Dictionary<string, Item_Data> item_data;
    /// <summary>
    /// 角色Master
    /// </summary>
    Dictionary<string, Character_Data> character_data;

    /// <summary>
    /// 設定Master
    /// </summary>
    private void SetMasterData()
    {
        // Each request adds to masterDataList, so SetMasterData must run before Out() resets that
        // list.
        item_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Item_Data>>(MasterData.item_data, masterDataList);
        character_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Character_Data>>(MasterData.character_data, masterDataList);
    }
    /// <summary>
    /// Awake時
    /// </summary>
    private void Awake()
    {
        // Handlers are wired once per object lifetime here, not in In(), so reopening the panel
        // does not register them again.
        RegisterBtnsEvent();
    }
    /// <summary>
    /// Reset
    /// </summary>
    private void Reset()
    {
        // Runs from OnOut, clearing the banner texture that SetBackGround loaded so the next
        // opening does not show the previous image.
        GameManager.Instance.SetTextureNull(true, bannerRawImage);
        // Button and reward pools use separate tags, so each list is returned under the tag it was
        // spawned with.
        PoolManager.Instance.DespawnList(FIRST_PURCHASE_CONFIRM_BUTTON_OBJECT_TAG, m_ConfirmBtnObjList);
        // One list holds the reward slots for both sides, so this single call clears the left and
        // right rows together.
        PoolManager.Instance.DespawnList(FIRST_PURCHASE_REWARD_ITEM_OBJECT_TAG, m_FirstPurchaseRewardList);
    }
    /// <summary>
    /// 註冊按鈕事件
    /// </summary>
    private void RegisterBtnsEvent()
    {
        // All three buttons share one handler, which tells them apart by comparing the clicked
        // object.
        EventListener.Get(helpBtnObj).onClick = OnClickFunction;
        EventListener.Get(leftCharDetailInfoBtnObj).onClick = OnClickFunction;
        EventListener.Get(rightCharDetailInfoBtnObj).onClick = OnClickFunction;
    }
    /// <summary>
    /// 一般按鈕功能
    /// </summary>
    /// <param name="clickedObj"></param>
    public void OnClickFunction(GameObject clickedObj)
    {
        AudioManager.Instance.PlayEffect(CONST.SE_Common);
        if (clickedObj == leftCharDetailInfoBtnObj)
        {
            // The left and right buttons differ only in which role id from the event record they
            // pass to ShowCharInfo.
            ShowCharInfo(GameAPI.Instance.GetEvent_First_Transaction().left_role);
        }
        else if (clickedObj == rightCharDetailInfoBtnObj)
        {
            ShowCharInfo(GameAPI.Instance.GetEvent_First_Transaction().right_role);
        }
        else if (clickedObj == helpBtnObj)
        {
            PanelManager.Instance.SetPopPanelInfo(PopPanelType.Information, GameAPI.Instance.GetEvent_First_Transaction().help);
            PanelManager.Instance.ShowPopPanel(PopPanelType.Information);
        }
    }
    /// <summary>
    /// 確認按鈕功能
    /// </summary>
    /// <param name="clickedObj"></param>
    public void OnClickConfirmBtn(GameObject clickedObj)
    {
        AudioManager.Instance.PlayEffect(CONST.SE_Common);
        // The server's integer status is cast to the enum: 0 opens the IAP shop and 1 opens the
        // event panel for this activity. For 2 (RECEIVED) or any other value the click only plays
        // the sound.
        switch ((BUTTON_RECEVIE_STATUS)GameAPI.Instance.GetEvent_First_Transaction().received_status)
        {
            case BUTTON_RECEVIE_STATUS.GOTO_PURCHASE:
                PanelManager.Instance.SetPanelInfo(GamePanelType.IAP, PanelType.Main, IAP_Main.Type.IAP);
                PanelManager.Instance.ShowPanel(GamePanelType.IAP);
                break;
            case BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE:
                // The Event panel receives the activity id as a string.
                PanelManager.Instance.SetPanelInfo(GamePanelType.Event, PanelType.Main, GameAPI.Instance.GetEvent_First_Transaction().activity_id.ToString());
                PanelManager.Instance.ShowPanel(GamePanelType.Event);
                break;
        }
    }
    /// <summary>
    /// 設定OnOut時
    /// </summary>
    protected override void OnOut()
    {
        Reset();
    }
    /// <summary>
    /// 離開面板時
    /// </summary>
    /// <param name="action"></param>
    public override void Out(UnityAction action)
    {
        // Releases the tables added in SetMasterData before the base exit runs.
        MasterDataManager.Instance.ResetMasterData(masterDataList);
        base.Out(action);
    }
    /// <summary>
    /// 設定進入面板時
    /// </summary>
    public override void In()
    {
        // Master data is loaded before RefreshUI, and both run before base.In(), so the panel is
        // filled in before its entry runs.
        SetMasterData();
        RefreshUI();
        base.In();
    }
    /// <summary>
    /// 刷新畫面
    /// </summary>
    private void RefreshUI()
    {
        SetBackGround();
        SetTitleText();
        SetLeftInfo();
        SetRightInfo();
        SetBottomButton();
    }
    /// <summary>
    /// 設定右側
    /// </summary>
    private void SetRightInfo()
    {
        // Takes the last key of first_activity_data, while SetLeftInfo takes the first. With only
        // one key, both sides show the same rewards. With no keys, Last() throws
        // InvalidOperationException.
        string activityKey = GameAPI.Instance.GetEvent_First_Transaction().first_activity_data.Keys.Last();
        rightHintText.text = Localization.GetString(GameAPI.Instance.GetEvent_First_Transaction().right_text);
        CreateItems(activityKey, rightRewardItemObj);
    }
    /// <summary>
    /// 設定左側
    /// </summary>
    private void SetLeftInfo()
    {
        // Takes the first key of first_activity_data, which is the left reward set. First() throws
        // on an empty dictionary.
        string activityKey = GameAPI.Instance.GetEvent_First_Transaction().first_activity_data.Keys.First();
        leftHintText.text = Localization.GetString(GameAPI.Instance.GetEvent_First_Transaction().left_text);
        CreateItems(activityKey, leftRewardItemObj);
    }
    /// <summary>
    /// 設定標題
    /// </summary>
    private void SetTitleText()
    {
        titleText.text = Localization.GetString(GameAPI.Instance.GetEvent_First_Transaction().title);
    }
    /// <summary>
    /// 設定底圖
    /// </summary>
    private void SetBackGround()
    {
        // The asset name is img_url with "tw" appended. The banner's alpha is set to 1 only in the
        // load callback, so it stays at its previous alpha until the image arrives.
        AssetBundleManager.Instance.LoadUI(GameAPI.Instance.GetEvent_First_Transaction().img_url + "tw", bannerRawImage, () =>
        {
            Utility.SetAlpha(bannerRawImage.transform, 1.0f);
        });
    }
    /// <summary>
    /// 設定底部
    /// </summary>
    private void SetBottomButton()
    {
        // num starts at 1 and both handled statuses keep it at 1, so one confirm button is
        // spawned.
        int num = 1;
        string text = string.Empty;
        string buttonType = string.Empty;
        switch ((BUTTON_RECEVIE_STATUS)GameAPI.Instance.GetEvent_First_Transaction().received_status) {
            case BUTTON_RECEVIE_STATUS.GOTO_PURCHASE:
                num = 1;
                // The localization key and sprite key picked here set the button's label and
                // colour for the status that OnClickConfirmBtn acts on.
                text = "041000014";
                buttonType = CONST.COMMON_BUTTON_YELLOW_TYPE_ONE;
                break;
            case BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE:
                num = 1;
                text = "005000026";
                buttonType = CONST.COMMON_BUTTON_RED_TYPE_ONE;
                break;
        }
        for (int i = 0; i < num; i++)
        {
            // The spawned button is added to m_ConfirmBtnObjList so Reset can despawn it.
            GameObject obj = PoolManager.Instance.SpawnInList(FIRST_PURCHASE_CONFIRM_BUTTON_OBJECT_TAG, confirmBtnObj, m_ConfirmBtnObjList);
            // Naming by loop index gives the single button the name "0".
            obj.name = i.ToString();
            EventListener.Get(obj).onClick = OnClickConfirmBtn;
            Utility.GetComponent<Text>(obj, "Text").text = Localization.GetString(text);
            Utility.GetComponent<Image>(obj, "Image").sprite = SpriteManager.Instance.LoadSprite(buttonType);
            obj.SetActive(true);
        }
    }
    /// <summary>
    /// 開啟首課付費Item
    /// </summary>
    /// <param name="activityKey"></param>
    /// <param name="targetRewardObj"></param>
    private void CreateItems(string activityKey, GameObject targetRewardObj)
    {
        // Looks up the reward list for the given key and spawns one pooled slot under
        // targetRewardObj for each reward, in list order.
        foreach (Event_First_Transaction.First_Activity_Data.Reward_List rewardList in GameAPI.Instance.GetEvent_First_Transaction().first_activity_data[activityKey].reward_list)
        {
            GameObject obj = PoolManager.Instance.SpawnInList(FIRST_PURCHASE_REWARD_ITEM_OBJECT_TAG, targetRewardObj, m_FirstPurchaseRewardList);
            Item_OneSlot item_OneSlot = obj.GetComponentInChildren<Item_OneSlot>(true);
            // Only item rewards get long-press detail. Items whose type is Lv or Lv2 also pass
            // reward_lv, and other reward types use the plain SetInfo overload.
            if (rewardList.reward_type == (int)ItemOneSlotType.Item)
            {
                if (DataManager.Instance.GetItemType(rewardList.reward_id) == (int)ItemType.Lv ||
                    DataManager.Instance.GetItemType(rewardList.reward_id) == (int)ItemType.Lv2)
                {
                    item_OneSlot.SetInfo(rewardList.reward_id, rewardList.quantity, rewardList.reward_lv, (ItemOneSlotType)rewardList.reward_type).EnableLongPressShowItemDetail();
                }
                else
                {
                    item_OneSlot.SetInfo(rewardList.reward_id, rewardList.quantity, (ItemOneSlotType)rewardList.reward_type).EnableLongPressShowItemDetail();
                }
            }
            else
            {
                item_OneSlot.SetInfo(rewardList.reward_id, rewardList.quantity, (ItemOneSlotType)rewardList.reward_type);
            }
            obj.SetActive(true);
        }
    }
    /// <summary>
    /// 開啟角色資訊
    /// </summary>
    /// <param name="charId"></param>
    public void ShowCharInfo(string charId)
    {
        AudioManager.Instance.PlayEffect(CONST.SE_Common);
        // The character id is handed to the PartyUnitInfo panel through SetPanelInfo before
        // ShowPanel opens it.
        PanelManager.Instance.SetPanelInfo(GamePanelType.PartyUnitInfo, PanelType.Main, charId);
        PanelManager.Instance.ShowPanel(GamePanelType.PartyUnitInfo, 0.0f);
    }
}
