/*
 * Lets the player open a choice gift box by picking one reward from the box's list and choosing
 * how many boxes to use. SetInfo only stores the box item id. In then loads item and gift-box
 * reward master data, reads the owned count, sets up the slider and step buttons, and spawns one
 * pooled slot per reward. The step buttons and slider all go through UpdateExchangeCount, which
 * clamps the count to 1..owned and updates button state and highlights. Confirm sends the chosen
 * slot's name and count to the server, shows the rewards, and deducts the used boxes once the
 * obtain display completes. Closing returns slots to the pool and resets selection state.
 */
using System.Collections.Generic;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class Popup_ItemChoiceGiftBox : GamePanel
{
    #region UI Object

    [Header("Close Btn")]
    public GameObject closeBtnObj;

    public Text titleText;
    
    [Header("Reward")]
    public GameObject selectedEffectNodeObj;
    public GameObject selectedEffectObj;
    public GameObject rewardObj;
    /// <summary>
    /// Pool key shared by SpawnInList and DespawnList, so slots spawned here go back to the same
    /// pool on reset.
    /// </summary>
    private const string TAG = "Popup_ItemChoiceGiftBox_rewardObj";

    [Header("Slider")]
    public GameObject minBtnObj;
    public Text minText;
    
    [Header("Scroll")]
    public GameObject decBtnObj;
    public Text exchangeAmountText;
    public GameObject addBtnObj;

    public GameObject maxBtnObj;
    public Text maxText;
    public Slider exchangeSlider;
    
    [Header("Cancel Btn")]
    public GameObject cancelBtnObj;
    
    [Header("Confirm Btn")]
    public GameObject confirmBtnObj;    

    #endregion

    #region Private Variable
    
    private string itemId;
    /// <summary>
    /// Number of boxes to use; UpdateExchangeCount keeps it within 1..itemCount. The step buttons
    /// change it with ++ or -- before that clamp runs.
    /// </summary>
    private int exchangeCount = 1;
    private int itemCount;
    /// <summary>
    /// The clicked reward slot, or null until a slot is clicked. Its GameObject name is sent to the
    /// server as the chosen reward.
    /// </summary>
    private GameObject choiceRewardObj;
    
    #endregion
    
    #region MasterData

    private Dictionary<string, MasterClass.Reward_Data> reward_data;
    private Dictionary<string, MasterClass.Item_Data> item_data;

    /// <summary>
    /// Slots spawned for the current box, handed back to the pool in Reset.
    /// </summary>
    private List<GameObject> rewardObjList = new List<GameObject>(); 
    
    private List<ENUM.MasterData> masterDataList = new List<ENUM.MasterData>();
    
    #endregion
    
    private void Awake()
    {
        // Only close, cancel and confirm are registered here. The min, max and step buttons depend
        // on the owned count, so they are wired on each open in CheckButtonEventByItemCount.
        RegisterBtnsEvent();
        
        SetUILocalizationLabel();
    }

    private void RegisterBtnsEvent()
    {
        EventListener.Get(closeBtnObj).onClick = OnClickFunction;
        EventListener.Get(cancelBtnObj).onClick = OnClickFunction;
        EventListener.Get(confirmBtnObj).onClick = OnClickFunction;
    }

    public void ChangeScrollPos()
    {
        // The slider value is truncated to an int, e.g. 3.7 becomes 3, then clamped and written
        // back.
        UpdateExchangeCount((int)exchangeSlider.value);
    }

    public override void SetInfo(params object[] _data)
    {
        itemId = Utility.LoadString(_data[0]);
    }

    /// <summary>
    /// Order matters: master data must load before CreateRewardObjs reads reward_data, and
    /// CheckButtonEventByItemCount sets itemCount before SetSliderMinAndMaxValue uses it as the
    /// maximum.
    /// </summary>
    public override void In()
    {
        SetMasterData();
        CheckButtonEventByItemCount();
        SetSliderMinAndMaxValue();
        CreateRewardObjs();
        base.In();
    }

    public override void Out(UnityAction action)
    {
        MasterDataManager.Instance.ResetMasterData(masterDataList);
        base.Out(action);
    }

    protected override void OnOut()
    {
        Reset();
    }

    /// <summary>
    /// The selection effect is moved back under its own node before the slots are despawned, so it
    /// does not go into the pool with the slot it was attached to. UpdateExchangeCount(1) runs with
    /// the current itemCount, and only then is itemCount set to 1.
    /// </summary>
    private void Reset()
    {
        selectedEffectObj.transform.SetParent(selectedEffectNodeObj.transform);
        selectedEffectObj.transform.localScale = Vector3.one;
        
        PoolManager.Instance.DespawnList(TAG, rewardObjList);
        
        UpdateExchangeCount(1);
        exchangeCount = 1;
        itemCount = 1;
        
        choiceRewardObj = null; 
    }

    private void SetUILocalizationLabel()
    {
        titleText.text = Localization.GetString("805020208"); //選擇欲開啟的道具
        minText.text = Localization.GetString("020000023"); //1個
        maxText.text = Localization.GetString("020000024"); //最大數
        Utility.GetComponent<Text>(cancelBtnObj, "Text").text = Localization.GetString("016000006"); //取消
        Utility.GetComponent<Text>(confirmBtnObj, "Text").text = Localization.GetString("016000005"); //獲得
    }

    public void OnClickFunction(GameObject clickedObj)
    {
        var audioName = (clickedObj == cancelBtnObj || clickedObj == closeBtnObj) ? CONST.SE_Close : CONST.SE_Common;
        AudioManager.Instance.PlayEffect(audioName);
        
        if (clickedObj == cancelBtnObj || clickedObj == closeBtnObj)
        {
            PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.ItemChoiceGiftBox);
        }
        else if (clickedObj == confirmBtnObj)
        {
            // The popup closes first; if no reward is selected, only a toast is shown and no
            // request is sent.
            PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.ItemChoiceGiftBox);
            if (choiceRewardObj == null)
            {
                //尚未選擇獎勵
                PanelManager.Instance.ShowToastMessage(Localization.GetString("805020210"), 1.0f);
            }
            else
            {
                // Captures the count at click time. The popup was just closed, and Reset sets
                // exchangeCount back to 1, so the callback relies on this copy.
                var usedCount = exchangeCount;
                GameAPI.Instance.Player_Item_Use(itemId, choiceRewardObj.name, usedCount, delegate(bool isSuccess, int errorCode, object userData)
                {
                    if (isSuccess)
                    {
                        // Each received entry becomes an ItemInfo, with its reward type cast to
                        // ItemOneSlotType.
                        var player_item_use = GameAPI.Instance.GetPlayer_Item_Use();
                        var receive_list = player_item_use.receive_list;
                        var rewardArr = new CLASS.ItemInfo[receive_list.Length];

                        for (int i = 0; i < receive_list.Length; i++)
                        {
                            rewardArr[i] = new CLASS.ItemInfo(receive_list[i].reward_id, (ENUM.ItemOneSlotType)receive_list[i].reward_type, receive_list[i].quantity, receive_list[i].reward_lv);
                        }
                        //關閉物品信息詳情Popup
                        PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.ItemInfo);

                        // The bag panel and local counts are reduced only when the obtain display
                        // calls this action on completion.
                        UnityAction completeAction = delegate
                        {
                            //更新新背包資訊
                            PanelManager.Instance.GetPanelScript<NewBag_Main>(ENUM.GamePanelType.NewBag).UpdateItemCount(itemId, -usedCount);
                            DataManager.Instance.DeductPlayerItem(itemId, usedCount);
                        };
                        
                        GameManager.Instance.ShowCommonObtain(rewardArr, true, completeAction);
                    }
                });
            }
        }
        else if (clickedObj == minBtnObj)
        {
            UpdateExchangeCount(1);
        }
        else if (clickedObj == maxBtnObj)
        {
            UpdateExchangeCount(itemCount);
        }
        else if (clickedObj == decBtnObj)
        {
            // The field is decremented before the clamp, e.g. 1 becomes 0, which
            // UpdateExchangeCount raises back to 1.
            UpdateExchangeCount(--exchangeCount);
        }
        else if (clickedObj == addBtnObj)
        {
            UpdateExchangeCount(++exchangeCount);
        }
    }

    private void SetMasterData()
    {
        item_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Item_Data>>(ENUM.MasterData.item_data, masterDataList);
        reward_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Reward_Data>>(ENUM.MasterData.giftbox_reward_data, masterDataList);
    }

    private void SetSliderMinAndMaxValue()
    {
        exchangeSlider.minValue = 1;
        exchangeSlider.maxValue = itemCount;
    }

    /// <summary>
    /// 當玩家道具個數為1時
    /// ，siIder最大最小值相等
    /// ，無法拖拉
    /// ，-最小+最大按鈕不用監聽
    /// </summary>
    private void CheckButtonEventByItemCount()
    {
        // With exactly one box the slider's minimum and maximum are both 1, so the step buttons
        // and slider listeners are removed rather than wired.
        itemCount = DataManager.Instance.GetPlayerItem(itemId);
        var isOnlyOneItem = (itemCount == 1);

        if (isOnlyOneItem)
        {
            EventListener.Get(minBtnObj).onClick = null;
            EventListener.Get(maxBtnObj).onClick = null;
            EventListener.Get(decBtnObj).onClick = null;
            EventListener.Get(addBtnObj).onClick = null;
            exchangeSlider.onValueChanged.RemoveAllListeners();
        }
        else
        {
            EventListener.Get(minBtnObj).onClick = OnClickFunction;
            EventListener.Get(maxBtnObj).onClick = OnClickFunction;
            EventListener.Get(decBtnObj).onClick = OnClickFunction;
            EventListener.Get(addBtnObj).onClick = OnClickFunction;
            
            exchangeSlider.onValueChanged.AddListener(delegate(float value){
                ChangeScrollPos();
            });
        }
    }

    private void CreateRewardObjs()
    {
        // Throws if the box id has no entry in the gift-box reward data.
        var rewards = reward_data[itemId];
        foreach (var reward in rewards.reward_list)
        {
            var singleRewardObj = PoolManager.Instance.SpawnInList(TAG, rewardObj, rewardObjList);
            EventListener.Get(singleRewardObj).onClick = OnClickChoiceReward;
            var item_OneSlot = singleRewardObj.GetComponentInChildren<Item_OneSlot>(true);
            
            // Only reward type 2 gets the long-press detail view; item types 6 and 4 also pass the
            // reward level to the slot.
            if (reward.type == 2)
            {
                //Item才要有物品名稱
                if (DataManager.Instance.GetItemType(reward.item_id) == 6 || DataManager.Instance.GetItemType(reward.item_id) == 4)
                {
                    item_OneSlot.SetInfo(reward.item_id, reward.count, reward.lv, (ENUM.ItemOneSlotType)reward.type).EnableLongPressShowItemDetail();
                }
                else
                {
                    item_OneSlot.SetInfo(reward.item_id, reward.count, (ENUM.ItemOneSlotType)reward.type).EnableLongPressShowItemDetail();
                }
            }
            else
            {
                item_OneSlot.SetInfo(reward.item_id, reward.count, (ENUM.ItemOneSlotType)reward.type);
            }
            //要打開
            singleRewardObj.SetActive(true);
        }
    }

    /// <summary>
    /// Marks the clicked slot as the choice by reparenting the effect onto it. SetAsFirstSibling
    /// places the effect first among the slot's children, so it draws behind them.
    /// </summary>
    public void OnClickChoiceReward(GameObject clickedObj)
    {
        AudioManager.Instance.PlayEffect(CONST.SE_Common);
        
        choiceRewardObj = clickedObj;
        selectedEffectObj.transform.SetParent(clickedObj.transform);
        selectedEffectObj.transform.position = clickedObj.transform.position;
        selectedEffectObj.transform.SetAsFirstSibling();
    }
    
    #region Scroll 組件
    /// <summary>
    /// Clamps the request and sets button state, e.g. with 5 owned: 7 gives 5 with add off and max
    /// highlighted, 0 gives 1 with dec off and min highlighted, and 3 stays 3 with both enabled.
    /// With one owned, the count is forced to 1 with both steps off. The text and slider are
    /// updated last.
    /// </summary>
    private void UpdateExchangeCount(int count)
    {
        var isOnlyOneItem = (itemCount == 1);

        if (isOnlyOneItem)
        {
            exchangeCount = 1;
            EnableSellRelateBtn(decBtnObj, false);
            EnableSellRelateBtn(addBtnObj, false);
            EnableObjTextHint(maxBtnObj);
            EnableObjTextHint(minBtnObj);
        }
        else
        {
            if (count >= itemCount)
            {
                exchangeCount = itemCount;
                EnableSellRelateBtn(decBtnObj, true);
                EnableSellRelateBtn(addBtnObj, false);
                EnableObjTextHint(maxBtnObj);
                DisableObjTextHint(minBtnObj);
            }
            else if (count <= 1)
            {
                exchangeCount = 1;
                EnableSellRelateBtn(decBtnObj, false);
                EnableSellRelateBtn(addBtnObj, true);
                DisableObjTextHint(maxBtnObj);
                EnableObjTextHint(minBtnObj);
            }
            else
            {
                exchangeCount = count;
                EnableSellRelateBtn(decBtnObj, true);
                EnableSellRelateBtn(addBtnObj, true);
                DisableObjTextHint(maxBtnObj);
                DisableObjTextHint(minBtnObj);
            }
        }

        exchangeAmountText.text = exchangeCount.ToString();
        exchangeSlider.value = exchangeCount;
    }

    private void EnableSellRelateBtn(GameObject btn, bool enable)
    {
        // Toggles raycastTarget on the child named Bg_Image, so the button stops taking clicks but
        // stays visible.
        Utility.GetComponent<Image>(btn, "Bg_Image").raycastTarget = enable;
    }
    
    private void EnableObjTextHint(GameObject obj)
    {
        // Any object other than maxBtnObj is treated as the min button; the colour only changes
        // while it is still white.
        if (obj == maxBtnObj)
        {
            if (maxText.color == Color.white)
            {
                maxText.color = Utility.HexToColor("#8FFF72FF");
            }
        }
        else
        {
            if (minText.color == Color.white)
            {
                minText.color = Utility.HexToColor("#8FFF72FF");
            }
        }
    }

    private void DisableObjTextHint(GameObject obj)
    {
        // Same min/max choice as EnableObjTextHint; this resets the label to white.
        if (obj == maxBtnObj)
        {
            if (maxText.color != Color.white)
            {
                maxText.color = Color.white;
            }
        }
        else
        {
            if (minText.color != Color.white)
            {
                minText.color = Color.white;
            }
        }
    }
    #endregion
}
