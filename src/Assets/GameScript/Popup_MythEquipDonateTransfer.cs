using UnityEngine;
using UnityEngine.UI;
using ElneRo;

/// <summary>
/// 神裝捐獻轉換：把持有的代幣轉換成公會幣
/// </summary>
public class Popup_MythEquipDonateTransfer : GamePanel
{
    public GameObject closeBtnObj;
    public GameObject confirmBtnObj;
    public GameObject minusBtnObj;
    public GameObject plusBtnObj;
    public GameObject maxBtnObj;
    public Item_OneSlot tokenItemScript;
    public Text countText;

    private string tokenId;
    private int count;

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
        tokenId = (string)_data[0];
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
        countText.text = count + " / " + DataManager.Instance.GetPlayerItem(tokenId);
    }

    private void OnClickFunction(GameObject clickedObj)
    {
        AudioManager.Instance.PlayEffect(clickedObj == closeBtnObj ? CONST.SE_Close : CONST.SE_Common);

        if (clickedObj == minusBtnObj)
        {
            count = Mathf.Max(1, count - 1);
            RefreshCount();
        }
        else if (clickedObj == plusBtnObj)
        {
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
            GameAPI.Instance.System_Myth_Convert(tokenId, count, (isSuccess, errorCode, userData) =>
            {
                if (isSuccess)
                {
                    DataManager.Instance.DeductPlayerItem(tokenId, count);

                    PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.MythEquipDonateTransfer);
                    PanelManager.Instance.GetPanelScript<MythEquip_Main>(ENUM.GamePanelType.MythEquip, ENUM.PanelType.Main).RefreshTokenItem();
                }
            }, true);
        }
        else if (clickedObj == closeBtnObj)
        {
            PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.MythEquipDonateTransfer);
        }
    }
}
