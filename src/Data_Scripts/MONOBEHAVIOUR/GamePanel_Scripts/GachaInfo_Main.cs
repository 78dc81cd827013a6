/*
 * Drives the gacha list panel: In loads UI unlock data and the weather background, then requests
 * the gacha list, and OnGachaList groups the returned machines by machine_type into
 * newGachaDataList, picks a tab and machine, then runs ChangeTab, UpdateUI and LoadUnitResources.
 * nowTabType and viewIndex together select the shown machine in newGachaDataList, and every view,
 * arrow and tab handler reads them, so they must point at an existing entry. On first entry
 * LoadUnitResources also sets level locks, red points and reward icons before opening the panel
 * through base.In. A DOTween timer advances to the next machine every few seconds until an arrow
 * is pressed, and OnOut clears the state for the next visit.
 */
using DG.Tweening;
using System.Collections.Generic;
using ElneRo;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System;
using MasterClass;
using System.Linq;
using static APIClass.Gacha_List; using Reward_List = APIClass.Gacha_List.Reward_List;
using ENUM;
using System.Text;
using Newtonsoft.Json.Linq;
using APIClass;

/// <summary>
/// ガチャリスト画面
/// </summary>
public class GachaInfo_Main : GamePanel
{
    public FourAnchorScrollSnap fourAnchorScrollSnap;
    public GameObject unit_root;
    public GameObject buttons_obj;
    public GameObject icon_obj;
    public GameObject unitTab_btn;
    public GameObject awakeTab_btn;
    public GameObject friendTab_btn;
    public GameObject soulWeaponTab_btn;
    public GameObject soulTab_btn;
    public GameObject gachaView_obj;
    public GameObject[] redPoints_obj; //0 unit 1 friend 2 awake 3 SoulWeapon 4 soul
    public GachaView gachaView;
    public GachaUnit unitView;
    public GachaItem itemView;
    /// <summary>
    /// Pending auto-advance timer; each start path kills the old one first so only one is running.
    /// </summary>
    private Sequence autoSequence;
    public RawImage backghround_rawImage;
    /// <summary>
    /// Current tab as a GachaTabType value, also used as the key into newGachaDataList.
    /// </summary>
    private int nowTabType;
    /// <summary>
    /// Index of the shown machine within newGachaDataList[nowTabType]; CheckLastItem wraps it in
    /// both directions.
    /// </summary>
    private int viewIndex;
    private bool isLerp;
    private bool isHaveStop;
    /// <summary>
    /// Set from the player level by CheckLockLv and read by CheckRedPoint to hold back dots on
    /// locked tabs.
    /// </summary>
    private bool isSoulWeaponLock;
    private bool isSoulLock;
    private Dictionary<string, UI_Activate_Data> m_UIActiveData;

    enum StateType
    {
        OnIn,
        Update
    }

    /// <summary>
    /// Values start at 1 so a tab value equals a machine_type key, and value minus one is its
    /// redPoints_obj index, e.g. soulWeapon 4 gives index 3.
    /// </summary>
    enum GachaTabType
    {
        unit = 1,
        frind,
        weaponAwake,
        soulWeapon,
        soul
    }

    /// <summary>
    /// Series id of the machine to show; empty means none was requested, so OnGachaList picks the
    /// first machine of the default tab.
    /// </summary>
    private string m_MachineID = string.Empty;
    private int gridIndex = 1;
    /// <summary>
    /// Seconds between auto-advance steps, used as the DOTween interval in PlayAutoScrol.
    /// </summary>
    private float autoCoolTime = 6;
    /// <summary>
    /// Cleared by an arrow click to stop auto advance for the rest of the visit; OnOut sets it back
    /// to true.
    /// </summary>
    private bool isPlayAutoScrol = true;
    /// <summary>
    /// Kept machines keyed by machine_type, each list in server order; filled in OnGachaList and
    /// cleared in OnOut.
    /// </summary>
    private Dictionary<int, List<Gacha_List_Data>> newGachaDataList = new Dictionary<int, List<Gacha_List_Data>>();
    /// <summary>
    /// Rewards of the shown machine whose sequence is above zero; scroll slot indices index into
    /// this list.
    /// </summary>
    private List<Reward_List> m_Reward_List = new List<Reward_List>();
    /// <summary>
    /// Master tables fetched with this list passed in are released by Out.
    /// </summary>
    private List<MasterData> resetList = new List<MasterData>();

