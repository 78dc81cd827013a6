/*
 * Lets the player pick units for one of three targets: a leader, an explore party, or a party. The
 * party target is either a set of switchable parties or a single fixed party key. SetInfo must run
 * first: it reads the select type, snapshots the cached party data and points partyList at the
 * party being edited. In then requests the unit list and, on success, sizes and shows the
 * controls, spawns one pooled slot per unit, sorts them and opens the panel. Slot clicks go
 * through OneSlotOnClickFunction, which edits partyList and the cached party_data in place and
 * refreshes counts, power and slot marks. Closing goes through SetUnit, which compares against the
 * snapshots and either sends the change, hands the explore party to its panel, or just closes;
 * OnOut then returns slots to the pool and resets shared flags.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
using MasterClass;
using ElneRo;
using CodeStage.AntiCheat.ObscuredTypes;

public class Popup_SelectUnit : GamePanel
{
    public GameObject unit_oneSlot_obj;
    public GameObject Sort_obj;
    public GameObject useCount_obj;
    public GameObject bottom_obj;
    public GameObject buttons_obj;
    public GameObject listRoot_obj;

    public GameObject close_btn;
    public GameObject sort_btn;
    public GameObject usingSort_btn;
    public GameObject powerSort_btn;
    public GameObject rareSort_btn;
    public GameObject lvSort_btn;
    public GameObject starSort_btn;
    public GameObject qualitySort_btn;
    public GameObject SortClose_btn;
    public GameObject left_btn;
    public GameObject right_btn;
    public Image scrollBg_image;
    public Text title_text;
    public Text partyNumber_text;
    public Text partyTip_text;
    public Text partyPower_text;
    public ScrollRect scroll_scrollRect;
    public InfiniteScroll party_scrol;

    /// <summary>
    /// Pool tag used both to spawn the unit slots in CreateUnitList and to despawn them all in
    /// OnOut.
    /// </summary>
    private readonly string UNIT_ONESLOT_OBJ_TAG = "UNIT_ONESLOT_OBJ";
    private ENUM.SelectType select_type;
    private List<GameObject> m_unitObjList = new List<GameObject>();
    /// <summary>
    /// One-based party number being edited; party_data keys are this value as a string, while pager
    /// pages are named with this value minus one.
    /// </summary>
    private int nowPartyIndex;
    /// <summary>
    /// Count of nonzero entries in partyList, adjusted by SetUnitInParty and recounted by
    /// CheckPartyMemberCount.
    /// </summary>
    private int memberCount;
    /// <summary>
    /// use_party as it was when SetInfo ran; CheckUsePartyIsChange compares it so that switching
    /// pages alone still causes a save.
    /// </summary>
    private int originalUseParty;
    /// <summary>
    /// Leader unit id as a string; in Leader mode it holds the pending choice and is compared with
    /// the stored leader on close.
    /// </summary>
    private string leaderId;
    /// <summary>
    /// Set only in the switchable-party modes when the edited party has no members; while set,
    /// closing and paging show a message instead of proceeding.
    /// </summary>
    private bool isMemberCountZero;
    /// <summary>
    /// ToArray copies of party members taken in SetInfo; party_data arrays are edited in place, so
    /// these copies are the only record of the starting state. Cleared in OnOut so the next opening
    /// can Add the same keys without a duplicate-key exception.
    /// </summary>
    private Dictionary<string, int[]> originalPartyList = new Dictionary<string, int[]>();
    /// <summary>
    /// Five member ids of the party under edit, 0 meaning an empty slot. After SetPartyInfo it is
    /// the same array object stored in party_data, so writes to it change the cached party
    /// directly.
    /// </summary>
    private int[] partyList = new int[5];
    /// <summary>
    /// Party key edited in PvPDef mode; SortByType uses the same key as the literal "6".
    /// </summary>
    private int pvpDefenseIndex = 6;
    private Dictionary<string, Character_Data> character_data;
    /// <summary>
    /// Passed to GetMaster_Data in SetInfo and handed to ResetMasterData in Out.
    /// </summary>
    private List<ENUM.MasterData> resetList = new List<ENUM.MasterData>();

    /// <summary>
    /// Button handlers and static labels are set once per instance; per-opening state is set in
    /// SetInfo and In.
    /// </summary>
    private void Start()
    {
        RegisterBtnEvent();
        SetUILocalizationLabel();
    }

    protected override void OnIn()
    {
        // Scrolls the unit list back to the top each time the panel animates in.
        scroll_scrollRect.verticalNormalizedPosition = 1f;
    }

    /// <summary>
    /// The base In is not called here but at the end of CreateUnitList, so the panel only opens
    /// after the unit request succeeds; on failure nothing is shown and onBack is not registered.
    /// </summary>
    public override void In()
    {
        GameAPI.Instance.Player_Unit((_isSuccess, _errorCode, _mobj) =>
        {
            if (_isSuccess)
            {
                SetScrollSize();
                SetShowUI();
                CreateUnitList();
                GameManager.Instance.onBack = OnBack;
            }
        }, true, null);
    }

    protected override void OnOut()
    {
        // Undoes what SetInfo, SetShowUI and SetUnitInParty set, so the next opening, possibly in
        // another mode, starts from hidden controls, an enabled pager and an empty snapshot.
        originalPartyList.Clear();
        PoolManager.Instance.DespawnList(UNIT_ONESLOT_OBJ_TAG, m_unitObjList);
        useCount_obj.SetActive(false);
        bottom_obj.SetActive(false);
        buttons_obj.SetActive(false);
        partyNumber_text.gameObject.SetActive(false);
        party_scrol.isCanScrol = true;
        isMemberCountZero = false;
        GameManager.Instance.onBack = null;
    }

    public override void Out(UnityAction action)
    {
        // Releases the master data collected in resetList before the base close runs.
        MasterDataManager.Instance.ResetMasterData(resetList);

        base.Out(action);
    }

    public override void SetInfo(params object[] _data)
    {
        // Must run before In, since SetScrollSize, SetShowUI and CreateUnitList read select_type
        // and nowPartyIndex set here. _data[0] is the select type, and for Explore _data[1] is the
        // int[] party to edit.
        character_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Character_Data>>(ENUM.MasterData.character_data, resetList);

        select_type = (ENUM.SelectType)_data[0];
        originalUseParty = GameAPI.Instance.GetPlayer_Party().use_party;
        switch (select_type)
        {
            case ENUM.SelectType.Leader:
                title_text.text = Localization.GetString("021000013");
                leaderId = GameAPI.Instance.GetPlayer_User_Info().userinfo_data.leader_unit;
                break;

            case ENUM.SelectType.Explore:
                title_text.text = Localization.GetString("026000053");
                // The explore party comes from the caller rather than party_data, and
                // nowPartyIndex is not set in this branch.
                partyList = (int[])_data[1];
                break;

            case ENUM.SelectType.SPParty:
            case ENUM.SelectType.PvP:
            case ENUM.SelectType.Cave:
            case ENUM.SelectType.GuildBattle:
                title_text.text = Localization.GetString("026000054");
                // Every party is snapshotted because edits write into party_data directly and
                // CheckALLPartyIsChange compares all keys.
                foreach (string key in GameAPI.Instance.GetPlayer_Party().party_data.Keys)
                {
                    originalPartyList.Add(key, GameAPI.Instance.GetPlayer_Party().party_data[key].ToArray());
                }
                SetPartyInfo(Localization.GetString("026000050"), GameAPI.Instance.GetPlayer_Party().use_party);
                // The pager index is zero-based, hence nowPartyIndex - 1; ChangeParty is the
                // callback for page changes.
                party_scrol.SetInfo(ChangeParty, nowPartyIndex - 1, 5);
                break;

            case ENUM.SelectType.PvPDef:
                // The defense-team flag is saved and the arena panel told as soon as the popup is
                // set up, before any change is sent.
                SetSingleTeam(pvpDefenseIndex, "025000022", "025000032");
                ObscuredPrefs.SetBool(CONST.Player_Perfs_Keys_Is_PvP_Defense_Team_Setted + CONST.Player_Uid, true);
                PanelManager.Instance.GetPanelScript<Arena_Main>(ENUM.GamePanelType.Arena, ENUM.PanelType.Main).CheckIsSetDefenseTeam();
                break;
            case ENUM.SelectType.EventPvp:
                SetSingleTeam(8, "026000054", "041000267");
                break;
            case ENUM.SelectType.EventBoss:
                SetSingleTeam(9, "026000054", "041000267");
                break;
        }

        // Power is summed from partyList, which Leader mode does not fill.
        if (select_type != ENUM.SelectType.Leader)
        {
            SetPartyPower();
        }
    }

    private void RegisterBtnEvent()
    {
        // Every button shares OnClickFunction, which tells them apart by reference.
        EventListener.Get(sort_btn).onClick = OnClickFunction;
        EventListener.Get(close_btn).onClick = OnClickFunction;
        EventListener.Get(SortClose_btn).onClick = OnClickFunction;
        EventListener.Get(usingSort_btn).onClick = OnClickFunction;
        EventListener.Get(powerSort_btn).onClick = OnClickFunction;
        EventListener.Get(rareSort_btn).onClick = OnClickFunction;
        EventListener.Get(lvSort_btn).onClick = OnClickFunction;
        EventListener.Get(starSort_btn).onClick = OnClickFunction;
        EventListener.Get(qualitySort_btn).onClick = OnClickFunction;
        EventListener.Get(left_btn).onClick = OnClickFunction;
        EventListener.Get(right_btn).onClick = OnClickFunction;
    }

    private void SetUILocalizationLabel()
    {
        Utility.GetComponent<Text>(usingSort_btn, "Btn_Text").text = Localization.GetString(("036000042"));
        Utility.GetComponent<Text>(powerSort_btn, "Btn_Text").text = Localization.GetString(("036000043"));
        Utility.GetComponent<Text>(rareSort_btn, "Btn_Text").text = Localization.GetString(("036000044"));
        Utility.GetComponent<Text>(lvSort_btn, "Btn_Text").text = Localization.GetString(("036000045"));
        Utility.GetComponent<Text>(starSort_btn, "Btn_Text").text = Localization.GetString(("036000046"));
        Utility.GetComponent<Text>(qualitySort_btn, "Btn_Text").text = Localization.GetString(("036000047"));
    }

    /// <summary>
    /// Used by modes that edit one fixed party key: it snapshots only that key and disables paging.
    /// It also renames the pager's second page child to targetType - 1 so that SetParty finds it by
    /// that name and treats it as current. Example: key 6 renames the child to "5", and SetParty(6)
    /// finds "5" and matches GetChild(1). The key must already exist in party_data, or the indexers
    /// here throw.
    /// </summary>
    private void SetSingleTeam(int targetType, string title, string team_title)
    {
        originalPartyList.Add(targetType.ToString(), GameAPI.Instance.GetPlayer_Party().party_data[targetType.ToString()].ToArray());
        title_text.text = Localization.GetString(title);
        party_scrol.isCanScrol = false;
        party_scrol.transform.GetChild(0).GetChild(1).name = (targetType - 1).ToString();
        SetPartyInfo(Localization.GetString(team_title), targetType);
        SetParty(targetType);
    }

    private void SetScrollSize()
    {
        Vector2 _sizeDelta = scrollBg_image.GetComponent<RectTransform>().sizeDelta;
        // Leader and Explore hide the bottom bar, so the list background is made taller, 716
        // instead of 537.
        _sizeDelta.y =  select_type == ENUM.SelectType.Leader || select_type == ENUM.SelectType.Explore ? 716 : 537;
        scrollBg_image.GetComponent<RectTransform>().sizeDelta = _sizeDelta;
    }

    /// <summary>
    /// partyList becomes the stored array itself, not a copy, and the member count is recounted
    /// from it.
    /// </summary>
    private void SetPartyInfo(string tip_text, int useParty)
    {
        partyTip_text.text = tip_text;
        nowPartyIndex = useParty;
        partyList = GameAPI.Instance.GetPlayer_Party().party_data[nowPartyIndex.ToString()];
        memberCount = CheckPartyMemberCount();
    }

    private void SetShowUI()
    {
        // Member count shows in every mode but Leader. The bottom bar shows for switchable and
        // single-party modes, and the paging buttons and party number only for the switchable
        // ones.
        useCount_obj.SetActive(select_type != ENUM.SelectType.Leader);
        bool _checkTwo = select_type == ENUM.SelectType.SPParty || select_type == ENUM.SelectType.PvP || select_type == ENUM.SelectType.Cave || select_type == ENUM.SelectType.GuildBattle;
        bottom_obj.SetActive(_checkTwo || select_type == ENUM.SelectType.PvPDef || select_type == ENUM.SelectType.EventPvp || select_type == ENUM.SelectType.EventBoss);
        buttons_obj.SetActive(_checkTwo);
        partyNumber_text.gameObject.SetActive(_checkTwo);
        SetPartyNumber();
        SetMemberCount();
    }

    /// <summary>
    /// Refreshes the five frames on the pager page named index - 1, calling SetInfo only on frames
    /// whose ID differs. A missing party key gives empty ids, so those frames are cleared.
    /// </summary>
    private void SetParty(int index)
    {
        string _index_string = index.ToString();
        for (int i = 0; i < 5; i++)
        {
            string _characterId = GameAPI.Instance.GetPlayer_Party().party_data.ContainsKey(_index_string) ? GameAPI.Instance.GetPlayer_Party().party_data[_index_string][i].ToString() : string.Empty;
            if (party_scrol.transform.GetChild(0).Find((index - 1).ToString()).GetChild(i).GetComponent<CharacterFrame>().ID != _characterId)
            {
                party_scrol.transform.GetChild(0).Find((index - 1).ToString()).GetChild(i).GetComponent<CharacterFrame>().SetInfo(_characterId);
            } 
        }

        // Only when that page is the pager's second child does it become the edited party, and
        // counts, slot marks and power are refreshed.
        if (party_scrol.transform.GetChild(0).GetChild(1).name == (index - 1).ToString())
        {
            nowPartyIndex = int.Parse(party_scrol.transform.GetChild(0).GetChild(1).name) + 1;
            // A missing key defaults to the current leader in the first slot; that fresh array is
            // not in party_data until SelectUnit stores it.
            partyList = GameAPI.Instance.GetPlayer_Party().party_data.ContainsKey(_index_string) ? GameAPI.Instance.GetPlayer_Party().party_data[_index_string] : new int[5] { GameAPI.Instance.GetPlayer_Me().user_data.leader_unit, 0, 0, 0, 0 };
            SetPartyNumber();
            memberCount = CheckPartyMemberCount();
            SetMemberCount();
            UpdateUnitList();
            SetPartyPower();
        }
    }

    private void SetPartyNumber()
    {
        partyNumber_text.text = Localization.GetString("025000036", nowPartyIndex);
    }

    private void SetPartyPower()
    {
        int _powerCount = 0;
        // Only nonzero slots are looked up, and each id must exist in unit_data. Example: [101, 0,
        // 205, 0, 0] adds the power of units 101 and 205.
        for (int i = 0; i < partyList.Length; i++)
        {
            if (partyList[i] != 0)
            {
                _powerCount += GameAPI.Instance.GetPlayer_Unit().unit_data[partyList[i].ToString()].power;
            }
        }

        partyPower_text.text = Localization.GetString("036000119") + _powerCount.ToString();
    }

    private void ChangeParty(int index)
    {
        // The pager gives a zero-based index, so one is added to get the party key.
        SetParty(index + 1);

        // The cached use_party changes at once; SetUnit compares it with originalUseParty on
        // close. The re-sort runs because the sort is computed for the current party key.
        GameAPI.Instance.GetPlayer_Party().use_party = nowPartyIndex;
        SortByType(GameManager.Instance.SortType);
    }

    private bool CheckALLPartyIsChange()
    {
        // Relies on originalPartyList holding every key present in party_data, and returns at the
        // first differing slot.
        foreach (var _key in GameAPI.Instance.GetPlayer_Party().party_data.Keys)
        {
            for (int i = 0; i < 5; i++)
            {
                if (originalPartyList[_key][i] != GameAPI.Instance.GetPlayer_Party().party_data[_key][i])
                {
                    return true;
                }
            }
        }

        return false;
    }

    private bool CheckSinglePartyIsChange(string partyKey)
    {
        for (int i = 0; i < 5; i++)
        {
            if (originalPartyList[partyKey][i] != GameAPI.Instance.GetPlayer_Party().party_data[partyKey][i])
            {
                return true;
            }
        }

        return false;
    }

    private bool CheckUsePartyIsChange()
    {
        // True when the player left the pager on a different party than the one in use at opening.
        return originalUseParty != nowPartyIndex;
    }

    /// <summary>
    /// Toggles a unit: if id is already in partyList its slot is cleared, otherwise it takes the
    /// first empty (0) slot. With no empty slot a toast is shown and the party is unchanged.
    /// Example: [3,7,0,0,0] with id 9 gives checkIndex 2 and [3,7,9,0,0] with count 3; clicking 7
    /// then sets slot 1 to 0.
    /// </summary>
    private void SetUnitInParty(int id)
    {
        int _index = CheckParty(id);
        int checkIndex = _index == -1 ? CheckParty() : _index;

        if (checkIndex == -1)
        {
            PanelManager.Instance.ShowToastMessage(Localization.GetString("2912"), 1f);
        }
        else
        {
            partyList[checkIndex] = _index == -1 ? id : 0;
            // UseAnimation receives the slot's new value: the id when added, "0" when removed.
            listRoot_obj.transform.Find(id.ToString()).GetComponent<Unit_OneSlot>().UseAnimation(partyList[checkIndex].ToString());
            memberCount = _index == -1 ? memberCount + 1 : memberCount - 1;
        }

        // Single-party modes never set isMemberCountZero, so they can close with an empty party.
        if (select_type != ENUM.SelectType.PvPDef && select_type != ENUM.SelectType.EventPvp && select_type != ENUM.SelectType.EventBoss)
        {
            isMemberCountZero = memberCount == 0;
        }

        // In the switchable modes paging stays enabled only while the party has a member;
        // single-party modes keep paging off as SetSingleTeam left it.
        bool isCannotScroll = select_type != ENUM.SelectType.PvPDef && select_type != ENUM.SelectType.EventPvp && select_type != ENUM.SelectType.EventBoss ? !isMemberCountZero : false;
        party_scrol.isCanScrol = isCannotScroll;
    }

    /// <summary>
    /// Packs members to the front in order, into a new array, so partyList no longer aliases
    /// party_data; SelectUnit writes it back. Example: [0,5,0,8,0] becomes [5,8,0,0,0].
    /// </summary>
    private void ResetParty()
    {
        int[] _tempPartyList = new int[5];
        int j = 0;
        for (int i = 0; i < 5; i++)
        {
            if (partyList[i] != 0)
            {
                _tempPartyList[j] = partyList[i];
                j++;
            }
        }

        partyList = _tempPartyList;
    }

    private int CheckPartyMemberCount()
    {
        int _count = 0;
        for (int i = 0; i < partyList.Length; i++)
        {
            if (partyList[i] != 0)
            {
                _count++;
            }
        }

        return _count;
    }

    private void SetMemberCount()
    {
        ObjValueManager.Instance.SetText(useCount_obj, Localization.GetString("026000048"), memberCount.ToString() + " / 5");
        // The value text and its outline switch colors when the party is full at 5 members.
        Utility.GetComponent<Text>(useCount_obj, "Value_Text").color = Utility.HexToColor(memberCount == 5 ? "A81717FF" : "FFD9CDFF");
        Utility.GetComponent<Text>(useCount_obj, "Value_Text").GetComponent<BetterOutline>().effectColor = Utility.HexToColor(memberCount == 5 ? "FFD9CDFF" : "000000FF");
    }

    public bool CheckIsExploring(int unit_id)
    {
        // The explore list holds string ids, so the int id is converted before the lookup.
        return Array.IndexOf(GameAPI.Instance.GetExplore_Get_Explore_List().unit_id_list, unit_id.ToString()) > -1;
    }

    /// <summary>
    /// Returns the first index holding target_unit, or -1; with the default 0 it finds the first
    /// empty slot.
    /// </summary>
    public int CheckParty(int target_unit = 0)
    {
        for (int i = 0; i < partyList.Length; i++)
        {
            if (partyList[i] == target_unit)
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Close path for both the close button and back. Each mode sends a request only when something
    /// differs from the snapshots, and otherwise closes directly. The request branches close only
    /// in their success callbacks, so a failed request leaves the popup open.
    /// </summary>
    private void SetUnit()
    {
        if (select_type != ENUM.SelectType.Leader && isMemberCountZero)
        {
            PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("1303"), MessageType.Confirm);
        }
        else
        {
            if (select_type == ENUM.SelectType.Leader)
            {
                if (GameAPI.Instance.GetPlayer_User_Info().userinfo_data.leader_unit != leaderId)
                {
                    GameAPI.Instance.Player_Set_Leader(int.Parse(leaderId), OnPlayer_Set_Leader, true, null);
                }
                else
                {
                    PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.SelectUnit);
                }
            }
            else if (select_type == ENUM.SelectType.SPParty || select_type == ENUM.SelectType.PvP || select_type == ENUM.SelectType.Cave || select_type == ENUM.SelectType.GuildBattle)
            {
                // A member change in any party, or a different chosen party, sends every party
                // together with the chosen index in one call.
                if (CheckALLPartyIsChange() || CheckUsePartyIsChange())
                {
                    GameAPI.Instance.Player_Set_Party_All(GameAPI.Instance.GetPlayer_Party().party_data, nowPartyIndex, OnPlayer_Set_Party_All, true, null);
                }
                else
                {
                    PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.SelectUnit);
                }
            }
            else if (select_type == ENUM.SelectType.Explore)
            {
                // Explore mode never calls the server here; the edited party is handed to the
                // stage panel.
                PanelManager.Instance.GetPanelScript<SPStage_Bottom>(ENUM.GamePanelType.SPStage, ENUM.PanelType.Bottom).UpdateParty(nowPartyIndex, partyList);
                PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.SelectUnit);
            }
            else if (select_type == ENUM.SelectType.PvPDef)
            {
                SendSetSingleParty(pvpDefenseIndex, false);
            }
            else if (select_type == ENUM.SelectType.EventPvp)
            {
                SendSetSingleParty(8, true);
            }
            else if (select_type == ENUM.SelectType.EventBoss)
            {
                SendSetSingleParty(9, true);
            }
        }
    }

    private void SendSetSingleParty(int partyIndex, bool isUpdateUI)
    {
        // Sends only this one party key; an unchanged party closes without a request.
        if (CheckSinglePartyIsChange(partyIndex.ToString()))
        {
            GameAPI.Instance.Player_Set_Party(partyIndex, partyList, OnPlayer_Party, true, isUpdateUI);
        }
        else
        {
            PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.SelectUnit);
        }
    }

    /// <summary>
    /// One pooled slot per owned unit, named by unit id so it can later be found with
    /// listRoot_obj.transform.Find(id) and matched against sort results.
    /// </summary>
    private void CreateUnitList()
    {
        foreach (string key in GameAPI.Instance.GetPlayer_Unit().unit_data.Keys)
        {
            GameObject _obj = PoolManager.Instance.SpawnInList(UNIT_ONESLOT_OBJ_TAG, unit_oneSlot_obj, m_unitObjList);
            _obj.GetComponent<Unit_OneSlot>().SetInfo(key, nowPartyIndex, select_type, OneSlotOnClickFunction);
            _obj.name = key;
            _obj.SetActive(true);
        }

        // Sorting with the saved type happens before base.In, so the list opens already ordered.
        SortByType(GameManager.Instance.SortType);
        base.In();
    }

    private void UpdateUnitList()
    {
        foreach (GameObject unit_obj in m_unitObjList)
        {
            // Refreshes each slot's party mark after the edited party changes.
            unit_obj.GetComponent<Unit_OneSlot>().SetPartyUnit();
        }
    }

    private void SortControl(Vector3 size, bool isOpen, Ease ease)
    {
        Sequence _sequence = DOTween.Sequence();
        // Scales the sort menu to the given size over 0.25 seconds; 1 opens it and 0 closes it.
        _sequence.Append(Sort_obj.GetComponent<RectTransform>().DOScale(size, 0.25f).SetEase(ease));
    }

    private void OnPlayer_Set_Leader(bool isSuccess, int errorCode, object user_data)
    {
        // On success the new leader is written into both cached user records and into the player
        // info popup before closing; on failure the popup stays open.
        if (isSuccess)
        {
            GameAPI.Instance.GetPlayer_User_Info().userinfo_data.leader_unit = leaderId;
            GameAPI.Instance.GetPlayer_Me().user_data.leader_unit = int.Parse(leaderId);
            PanelManager.Instance.GetPopPanelScript<Popup_PlayerInfo>(ENUM.PopPanelType.PlayerInfo).UpdateLeader(leaderId);
            PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.SelectUnit);
        }
    }

    private void OnPlayer_Party(bool isSuccess, int errorCode, object user_data)
    {
        if (isSuccess)
        {
            // A true user_data makes the owning panel refresh; PvP and PvPDef have no branch and
            // just close.
            if (Utility.LoadBool(user_data, false))
            {
                if (select_type == ENUM.SelectType.SPParty)
                {
                    PanelManager.Instance.GetPanelScript<SPStage_Bottom>(ENUM.GamePanelType.SPStage, ENUM.PanelType.Bottom).UpdateParty(nowPartyIndex, partyList);
                }
                else if (select_type == ENUM.SelectType.Cave)
                {
                    PanelManager.Instance.GetPanelScript<Cave_Main>(ENUM.GamePanelType.Cave, ENUM.PanelType.Main).SetPartyInfo();
                }
                else if (select_type == ENUM.SelectType.GuildBattle)
                {
                    PanelManager.Instance.GetPanelScript<GuildWar_Main>(ENUM.GamePanelType.GuildWar, ENUM.PanelType.Main).SetPartyInfo();
                }
                else if (select_type == ENUM.SelectType.EventPvp)
                {
                    PanelManager.Instance.GetPanelScript<EventPvp_Main>(ENUM.GamePanelType.EventPvp, ENUM.PanelType.Main).SetPartyInfo();
                }
                else if (select_type == ENUM.SelectType.EventBoss)
                {
                    PanelManager.Instance.GetPanelScript<EventBoss_Main>(ENUM.GamePanelType.EventBoss, ENUM.PanelType.Main).SetPartyInfo();
                }
            }
            
            PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.SelectUnit);
        }
    }

    private void OnPlayer_Set_Party_All(bool isSuccess, int errorCode, object user_data)
    {
        if (isSuccess)
        {
            // After all parties are saved, the party data is requested again with OnPlayer_Party
            // as its callback, which closes the popup on success.
            GameAPI.Instance.Player_Party(OnPlayer_Party, true, true);
        }
    }

    //btn_event
    public void OnClickFunction(GameObject btn)
    {
        // The close button has its own sound; every other button uses the common one.
        string se = btn == close_btn ? CONST.SE_Close : CONST.SE_Common;
        AudioManager.Instance.PlayEffect(se);

        if (btn == close_btn)
        {
            SetUnit();
        }
        else if (btn == sort_btn)
        {
            SortControl(new Vector3(1f, 1f, 1f), true, Ease.OutBack);
        }
        else if (btn == left_btn || btn == right_btn)
        {
            // Apart from this empty-party message, the paging buttons do nothing in this handler.
            if (isMemberCountZero)
            {
                PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("1303"), MessageType.Confirm);
            }
        }
        else if (btn == usingSort_btn)
        {
            SortByType(ENUM.SORT_TYPE.Party);
        }
        else if (btn == powerSort_btn)
        {
            SortByType(ENUM.SORT_TYPE.Power);
        }
        else if (btn == rareSort_btn)
        {
            SortByType(ENUM.SORT_TYPE.Rarity);
        }
        else if (btn == lvSort_btn)
        {
            SortByType(ENUM.SORT_TYPE.Level);
        }
        else if (btn == starSort_btn)
        {
            SortByType(ENUM.SORT_TYPE.Starlevel);
        }
        else if (btn == qualitySort_btn)
        {
            SortByType(ENUM.SORT_TYPE.Quality);
        }
        else if (btn == SortClose_btn)
        {
            SortControl(new Vector3(0f, 0f, 0f), true, Ease.InBack);
        }
    }

    //排序按鈕亮燈
    private void showTabFrame(ENUM.SORT_TYPE type)
    {
        // Lights only the sort button matching the chosen type.
        usingSort_btn.transform.Find("Light_Image").gameObject.SetActive(type == ENUM.SORT_TYPE.Party);
        powerSort_btn.transform.Find("Light_Image").gameObject.SetActive(type == ENUM.SORT_TYPE.Power);
        rareSort_btn.transform.Find("Light_Image").gameObject.SetActive(type == ENUM.SORT_TYPE.Rarity);
        lvSort_btn.transform.Find("Light_Image").gameObject.SetActive(type == ENUM.SORT_TYPE.Level);
        starSort_btn.transform.Find("Light_Image").gameObject.SetActive(type == ENUM.SORT_TYPE.Starlevel);
        qualitySort_btn.transform.Find("Light_Image").gameObject.SetActive(type == ENUM.SORT_TYPE.Quality);
    }

    private void SortByType(ENUM.SORT_TYPE type)
    {
        // Stored globally, so the next opening and ChangeParty reuse the same sort.
        GameManager.Instance.SortType = type;
        //亮燈
        this.showTabFrame(type);

        int _sortType = (int)type;

        string _partyHunt = string.Empty;
        // The party key for the sort is fixed for the single-party modes, "1" for Leader, and
        // nowPartyIndex otherwise.
        switch (select_type)
        {
            case ENUM.SelectType.PvPDef:
                _partyHunt = "6";
                break;

            case ENUM.SelectType.EventPvp:
                _partyHunt = "8";
                break;

            case ENUM.SelectType.EventBoss:
                _partyHunt = "9";
                break;

            default:
                _partyHunt = select_type == ENUM.SelectType.Leader ? "1" : nowPartyIndex.ToString();
                break;
        }

        List<string> sortData = DataManager.Instance.SortUnitByType(_sortType, _partyHunt, GetExploreParty());
        // Slots are ordered by the position of their name in sortData; a name missing from it gets
        // -1 and sorts first. Sibling indices are then reset so the layout follows the new order.
        m_unitObjList = m_unitObjList.OrderBy(obj => sortData.IndexOf(obj.name)).ToList();

        for (int i = 0; i < m_unitObjList.Count; i++)
        {
            m_unitObjList[i].transform.SetSiblingIndex(i);
        }
    }

    private int[] GetExploreParty()
    {
        // Only Explore passes its party to the sort; every other mode passes null.
        return select_type == ENUM.SelectType.Explore ? partyList : null;
    }

    /// <summary>
    /// Used by the switchable and single-party modes. It toggles the unit and packs the party, then
    /// stores the packed array under the current key so the change checks see it. Finally it
    /// redraws the pager and refreshes the clicked slot.
    /// </summary>
    private void SelectUnit(string id)
    {
        SetUnitInParty(int.Parse(id));
        ResetParty();
        GameAPI.Instance.GetPlayer_Party().party_data[nowPartyIndex.ToString()] = partyList;
        SetParty(nowPartyIndex);
        listRoot_obj.transform.Find(id).GetComponent<Unit_OneSlot>().SetPartyUnit();
    }

    private void OnBack()
    {
        // Back behaves the same as the close button.
        SetUnit();
    }

    public void OneSlotOnClickFunction(string id)
    {
        // Leader mode only moves the leader mark between the old and new slots; the server call
        // waits for close.
        if (select_type == ENUM.SelectType.Leader)
        {
            if (leaderId != id)
            {
                listRoot_obj.transform.Find(leaderId).GetComponent<Unit_OneSlot>().SetLeader(id);
                listRoot_obj.transform.Find(id).GetComponent<Unit_OneSlot>().SetLeader(id);
                leaderId = id;
            }

        }
        else if (select_type == ENUM.SelectType.Explore)
        {
            // Units already exploring are ignored, and explore edits never touch party_data.
            if (!CheckIsExploring(int.Parse(id)))
            {
                SetUnitInParty(int.Parse(id));
                ResetParty();
                memberCount = CheckPartyMemberCount();
                SetMemberCount();
                listRoot_obj.transform.Find(id).GetComponent<Unit_OneSlot>().SetExploreUnit(id);
            }
        }
        else
        {
            SelectUnit(id);
        }
    }
}
