/*
 * Drives one row of a soul list for a given unit. SetInfo stores the unit id, the soul entry and a
 * status code from 0 to 5, fills the slot and texts from master data, and picks the colors, label
 * and button look for that status. A click is routed by the stored status, so SetInfo must run
 * before any click. Depending on status, a click sends one or two Player_Soul_Equipped requests
 * (mode 1 with an empty space of the unit, mode 2 with the entry's current space) or hands the
 * entry to Soul_Main. The callbacks write space and unit_id back into GameAPI's cached soul list,
 * update DataManager and refresh Soul_Main.
 */
using UnityEngine;
using UnityEngine.UI;
using ElneRo;
public class ExclusiveObj : MonoBehaviour, IReset
{
    public GameObject soul_Obj;
    public Text soulName_Text;
    public Text soulTitle_Text;
    public Text soulValue_Text;
    public GameObject action_Btn;
    public GameObject nonHave;

    /// <summary>
    /// Status code saved by SetInfo; OnClickFunction switches on it, so the click action always
    /// matches the last layout drawn.
    /// </summary>
    private int nowStatus;
    private int nowUnit;
    /// <summary>
    /// The entry passed to SetInfo; its id, item_id, unit_id and space feed every request and
    /// callback below, and its unit_id can differ from nowUnit.
    /// </summary>
    private APIClass.Player_Get_Soul_List.Soul_Data Soul_Data;