    private void Awake()
    {
        // Runs once per component, not per visit; In and Out leave these handlers and labels in
        // place.
        RegisterBtnEvent();
        SetUILocalizationLabel();
    }

    public override void In()
    {
        // Reloaded on each entry because CheckLockLv and the soul tab clicks index it by key.
        m_UIActiveData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, UI_Activate_Data>>(MasterData.ui_activate_data);
        // Both detail views start transparent; ViewAnimation fades the focused one in.
        unitView.transform.SetAlpha(0);
        itemView.transform.SetAlpha(0);
        string bgName = WeatherManager.Instance.GetBgNameByWeather("gacha_bg");
        AssetBundleManager.Instance.LoadBackground(bgName, backghround_rawImage);
        // StateType.OnIn travels as user data so the resource step in OnGachaList runs the full
        // first-entry setup.
        GameAPI.Instance.Gacha_List(OnGachaList, true, StateType.OnIn);
    }

    protected override void OnIn()
    {
        GamePanelManager.Instance.RemovePastPanel(GamePanelType.GachaInfo);
    }

    protected override void OnOut()
    {
        // Resetting these makes the next visit start on the default tab with auto advance on and
        // an empty grouping.
        m_MachineID = string.Empty;
        isHaveStop = false;
        isPlayAutoScrol = true;
        backghround_rawImage.texture = null;
        unitView.Reset();
        fourAnchorScrollSnap.Reset();
        gachaView.Reset();
        newGachaDataList.Clear();
        if (autoSequence != null)
            autoSequence.Kill(true);
    }

    public override void Out(UnityAction action)
    {
        // Releases the master tables that OnGachaList and CreateCharIcons registered in resetList.
        MasterDataManager.Instance.ResetMasterData(resetList);
        for (int i = 0; i < redPoints_obj.Length; i++)
        {
            redPoints_obj[i].SetActive(false);
        }
        base.Out(action);
    }

    public override void SetInfo(params object[] _data)
    {
        // The first argument is a machine series id to show on entry; OnGachaList finds its tab
        // through GetNowMachineType.
        m_MachineID = Utility.LoadString(_data[0]);
    }

    private void RegisterBtnEvent()
    {
        EventListener.Get(buttons_obj.GetGameObject("Left_Btn")).onClick = OnClickFunction;
        EventListener.Get(buttons_obj.GetGameObject("Right_Btn")).onClick = OnClickFunction;
        EventListener.Get(unitTab_btn).onClick = OnClickFunction;
        EventListener.Get(awakeTab_btn).onClick = OnClickFunction;
        EventListener.Get(friendTab_btn).onClick = OnClickFunction;
        EventListener.Get(soulWeaponTab_btn).onClick = OnClickFunction;
        EventListener.Get(soulTab_btn).onClick = OnClickFunction;
    }

    private void SetUILocalizationLabel()
    {
        unitTab_btn.GetComponent<Text>("Tab_Text").text = Localization.GetString("033000016");
        friendTab_btn.GetComponent<Text>("Tab_Text").text = Localization.GetString("023000047");
        awakeTab_btn.GetComponent<Text>("Tab_Text").text = Localization.GetString("036000080");
        soulWeaponTab_btn.GetComponent<Text>("Tab_Text").text = Localization.GetString("030000099");
        soulTab_btn.GetComponent<Text>("Tab_Text").text = Localization.GetString("030000098");
    }

