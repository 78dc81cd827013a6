/*
 * Fills a soul display that shows either an empty placeholder or the soul's icon and localized
 * name. When showEquip is set and the soul has an owner (unit_id not 0), it also shows an equipped
 * label with that character's name.
 */
using UnityEngine;
using System.Collections.Generic;
using ENUM;
using ElneRo;
using UnityEngine.UI;

public class SelectSoulControl : MonoBehaviour {

    public GameObject empty_Obj;
    public GameObject have_Obj;

    public GameObject soul_Obj;
    public Text soulName_Text;

    public GameObject nowEquipText_Obj;

    /// <summary>
    /// A null mData, which is the default, shows only the empty state and skips all other updates.
    /// </summary>
    public void SetInfo(APIClass.Player_Get_Soul_List.Soul_Data mData = null, bool showEquip = false){
        have_Obj.SetActive (mData != null);
        empty_Obj.SetActive (mData == null);
        if (mData != null) {
            // A null callback leaves the icon with no tap action.
            soul_Obj.GetComponent<Item_OneSlot> ().SetInfo (mData.item_id, 0, mData.star, ItemOneSlotType.Item, (UnityEngine.Events.UnityAction)null);
            soulName_Text.text = Localization.GetString (MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Item_Data>>(MasterData.item_data)[mData.item_id].name);
            // When showEquip is false, the equipped label is not changed, so it keeps whatever
            // state it had before.
            if (showEquip) {
                nowEquipText_Obj.SetActive (mData.unit_id != 0);
                if (mData.unit_id != 0) {
                    Utility.GetComponent<Text> (nowEquipText_Obj, "InfoTitle_Text").text = Localization.GetString ("030000011");
                    Utility.GetComponent<Text> (nowEquipText_Obj, "InfoName_Text").text = MonoBehaviourSingleton<DataManager>.Instance.GetCharacterName (mData.unit_id);
                }
            }
        }
    }
}
