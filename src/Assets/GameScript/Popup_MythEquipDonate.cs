/*
 * Lets the player choose how many of one token to donate to a myth equipment, then sends that
 * amount to the upgrade API. SetInfo stores the token id and equipment key. In resets the count to
 * 1 and draws the token slot, and the minus, plus and max buttons then move the count within the
 * held amount. Donate is virtual, so a subclass can reuse the same count picker for a different
 * request.
 */
using UnityEngine;
using UnityEngine.UI;
using ElneRo;

/// <summary>
/// 神裝捐獻：選擇捐出的代幣數量後升級神裝
/// </summary>
public class Popup_MythEquipDonate : GamePanel
{
    public GameObject closeBtnObj;
    public GameObject confirmBtnObj;
    public GameObject minusBtnObj;
    public GameObject plusBtnObj;
    public GameObject maxBtnObj;
    public Item_OneSlot tokenItemScript;
    public Text countText;

    /// <summary>
    /// Shared with the subclass: tokenId is the item whose held amount caps the count, and count is
    /// the amount sent on confirm.
    /// </summary>
    protected string tokenId;
    private string mythEquipKey;
    protected int count;

    private void Awake()
    {
        EventListener.Get(closeBtnObj).onClick = OnClickFunction;
        EventListener.Get(confirmBtnObj).onClick = OnClickFunction;
        EventListener.Get(minusBtnObj).onClick = OnClickFunction;
        EventListener.Get(plusBtnObj).onClick = OnClickFunction;
        EventListener.Get(maxBtnObj).onClick = OnClickFunction;
    }

    public override void SetInfo(params object[] _data)
    {
        // _data[0] is the token id and _data[1] the key into the cached myth list; both casts
        // throw unless they are strings.
        tokenId = (string)_data[0];
        mythEquipKey = (string)_data[1];
    }

    public override void In()
    {
        count = 1;
        tokenItemScript.SetInfo(tokenId, DataManager.Instance.GetPlayerItem(tokenId), ENUM.ItemOneSlotType.Item);
        RefreshCount();
        base.In();
    }

    private void RefreshCount()
    {
        // Shown as "chosen / held", e.g. "3 / 10", reading the held amount fresh on every refresh.
        countText.text = count + " / " + DataManager.Instance.GetPlayerItem(tokenId);
    }

    private void OnClickFunction(GameObject clickedObj)
    {
        AudioManager.Instance.PlayEffect(clickedObj == closeBtnObj ? CONST.SE_Close : CONST.SE_Common);

        if (clickedObj == minusBtnObj)
        {
            // Lower bound 1: pressing minus at count 1 keeps 1.
            count = Mathf.Max(1, count - 1);
            RefreshCount();
        }
        else if (clickedObj == plusBtnObj)
        {
            // Upper bound is the held amount: with 5 held and count already 5, plus keeps 5.
            count = Mathf.Min(DataManager.Instance.GetPlayerItem(tokenId), count + 1);
            RefreshCount();
        }
        else if (clickedObj == maxBtnObj)
        {
            count = DataManager.Instance.GetPlayerItem(tokenId);
            RefreshCount();
        }
        else if (clickedObj == confirmBtnObj)
        {
            Donate();
        }
        else if (clickedObj == closeBtnObj)
        {
            PanelManager.Instance.ClosePopPanel(PopPanelType);
        }
    }

    /// <summary>
    /// Overridden so the close button shuts whichever popup type the subclass is opened as.
    /// </summary>
    protected virtual ENUM.PopPanelType PopPanelType
    {
        get { return ENUM.PopPanelType.MythEquipDonate; }
    }

    /// <summary>
    /// 捐出選擇的代幣數量
    /// </summary>
    protected virtual void Donate()
    {
        GameAPI.Instance.System_Myth_Upgrade(mythEquipKey, count, (isSuccess, errorCode, userData) =>
        {
            if (isSuccess)
            {
                APIClass.System_Myth_Upgrade upgrade = GameAPI.Instance.GetSystem_Myth_Upgrade();
                // Patches the cached myth list entry in place with the new level, exp, token and
                // effect values, so later reads of that list show the upgraded state.
                APIClass.System_Myth_List.Myth_List myth = GameAPI.Instance.GetSystem_Myth_List().myth_list[mythEquipKey];
                myth.lv = upgrade.lv;
                myth.exp = upgrade.exp;
                myth.token_values = upgrade.token_values;
                myth.effect_values = upgrade.effect_values;
                myth.next_effect_values = upgrade.next_effect_values;
                // Deducts the server's actual_amount from the held tokens rather than the locally
                // chosen count.
                DataManager.Instance.DeductPlayerItem(tokenId, upgrade.actual_amount);

                PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.MythEquipDonate);
                // Runs after this popup closes so the main myth panel can check for and play its
                // level-up animation.
                PanelManager.Instance.GetPanelScript<MythEquip_Main>(ENUM.GamePanelType.MythEquip, ENUM.PanelType.Main).CheckPlayLvUpAnimation();
            }
        }, true);
    
    }
}