    private void Start()
    {
        // Bound once in Start; the handler reads the fields at click time, so later SetInfo calls
        // need no re-binding.
        EventListener.Get(action_Btn).onClick = OnClickFunction;
    }
    public void Reset()
    {
        soul_Obj.GetComponent<Item_OneSlot>().Reset();
        Utility.GetComponent<Image>(action_Btn,"Bg_Image").sprite = null;
    }
    public void SetInfo(int unitID, APIClass.Player_Get_Soul_List.Soul_Data itemData, int status)
    {
        // Fields are saved before the lookups below, which index dictionaries directly and throw
        // KeyNotFoundException if a key is missing.
        nowStatus = status;
        nowUnit = unitID;
        Soul_Data = itemData;

        soul_Obj.GetComponent<Item_OneSlot>().SetInfo(itemData.item_id, 0, itemData.star, ENUM.ItemOneSlotType.Item);
        // An item_id absent from item_data, or a unitID or item_id absent from soul_elc_data on
        // the next line, throws here and leaves the row partly drawn.
        soulName_Text.text = Localization.GetString(MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<System.Collections.Generic.Dictionary<string, MasterClass.Item_Data>>(ENUM.MasterData.item_data)[itemData.item_id].name);
        soulTitle_Text.text = MonoBehaviourSingleton<DataManager>.Instance.GetValueTypeString(MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<System.Collections.Generic.Dictionary<string, MasterClass.Soul_Elc_Data>>(ENUM.MasterData.soul_elc_data)[unitID.ToString()].soul_data[itemData.item_id].value_type);
        // The bonus gets a leading plus, so a value_addition of 15 shows as +15.
        soulValue_Text.text = "+" + MonoBehaviourSingleton<DataManager>.Instance.GetSoulElc(unitID, itemData.item_id).value_addition.ToString();

        // Set for every status, though only status 0 activates nonHave.
        Utility.GetComponent<Text>(nonHave, "Title_Text").text = Localization.GetString("030000008");

        // Each case tints the whole row, makes the slot's Collider child fully transparent and
        // toggles nonHave against action_Btn; a status outside 0 to 5 matches no case and leaves
        // what the previous call drew.
        switch (status)
        {
            case 0:
                // Status 0 grays the row, shows nonHave and hides the button, so OnClickFunction
                // has no case 0.
                Utility.SetColor(gameObject.transform, Color.gray);
                Utility.SetColor(soul_Obj.transform.Find("Collider"), new Color(0, 0, 0, 0));
                nonHave.SetActive(true);
                action_Btn.SetActive(false);
                break;
            case 1:
                Utility.SetColor(gameObject.transform, Color.white);
                Utility.SetColor(soul_Obj.transform.Find("Collider"), new Color(0, 0, 0, 0));
                // Cases 1 to 5 color the value text green; case 0 does not set this color.
                soulValue_Text.color = new Color(159 / 255.0f, 223 / 255.0f, 62 / 255.0f);
                nonHave.SetActive(false);
                action_Btn.SetActive(true);

                // Statuses 1 and 2 draw identical rows; they differ only in what a click does.
                Utility.GetComponent<Text>(action_Btn, "Title_Text").text = Localization.GetString("030000006");
                Utility.GetComponent<Image>(action_Btn, "Bg_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.COMMON_BUTTON_BLUE_TYPE_TWO);
                break;
            case 2:
                Utility.SetColor(gameObject.transform, Color.white);
                Utility.SetColor(soul_Obj.transform.Find("Collider"), new Color(0, 0, 0, 0));
                soulValue_Text.color = new Color(159 / 255.0f, 223 / 255.0f, 62 / 255.0f);
                nonHave.SetActive(false);
                action_Btn.SetActive(true);
                Utility.GetComponent<Text>(action_Btn, "Title_Text").text = Localization.GetString("030000006");
                Utility.GetComponent<Image>(action_Btn, "Bg_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.COMMON_BUTTON_BLUE_TYPE_TWO);

                break;
            case 3:
                Utility.SetColor(gameObject.transform, Color.white);
                Utility.SetColor(soul_Obj.transform.Find("Collider"), new Color(0, 0, 0, 0));
                soulValue_Text.color = new Color(159 / 255.0f, 223 / 255.0f, 62 / 255.0f);
                nonHave.SetActive(false);
                action_Btn.SetActive(true);
                // Statuses 3 and 4 share this label and differ in the button sprite, blue for 3
                // and yellow for 4, and in whether a dialog comes first.
                Utility.GetComponent<Text>(action_Btn, "Title_Text").text = Localization.GetString("030000026");
                Utility.GetComponent<Image>(action_Btn, "Bg_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.COMMON_BUTTON_BLUE_TYPE_TWO);
                break;
            case 4:
                Utility.SetColor(gameObject.transform, Color.white);
                Utility.SetColor(soul_Obj.transform.Find("Collider"), new Color(0, 0, 0, 0));
                soulValue_Text.color = new Color(159 / 255.0f, 223 / 255.0f, 62 / 255.0f);
                nonHave.SetActive(false);
                action_Btn.SetActive(true);
                Utility.GetComponent<Text>(action_Btn, "Title_Text").text = Localization.GetString("030000026");
                Utility.GetComponent<Image>(action_Btn, "Bg_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.COMMON_BUTTON_YELLOW_TYPE_TWO);
                break;
            case 5:
                Utility.SetColor(gameObject.transform, Color.white);
                soulValue_Text.color = new Color(159 / 255.0f, 223 / 255.0f, 62 / 255.0f);
                Utility.SetColor(soul_Obj.transform.Find("Collider"), new Color(0, 0, 0, 0));
                nonHave.SetActive(false);
                action_Btn.SetActive(true);
                // Status 5 has its own label and the red button sprite.
                Utility.GetComponent<Text>(action_Btn, "Title_Text").text = Localization.GetString("030000007");
                Utility.GetComponent<Image>(action_Btn, "Bg_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.COMMON_BUTTON_RED_TYPE_TWO);
                break;
        }
    }
    private void OnClickFunction(GameObject btn)
    {
        // Status 0 and any unknown code do nothing.
        switch (nowStatus)
        {
            case 1:
                // When CheckSameSoul reports a match for this unit and item, a toast is shown and
                // no request is sent.
                if(MonoBehaviourSingleton<DataManager>.Instance.CheckSameSoul(nowUnit,Soul_Data.item_id))
                {
                    MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("015000041"), 1);
                    return;
                }else
                {
                    // Mode 1 targets nowUnit with the space GetSoulEmptySpace returns now;
                    // OnPlayerSoulEquiped calls it again after success to record the space.
                    MonoBehaviourSingleton<GameAPI>.Instance.Player_Soul_Equipped(nowUnit, Soul_Data.id, 1, MonoBehaviourSingleton<DataManager>.Instance.GetSoulEmptySpace(nowUnit), OnPlayerSoulEquiped);
                    // ShouldCheckPower runs right after sending, before the response arrives.
                    MonoBehaviourSingleton<CharacterStatManager>.Instance.ShouldCheckPower(nowUnit.ToString());

                }
                break;

            case 2:
                // The dialog text names the character of the entry's current unit_id and the item;
                // the first action runs ConfirmEquip and the second only closes the dialog, which
                // ConfirmEquip itself leaves open.
                MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("030000004"), Localization.GetString("030000028", Localization.GetString(MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<System.Collections.Generic.Dictionary<string, MasterClass.Character_Data>>(ENUM.MasterData.character_data)[Soul_Data.unit_id.ToString()].name.ToString()), Localization.GetString(MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<System.Collections.Generic.Dictionary<string, MasterClass.Item_Data>>(ENUM.MasterData.item_data)[Soul_Data.item_id].name)), new UnityEngine.Events.UnityAction[] { ConfirmEquip, () => { MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.CommonMessage);}});
                break;

            case 3:
                // Status 3 goes straight to ChangeStatusToReplace; status 4 reaches it only
                // through the dialog below.
                ChangeStatusToReplace();
                break;

            case 4:
                MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("030000004"), Localization.GetString("030000028", Localization.GetString(MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<System.Collections.Generic.Dictionary<string, MasterClass.Character_Data>>(ENUM.MasterData.character_data)[Soul_Data.unit_id.ToString()].name.ToString()), Localization.GetString(MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<System.Collections.Generic.Dictionary<string, MasterClass.Item_Data>>(ENUM.MasterData.item_data)[Soul_Data.item_id].name)), new UnityEngine.Events.UnityAction[] { ChangeStatusToReplace, () => { MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.CommonMessage);}});
                break;

            case 5:
                // Mode 2 uses the entry's own space; nowUnit is also passed last, and
                // OnRemoveSoulEquiped takes its unit id from mobj.
                MonoBehaviourSingleton<GameAPI>.Instance.Player_Soul_Equipped(nowUnit, Soul_Data.id, 2, Soul_Data.space, OnRemoveSoulEquiped, true, nowUnit);
                MonoBehaviourSingleton<CharacterStatManager>.Instance.ShouldCheckPower(nowUnit.ToString());
                break;
        }
    }
    /// <summary>
    /// Acts only on success and never reads errorCode.
    /// </summary>
    private void OnPlayerSoulEquiped(bool isSuccess, int errorCode, object mobj)
    {
        if (isSuccess)
        {
            // Power is read before ShouldCheckPower and again for ShowPowerUpShow; the difference
            // is the gain shown, e.g. 1200 then 1350 gives 150.
            int power = MonoBehaviourSingleton<CharacterStatManager>.Instance.GetPower(nowUnit.ToString());
            MonoBehaviourSingleton<CharacterStatManager>.Instance.ShouldCheckPower(nowUnit.ToString());
            // space and unit_id are written before SetUnitSoulData, which receives this same
            // cached entry and its new space.
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data[Soul_Data.id].space = MonoBehaviourSingleton<DataManager>.Instance.GetSoulEmptySpace(nowUnit);
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data[Soul_Data.id].unit_id = nowUnit;
            MonoBehaviourSingleton<DataManager>.Instance.SetUnitSoulData(nowUnit, MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data[Soul_Data.id], MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data[Soul_Data.id].space);
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(ENUM.GamePanelType.Soul, ENUM.PanelType.Main).SetMainCharacterInfo(nowUnit);
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(ENUM.GamePanelType.Soul, ENUM.PanelType.Main).ShowPowerUpShow(power, MonoBehaviourSingleton<CharacterStatManager>.Instance.GetPower(nowUnit.ToString()) - power);
        }
    }

