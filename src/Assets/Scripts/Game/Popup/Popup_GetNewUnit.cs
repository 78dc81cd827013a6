/*
 * Shows the name of a newly obtained id and, when it is a character, its image. An id missing from
 * the character master data is shown by its item name, and no image is loaded.
 */
using System.Collections.Generic;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 獲得新角色介面 (opened by Egg_Slot and PartyUnitSelect_Main with the unit's id)
/// </summary>
public class Popup_GetNewUnit : GamePanel
{
    public RawImage character_RawImage;
    public Text unitName_Text;
    public GameObject confirm_Btn;

    private string m_UnitID;

    private void Awake()
    {
        EventListener.Get(confirm_Btn).onClick = OnClickFunction;
        Utility.GetComponent<Text>(confirm_Btn, "Btn_Text").text = Localization.GetString("016000005");
    }

    public override void SetInfo(params object[] _data)
    {
        // Only the first argument is read, and it is taken as the id.
        m_UnitID = Utility.LoadString(_data[0]);
    }

    public override void In()
    {
        // The character table is fetched on every In, so the name and image follow whatever id
        // SetInfo last set.
        Dictionary<string, MasterClass.Character_Data> character_Datas = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Character_Data>>(ENUM.MasterData.character_data);
        //抽到道具時(新手教學未完成)顯示道具名稱
        unitName_Text.text = character_Datas.ContainsKey(m_UnitID) ? MonoBehaviourSingleton<DataManager>.Instance.GetCharacterName(m_UnitID) : MonoBehaviourSingleton<DataManager>.Instance.GetItemName(m_UnitID);
        if (character_Datas.ContainsKey(m_UnitID))
            AssetBundleManager.Instance.LoadCharacter(m_UnitID, character_RawImage, null);
        base.In();
    }

    protected override void OnOut()
    {
        // Releases the loaded texture when the popup goes out; a non-character id leaves it empty
        // on the next show.
        character_RawImage.texture = null;
    }

    private void OnClickFunction(GameObject btn)
    {
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Confirm);
        // Confirm plays the sound and closes this popup by its pop panel type.
        MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.GetNewUnit);
    }
}
