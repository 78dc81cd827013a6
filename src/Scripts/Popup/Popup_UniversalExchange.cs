/*
 * Popup for choosing how many of one item to turn into character fragments. SetInfo takes the item
 * data, the owned count and the item ID. The slider, the min and max buttons and the minus and
 * plus buttons all funnel into UpdateExchangeCount. That method clamps the count to 1..itemCount,
 * turns button hit-testing on or off, highlights the Min and Max labels at the limits, and updates
 * both item slots and the slider. The exchange button passes the item, the count and the fragment
 * total to the ExchangeConfirm popup.
 */
using UnityEngine;
using UnityEngine.UI;
using ElneRo;
using ENUM;
using static CONST;

public class Popup_UniversalExchange : GamePanel
{
    [Header ("標題"), SerializeField]
    public Text titleText;

    [Header ("關閉按鈕"), SerializeField]
    public GameObject closeBtn;

    [Header ("質變石圖示"), SerializeField]
    public GameObject forExchangeItemObj;
    
    [Header ("質變石標題"), SerializeField]
    public Text forExchangeItemTitleText;
    
    [Header ("獲得角色碎片圖示"), SerializeField]
    public GameObject getFragObj;
    
    [Header ("獲得角色碎片標題"), SerializeField]
    public Text getFragTitleText;
    
    [Header ("最小按鈕"), SerializeField]
    public GameObject minBtnObj;
    
    [Header ("最小文字"), SerializeField]
    public Text minText;
    
    [Header ("減少按鈕"), SerializeField]
    public GameObject decBtnObj;
    
    [Header ("兌換數量標題"), SerializeField]
    public Text exchangeAmountTitleText;
    
    [Header ("兌換數量文字"), SerializeField]
    public Text exchangeAmountText;

    [Header ("新增按鈕"), SerializeField]
    public GameObject addBtnObj;

    [Header ("最大按鈕"), SerializeField]
    public GameObject maxBtnObj;
    
    [Header ("最大文字"), SerializeField]
    public Text maxText;

    [Header ("滑動條"), SerializeField]
    public Slider exchangeSlider;

    [Header ("兌換按鈕"), SerializeField]
    public GameObject exchangeBtnObj;

    private APIClass.Master_Data_Daily.Item_Data itemDetailInfo;
    private Item_OneSlot forExchangeItemObjItemOneSlotScript;
    private Item_OneSlot getFragObjItemOneSlotScript;

    private int itemCount;
    private int exchangeCount;
    private string itemId;
    
    private void Awake()
    {
        SetUILocalizationLabel();
        RegisterBtnEvent();
        FindObjScript();
    }

    private void SetUILocalizationLabel()
    {
        titleText.text = Localization.GetString ("001000012");
        forExchangeItemTitleText.text = Localization.GetString ("020000019");
        getFragTitleText.text = Localization.GetString ("020000020");
        exchangeAmountTitleText.text = Localization.GetString ("020000014");
        minText.text = Localization.GetString ("020000023");
        maxText.text = Localization.GetString ("020000024");
    }

    private void RegisterBtnEvent()
    {
        EventListener.Get (closeBtn).onClick      = OnClickFunction;
        EventListener.Get (exchangeBtnObj).onClick  = OnClickFunction;
        EventListener.Get (minBtnObj).onClick      = OnClickFunction;
        EventListener.Get (maxBtnObj).onClick      = OnClickFunction;
        EventListener.Get (decBtnObj).onClick    = OnClickFunction;
        EventListener.Get (addBtnObj).onClick    = OnClickFunction;
        // Dragging the slider sends its value through the same clamp as the buttons.
        exchangeSlider.onValueChanged.AddListener (delegate
        {
            ChangeScrollPos (); //滑動條
        });
    }

    private void FindObjScript()
    {
        forExchangeItemObjItemOneSlotScript = forExchangeItemObj.GetComponent<Item_OneSlot>();
        getFragObjItemOneSlotScript = getFragObj.GetComponent<Item_OneSlot>();
    }

    private void Start()
    {
        exchangeCount = 1;
    }