    /// <summary>
    /// Clears the slot at Soul_Data.space for the unit read from mobj, sets the cached entry's
    /// unit_id to 0 and redraws Soul_Main for nowUnit; no power change is shown.
    /// </summary>
    private void OnRemoveSoulEquiped(bool isSuccess, int errorCode, object mobj)
    {
        if (isSuccess)
        {
            int unitID = Utility.LoadInt(mobj,0);
            MonoBehaviourSingleton<DataManager>.Instance.SetUnitSoulData(unitID, null, Soul_Data.space);
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data[Soul_Data.id].unit_id = 0;

            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(ENUM.GamePanelType.Soul, ENUM.PanelType.Main).SetMainCharacterInfo(nowUnit);
        }
    }

    /// <summary>
    /// Repeats the duplicate check of case 1, then sends mode 2 for the unit now holding the entry,
    /// so it is freed before OnRemoveEquip assigns it to nowUnit.
    /// </summary>
    private void ConfirmEquip()
    {
        if(MonoBehaviourSingleton<DataManager>.Instance.CheckSameSoul(nowUnit, Soul_Data.item_id))
        {
            MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("015000041"), 1);
            return;
        }else {

            MonoBehaviourSingleton<GameAPI>.Instance.Player_Soul_Equipped(Soul_Data.unit_id, Soul_Data.id, 2, Soul_Data.space, OnRemoveEquip,true, Soul_Data.unit_id);
            MonoBehaviourSingleton<CharacterStatManager>.Instance.ShouldCheckPower(Soul_Data.unit_id.ToString());
        }
    }
    /// <summary>
    /// Second step: after the holder's slot is cleared it sends the mode 1 request for nowUnit, so
    /// a failure at either step stops the chain with the dialog still open.
    /// </summary>
    private void OnRemoveEquip(bool isSuccess, int errorCode, object mobj)
    {
        if (isSuccess)
        {
            int unitID = Utility.LoadInt(mobj, 0);
            MonoBehaviourSingleton<DataManager>.Instance.SetUnitSoulData(unitID, null, Soul_Data.space);
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data[Soul_Data.id].unit_id = 0;
            MonoBehaviourSingleton<GameAPI>.Instance.Player_Soul_Equipped(nowUnit, Soul_Data.id, 1, MonoBehaviourSingleton<DataManager>.Instance.GetSoulEmptySpace(nowUnit), OnSetEquip);
            MonoBehaviourSingleton<CharacterStatManager>.Instance.ShouldCheckPower(nowUnit.ToString());
        }
    }
    /// <summary>
    /// Final step of the status 2 flow; it mirrors OnPlayerSoulEquiped but also closes the dialog,
    /// and its power baseline is read after the holder lost the entry.
    /// </summary>
    private void OnSetEquip(bool isSuccess, int errorCode, object mobj)
    {
        if (isSuccess)
        {
            int power = MonoBehaviourSingleton<CharacterStatManager>.Instance.GetPower(nowUnit.ToString());
            MonoBehaviourSingleton<CharacterStatManager>.Instance.ShouldCheckPower(nowUnit.ToString());
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.CommonMessage);
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data[Soul_Data.id].space = MonoBehaviourSingleton<DataManager>.Instance.GetSoulEmptySpace(nowUnit);
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data[Soul_Data.id].unit_id = nowUnit;
            MonoBehaviourSingleton<DataManager>.Instance.SetUnitSoulData(nowUnit, MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data[Soul_Data.id], MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data[Soul_Data.id].space);
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(ENUM.GamePanelType.Soul, ENUM.PanelType.Main).SetMainCharacterInfo(nowUnit);
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(ENUM.GamePanelType.Soul, ENUM.PanelType.Main).ShowPowerUpShow(power, MonoBehaviourSingleton<CharacterStatManager>.Instance.GetPower(nowUnit.ToString()) - power);
        }
    }
    /// <summary>
    /// Passes the holder's unit id and the entry id; reached directly from status 3 and through the
    /// status 4 dialog.
    /// </summary>
    private void ChangeStatusToReplace()
    {
        MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(ENUM.GamePanelType.Soul, ENUM.PanelType.Main).StatusToReplace(Soul_Data.unit_id, Soul_Data.id);
    }
}