    /// <summary>
    /// ガチャリスト
    /// </summary>
    private void OnGachaList(bool isSuccess, int errorCode, object userData)
    {
        // On failure nothing further runs, so base.In is never reached and the panel does not
        // open.
        if (isSuccess)
        {
            Dictionary<string, Char_Info_Data> charInfo = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Char_Info_Data>>(MasterData.char_info_data, resetList);
            Dictionary<string, Char_Intimacy_Data> charIntimacy = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Char_Intimacy_Data>>(MasterData.char_intimacy_data, resetList);
            List<Gacha_List_Data> newGachaList = new List<Gacha_List_Data>();
            newGachaList = GameAPI.Instance.GetGacha_List().gacha_list.ToList();
            for (int i = 0; i < newGachaList.Count; i++)
            {
                int typeIndex = newGachaList[i].machine_type;
                // A machine is kept when it has daily pulls left or at least one gacha not
                // stopped; with daily_limit_last_count 0 and every gacha stopped it is dropped.
                if (newGachaList[i].daily_limit_last_count != 0 || CheckGachaState(newGachaList[i]))
                {
                    if (!newGachaDataList.ContainsKey(typeIndex))
                    { newGachaDataList.Add(typeIndex, new List<Gacha_List_Data>()); }
                    newGachaDataList[typeIndex].Add(newGachaList[i]);
                }
            }
            // With no requested id, the unit tab is preferred, otherwise the first key present,
            // and that tab's first machine becomes the selection.
            if (m_MachineID == string.Empty)
            { nowTabType = newGachaDataList.ContainsKey((int)GachaTabType.unit) ? (int)GachaTabType.unit : newGachaDataList.Keys.First(); m_MachineID = newGachaDataList[nowTabType][0].gacha_series_id; }
            else
            {
                nowTabType = GetNowMachineType();
            }

            // Order matters: ChangeTab sets nowTabType and the timer, UpdateUI then derives
            // viewIndex from m_MachineID, and LoadUnitResources reads both.
            ChangeTab(nowTabType);
            UpdateUI();
            LoadUnitResources((StateType)userData);
        }
    }
    /// <summary>
    /// 獲取服務器返回的類型
    /// </summary>
    /// <returns></returns>
    private int GetNowMachineType()
    {
        foreach (int key in newGachaDataList.Keys)
        {
            List<Gacha_List_Data> list = newGachaDataList[key];
            for (int x = 0; x < list.Count; x++)
            {
                if (m_MachineID == list[x].gacha_series_id)
                {
                    return list[x].machine_type;
                }
            }
        }
        return (int)GachaTabType.unit;
    }
    /// <summary>
    /// 確認gacha狀態
    /// </summary>
    /// <returns><c>true</c>, if gacha state was checked, <c>false</c> otherwise.</returns>
    /// <param name="data">Data.</param>
    private bool CheckGachaState(Gacha_List_Data data)
    {
        // Counts stopped gachas, so the result is true only when at least one is not stopped; an
        // empty gachas array gives 0 >= 0 and therefore false.
        int stopIndex = 0;
        for (int i = 0; i < data.gachas.Length; i++)
        {
            if (DataManager.Instance.GetGahaState(data.gachas[i].state) == GACHA_STATE.Stop)
            { stopIndex++; }
        }
        return stopIndex >= data.gachas.Length ? false : true;
    }
    /// <summary>
    /// 判斷鎖定狀態
    /// </summary>
    private void CheckLockLv()
    {
        // Each lock is a level threshold from the UI activation entries "22" and "20"; the Lock
        // icons follow the two flags.
        isSoulWeaponLock = GameAPI.Instance.GetPlayer_Me().user_data.level < m_UIActiveData["22"].act_lv;
        isSoulLock = GameAPI.Instance.GetPlayer_Me().user_data.level < m_UIActiveData["20"].act_lv;
        soulWeaponTab_btn.GetGameObject("Lock").SetActive(isSoulWeaponLock);
        soulTab_btn.GetGameObject("Lock").SetActive(isSoulLock);
    }
    /// <summary>
    /// 有免費
    /// </summary>
    private void CheckRedPoint()
    {
        foreach (int key in newGachaDataList.Keys)
        {
            for (int i = 0; i < newGachaDataList[key].Count; i++)
            {
                if (newGachaDataList[key][i].daily_free_last_count > 0)
                {
                    // Unit, friend and weapon awake (values 1 to 3) always get their dot, soul
                    // weapon and soul only when unlocked; dots are only switched on here and are
                    // cleared in Out.
                    if (key <= (int)GachaTabType.weaponAwake || (key == (int)GachaTabType.soulWeapon && !isSoulWeaponLock) || (key == (int)GachaTabType.soul && !isSoulLock))
                    { redPoints_obj[key - 1].SetActive(true); }
                }
            }
        }
    }
    /// <summary>
    /// 最後一個
    /// </summary>
    /// <param name="dir">Dir.</param>
    private void CheckLastItem(int dir)
    {
        // Direction 0 steps back, any other value forward, with wrap: with 3 machines, index 0
        // back gives 2 and index 2 forward gives 0.
        if (dir == 0)
        { viewIndex = viewIndex - 1 < 0 ? newGachaDataList[nowTabType].Count - 1 : viewIndex - 1; }
        else
        { viewIndex = viewIndex + 1 >= newGachaDataList[nowTabType].Count ? 0 : viewIndex + 1; }
        gachaView.SetInfo(newGachaDataList[nowTabType][viewIndex]);
    }
    /// <summary>
    /// 重新設置滾動區塊
    /// </summary>
    private void CreateCharIcons()
    {
        Dictionary<string, Character_Data> character_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Character_Data>>(MasterData.character_data, resetList);
        fourAnchorScrollSnap.Clear();
        m_Reward_List.Clear();
        // Only rewards with sequence above zero are listed, in their array order.
        for (int i = 0; i < newGachaDataList[nowTabType][viewIndex].reward_list.Length; i++)
        {
            if (newGachaDataList[nowTabType][viewIndex].reward_list[i].sequence > 0)
            { m_Reward_List.Add(newGachaDataList[nowTabType][viewIndex].reward_list[i]); }
        }
        Dictionary<string, Item_Data> data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Item_Data>>(MasterData.item_data, resetList);
        // Populate gets FocusObject and UpdateObject as callbacks; the returned slots are filled
        // right away so they show data before any scrolling.
        GameObject[] modified_objs = fourAnchorScrollSnap.Populate(icon_obj, m_Reward_List.Count, FocusObject, UpdateObject);
        for (int i = 0; i < modified_objs.Length; i++)
        {
            UpdateObject(modified_objs[i], i);
        }
        unit_root.SetActive(!isLerp);
    }
    // This function is called when the data displayed on the center of the scroll is changed.
    // The corresponding article is passed to the function as a parameter.
    //下方獎勵滾動區塊
    private void FocusObject(GameObject go, int index)
    {
        // The focused reward's type picks the detail view to show, and the other one is hidden.
        bool isUnit = DataManager.Instance.GetRewardType(m_Reward_List[index].type) == GACHA_REWARD_TYPE.Unit;
        itemView.gameObject.SetActive(!isUnit);
        unitView.transform.parent.gameObject.SetActive(isUnit);
        if (isUnit)
        {
            unitView.SetInfo(GetRewardID(index));
            ViewAnimation(unitView.transform);
            unitView.PlaySpine(GetRewardID(index));
        }
        else
        {
            itemView.SetInfo(m_Reward_List[index]);
            ViewAnimation(itemView.transform);
        }
    }

