/*
 * Drives one draw button in a gacha panel. SetInfo takes a gacha list entry, an index into its
 * gachas array and a re-draw flag. From these it works out the state, the payment mode and the
 * cost, then sets the button text and sprite, the state labels and the cost icons. A click pauses
 * auto-scroll on the main gacha panel and shows a confirmation message; its confirm callback
 * GoGacha checks the balance and calls Gacha_Draw, and a successful draw opens the result panel.
 * gacha_Data, gachaSeries, gachaState, useType and gachaCost are set only in SetInfo, so SetInfo
 * must run before the button is clicked.
 */
using System;
using ElneRo;
using ENUM;
using APIClass;
using UnityEngine;
using UnityEngine.UI;


public class GachaButton_Slot : MonoBehaviour, IReset
{
    public GameObject state_obj;
    public GameObject point_obj;
    public VerticalLayoutGroup amount_root;
    public GameObject discountAmount_obj;
    public GameObject amount_obj;
    public GameObject gacha_btn;

    /// <summary>
    /// Free when consumption is zero; otherwise DataManager maps the entry's state value.
    /// </summary>
    GACHA_STATE gachaState;
    /// <summary>
    /// Set by CheckUseingTypeAndCost; selects the confirmation text in GetGachaMessage and the
    /// payment path in GoGacha.
    /// </summary>
    GachaUseType useType;
    public RawImage discountItem_rawImage;
    public RawImage amountItem_rawImage;
    public Image discountCurrency_image;
    public Image amountCurrency_image;
    APIClass.Gacha_List.Gacha_List_Data gacha_Data;
    int gachaSeries;
    /// <summary>
    /// Holds an item count, a free-draw count or a currency amount, depending on useType.
    /// </summary>
    int gachaCost;
    bool isReGacha;

    enum GachaUseType { UseItem, UseFree, UseConsumption }

    // Use this for initialization
    void Start()
    {
        // Start runs once per component, so the click handler is added only once.
        EventListener.Get(gacha_btn).onClick += OnClickFunction;
    }

    public void SetInfo(APIClass.Gacha_List.Gacha_List_Data data, int series, bool reGacha)
    {
        isReGacha = reGacha;
        gacha_Data = data;
        gachaSeries = series;
        gachaState = gacha_Data.consumption == 0 ? GACHA_STATE.Free : DataManager.Instance.GetGahaState(gacha_Data.gachas[gachaSeries].state);
        CheckUseingTypeAndCost();
		// A frequency above 10 shows "10 + 1" (11 gives "10 + 1"); otherwise the frequency itself
		// is shown (10 gives "10").
		string tenStr = (gacha_Data.gachas[gachaSeries].frequency > 10) ? "10 + 1" : Utility.LoadString(gacha_Data.gachas[gachaSeries].frequency);
		// Only the normal path sets up the full layout. The re-draw path updates only the button,
		// so it relies on labels and icons from an earlier SetInfo.
		if (!reGacha)
		{
			// Init must run before CheckState and GetIcon because it restores white colours and
			// re-fetches the image references those methods use.
			Init();
			Utility.GetComponent<Text>(gacha_btn, "Btn_Text").text = string.Format(Localization.GetString("023000003"), tenStr);
			string buttonImageStr = gachaSeries == 0 ? CONST.COMMON_BUTTON_YELLOW_TYPE_ONE : CONST.COMMON_BUTTON_BLUE_TYPE_ONE;
			Utility.GetComponent<Image>(gacha_btn, "Btn_Image").sprite = SpriteManager.Instance.LoadSprite(buttonImageStr);
			if ( gachaState == GACHA_STATE.Stop )
			{
				Utility.GetComponent<Text>(gacha_btn, "Btn_Text").color = Color.gray;
				Utility.GetComponent<Image>(gacha_btn, "Btn_Image").color = Color.gray;
			}
			CheckState();
			GetIcon();
		}
		else
		{
			if ( gachaState == GACHA_STATE.Stop )
			{
				// In re-draw mode a stopped gacha hides its button; in normal mode it is greyed
				// out instead.
				gacha_btn.SetActive(false);
			}
			else
			{
				// Re-draw buttons use red for series other than 0, where the normal path uses
				// blue.
				string buttonImageStr = gachaSeries == 0 ? CONST.COMMON_BUTTON_YELLOW_TYPE_ONE : CONST.COMMON_BUTTON_RED_TYPE_ONE;
				Utility.GetComponent<Text>(gacha_btn, "Btn_Text").text = Localization.GetString("023000012", tenStr);
				Utility.GetComponent<Image>(gacha_btn, "Btn_Image").sprite = SpriteManager.Instance.LoadSprite(buttonImageStr);
			}
		}
    }

