/*
 * Shows a confirmation popup for downgrading a piece of equipment, listing the star level it drops
 * to and up to two kinds of material that will be returned. SetInfo must run before the confirm
 * button is pressed, because it fills in the material IDs and counts that the confirm handler
 * credits to the player. Confirming first calls AcceptDownGrade on the Equip_Upgrade component of
 * the scene object named "EquipUpgradeBoard". It then adds the returned materials through
 * DataManager and closes the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.UI.Extensions;

using ElneRo;
using ENUM;
using CLASS;
using MasterClass;

public class Popup_EquipDowngradeConfirm : GamePanel
{
    public Text title_text;
    public GameObject closeBtn;
    public GameObject confirmBtn;
    public TextPic cost_Text;
    public GameObject[] material_Obj;

    /// <summary>
    /// Counts of the first and second returned material, kept from SetInfo so the confirm handler
    /// can credit them later.
    /// </summary>
    private int m1_back;
    private int m2_back;
    private string m1_id = string.Empty;
    private string m2_id = string.Empty;
    /// <summary>
    /// Star level the equipment will have after the downgrade, read from _data[5] and used only in
    /// the cost text.
    /// </summary>
    int star_lv_after_downgrade;

    void Start()
    {
        // Both buttons share one handler, which tells them apart by comparing the clicked object.
        EventListener.Get(closeBtn).onClick = OnClickFunction;
        EventListener.Get(confirmBtn).onClick = OnClickFunction;

        Utility.GetComponent<Text>(closeBtn, "Text").text = Localization.GetString("005000037");
        Utility.GetComponent<Text>(confirmBtn, "Text").text = Localization.GetString("016000005");
    }


    public void OnClickFunction(GameObject obj)
    {
        // The close button gets its own sound effect and every other button gets the common one.
        string se = obj == closeBtn ? CONST.SE_Close : CONST.SE_Common;
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(se);
        if (obj == closeBtn)
        {
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(PopPanelType.EquipDowngradeConfirm);
        }
        else if (obj == confirmBtn)
        {
            // 此按鈕click後執行回降裝備動作
            GameObject.Find("EquipUpgradeBoard").GetComponent<Equip_Upgrade>().AcceptDownGrade();
            // The first material is always credited, even when its count fell back to 0 in
            // SetInfo.
            MonoBehaviourSingleton<DataManager>.Instance.AddPlayerItem(m1_id, m1_back);
            // A zero count marks that no second material was given, so nothing is added for it.
            if (m2_back != 0) 
            {
                MonoBehaviourSingleton<DataManager>.Instance.AddPlayerItem(m2_id, m2_back);
            }

            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(PopPanelType.EquipDowngradeConfirm);
        }

    }
    /// <summary>
    /// Expected layout of _data: [0] equipment name, [1] and [2] first material ID and count, [3]
    /// and [4] second material ID and count, [5] star level after the downgrade.
    /// </summary>
    public override void SetInfo(params object[] _data)
    {
        star_lv_after_downgrade = Utility.LoadInt(_data[5], 0);
        title_text.text = Localization.GetString("036000089");
        string name = Utility.LoadString(_data[0], string.Empty);
        cost_Text.text = Localization.GetString("015000040", star_lv_after_downgrade.ToString(), name); // 一般文字
        
        // Both slots are switched back on first, because a previous call may have hidden the
        // second one.
        material_Obj[0].SetActive(true);
        material_Obj[1].SetActive(true);

        m1_back = Utility.LoadInt(_data[2], 0);
        m1_id = Utility.LoadString(_data[1], string.Empty);
        material_Obj[0].GetComponent<Item_OneSlot>().SetInfo(Utility.LoadString(_data[1], string.Empty), Utility.LoadInt(_data[2], 0), ItemOneSlotType.Item).EnableLongPressShowItemDetail();
        // When _data[3] holds a usable string the second slot is filled; otherwise it is hidden
        // and its stored ID and count are cleared, so an earlier call cannot leave a second
        // material behind.
        if (Utility.StringCheck(Utility.LoadString(_data[3], string.Empty)))
        {
            material_Obj[1].GetComponent<Item_OneSlot>().SetInfo(Utility.LoadString(_data[3], string.Empty), Utility.LoadInt(_data[4], 0), ItemOneSlotType.Item).EnableLongPressShowItemDetail();
            m2_id = Utility.LoadString(_data[3], string.Empty);
            m2_back = Utility.LoadInt(_data[4], 0);
        }
        else
        {       
            material_Obj[1].SetActive(false);
            m2_id = string.Empty;
            m2_back = 0;
        }
    }
}
