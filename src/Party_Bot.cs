/*
 * Shows the slots of the player's selected party as pooled character frames. The arrow buttons
 * cycle among party numbers 1 to 5, and the party table is saved when the panel closes. OnIn reads
 * the selected party number from the player's party data and builds the frames through
 * PopulatePartyHead. The arrows change the shared useParty string, create a default party entry
 * when none exists, and then rebuild. Out sends the party table to the server first, and the panel
 * finishes closing only in the success callback.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using ElneRo;

public class Party_Bot : GamePanel
{
    public GameObject character_Obj;

    public Text power_text;
    public Text partyNumber_Text;
    public GameObject ArrowR_Btn;
    public GameObject ArrowL_Btn;

    /// <summary>
    /// Frames spawned from the pool for the current party. They are despawned before each rebuild
    /// and on close, so frames from an earlier party don't pile up.
    /// </summary>
    List<GameObject> m_CharacterList = new List<GameObject>();
    readonly string CHARACTER_OBJ = "Party_Bottom";

    /// <summary>
    /// Selected party number as a string key into party_data. It is parsed back to an int when
    /// cycling or saving.
    /// </summary>
    string useParty;
    public Text Party_Title_Text;

    void Start()
    {
        Party_Title_Text.text = Localization.GetString("036000116");
        EventListener.Get(ArrowR_Btn).onClick = OnClickFunction;
        EventListener.Get(ArrowL_Btn).onClick = OnClickFunction;
    }

    public override void Out(UnityAction action = null)
    {
        // Closing waits on the server. OnPlayer_Set_Party_All casts its object argument back to a
        // UnityAction and calls base.Out with it, so the close runs only after the save reports
        // success.
        GameAPI.Instance.Player_Set_Party_All(GameAPI.Instance.GetPlayer_Party().party_data, Utility.LoadInt(useParty, 0), OnPlayer_Set_Party_All, true, action);
    }

    public override void In()
    {
        power_text.text = string.Empty;
        base.In();
    }

    protected override void OnIn()
    {
        useParty = GameAPI.Instance.GetPlayer_Party().use_party.ToString();
        partyNumber_Text.text = Localization.GetString("025000036", useParty);

        PopulatePartyHead(useParty);
    }

    protected override void OnOut()
    {
        PoolManager.Instance.DespawnList(CHARACTER_OBJ, m_CharacterList);
    }

    void PopulatePartyHead(string UseParty)
    {
        // Clear the previous frames first, or switching parties would leave the old party's frames
        // in the list.
        PoolManager.Instance.DespawnList(CHARACTER_OBJ, m_CharacterList);


        // One frame per slot. The slot count and unit ids come from the useParty field.
        for (int u = 0; u < GameAPI.Instance.GetPlayer_Party().party_data[useParty].Length; u++)

        {
            GameObject obj = PoolManager.Instance.SpawnInList(CHARACTER_OBJ, character_Obj, m_CharacterList);
            // The slot index is stored as the object name, so OnClick can pass it on as the target
            // slot.
            obj.name = u.ToString();
            obj.SetActive(true);

            // A slot value of 0 means the slot is empty, and it is shown as a frame with no unit.
            if (GameAPI.Instance.GetPlayer_Party().party_data[useParty][u] != 0)
                obj.GetComponent<CharacterFrame>().SetInfo(GameAPI.Instance.GetPlayer_Party().party_data[useParty][u].ToString());
            else
                obj.GetComponent<CharacterFrame>().SetInfo(string.Empty);
            obj.GetComponent<CharacterFrame>().onClick = OnCharClick;
            EventListener.Get(obj).onClick += OnClick;
        }
        power_text.text = Localization.GetString("021000017") + DataManager.Instance.GetPartyPower(useParty).ToString();
        partyNumber_Text.text = Localization.GetString("025000036", useParty);
    }

    int getIndex(string id)
    {
        // Returns the last slot whose unit id matches the parsed id, or -1 when no slot matches.
        int x = -1;

        for(int i = 0; i < GameAPI.Instance.GetPlayer_Party().party_data[useParty].Length; i++)
        {
            if (GameAPI.Instance.GetPlayer_Party().party_data[useParty][i] == Utility.LoadInt(id, 0))
                x = i;
        }

        return x;
    }

    void OnCharClick(string id, GameObject obj)
    {
        // A filled slot loads that unit into the main party panel. An empty one opens the unit
        // selection panel for that slot.
        if(!string.IsNullOrEmpty(id))
            PanelManager.Instance.GetPanelScript<Party_Main>(ENUM.GamePanelType.Party, ENUM.PanelType.Main).SetAllInfo(id, getIndex(id));
        else

        {
            PanelManager.Instance.SetPanelInfo(ENUM.GamePanelType.PartyUnitSelect, ENUM.PanelType.Main, getIndex(id));
            PanelManager.Instance.ShowPanel(ENUM.GamePanelType.PartyUnitSelect);
        }
    }

    void OnClick(GameObject btn)
    {
        PanelManager.Instance.SetPanelInfo(ENUM.GamePanelType.PartyUnitSelect, ENUM.PanelType.Main, btn.name);
    }

    void OnClickFunction(GameObject btn)
    {
        AudioManager.Instance.PlayEffect(CONST.SE_Common);
        if (btn == ArrowR_Btn)
        {
            int x = Utility.LoadInt(useParty, 0);

            // Wraps forward: party 5 goes to 1, and party 2 goes to 3.
            x = x + 1 > 5 ? 1 : x + 1;
            useParty = x.ToString();
            // This must run before party_data[useParty][0] is read below, because the new party
            // number may have no entry yet.
            checkPartyExist(useParty);
            PanelManager.Instance.GetPanelScript<Party_Main>(ENUM.GamePanelType.Party, ENUM.PanelType.Main).selectindex = 0;
            PanelManager.Instance.GetPanelScript<Party_Main>(ENUM.GamePanelType.Party, ENUM.PanelType.Main).SetAllInfo(GameAPI.Instance.GetPlayer_Party().party_data[useParty][0].ToString(), 0);
            PopulatePartyHead(x.ToString());

        }
        else if (btn == ArrowL_Btn)
        {
            int x = Utility.LoadInt(useParty, 0);

            // Wraps backward: party 1 goes to 5.
            x = x - 1 < 1 ? 5 : x - 1;
            useParty = x.ToString();
            checkPartyExist(useParty);
            PanelManager.Instance.GetPanelScript<Party_Main>(ENUM.GamePanelType.Party, ENUM.PanelType.Main).selectindex = 0;
            PanelManager.Instance.GetPanelScript<Party_Main>(ENUM.GamePanelType.Party, ENUM.PanelType.Main).SetAllInfo(GameAPI.Instance.GetPlayer_Party().party_data[useParty][0].ToString(), 0);
            PopulatePartyHead(x.ToString());
        }
    }

    void OnPlayer_Set_Party_All(bool isSuccess, int errorCode, object mobj)
    {
        // On failure nothing happens, so the panel stays open.
        if (isSuccess)
        {
            base.Out((UnityAction)mobj);
        }
    }

    void checkPartyExist(string partyuse)
    {
        // A missing party is created with the player's leader unit in the first slot and four
        // empty slots. Either way, the number becomes the active party.
        if (!GameAPI.Instance.GetPlayer_Party().party_data.ContainsKey(partyuse))
            GameAPI.Instance.GetPlayer_Party().party_data.Add(partyuse, new int[] { GameAPI.Instance.GetPlayer_Me().user_data.leader_unit, 0, 0, 0, 0 });

        GameAPI.Instance.GetPlayer_Party().use_party = Utility.LoadInt(partyuse, 0);
    }
}