    //限定類型只能是道具抽或消費貨幣抽
    private void CheckUseingTypeAndCost()
    {
        // With consumption zero the draw is paid in reception items, and cost is read as the item
        // count.
        if (gacha_Data.consumption == 0)
        {
            gachaCost = gacha_Data.gachas[gachaSeries].cost;
        }
        else if (gachaState == GACHA_STATE.UseItem || gachaState == GACHA_STATE.Free)
        {
            // Item or free draws are capped at 10 units, so frequency 11 ("10 + 1") costs 10.
            gachaCost = gacha_Data.gachas[gachaSeries].frequency > 10 ? 10 : gacha_Data.gachas[gachaSeries].frequency;
        }
        // && binds tighter than ||, so this reads (UseItem and enough items) or consumption zero;
        // a zero-consumption entry is always an item draw, whatever the player owns.
        if (gachaState == GACHA_STATE.UseItem && DataManager.Instance.GetPlayerItem(gacha_Data.reception_item_id) >= gachaCost || gacha_Data.consumption == 0)
        {
            useType = GachaUseType.UseItem;
        }
        else if (gachaState == GACHA_STATE.Free && gacha_Data.daily_free_last_count >= gachaCost)
        {
            // Free only if enough free draws remain: with 1 left and frequency 10, the cost is 10
            // and the check falls through to currency.
            useType = GachaUseType.UseFree;
        }
        else
        {
            // UseItem or Free states without enough items or free draws also reach here, and
            // gachaCost is overwritten with the currency price. A discount halves it with integer
            // division, so 25 becomes 12.
            gachaCost = gachaState == GACHA_STATE.Discount ? (gacha_Data.gachas[gachaSeries].cost / 2) : gacha_Data.gachas[gachaSeries].cost;
            useType = GachaUseType.UseConsumption;
        }
    }

    //處理折扣和免費的狀態
    void CheckState()
    {
        // The marker appears only for single draws while free draws remain.
        point_obj.SetActive(gacha_Data.daily_free_last_count != 0 && gacha_Data.gachas[gachaSeries].frequency == 1);
        switch (gachaState)
        {
            case GACHA_STATE.Discount:
                Utility.GetComponent<Text>(state_obj, "Tip_Text").text = Localization.GetString("023000007");
                discountAmount_obj.SetActive(true);
                // Recomputes the vertical layout after the discount row is switched on.
                amount_root.CalculateLayoutInputVertical();
                // The original price goes on the discount row and the halved price on the main
                // row; the halved price matches gachaCost from CheckUseingTypeAndCost.
                Utility.GetComponent<Text>(discountAmount_obj, "Amount_Text").text = Utility.LoadString(gacha_Data.gachas[gachaSeries].cost);
                Utility.GetComponent<Text>(amount_obj, "Amount_Text").text = Utility.LoadString(gacha_Data.gachas[gachaSeries].cost / 2);
                break;
            case GACHA_STATE.Free:
                state_obj.SetActive(true);
                Utility.GetComponent<Text>(state_obj, "Tip_Text").text = Localization.GetString("023000024");
                discountAmount_obj.SetActive(false);
                Utility.GetComponent<Text>(amount_obj, "Amount_Text").text = Utility.LoadString(gacha_Data.gachas[gachaSeries].cost);
                break;
            case GACHA_STATE.UseItem:
            case GACHA_STATE.Normal:
            case GACHA_STATE.Stop:
                // The state tip shows here under the same rule as point_obj.
                state_obj.SetActive(gacha_Data.daily_free_last_count != 0 && gacha_Data.gachas[gachaSeries].frequency == 1);
                discountAmount_obj.SetActive(false);
                Utility.GetComponent<Text>(amount_obj, "Amount_Text").text = Utility.LoadString(gacha_Data.gachas[gachaSeries].cost);
                break;
        }
    }

