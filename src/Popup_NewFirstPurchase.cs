/*
 * Shows the staged first-purchase offer from the cached Event_Firstv2_Transaction response.
 * Depending on the server status fields, the popup claims a reward, sends the player to the shop,
 * or starts a single in-app purchase. In loads the character master data and calls
 * RefreshUI(true), which fills every section and then runs the base In. After a claim, the
 * transaction data is fetched again, and the popup either redraws for the next stage or closes.
 * buy_status compared against RECEIVED decides the layout: at or below it only the background art
 * is shown, and above it the character board, hint, bonus line and cost node appear.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using APIClass;
using CLASS;
using ENUM;
using ElneRo;
using CodeStage.AntiCheat.ObscuredTypes;
using MasterClass;
using DG.Tweening;

public class  Popup_NewFirstPurchase: GamePanel
{
    /// <summary>
    /// Values of receiving_status, which decide what the confirm button does and how it looks.
    /// </summary>
    private enum BUTTON_RECEVIE_STATUS
    {
        WAIT_FOR_RECEIVE = 1,
        GOTO_PURCHASE = 2,
        RECEIVED = 3,
    }

    /// <summary>
    /// Values of buy_type. Types 3 and 19 are handled the same everywhere: they show a spending
    /// progress bar and send the player to the shop.
    /// </summary>
    private enum PURCHASE_TYPE
    {
        SINGLE_PURCHASE = 2,
        ACCUMULATION_PURCHASE= 3,
        ACCUMULATION_PURCHASE_TYPE_TWO = 19,
    }

    public Image frameImage;
    public RawImage bgRawImage;

    public GameObject commonBoardObj;

    public RawImage charRawImage;
    public Text charMurmurText;
    public Text hintTitleText;
    public Text charTalentNameText;

    public GameObject upNodeObj;
    public Text upTitleText;
    public Text upValueText;

    public GameObject rewardObj;
    const string POOL_REWARD_OBJ_TAG = "Popup_NewFirstPurchase_rewardObj";

    public GameObject costNodeObj;
    public Text costTitleText;
    public Text costAmountText;
    public Text costCodeSymbolText;

    public GameObject progressBarNodeObj;
    public Image progressImage;
    public Text progressText;

    public GameObject closeBtnObj;
    public GameObject confirmBtnObj;

    List<GameObject> rewardObjList = new List<GameObject>();
    Sequence m_Sequence;

    /// <summary>
    /// Set only after the store product info has loaded. A single-purchase confirm tap does nothing
    /// until then.
    /// </summary>
    bool alreadyInitialIap = false;

    /// <summary>
    /// Collects the master tables loaded by SetMasterData so Out can release them together.
    /// </summary>
    List<MasterData> masterDataList = new List<MasterData>();

    Dictionary<string, Char_Intimacy_Data> char_intimacy_data;
    Dictionary<string, Character_Data> character_data;

    /// <summary>
    /// Always reads the latest cached response, so after Event_Firstv2_Transaction is called again
    /// every section sees the new stage.
    /// </summary>
    APIClass.Event_Firstv2_Transaction firstPurchaseData
    {
        get { return GameAPI.Instance.GetEvent_Firstv2_Transaction(); }
    }

    void Awake()
    {
        RegisterBtnsEvent();
    }
    void RegisterBtnsEvent()
    {
        EventListener.Get(closeBtnObj).onClick = OnClickFunction;
        EventListener.Get(confirmBtnObj).onClick = OnClickFunction;
    }

    public override void In()
    {
        // Loaded before RefreshUI because SetCharacter reads char_intimacy_data.
        SetMasterData();
        RefreshUI(true);
        frameImage.gameObject.SetActive(true);
        // Fades the backdrop frame to half opacity, and Out fades it back to 0 before hiding it.
        frameImage.DOFade(0.5f, 0.25f);
    }

    void SetMasterData()
    {
        character_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Character_Data>>(MasterData.character_data, masterDataList);
        char_intimacy_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Char_Intimacy_Data>>(MasterData.char_intimacy_data, masterDataList);
    }

    protected override void OnOut()
    {
        Reset();

        // Once the popup closes, the lobby moves on to its next queued popup, but only while no
        // event is playing and the lobby is the current panel.
        if (!EventManager.Instance.IsPlaying && GamePanelManager.Instance.CurrentPanel.type == GamePanelType.GameLobby)
        {
            PanelManager.Instance.GetPanelScript<GameLobby_Main>(GamePanelType.GameLobby, PanelType.Main).CheckNextPopupQueue();
        }
    }

    public override void Out(UnityAction action = null)
    {
        frameImage.DOFade(0.0f, 0.5f).OnComplete(() => frameImage.gameObject.SetActive(false));
        // Releases the master data loaded in In, so character_data and char_intimacy_data must not
        // be read after Out.
        MasterDataManager.Instance.ResetMasterData(masterDataList);
        base.Out(action);
    }

    public void OnClickFunction(GameObject clickedObj)
    {
        string soundName = (clickedObj == closeBtnObj) ? CONST.SE_Close : CONST.SE_Common;
        AudioManager.Instance.PlayEffect(soundName);

        if (clickedObj == closeBtnObj)
        {
            PanelManager.Instance.ClosePopPanel(PopPanelType.NewFirstPurchase);
        }
        else if (clickedObj == confirmBtnObj)
        {
            // The confirm action depends on receiving_status. RECEIVED, and any other value, does
            // nothing.
            if (firstPurchaseData.receiving_status == (int)BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE)
            {
                GameAPI.Instance.Event_Firstv2_Transaction_Receive(firstPurchaseData.activity_id, firstPurchaseData.aid, (isSuccess, errorCode, userData) => {
                    if (isSuccess)
                    {
                        ItemInfo[] gotItemData = new ItemInfo[GameAPI.Instance.GetEvent_Firstv2_Transaction_Receive().receive_list.Length];
                        APIClass.Event_Firstv2_Transaction_Receive.Receive_List receiveData;

                        // Runs after the player dismisses the obtain display. It refreshes the
                        // transaction data to find whether another stage is available.
                        UnityAction completeAction = () => {
                            GameAPI.Instance.Event_Firstv2_Transaction((isSuccess2, errorCode2, userData2) => {
                                if (isSuccess2)
                                {
                                    // 判斷伺服器回傳的，是否達成下一階段領獎的條件，則讓彈窗刷新
                                    if (firstPurchaseData.view_status)
                                    {
                                        // Called without base.In, because the popup is already
                                        // open and only its contents need redrawing.
                                        RefreshUI();
                                    }
                                    // 反之，代表已經都領完此階段的獎勵，把彈窗顯示的button藏起來
                                    else
                                    {
                                        PanelManager.Instance.GetPanelScript<GameLobby_Top>(GamePanelType.GameLobby, PanelType.Top).CheckShowNewFirstPurchaseButton();
                                        PanelManager.Instance.ClosePopPanel(PopPanelType.NewFirstPurchase);
                                    }
                                }
                            });
                        };

                        for (int i = 0; i < GameAPI.Instance.GetEvent_Firstv2_Transaction_Receive().receive_list.Length; i++)
                        {
                            receiveData = GameAPI.Instance.GetEvent_Firstv2_Transaction_Receive().receive_list[i];
                            gotItemData[i] = new ItemInfo(receiveData.reward_id, (ItemOneSlotType)receiveData.reward_type, receiveData.quantity, receiveData.reward_lv);
                        }
                        // Shows the claimed items and passes completeAction so the stage check
                        // waits until the display is dismissed.
                        GameManager.Instance.ShowCommonObtain(gotItemData, true, completeAction);
                    }
                });
            }
            else if(firstPurchaseData.receiving_status == (int)BUTTON_RECEVIE_STATUS.GOTO_PURCHASE)
            {
                // Accumulated-spend offers have no single product, so the popup closes and opens
                // the main IAP panel.
                if (firstPurchaseData.buy_type == (int)PURCHASE_TYPE.ACCUMULATION_PURCHASE || firstPurchaseData.buy_type == (int)PURCHASE_TYPE.ACCUMULATION_PURCHASE_TYPE_TWO)
                {
                    PanelManager.Instance.ClosePopPanel(PopPanelType.NewFirstPurchase);
                    PanelManager.Instance.SetPanelInfo(GamePanelType.IAP, PanelType.Main, IAP_Main.Type.IAP);
                    PanelManager.Instance.ShowPanel(GamePanelType.IAP);
                }
                else if (firstPurchaseData.buy_type == (int)PURCHASE_TYPE.SINGLE_PURCHASE && alreadyInitialIap)
                {
                    // Product serial and id come from the offer. On success the status is set
                    // locally to WAIT_FOR_RECEIVE so the next tap claims the reward without
                    // another fetch.
                    GameManager.Instance.Purchase(0, "0", "0", firstPurchaseData.product_serial_number, firstPurchaseData.product_id, () => {
                        firstPurchaseData.receiving_status = (int)BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE;
                        SetConfirmButton();
                    });
                }
            }
        }
    }

    /// <summary>
    /// Clears loaded textures, hides the optional sections and returns pooled reward slots, so the
    /// next open starts empty. It also clears alreadyInitialIap so a purchase waits for fresh
    /// product info.
    /// </summary>
    public void Reset()
    {
        bgRawImage.texture = null;
        bgRawImage.gameObject.SetActive(false);
        charRawImage.texture = null;
        charRawImage.gameObject.SetActive(false);
        upNodeObj.SetActive(false);
        costNodeObj.SetActive(false);
        progressBarNodeObj.SetActive(false);
        alreadyInitialIap = false;

        InactiveSpecialRewardEffect();
        PoolManager.Instance.DespawnList(POOL_REWARD_OBJ_TAG, rewardObjList);
    }
    /// <summary>
    /// The order matters in one place: CheckInitialIap starts the store request before SetCost
    /// runs, and the price text is filled in later by its callback.
    /// </summary>
    void RefreshUI(bool need_base_in = false)
    {
        CheckInitialIap();
        CheckDownloadBackground();
        CheckCommonBoardNodeActive();
        SetCost();
        SetCostProgress();
        SetHint();
        SetUpNode();
        CreateRewardObjs();
        SetConfirmButton();
        SetCharacter();

        if (need_base_in)
        {
            base.In();
        }
    }

    void CheckInitialIap()
    {
        // Cleared first, so a purchase tap between a refresh and the end of the store request is
        // ignored.
        alreadyInitialIap = false;

        if (firstPurchaseData.buy_type == (int)PURCHASE_TYPE.SINGLE_PURCHASE)
        {
            string[] productIdList = new string[] { firstPurchaseData.product_id };
            GameManager.Instance.InitIAPInfo(productIdList, () => {

                ElneRo.API.Product iapInfo = new ElneRo.API.Product();
                // Finds the store product matching the offer's product id. If none matches, the
                // default-constructed Product is used.
                foreach (ElneRo.API.Product product in ElneRo.API.Instance.GetProductInfo().products)
                {
                    if (product.id == firstPurchaseData.product_id)
                    {
                        iapInfo = product;
                        break;
                    }
                }
                
                string[] priceArray = iapInfo.price.Split('.');
                // For TWD the price is cut at the decimal point, so "120.00" displays as "120".
                // Other currencies keep the full string.
                string displayPrice = iapInfo.currencyCode == "TWD" ? priceArray[0] : iapInfo.price;
                costAmountText.text = displayPrice;
                costCodeSymbolText.text = iapInfo.currencyCode + iapInfo.currencySymbol;

                alreadyInitialIap = true;
            });
        }
    }
    void CheckDownloadBackground()
    {
        // The background art is loaded only for the lower stages, and the higher stages hide it.
        if(firstPurchaseData.buy_status <= (int)BUTTON_RECEVIE_STATUS.RECEIVED)
        {
            AssetBundleManager.Instance.LoadUI(firstPurchaseData.img, bgRawImage);
        }
        else
        {
            bgRawImage.gameObject.SetActive(false);
        }
    }
    void SetCharacter()
    {
        if (firstPurchaseData.buy_status > (int)BUTTON_RECEVIE_STATUS.RECEIVED)
        {
            AssetBundleManager.Instance.LoadCharacter(firstPurchaseData.char_id, charRawImage);
            // The murmur line is the first quality_voice_4 key of the offer character's intimacy
            // entry, so char_intimacy_data must hold char_id.
            charMurmurText.text = Localization.GetString(char_intimacy_data[firstPurchaseData.char_id].quality_voice_4[0]);
        }           
    }
    void SetConfirmButton()
    {
        string buttonSpriteName = string.Empty;
        string confirmButtonText = string.Empty;

        // Yellow is used only for GOTO_PURCHASE. Claim and received states use red.
        buttonSpriteName = (firstPurchaseData.receiving_status == (int)BUTTON_RECEVIE_STATUS.GOTO_PURCHASE) ? CONST.COMMON_BUTTON_YELLOW_TYPE_ONE : CONST.COMMON_BUTTON_RED_TYPE_ONE;

        // RECEIVED has no case, so its label stays empty, and an unknown buy_type under
        // GOTO_PURCHASE does the same.
        switch((BUTTON_RECEVIE_STATUS)firstPurchaseData.receiving_status)
        {           
            case BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE:
                confirmButtonText = Localization.GetString("005000026");
                break;
            case BUTTON_RECEVIE_STATUS.GOTO_PURCHASE:
                if (firstPurchaseData.buy_type == (int)PURCHASE_TYPE.SINGLE_PURCHASE)
                {
                    confirmButtonText = Localization.GetString("041000068");
                }
                else if (firstPurchaseData.buy_type == (int)PURCHASE_TYPE.ACCUMULATION_PURCHASE || firstPurchaseData.buy_type == (int)PURCHASE_TYPE.ACCUMULATION_PURCHASE_TYPE_TWO)
                {
                    confirmButtonText = Localization.GetString("041000014");
                }
                break;
        }

        // The red dot shows only while a reward is waiting to be claimed.
        confirmBtnObj.transform.Find("RedPoint_Image").gameObject.SetActive(firstPurchaseData.receiving_status == (int)BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE);
        Utility.GetComponent<Image>(confirmBtnObj, "Image").sprite = SpriteManager.Instance.LoadSprite(buttonSpriteName);
        Utility.GetComponent<Text>(confirmBtnObj, "Text").text = confirmButtonText;
    }
    void CreateRewardObjs()
    {
        // Turns off the special-reward markers on the old slots before returning them to the pool,
        // so reused slots do not keep a stale marker.
        InactiveSpecialRewardEffect();
        PoolManager.Instance.DespawnList(POOL_REWARD_OBJ_TAG, rewardObjList);

        foreach (APIClass.Event_Firstv2_Transaction.Reward_List reward in firstPurchaseData.reward_list)
        {
            GameObject itemGmaeObj = PoolManager.Instance.SpawnInList(POOL_REWARD_OBJ_TAG, rewardObj, rewardObjList);
            Item_OneSlot itemScript = itemGmaeObj.GetComponentInChildren<Item_OneSlot>(true);
            if (reward.reward_type == (int)ItemOneSlotType.Data)
            {
                // For item types 6 and 4 the reward level is also passed. Every Data-type reward
                // gets long-press details.
                if (DataManager.Instance.GetItemType(reward.reward_id) == 6 || DataManager.Instance.GetItemType(reward.reward_id) == 4)
                {
                    itemScript.SetInfo(reward.reward_id, reward.quantity, reward.reward_lv, (ItemOneSlotType)reward.reward_type).EnableLongPressShowItemDetail();
                }
                else
                {
                    itemScript.SetInfo(reward.reward_id, reward.quantity, (ItemOneSlotType)reward.reward_type).EnableLongPressShowItemDetail();
                }
            }
            else
            {
                itemScript.SetInfo(reward.reward_id, reward.quantity, (ItemOneSlotType)reward.reward_type);
            }
            itemGmaeObj.SetActive(true);

            // The special_reward child may not exist in the prefab, so it is checked before being
            // shown according to reward_sp.
            if (itemGmaeObj.transform.Find("special_reward") != null)
            {
                itemGmaeObj.transform.Find("special_reward").gameObject.SetActive(reward.reward_sp);
            }
        }
    }
    void SetUpNode()
    {
        if (firstPurchaseData.buy_status > (int)BUTTON_RECEVIE_STATUS.RECEIVED)
        {
            // The bonus line is shown only when both description_2 and description_3 pass
            // StringCheck. Otherwise it is hidden.
            if (Utility.StringCheck(firstPurchaseData.description_2) && Utility.StringCheck(firstPurchaseData.description_3))
            {
                upNodeObj.SetActive(true);
                upTitleText.text = firstPurchaseData.description_2;
                upValueText.text = firstPurchaseData.description_3;
            }
            else
            {
                upNodeObj.SetActive(false);
            }
        }
    }
    void SetHint()
    {
        if (firstPurchaseData.buy_status > (int)BUTTON_RECEVIE_STATUS.RECEIVED)
        {
            hintTitleText.text = firstPurchaseData.description_1;
            // Shows the character's talent and name joined by a space.
            charTalentNameText.text = DataManager.Instance.GetCharacterTalent(firstPurchaseData.char_id) + " " + DataManager.Instance.GetCharacterName(firstPurchaseData.char_id);
        }
    }
    void SetCostProgress()
    {
        if (firstPurchaseData.buy_type == (int)PURCHASE_TYPE.ACCUMULATION_PURCHASE || firstPurchaseData.buy_type == (int)PURCHASE_TYPE.ACCUMULATION_PURCHASE_TYPE_TWO)
        {
            progressBarNodeObj.SetActive(true);
            // The float cast keeps the division fractional, so 300 spent of a 1000 price fills 0.3
            // and shows "300/1000".
            progressImage.fillAmount = (float)firstPurchaseData.buy_amount / firstPurchaseData.price;
            progressText.text = firstPurchaseData.buy_amount + "/" + firstPurchaseData.price;
        }
        else
        {
            progressBarNodeObj.SetActive(false);
        }
    }
    void SetCost()
    {
        // 當購買狀態等於已購買則不顯示任何與消耗有關的數字或文字
        if (firstPurchaseData.buy_status <= (int)BUTTON_RECEVIE_STATUS.RECEIVED)
        {
            costNodeObj.SetActive(false);
        }
        else
        {
            costNodeObj.SetActive(true);
            costTitleText.text = firstPurchaseData.title_1;
            if (firstPurchaseData.buy_type == (int)PURCHASE_TYPE.ACCUMULATION_PURCHASE || firstPurchaseData.buy_type == (int)PURCHASE_TYPE.ACCUMULATION_PURCHASE_TYPE_TWO)
            {
                // Accumulated offers show the target total from the server, with title_2 as the
                // unit text.
                costAmountText.text = firstPurchaseData.price.ToString();
                costCodeSymbolText.text = firstPurchaseData.title_2;
            }
            else if (firstPurchaseData.buy_type == (int)PURCHASE_TYPE.SINGLE_PURCHASE)
            {
                // 單次購票的金額文字是透過 getProductInfo 取得與設定，所以此處不用 API 提供的數字
            }
            else
            {
                // Any buy_type other than 2, 3 or 19 is logged, and no amount is shown for it.
                Debug.LogError("使用到未定義type : " + firstPurchaseData.buy_type);
            }
        }
    }
    void CheckCommonBoardNodeActive()
    {
        bool isShow = firstPurchaseData.buy_status > (int)BUTTON_RECEVIE_STATUS.RECEIVED;
        // The shared character board appears only for the higher stages, matching SetCharacter,
        // SetHint and SetUpNode.
        commonBoardObj.SetActive(isShow);
    }

    void InactiveSpecialRewardEffect()
    {
        // Walks the slots that are still spawned and hides the special_reward child wherever it
        // exists.
        foreach (GameObject itemGmaeObj in rewardObjList)
        {
            if (itemGmaeObj.transform.Find("special_reward") != null)
            {
                itemGmaeObj.transform.Find("special_reward").gameObject.SetActive(false);
            }
        }
    }
}
