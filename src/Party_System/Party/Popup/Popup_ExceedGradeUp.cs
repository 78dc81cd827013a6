/*
 * Shows a confirmation popup for raising a unit's exceed grade. SetInfo receives the unit id, the
 * material item ids and the points to be gained. In fills one Item_OneSlot per material with
 * "owned/required" and hides the spare slots. Confirm checks every material against the required
 * amount and, if all suffice, sends the grade-up request. On success it refetches unit and item
 * data, then refreshes Popup_Relationship's upgrade panel and closes.
 */
using ElneRo;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// 界限突破升階確認 (Popup_Relationship): 所需素材與持有數量, 升階後獲得的點數; 確認後升階並刷新界限突破頁
/// </summary>
public class Popup_ExceedGradeUp : GamePanel
{
    public GameObject[] material_obj;
    public GameObject confirm_btn;
    public GameObject cancel_btn;
    public Text title_text;
    public Text point_text;

    string unit_id;
    string[] exceed_list;
    /// <summary>
    /// Material item ids; position i is matched with GetItemAmount(unit_id, i).
    /// </summary>
    int new_point;

    private void Awake()
    {
        EventListener.Get(confirm_btn).onClick = OnClickFunction;
        EventListener.Get(cancel_btn).onClick = OnClickFunction;
    }

    public override void SetInfo(params object[] _data)
    {
        unit_id = Utility.LoadString(_data[0]);
        exceed_list = (string[])_data[1];
        new_point = Utility.LoadInt(_data[2]);
    }

    public override void In()
    {
        title_text.text = Localization.GetString("805020223");
        // The localized text receives the colour value, and the appended part ends in a closing
        // colour tag: new_point 5 appends "+5</color>".
        point_text.text = Localization.GetString("805020229", "#FCFE99FF") + "+" + new_point + "</color>";
        Utility.GetComponent<Text>(confirm_btn, "Text").text = Localization.GetString("016000005");
        Utility.GetComponent<Text>(cancel_btn, "Text").text = Localization.GetString("016000006");
        // Slots beyond the material count are hidden, and materials beyond the slot count are not
        // shown. The amount text reads owned over required, for example "3/5".
        for (int i = 0; i < material_obj.Length; i++)
        {
            material_obj[i].SetActive(i < exceed_list.Length);
            if (i >= exceed_list.Length)
                continue;
            material_obj[i].GetComponent<Item_OneSlot>().SetInfo(exceed_list[i], DataManager.Instance.GetPlayerItem(exceed_list[i]), ENUM.ItemOneSlotType.Item).HideCountText();
            Utility.GetComponent<Text>(material_obj[i], "Item_Amount_Text").text = DataManager.Instance.GetPlayerItem(exceed_list[i]) + "/" + DataManager.Instance.GetItemAmount(unit_id, i);
        }
        base.In();
    }

    /// <summary>
    /// Returns false at the first material owned below its required amount. An empty list returns
    /// true.
    /// </summary>
    bool HasMaterials()
    {
        for (int i = 0; i < exceed_list.Length; i++)
        {
            if (DataManager.Instance.GetPlayerItem(exceed_list[i]) < DataManager.Instance.GetItemAmount(unit_id, i))
                return false;
        }
        return true;
    }

    private void OnClickFunction(GameObject clickedObj)
    {
        if (clickedObj == cancel_btn)
        {
            AudioManager.Instance.PlayEffect(CONST.SE_Close);
            PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.ExceedGradeUp);
        }
        else if (clickedObj == confirm_btn)
        {
            AudioManager.Instance.PlayEffect(CONST.SE_Common);
            if (!HasMaterials())
            {
                // A toast is shown and no request is sent when materials are short.
                PanelManager.Instance.ShowToastMessage(Localization.GetString("015000056"), 1f);
                return;
            }
            GameAPI.Instance.Player_Unit_Exceed_Up(Utility.LoadInt(unit_id), 1, OnExceedUp);
        }
    }

    private void OnExceedUp(bool isSuccess, int errorCode, object userData)
    {
        if (!isSuccess)
            return;
        // The unit and item requests are issued between SetStart and Execute. The popup refreshes
        // and closes only in the item callback.
        GameAPI.Instance.SetStart();
        GameAPI.Instance.Player_Unit(null);
        GameAPI.Instance.Player_Item((isItemSuccess, itemErrorCode, itemUserData) =>
        {
            PanelManager.Instance.GetPopPanelScript<Popup_Relationship>(ENUM.PopPanelType.Relationship).RefreshExceedUpgradePanel();
            PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.ExceedGradeUp);
        });
        GameAPI.Instance.Execute();
    }
}