    void ViewAnimation(Transform trans)
    {
        // Fades alpha from 0 to 1 over one second, then unlocks the buttons that auto advance or a
        // slide had locked.
        float alpha = 0;
        Sequence sequence = DOTween.Sequence();
        sequence.Append(DOTween.To(() => alpha, x => alpha = x, 1, 1).OnUpdate(() =>
            {
                trans.SetAlpha(alpha);
            }))
        .AppendCallback(() =>
            {
                GameManager.Instance.SetButtonLock(false);
            });
    }

    // This function is called when the items in the scroll change positions.
    //更新自己的獎勵格內容
    private void UpdateObject(GameObject go, int index)
    {
        // The index is a slot position in m_Reward_List.
        go.GetComponent<Gacha_OneSlot>().SetGachaOneSlotInfo(m_Reward_List[index]);
    }
    /// <summary>
    ///空白處
    /// </summary>
    private void UpdateUI()
    {
        // viewIndex ends as the last machine in the tab whose series id equals m_MachineID, or 0
        // when none matches.
        viewIndex = 0;
        for (int i = 0; i < newGachaDataList[nowTabType].Count; i++)
        {
            if (m_MachineID != string.Empty && newGachaDataList[nowTabType][i].gacha_series_id == m_MachineID)
            { viewIndex = i; }
        }
        gachaView.SetInfo(newGachaDataList[nowTabType][viewIndex]);
        // Arrows only appear when the tab has more than one machine to cycle.
        buttons_obj.SetActive(newGachaDataList[nowTabType].Count > 1);
    }