    void GetIcon()
    {
        // Exactly one pair is visible: currency sprites when consumption is non-zero, item raw
        // images when it is zero.
        discountCurrency_image.gameObject.SetActive(gacha_Data.consumption != 0);
        amountCurrency_image.gameObject.SetActive(gacha_Data.consumption != 0);
        discountItem_rawImage.gameObject.SetActive(gacha_Data.consumption == 0);
        amountItem_rawImage.gameObject.SetActive(gacha_Data.consumption == 0);
        if (gacha_Data.consumption == 0)
        {
            // Icons load asynchronously; the callback makes each image opaque, and Reset makes it
            // transparent again.
            AssetBundleManager.Instance.LoadUI(DataManager.Instance.GetItemData(gacha_Data.reception_item_id).icon_resource, discountItem_rawImage,
                () => { Utility.SetAlpha(discountItem_rawImage.transform, 1); });
            AssetBundleManager.Instance.LoadUI(DataManager.Instance.GetItemData(gacha_Data.reception_item_id).icon_resource, amountItem_rawImage,
                () => { Utility.SetAlpha(amountItem_rawImage.transform, 1); });
        }
        else
        {
            discountCurrency_image.sprite = SpriteManager.Instance.GetCurrencySprite(gacha_Data.consumption);
            amountCurrency_image.sprite = SpriteManager.Instance.GetCurrencySprite(gacha_Data.consumption);
        }
    }

    int GetCurrencyAmount()
    {
        // Any consumption value without a case returns 0, so CheckCurrencyAmount treats the player
        // as short unless the cost is 0 or less.
        switch ((ENUM.Currency)gacha_Data.consumption)
        {
            case ENUM.Currency.gold:
                return GameAPI.Instance.GetPlayer_Me().user_data.gold;
            case ENUM.Currency.honor_gold:
                return GameAPI.Instance.GetPlayer_Me().user_data.honor_gold;
            case ENUM.Currency.honor_silver:
                return GameAPI.Instance.GetPlayer_Me().user_data.honor_silver;
            case ENUM.Currency.guild_gold:
                return GameAPI.Instance.GetPlayer_Me().user_data.guild_gold;
            case ENUM.Currency.equip_frag_gold:
                return GameAPI.Instance.GetPlayer_Me().user_data.equip_frag_gold;
            case ENUM.Currency.quartz:
                return DataManager.Instance.GetPlayerTotalQuartz();
            case ENUM.Currency.friend_point:
                return GameAPI.Instance.GetPlayer_Me().user_data.friend_point;
            default:
                return 0;
        }
    }