    public void ChangeScrollPos()
    {
        // The cast truncates a fractional slider value, for example 3.7 becomes 3.
        UpdateExchangeCount((int)exchangeSlider.value);
    }

    /// <summary>
    /// Turns hit-testing on the button's Bg_Image child on or off, so taps on it register or stop
    /// registering.
    /// </summary>
    private void EnableSellRelateBtn(GameObject btn,bool enable)
    {
        Utility.GetComponent<Image> (btn, "Bg_Image").raycastTarget = enable;
    }

    private void EnableObjTextHint(GameObject obj)
    {
        // Any object other than maxBtnObj is treated as the min button. The label is recolored
        // only while it is still white.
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
        // Restores white only if the label is currently highlighted.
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

    // 更新兌換數量與兩種function按鈕是否開啟
    private void UpdateExchangeCount(int count)
    {
        // With a single item both limits apply at once, so both the minus and plus buttons are
        // disabled and both labels are highlighted.
        if (itemCount == 1)
        {
            exchangeCount = 1;
            EnableSellRelateBtn(decBtnObj, false);
            EnableSellRelateBtn(addBtnObj, false);
            EnableObjTextHint(maxBtnObj);
            EnableObjTextHint(minBtnObj);
        }
        else if (count >= itemCount)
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
        exchangeAmountText.text = exchangeCount.ToString();
        // The fragment slot shows count times sale_price, for example 3 × 20 = 60. The item slot
        // shows the negative count.
        getFragObjItemOneSlotScript.UpdateCountText(exchangeCount * itemDetailInfo.sale_price, true, false);
        forExchangeItemObjItemOneSlotScript.UpdateCountText(-exchangeCount, false, true);
        // When the value changes, setting it fires onValueChanged once, which calls back here with
        // the same clamped value. The second set does not change the value, so the calls stop.
        exchangeSlider.value = exchangeCount;
    }

    public override void SetInfo(params object[] _data)
    {
        itemDetailInfo = (APIClass.Master_Data_Daily.Item_Data)_data[0];
        itemCount = (int)_data[1];
        itemId = (string)_data[2];

        // The slider range equals the owned count, so each slider position is an exchange count.
        exchangeSlider.minValue = 1;
        exchangeSlider.maxValue = itemCount;
        SetItemInfo();
        UpdateExchangeCount(1);
    }

    private void SetItemInfo()
    {
        forExchangeItemObjItemOneSlotScript.SetInfo(itemId, itemCount, ENUM.ItemOneSlotType.Item, null);
        // The fragment slot starts at 0; its amount is filled in later by UpdateExchangeCount.
        getFragObjItemOneSlotScript.SetInfo(((int)ENUM.Currency.CharFragment).ToString(),0, ENUM.ItemOneSlotType.Currency, null);
    }

    private void OnClickFunction(GameObject go)
    {
        string audioName = go == closeBtn ? CONST.SE_Close : CONST.SE_Common;
        AudioManager.Instance.PlayEffect (audioName);
        if (go == closeBtn)
        {
            PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.UniversalExchange);
        }
        else if (go == minBtnObj)
        {
            UpdateExchangeCount(1);
        }
        else if (go == maxBtnObj)
        {
            UpdateExchangeCount(itemCount);
        }
        else if (go == decBtnObj)
        {
            // The field is changed before clamping; UpdateExchangeCount then overwrites it with
            // the clamped value. For example, 1 becomes 0 and is clamped back to 1.
            int exchangeCountInt = --exchangeCount;
            UpdateExchangeCount(exchangeCountInt);
        }
        else if (go == addBtnObj)
        {
            int exchangeCountInt = ++exchangeCount;
            UpdateExchangeCount(exchangeCountInt);
        }
        else if (go == exchangeBtnObj)
        {
            // The confirm popup receives the item ID, the count, the fragment currency ID as a
            // string, and the fragment total.
            PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.ExchangeConfirm,new object[]{itemId,exchangeCount,((int)ENUM.Currency.CharFragment).ToString(),exchangeCount * itemDetailInfo.sale_price});
            
            PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.ExchangeConfirm);
        }
    }
}