    /// <summary>
    /// 要換動畫（自動滾動換"有"）
    /// </summary>
    public void PlayAutoScrol()
    {
        // One-shot timer: after autoCoolTime seconds it advances once, and ChangeGachaAnimation
        // re-arms it at its end while isPlayAutoScrol is true.
        autoSequence = DOTween.Sequence();
        autoSequence.AppendInterval(autoCoolTime)
        .AppendCallback(() =>
            {
                if (newGachaDataList[nowTabType].Count > 1)
                {
                    // Buttons stay locked through the slide until ChangeGachaAnimation's last
                    // callback unlocks them.
                    GameManager.Instance.SetButtonLock(true);
                    ChangeGachaAnimation(1);
                }
            });
    }
    /// <summary>
    /// restfulID
    /// </summary>
    /// <param name="index">item index</param>
    /// <returns></returns>
    private string GetRewardID(int index)
    {
        return m_Reward_List[index].id;
    }
    /// <summary>
    /// 轉換畫面要換所有的圖片
    /// </summary>
    private void LoadUnitResources(StateType state)
    {
        List<string> assetBundleName = new List<string>();
        int item_type;
        string idStr = string.Empty;
        // Unit rewards use their id as is; fragment and soul items have their prefix stripped,
        // e.g. "frag_1001" gives "1001". Other types keep the previous idStr, and the Contains
        // check keeps repeats out of the list.
        for (int i = 0; i < newGachaDataList[nowTabType][viewIndex].reward_list.Length; i++)
        {
            if (newGachaDataList[nowTabType][viewIndex].reward_list[i].type == (int)CONST.GACHA_REWARD_TYPE.Unit)
            {//charID 
                idStr = newGachaDataList[nowTabType][viewIndex].reward_list[i].id;
            }
            else if (newGachaDataList[nowTabType][viewIndex].reward_list[i].type == (int)CONST.GACHA_REWARD_TYPE.Item)
            {
                item_type = DataManager.Instance.GetItemType(newGachaDataList[nowTabType][viewIndex].reward_list[i].id);
                switch (item_type)
                {
                    case (int)CONST.ITEM.FRAG:
                        idStr = Utility.LoadString(newGachaDataList[nowTabType][viewIndex].reward_list[i].id).Replace("frag_", string.Empty);
                        break;
                    case (int)CONST.ITEM.SOUL:
                        idStr = Utility.LoadString(newGachaDataList[nowTabType][viewIndex].reward_list[i].id).Replace("soul_", string.Empty);
                        break;
                    default:
                        break;
                }
            }
            if (!assetBundleName.Contains(idStr)) { assetBundleName.Add(idStr); }
        }
        // Update only rebuilds the reward icons; OnIn also starts the BGM, sets locks and red
        // points, builds icons and finally opens the panel with base.In.
        if (state == StateType.Update)
          { CreateCharIcons();}
        if (state == StateType.OnIn)
        {
            AudioManager.Instance.PlayBGMSmooth("gacha_bgm_Loop", true, true);
            // CheckLockLv must run before CheckRedPoint, which reads the lock flags.
            CheckLockLv();
            CheckRedPoint();
            CreateCharIcons();
            base.In();
        }
    }
    /// <summary>
    /// 頁籤檢查
    /// </summary>
    /// <param name="type">Type.</param>
    private void ChangeTab(int type)
    {
        nowTabType = type;
        // The timer is restarted only while auto advance is on, and not started during a running
        // event or when the tab has a single machine.
        if (isPlayAutoScrol)
        {
            if (autoSequence != null)
                autoSequence.Kill(true);
            if (!EventManager.Instance.IsPlaying && newGachaDataList[nowTabType].Count > 1)
            { PlayAutoScrol(); }
        }
        // Each tab gets the on sprite and text color only if its value equals nowTabType.
        SetTabSprite(unitTab_btn, (int)GachaTabType.unit);
        SetTabSprite(friendTab_btn, (int)GachaTabType.frind);
        SetTabSprite(awakeTab_btn, (int)GachaTabType.weaponAwake);
        SetTabSprite(soulWeaponTab_btn, (int)GachaTabType.soulWeapon);
        SetTabSprite(soulTab_btn, (int)GachaTabType.soul);
    }
    /// <summary>
    /// 頁籤筆的顏色裝換
    /// </summary>
    /// <param name="tab_btn">Tab button.</param>
    /// <param name="targetPage">Target page.</param>
    private void SetTabSprite(GameObject tab_btn, int targetPage)
    {
        tab_btn.GetComponent<Image>("TabBack_Image").sprite = SpriteManager.Instance.LoadSprite(nowTabType == targetPage ? CONST.TAB_H_ON_SPRITE_NAME : CONST.TAB_H_OFF_SPRITE_NAME);
        tab_btn.GetComponent<Text>("Tab_Text").color = Utility.HexToColor(nowTabType == targetPage ? CONST.TAB_ON_TEXT_COLOR : CONST.TAB_OFF_TEXT_COLOR);
    }
    /// <summary>
    /// 透明身分類文字含小ICON框換角色和道具
    /// /// 文字邊哪邊出來再來加旁邊框框
    /// </summary>
    /// <param name="dir"></param>
    private void ChangeGachaAnimation(int dir)
    {
        Sequence mySequence = DOTween.Sequence();
        // Slides out to x -256 in 0.25 s, swaps the content while off screen, waits 0.5 s, then
        // slides to x 958 in 0.25 s.
        mySequence.Append(gachaView_obj.GetComponent<RectTransform>().DOAnchorPosX(-256, 0.25f))
        .AppendCallback(() =>
            {
                GameManager.Instance.SetButtonLock(true);
                // gridIndex wraps to 0 once it would reach the machine count.
                gridIndex = gridIndex + 1 < newGachaDataList[nowTabType].Count ? gridIndex + 1 : 0;
                CheckLastItem(dir);
                // Update state rebuilds the reward icons for the new viewIndex.
                LoadUnitResources(StateType.Update);//重新加載
            }).AppendInterval(0.5f).Append(gachaView_obj.GetComponent<RectTransform>().DOAnchorPosX(958, 0.25f))
        .AppendCallback(() =>
            {
                GameManager.Instance.SetButtonLock(false);
                // Re-arms the timer only if auto advance is still on; arrow clicks clear the flag
                // before starting a slide.
                if (isPlayAutoScrol)
                { PlayAutoScrol(); }
            });
    }
    /// <summary>
    /// 暫停自動滾動
    /// </summary>
    public void PauseAutoScrol()
    {
        if (autoSequence != null)
            autoSequence.Kill(true);
    }
    /// <summary>
    /// 設定可自動滾動
    /// </summary>
    public void SetAutoScrol()
    {
        // Re-arms only while auto advance is on and the current tab has more than one machine.
        if (isPlayAutoScrol)
        {
            if (autoSequence != null)
                autoSequence.Kill(true);
            if (newGachaDataList[nowTabType].Count > 1)
            { PlayAutoScrol(); }
        }
    }
    /// <param name="btn">Button.</param>
    private void OnClickFunction(GameObject btn)
    {
        // Arrows play the common sound and all other buttons the tab sound, before any checks, so
        // even a blocked click is heard.
        string se = (btn == buttons_obj.GetGameObject("Left_Btn") || btn == buttons_obj.GetGameObject("Right_Btn")) ? CONST.SE_Common : CONST.SE_Tab;
        AudioManager.Instance.PlayEffect(se);
        // Arrows are ignored while isLerp is set; a press stops auto advance for the rest of the
        // visit and steps back (0) or forward (1).
        if (btn == buttons_obj.GetGameObject("Left_Btn") && !isLerp)
        {
            isPlayAutoScrol = false;
            PauseAutoScrol();
            ChangeGachaAnimation(0);
        }
        else if (btn == buttons_obj.GetGameObject("Right_Btn") && !isLerp)
        {
            isPlayAutoScrol = false;
            PauseAutoScrol();
            ChangeGachaAnimation(1);
        }
        else if (btn == unitTab_btn && newGachaDataList.ContainsKey((int)GachaTabType.unit))
        {
            ChangeTab((int)GachaTabType.unit);
            m_MachineID = newGachaDataList[nowTabType][0].gacha_series_id;
            viewIndex = 0;
            UpdateUI();
            LoadUnitResources(StateType.Update);
        }
        else if (btn == awakeTab_btn && newGachaDataList.ContainsKey((int)GachaTabType.weaponAwake))
        {
            ChangeTab((int)GachaTabType.weaponAwake);
            m_MachineID = newGachaDataList[nowTabType][0].gacha_series_id;
            viewIndex = 0;
            UpdateUI();
            LoadUnitResources(StateType.Update);
        }
        else if (btn == friendTab_btn && newGachaDataList.ContainsKey((int)GachaTabType.frind))
        {
            ChangeTab((int)GachaTabType.frind);
            m_MachineID = newGachaDataList[nowTabType][0].gacha_series_id;
            viewIndex = 0;
            UpdateUI();
            LoadUnitResources(StateType.Update);
        }
        else if (btn == soulWeaponTab_btn)
        {
            // Soul weapon and soul tabs check the player's level first and show a toast with the
            // required level when it is too low.
            if (GameAPI.Instance.GetPlayer_Me().user_data.level >= m_UIActiveData["22"].act_lv)
            {
                if (!newGachaDataList.ContainsKey((int)GachaTabType.soulWeapon))
                    return;
                ChangeTab((int)GachaTabType.soulWeapon);
                m_MachineID = newGachaDataList[nowTabType][0].gacha_series_id;
                viewIndex = 0;
                UpdateUI();
                LoadUnitResources(StateType.Update);
            }
            else
            {
                PanelManager.Instance.ShowToastMessage(Localization.GetString("015000059", m_UIActiveData["22"].act_lv), 1f);
            }
        }
        else if (btn == soulTab_btn)
        {
            if (GameAPI.Instance.GetPlayer_Me().user_data.level >= m_UIActiveData["20"].act_lv)
            {
                if (!newGachaDataList.ContainsKey((int)GachaTabType.soul))
                    return;
                ChangeTab((int)GachaTabType.soul);
                m_MachineID = newGachaDataList[nowTabType][0].gacha_series_id;
                viewIndex = 0;
                UpdateUI();
                LoadUnitResources(StateType.Update);
            }
            else
            {
                PanelManager.Instance.ShowToastMessage(Localization.GetString("015000059", m_UIActiveData["20"].act_lv), 1f);
            }
        }
    }
}