    void CheckGacha()
    {
        // Auto-scroll is paused before the Stop check, so it is paused even when no message
        // follows.
        PanelManager.Instance.GetPanelScript<GachaInfo_Main>(GamePanelType.GachaInfo, PanelType.Main).PauseAutoScrol();
        // In re-draw mode the message has no cancel callback; otherwise cancelling resumes
        // auto-scroll through SetAutoScrol.
        if (gachaState != GACHA_STATE.Stop)
        {
            if (isReGacha)
                PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), GetGachaMessage(), GoGacha, null);
            else
                PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), GetGachaMessage(), GoGacha, PanelManager.Instance.GetPanelScript<GachaInfo_Main>(GamePanelType.GachaInfo,PanelType.Main).SetAutoScrol);
        }
    }

    void CheckCurrencyAmount(int amount, int targetCost, GACHA_STATE state)
    {
        // amount is the live balance and targetCost is gachaCost, e.g. 40 owned against a cost of
        // 50 shows a message instead of drawing.
        if (amount >= targetCost)
        {
            if (state == GACHA_STATE.UseItem)
            {
                // Items are deducted locally before the draw request is sent, not when its
                // response arrives.
                DataManager.Instance.DeductPlayerItem(gacha_Data.reception_item_id, targetCost);
            }
            GameAPI.Instance.Gacha_Draw(gacha_Data.gacha_series_id, gacha_Data.gachas[gachaSeries].gacha_id, 0, OnGachaDraw);
        }
        else
        {
            // Consumption 1 offers the gold purchase pop-up and consumption 7 the IAP panel; other
            // values show only a notice naming the item or currency.
            if (gacha_Data.consumption == 1)
            {
                PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("810000001"), GoBuyGold, null);
            }
            else if (gacha_Data.consumption == 7)
            {
                PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("810000002"), GoBuyQuartz, null);
            }
            else 
            { 
                var tempStr = gachaState == GACHA_STATE.UseItem ? DataManager.Instance.GetItemName(gacha_Data.reception_item_id) : DataManager.Instance.GetCurrencyName(gacha_Data.consumption);
                PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), string.Format(Localization.GetString("023000030"), tempStr), MessageType.Confirm);
            }
        }
    }

    void GoBuyGold()
    {
        AudioManager.Instance.PlayEffect(CONST.SE_Common);
        PanelManager.Instance.ShowPopPanel(PopPanelType.BuyGold);
    }

    void GoBuyQuartz()
    {
        AudioManager.Instance.PlayEffect(CONST.SE_Common);
        PanelManager.Instance.SetPanelInfo(GamePanelType.IAP, PanelType.Main, IAP_Main.Type.IAP);
        PanelManager.Instance.ShowPanel(GamePanelType.IAP, 0f);
    }

    string GetGachaMessage()
    {
        switch (useType)
        {
            case GachaUseType.UseItem:
                // Item draws pass an empty string as the amount argument.
                return string.Format(Localization.GetString("023000025"), DataManager.Instance.GetItemName(gacha_Data.reception_item_id), "");
            case GachaUseType.UseFree:
                return Localization.GetString("023000029");
            case GachaUseType.UseConsumption:
                return string.Format(Localization.GetString("023000025"), DataManager.Instance.GetCurrencyIconKey(gacha_Data.consumption), gachaCost);
            default:
                return string.Format(Localization.GetString("023000025"), DataManager.Instance.GetCurrencyIconKey(gacha_Data.consumption), gachaCost);
        }
    }

    void GoGacha()
    {
        // The confirmation message is closed before payment is checked.
        PanelManager.Instance.ClosePopPanel(PopPanelType.CommonMessage);
        AudioManager.Instance.PlayEffect(CONST.SE_Common);
        switch (useType)
        {
            case GachaUseType.UseItem:
                // The item count is read again at confirm time, so it can differ from the count
                // checked in SetInfo.
                CheckCurrencyAmount(DataManager.Instance.GetPlayerItem(gacha_Data.reception_item_id), gachaCost, GACHA_STATE.UseItem);
                break;
            case GachaUseType.UseFree:
                // Free draws go straight to the request without a balance check.
                GameAPI.Instance.Gacha_Draw(gacha_Data.gacha_series_id, gacha_Data.gachas[gachaSeries].gacha_id, 0,OnGachaDraw);
                break;
            case GachaUseType.UseConsumption:
                // Passing Normal keeps CheckCurrencyAmount from deducting items.
                CheckCurrencyAmount(GetCurrencyAmount(), gachaCost, GACHA_STATE.Normal);
                break;
            default:
                break;
        }
    }

    #region Reset
    void Init()
    {
        state_obj.SetActive(true);
        discountAmount_obj.SetActive(true);
        Utility.GetComponent<Text>(state_obj, "Tip_Text").text = Localization.GetString("023000024");
        Utility.GetComponent<Text>(gacha_btn, "Btn_Text").color = Color.white;
        Utility.GetComponent<Image>(gacha_btn, "Btn_Image").color = Color.white;

        // Replaces the inspector-assigned image references with those found on the named children.
        discountItem_rawImage = Utility.GetComponent<RawImage>(discountAmount_obj, "Item_RawImage");
        amountItem_rawImage = Utility.GetComponent<RawImage>(amount_obj, "Item_RawImage");
        discountCurrency_image = Utility.GetComponent<Image>(discountAmount_obj, "Icon_Image");
        amountCurrency_image = Utility.GetComponent<Image>(amount_obj, "Icon_Image");
    }

    public void Reset()
    {
        // Images are loaded only on the normal path, so re-draw slots leave them untouched.
        if (!isReGacha)
        {
            Utility.SetAlpha(amountItem_rawImage.transform, 0);
            Utility.SetAlpha(discountItem_rawImage.transform, 0);
            discountItem_rawImage.texture = null;
            amountItem_rawImage.texture = null;
        }
    }
    #endregion Reset

    #region CallBackMessage
    void OnGachaDraw(bool isSuccess, int errorCode, System.Object userData)
    {
        if (isSuccess)
        {
            // The result panel receives the server's draw list, this entry and the re-draw flag.
            PanelManager.Instance.SetPanelInfo(GamePanelType.GachaShow, PanelType.Main, GameAPI.Instance.GetGacha_Draw().draw_list, gacha_Data, isReGacha);
            PanelManager.Instance.ShowPanel(GamePanelType.GachaShow, 0f);
            PanelManager.Instance.ClosePopPanel(PopPanelType.CommonMessage);
        }
    }
    #endregion CallBackMessage

    #region EventListener
    void OnClickFunction(GameObject btn)
    {
        // Guards against clicks on other objects reaching this handler.
        if (btn == gacha_btn)
        {
            AudioManager.Instance.PlayEffect(CONST.SE_Common);
            CheckGacha();
        }
    }
    #endregion
}
