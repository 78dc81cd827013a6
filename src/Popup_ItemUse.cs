/*
 * Lets the player pick how many units of one AP item to use, with a slider, step buttons and
 * one/max shortcuts, then sends one use request for that amount. SetInfo takes the item id, reads
 * the held count from DataManager, sets the slider range to 1 through that count and resets the
 * choice to 1. Every change, from slider or buttons, goes through UpdateUseCount, which clamps the
 * number and writes it back to both the text and the slider. On a successful reply the amount is
 * deducted from local stock and the popup closes.
 */
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// AP道具批次使用 (APItem_OneSlot: itemID): 選擇數量後使用
/// </summary>
public class Popup_ItemUse : GamePanel
{
    #region UI Object
    public Text titleText;
    public GameObject closeBtnObj;
    public Item_OneSlot itemOneSlotScript;
    public Text useAmountText;
    public GameObject minBtnObj;
    public GameObject decBtnObj;
    public GameObject addBtnObj;
    public GameObject maxBtnObj;
    public Slider useSlider;
    public GameObject confirmBtnObj;
    #endregion

    #region Private Variable
    private string itemID;
    private int itemCount;
    /// <summary>
    /// Reset to 1 by each SetInfo.
    /// </summary>
    private int useCount = 1;
    #endregion

    private void Awake()
    {
        titleText.text = Localization.GetString("020000016"); //使用
        Utility.GetComponent<Text>(minBtnObj, "Text").text = Localization.GetString("020000023"); //1個
        Utility.GetComponent<Text>(maxBtnObj, "Text").text = Localization.GetString("020000024"); //最大數
        Utility.GetComponent<Text>(confirmBtnObj, "Text").text = Localization.GetString("020000016"); //使用

        EventListener.Get(closeBtnObj).onClick = OnClickFunction;
        EventListener.Get(minBtnObj).onClick = OnClickFunction;
        EventListener.Get(decBtnObj).onClick = OnClickFunction;
        EventListener.Get(addBtnObj).onClick = OnClickFunction;
        EventListener.Get(maxBtnObj).onClick = OnClickFunction;
        EventListener.Get(confirmBtnObj).onClick = OnClickFunction;
        useSlider.onValueChanged.AddListener(delegate
        {
            // The slider value is truncated to an int before clamping.
            UpdateUseCount((int)useSlider.value);
        });
    }

    public override void SetInfo(params object[] _data)
    {
        itemID = Utility.LoadString(_data[0]);
        itemCount = DataManager.Instance.GetPlayerItem(itemID);

        useSlider.minValue = 1;
        // With nothing held the range becomes 1 to 0, but UpdateUseCount's upper bound of
        // Max(itemCount, 1) still keeps the choice at 1.
        useSlider.maxValue = itemCount;
        itemOneSlotScript.SetInfo(itemID, itemCount, ENUM.ItemOneSlotType.Item, null);
        UpdateUseCount(1);
    }

    /// <summary>
    /// 使用數量限制在1到持有數量之間
    /// </summary>
    private void UpdateUseCount(int count)
    {
        // Example: with 5 held, 7 becomes 5 and 0 becomes 1.
        useCount = Mathf.Clamp(count, 1, Mathf.Max(itemCount, 1));
        useAmountText.text = useCount.ToString();
        // Keeps the slider in step when the change came from a button.
        useSlider.value = useCount;
    }

    private void OnClickFunction(GameObject clickedObj)
    {
        var audioName = (clickedObj == closeBtnObj) ? CONST.SE_Close : CONST.SE_Common;
        AudioManager.Instance.PlayEffect(audioName);

        if (clickedObj == closeBtnObj)
        {
            PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.ItemUse);
        }
        else if (clickedObj == minBtnObj)
        {
            UpdateUseCount(1);
        }
        else if (clickedObj == decBtnObj)
        {
            UpdateUseCount(useCount - 1);
        }
        else if (clickedObj == addBtnObj)
        {
            UpdateUseCount(useCount + 1);
        }
        else if (clickedObj == maxBtnObj)
        {
            UpdateUseCount(itemCount);
        }
        else if (clickedObj == confirmBtnObj)
        {
            // Copied so the callback deducts the amount actually sent, even if useCount changes
            // before the reply.
            int count = useCount;
            GameAPI.Instance.Player_Item_Use(itemID, "0", count, delegate (bool isSuccess, int errorCode, object userData)
            {
                if (isSuccess)
                {
                    DataManager.Instance.DeductPlayerItem(itemID, count);
                    PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.ItemUse);
                }
            });
        }
    }
}
