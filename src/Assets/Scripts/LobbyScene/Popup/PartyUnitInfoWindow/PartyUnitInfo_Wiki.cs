/*
 * Fills a unit's wiki panel with story text, profile fields, and a count of owned fragments
 * against the number required, and loops an alpha pulse on an effect image. SetInfo must run
 * before a click or Reset, because it sets unitID and creates the sequence that Reset kills. The
 * button opens the item-get-way pop panel for the unit's fragment item.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using ElneRo;
using DG.Tweening;

public class PartyUnitInfo_Wiki : MonoBehaviour
{
    /// <summary>
    /// Fetched again on every SetInfo call; its master_CharInfo table, keyed by unit ID, supplies
    /// the profile strings.
    /// </summary>
    private PartyUnitInfo_Main mPartyUnit_Info;

    public GameObject story_obj;
    public GameObject info_obj;
    public GameObject get_btn;
    public Item_OneSlot fragItem;
    public Image effect_image;
    public Text getTipTitle_text;
    public Text amount_text;
    public Text tipMessage_text;

    private Sequence mySequence;
    private string unitID = string.Empty;
    /// <summary>
    /// Decides whether the real profile text or "???" placeholders are shown.
    /// </summary>
    private bool isHaveUnit = false;

    private void Start()
    {
        // Registered once; a click relies on unitID already having been set by SetInfo.
        EventListener.Get(get_btn).onClick += OnClickFunction;
    }

    public void SetInfo(string id)
    {
        mPartyUnit_Info = MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<PartyUnitInfo_Main>(ENUM.GamePanelType.PartyUnitInfo, ENUM.PanelType.Main);

        string age_text = string.Empty;
        string height_text = string.Empty;
        string weight_text = string.Empty;
        string disposition_text = string.Empty;
        string info_text = string.Empty;

        unitID = id;
        isHaveUnit = MonoBehaviourSingleton<DataManager>.Instance.CheckHaveUnit(unitID);
        // The story text uses disposition whether or not the unit is owned, so it shows even for
        // locked units.
        MonoBehaviourSingleton<ObjValueManager>.Instance.SetText(story_obj, Localization.GetString("036000103"), Localization.GetString(mPartyUnit_Info.master_CharInfo[unitID].disposition));

        if (isHaveUnit)
        {
            age_text = Localization.GetString(mPartyUnit_Info.master_CharInfo[unitID].age);
            height_text = Localization.GetString(mPartyUnit_Info.master_CharInfo[unitID].height);
            weight_text = Localization.GetString(mPartyUnit_Info.master_CharInfo[unitID].weight);
            disposition_text = Localization.GetString(mPartyUnit_Info.master_CharInfo[unitID].info_1);
            info_text = Localization.GetString(mPartyUnit_Info.master_CharInfo[unitID].info_2);
        }
        else
        {
            age_text = "???";
            height_text = "???";
            weight_text = "???";
            disposition_text = "???";
            info_text = "???";
        }

        // Each localized label is placed in front of its value, so an unowned unit shows the age
        // label followed by "???".
        Utility.GetComponent<Text>(info_obj, "Title_Text").text = Localization.GetString("036000104");
        Utility.GetComponent<Text>(info_obj, "Age_Text").text = Localization.GetString("036000096") + age_text;
        Utility.GetComponent<Text>(info_obj, "Height_Text").text = Localization.GetString("036000146") + height_text;
        Utility.GetComponent<Text>(info_obj, "Weight_Text").text = Localization.GetString("036000154") + weight_text;
        Utility.GetComponent<Text>(info_obj, "Disposition_Text").text = Localization.GetString("036000098") + disposition_text;
        Utility.GetComponent<Text>(info_obj, "Info_Text").text = Localization.GetString("036000099") + info_text;

        getTipTitle_text.text = Localization.GetString("036000149");

        string frag = MonoBehaviourSingleton<DataManager>.Instance.GetCharacterData(unitID).frag;
        int number = MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(frag);
        // A count below frag_replace gets the first color. For example, 3 owned with 10 required
        // shows (3 / 10) in that color, while 10 or more uses the second.
        string numberColor = number < MonoBehaviourSingleton<DataManager>.Instance.GetCharacterData(unitID).frag_replace ? "D6452A" : "99E05EFF";
        amount_text.text = "（<color=#" + numberColor + ">" + number + "</color> / " + MonoBehaviourSingleton<DataManager>.Instance.GetCharacterData(unitID).frag_replace + "）";

        tipMessage_text.text = Localization.GetString("036000150", MonoBehaviourSingleton<DataManager>.Instance.GetCharacterData(unitID).frag_replace);
        // The slot gets the item ID "frag_" + unitID rather than the frag string read from the
        // character data.
        fragItem.SetInfo("frag_" + unitID, number, ENUM.ItemOneSlotType.Item);

        IconEffect();
    }

    //圖示閃爍
    private void IconEffect()
    {
        // This local is captured by the tween's getter and setter; the tween moves it from 0.5 to
        // 1 over 0.5 seconds and applies it to the image on each update.
        float alpha = 0.5f;

        mySequence = DOTween.Sequence();
        // SetLoops(-1) repeats without end, so the blink runs until Reset kills it.
        mySequence.SetLoops(-1).Append(
            DOTween.To(() => alpha, x => alpha = x, 1.0f, 0.5f)
                .OnUpdate(() => {
                    Utility.SetAlpha(effect_image.transform, alpha);
                })
        );
    }

    /// <summary>
    /// Stops the looping blink; mySequence exists only after SetInfo has run.
    /// </summary>
    public void Reset()
    {
        mySequence.Kill();
    }

    private void OnClickFunction(GameObject btn)
    {
        // Passes the unit's fragment item ID so the pop panel knows which item to describe, then
        // shows the panel.
        MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.ItemGetWay, MonoBehaviourSingleton<DataManager>.Instance.GetCharacterData(unitID).frag);
        MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.ItemGetWay);
    }
}
