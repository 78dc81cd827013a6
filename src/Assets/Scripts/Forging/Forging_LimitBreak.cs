/*
 * Runs the limit-break (quality-up) page for the character chosen in `main`. `SetInfo` looks up
 * the row for the next quality level. It builds `materials_name` from that row's material keys
 * plus "breath", then fills the material slots, the level tip, the gold cost and the button tint.
 * Pressing the button checks the level, the gold and every material count, then sends a quality-up
 * request. Its success callback raises the local quality level, deducts the materials, hides the
 * character display and opens a success pop-up. `OnLimitbreakShowEnd` restores the display and
 * redraws the page. `materials_name` is shared state that `SetInfo` must fill before the slot,
 * check and callback code index into it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ElneRo;
using MasterClass;

public class Forging_LimitBreak : MonoBehaviour
{
    public Forging_Main main;

    public Text gold_text;
    public Text tip_text;
    public GameObject[] materials_btn;
    public GameObject limitBreak_btn;

    public GameObject mat_grid;

    /// <summary>
    /// The item ids shown in the slots, in slot order: the material keys of the next quality row,
    /// followed by "breath".
    /// </summary>
    private List<string> materials_name = new List<string>();

    public GameObject can_obj;
    public GameObject cannot_obj;

    void Start()
    {
        // The same handler also receives clicks from the material slots, which is wired in
        // `SetMaterialInfo`. It tells the two sources apart by comparing the button object.
        EventListener.Get(limitBreak_btn).onClick += OnClickFunction;
        Utility.GetComponent<Text>(limitBreak_btn, "Btn_Text").text = Localization.GetString("036000049");
    }

    public void SetInfo()
    {
        // At max quality this returns before any next-row lookup. Only the character info and the
        // button tint are refreshed, so the slots, tip and gold text keep their earlier contents.
        if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data[main.char_id].quality_lv >= main.master_GameSettingTable.char_quality_max)
        {
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Forging_Main>(ENUM.GamePanelType.Forging,ENUM.PanelType.Main).SetCharactertInfo(main.char_id);
            SetLimitBtn();
            return;
        }

        // The cost row is keyed by the next quality level as a string. For example, `quality_lv` 2
        // reads row "3".
        MasterClass.Char_Quality_Data quality_data = main.master_CharQuality[(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data[main.char_id].quality_lv + 1).ToString()];

        // Cleared first so that repeated calls rebuild the list instead of appending to it.
        materials_name.Clear();

        MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Forging_Main>(ENUM.GamePanelType.Forging,ENUM.PanelType.Main).SetCharactertInfo(main.char_id);
        foreach (var key in quality_data.material.Keys)
        {
            materials_name.Add(key);
        }

        // The slot, check and deduction code treat index 3 as this entry. That matches when the
        // quality row lists three material keys.
        materials_name.Add("breath");

        // Every button index must have an entry in `materials_name`, or `SetMaterialInfo` will
        // index past the list.
        for (int i = 0; i < materials_btn.Length; i++)
        {
            SetMaterialInfo(i);
        }

        SetTipInfo();

        gold_text.text = quality_data.gold_cost.ToString();

        SetLimitBtn();
    }

    private void SetMaterialInfo(int index)
    {
        MasterClass.Char_Quality_Data quality_data = main.master_CharQuality[(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data[main.char_id].quality_lv + 1).ToString()];

        string item_id = materials_name[index];
        int have_mat = MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(item_id);
        int need_mat = 0;

        // Slot 3 shows the breath cost. Every other slot shows its material count from the row.
        if (index != 3)
        {
            need_mat = quality_data.material[item_id];
        }
        else
        {
            need_mat = quality_data.breath_cost;
        }


        // The lambda captures this call's own `index` parameter, so each slot reports its own
        // button. A long press on a slot shows the item detail.
        materials_btn[index].GetComponent<Item_OneSlot>().SetInfo(item_id, have_mat, need_mat, () => OnClickFunction(materials_btn[index])).EnableLongPressShowItemDetail();
    }

    private void SetTipInfo()
    {
        MasterClass.Char_Quality_Data quality_data = main.master_CharQuality[(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data[main.char_id].quality_lv + 1).ToString()];

        // Below the level limit, the tip names the required level and the "cannot" object is
        // shown. Otherwise only the objects are swapped and `tip_text` keeps its last text.
        if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data[main.char_id].lv < quality_data.lv_limit)
        {
            tip_text.text = Localization.GetString("015000025", quality_data.lv_limit);
            can_obj.SetActive(false);
            cannot_obj.SetActive(true);
        }
        else
        {
            can_obj.SetActive(true);
            cannot_obj.SetActive(false);
        }
    }

    private void UpdateTipLabel(string text,float y,bool flag)
    {
        tip_text.gameObject.SetActive(flag);
    }

    private void SetLimitBtn()
    {
        if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data[main.char_id].quality_lv >= main.master_GameSettingTable.char_quality_max)
        {
            // Only the tint changes here. A press at max quality is still handled, in
            // `LimitBreak`.
            Utility.SetColor(limitBreak_btn.transform, Color.grey, null);
        }
        else
        {
            Utility.SetColor(limitBreak_btn.transform, Color.white, null);
        }
    }

    private void LimitBreak()
    {
        if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data[main.char_id].quality_lv >= main.master_GameSettingTable.char_quality_max)
        {
            // At max quality the press only writes the max-level tip and sends no request.
            tip_text.text = Localization.GetString("015000024");

            return;
        }

        // The request maps the character id string to a count of 1.
        Dictionary<string, int> unit_list = new Dictionary<string, int>();
        unit_list.Add(main.char_id.ToString(), 1);
        MonoBehaviourSingleton<GameAPI>.Instance.Player_Unit_Quality_Up(unit_list, OnPlayerUnitQualityUp);
    }

    /// <summary>
    /// Walks the slots in order and stops at the first item the player has too few of. For example,
    /// holding 3 of an item where 5 are needed returns false. It returns true only if every slot is
    /// covered. With no slots it returns false.
    /// </summary>
    private bool CheckAmount()
    {
        MasterClass.Char_Quality_Data quality_data = main.master_CharQuality[(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data[main.char_id].quality_lv + 1).ToString()];
        bool is_okay = false;

        for (int i = 0; i < materials_btn.Length; i++)
        {
            string item_id = materials_name[i];

            if (i != 3)
            {
                if (MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(item_id) < quality_data.material[item_id])
                {
                    is_okay = false;

                    break;
                }
                else
                {
                    is_okay = true;
                }
            }
            else
            {
                if (MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(item_id) < quality_data.breath_cost)
                {
                    is_okay = false;

                    break;
                }
                else
                {
                    is_okay = true;
                }
            }
        }

        return is_okay;
    }

    private bool CheckQualityUp()
    {
        if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data[main.char_id].quality_lv >= main.master_GameSettingTable.char_quality_max)
        {
            // Returning true at max quality sends the press on to `LimitBreak`, whose own max
            // check shows the tip instead of sending a request.
            return true;
        }

        MasterClass.Char_Quality_Data quality_data = main.master_CharQuality[(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data[main.char_id].quality_lv + 1).ToString()];

        if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data[main.char_id].lv < quality_data.lv_limit)
        {
            return false;
        }
        if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.gold < quality_data.gold_cost)
        {
            return false;
        }
        //防呆偵測素材數量
        if (!CheckAmount())
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Repeats the checks of `CheckQualityUp` in the same order and toasts only the first one that
    /// fails: level, then gold, then materials.
    /// </summary>
    private void ShowErrorMessage()
    {
        MasterClass.Char_Quality_Data quality_data = main.master_CharQuality[(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data[main.char_id].quality_lv + 1).ToString()];

        if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data[main.char_id].lv < quality_data.lv_limit)
        {
            MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("015000025", quality_data.lv_limit), 1);
            return;
        }
        if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.gold < quality_data.gold_cost)
        {
            MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("810000001"), 1);
            return;
        }

        //防呆偵測素材數量
        if (!CheckAmount())
        {
            MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("015000056"), 1);
        }
    }

    private void OnClickFunction(GameObject btn)
    {
        if (btn == limitBreak_btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Common);
            if (CheckQualityUp())
            {
                LimitBreak();
            }
            else
            {
                SetTipInfo();
                ShowErrorMessage();
            }
        }
        else
        {
            // A material slot opens the item get-way pop-up only when its id is in the item
            // master. Otherwise the click does nothing.
            for (int i = 0; i < materials_btn.Length; i++)
            {
                if (btn == materials_btn[i])
                {
                    if (main.master_Item.ContainsKey(materials_name[i]))
                    {
                        MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.ItemGetWay, new object[] { materials_name[i] });
                        MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.ItemGetWay);
                    }
                }
            }
        }

    }

    private void OnPlayerUnitQualityUp(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        { 
            // The row is read before the increment, so it holds the cost of the level just
            // reached.
            MasterClass.Char_Quality_Data quality_data = main.master_CharQuality[(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data[main.char_id].quality_lv + 1).ToString()];

            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data[main.char_id].quality_lv++;

            for (int i = 0; i < materials_name.Count; i++)
            {
                string item_id = materials_name[i];

                // Items are deducted only when the player's item data holds the id. A missing id
                // instead logs every item entry.
                if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Item().item_data.ContainsKey(item_id))
                {
                    if (i != 3)
                    {
                        MonoBehaviourSingleton<DataManager>.Instance.DeductPlayerItem(item_id, quality_data.material[item_id]);
                    }
                    else
                    {
                        MonoBehaviourSingleton<DataManager>.Instance.DeductPlayerItem("breath", quality_data.breath_cost);
                    }
                       
                }
                else
                {
                    foreach(string key in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Item().item_data.Keys)
                    {
                        UnityEngine.Debug.LogError(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Item().item_data[key]);
                    }
                }
            }
            // Hides whichever character display is in use while the success pop-up shows.
            // `OnLimitbreakShowEnd` turns it back on.
            if(main.isRawImage)
            {
                main.char_rawImage.gameObject.SetActive(false);
            }
            else
            {
                main.spine_Skeleton.gameObject.SetActive(false);
            }
            // The power is read after the local quality level has been raised.
            int fightingPower = MonoBehaviourSingleton<CharacterStatManager>.Instance.GetPower(main.char_id);
            MonoBehaviourSingleton<CharacterStatManager>.Instance.ShouldCheckPower(main.char_id);
            MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.LimitBreakSuccess, new object[] { main.char_id.ToString(), main.GetUnitImageType(), fightingPower });
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.LimitBreakSuccess);
        }
    }

    /// <summary>
    /// Brings back the character display and resets the bottom panel's data for this unit. It then
    /// redraws the stats, re-selects the limit-break page and reloads the next quality row through
    /// `SetInfo`.
    /// </summary>
    public void OnLimitbreakShowEnd()
    {

        if(main.isRawImage)
        {
        	main.char_rawImage.gameObject.SetActive(true);

        }
        else
        {
            main.spine_Skeleton.gameObject.SetActive(true);
        }
        var window = MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Member_Bot>(ENUM.GamePanelType.Forging, ENUM.PanelType.Bottom);
        window.ResetUnitData(main.char_id);

        main.charInfo.SetCharInfo();

        main.SetPageType(Forging_Main.pageType.limitBreak);

        main.nowPage = Forging_Main.pageType.limitBreak;
        SetInfo();
    }
}
