/*
 * Runs a collection screen: opening it loads character, event, common reward and item master data,
 * spawns one pooled button per event illustration group, and shows the first group. Picking a
 * group goes through PopulateGroup, which respawns that group's character entries and restyles the
 * reward button through SetGetRewardBtn. The parallel arrays mainData, groupKeys and isComplete
 * are filled together in In and read by GroupIndex, so In must run before any click handler.
 * Claiming a reward calls the server, then refreshes the received keys and redraws the group.
 * Sharing flashes the screen, captures it and opens the share sheet; when focus returns, a system
 * reward is requested.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using ElneRo;
using DG.Tweening;

public class Collection_Main : GamePanel
{
    #region Public val

    public Image background_Image;
    public Image pattern_Image;
    public GameObject back_Btn;
    public GameObject view_Btn;
    public GameObject share_Btn;
    public GameObject goGacha_Btn;
    public GameObject background_Btn;

    public GameObject group_Obj;
    public GameObject charRaw_Obj;
    /// <summary>
    /// Pool key for group buttons, used by every spawn and despawn of them.
    /// </summary>
    private const string GROUPBTN = "group_btn";
    private const string CHARRAW = "charRaw";
    /// <summary>
    /// Index of the group on screen, shared by mainData, groupKeys and isComplete; PopulateGroup
    /// sets it.
    /// </summary>
    private int GroupIndex;
    /// <summary>
    /// Illustration entries in the order In enumerated the dictionary keys; entry i belongs to the
    /// group button named i.
    /// </summary>
    private MasterClass.Event_Data.Illustration[] mainData;
    private string[] groupKeys;
    /// <summary>
    /// Per group, whether CheckCollectionComplete accepted its unit_array when In ran; nothing here
    /// recomputes it later.
    /// </summary>
    private bool[] isComplete;
    #endregion

    #region Private val

    private List<GameObject> groupbtn_List = new List<GameObject>();
    private List<GameObject> charRaw_List = new List<GameObject>();
    /// <summary>
    /// Keys of groups whose collection reward the server lists as received; In appends to it,
    /// ResetState clears and refills it.
    /// </summary>
    private List<string> hadReward = new List<string>();
    #endregion
    #region Master

    public GameObject gachaTip_Obj;
    private MasterClass.Event_Data master_Event;
    private Dictionary<string, MasterClass.Cmn_Reward_Data> master_cmnReward;
    private Dictionary<string, MasterClass.Item_Data> master_ItemData;
    public Dictionary<string, MasterClass.Character_Data> master_Character;

    /// <summary>
    /// Collects the master data kinds loaded in In so that Out can hand the same list to
    /// ResetMasterData.
    /// </summary>
    private List<ENUM.MasterData> resetList = new List<ENUM.MasterData>();
    #endregion

    #region ShareScreenShot

    public GameObject shareObj;
    public GameObject[] maskObjs;
    public Image flashImage;
    /// <summary>
    /// Set when the share sheet opens; OnApplicationFocus clears it and requests the share reward
    /// only once.
    /// </summary>
    private bool _isSharing;
    /// <summary>
    /// True after the view button played "CollectionOut"; only then does a background click play
    /// "CollectionIn".
    /// </summary>
    private bool isView;

    /// <summary>
    /// The running tip loop from ShowTip; it is killed before the tip is rebuilt or hidden, so only
    /// one loop drives the tip.
    /// </summary>
    private Sequence tipTween;
    #endregion
    /// <summary>
    /// Wires buttons and static labels once when Unity starts the component; In runs separately on
    /// each opening.
    /// </summary>
    private void Start()
    {
        RegisterBtnEvent();
        SetLocalization();
    }

    private void RegisterBtnEvent()
    {
        // All five buttons share OnClickFunction, which tells them apart by object reference.
        EventListener.Get(back_Btn).onClick = OnClickFunction;
        EventListener.Get(view_Btn).onClick = OnClickFunction;
        EventListener.Get(share_Btn).onClick = OnClickFunction;
        EventListener.Get(goGacha_Btn).onClick = OnClickFunction;
        EventListener.Get(background_Btn).onClick = OnClickFunction;
    }

    private void SetLocalization()
    {
        // Each label lives in a child named Btn_Text under its button.
        Utility.GetComponent<Text>(share_Btn, "Btn_Text").text = Localization.GetString("041000102");
        Utility.GetComponent<Text>(view_Btn, "Btn_Text").text = Localization.GetString("041000094");
    }
    #region IN/OUT

    /// <summary>
    /// Rebuilds the group list on every opening, so data changes between visits show up.
    /// </summary>
    public override void In()
    {
        _isSharing = false;
        master_Character = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Character_Data>>(ENUM.MasterData.character_data, resetList);
        master_Event = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<MasterClass.Event_Data>(ENUM.MasterData.event_data, resetList);
        master_cmnReward = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Cmn_Reward_Data>>(ENUM.MasterData.cmn_reward_data, resetList);
        master_ItemData = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Item_Data>>(ENUM.MasterData.item_data, resetList);

        // The tip starts at zero scale; only ShowTip's tween grows it.
        gachaTip_Obj.transform.localScale = new Vector3(0, 0, 0);

        // Each opening starts on the first group.
        GroupIndex = 0;
        // Returns the buttons spawned on a previous opening to the pool before new ones are
        // spawned.
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(GROUPBTN, groupbtn_List);
        int i = 0;
        // All three arrays are sized to the illustration count, and the loop fills index i of
        // each, keeping them aligned.
        mainData = new MasterClass.Event_Data.Illustration[master_Event.illustration.Count];
        groupKeys = new string[master_Event.illustration.Count];
        isComplete = new bool[master_Event.illustration.Count];

        //Collection below 
        if (MonoBehaviourSingleton<GameAPI>.Instance.Get_System_Collect_Info().collect_reward_receive != null)
        {
            // hadReward is not cleared here, so reopening may repeat keys; the Contains checks
            // give the same answer either way.
            foreach (string j in MonoBehaviourSingleton<GameAPI>.Instance.Get_System_Collect_Info().collect_reward_receive)
            {
                hadReward.Add(j);
            }
        }
        foreach (string key in master_Event.illustration.Keys)
        {
            mainData[i] = master_Event.illustration[key];
            int[] unitArray = master_Event.illustration[key].unit_array;
            GameObject newObj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(GROUPBTN, group_Obj, groupbtn_List);
            // The index is stored in the object name; OnClickGroup and ResetState read it back
            // with Utility.LoadInt.
            newObj.name = i.ToString();
            Utility.GetComponent<Text>(newObj, "Btn_Text").text = Localization.GetString(mainData[i].string_array[0]);//查詢在地語言

            // The red dot shows only when the group's reward is not yet received and
            // CheckCollectionComplete accepts its units.
            if (!hadReward.Contains(key))
            {
                newObj.transform.Find("RedPoint").gameObject.SetActive(MonoBehaviourSingleton<DataManager>.Instance.CheckCollectionComplete(unitArray));
            }
            else
                newObj.transform.Find("RedPoint").gameObject.SetActive(false);
            groupKeys[i] = key;
            isComplete[i] = MonoBehaviourSingleton<DataManager>.Instance.CheckCollectionComplete(unitArray);

            //Collection above

            MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadUI(mainData[i].string_array[1],
                     Utility.GetComponent<RawImage>(newObj, "Icon_RawImage"), () =>
                     {
                         // Runs once the icon named by string_array[1] has loaded, so the RawImage
                         // takes the loaded texture's own size.
                         Utility.GetComponent<RawImage>(newObj, "Icon_RawImage").SetNativeSize();
                     });

            // A click passes the button object to OnClickGroup.
            EventListenerScroll.Get(newObj).onClick = OnClickGroup;
            newObj.SetActive(true);
            // Only button 0 starts selected, matching GroupIndex = 0.
            if (i == 0) ChangeBtnState(newObj, true);
            else ChangeBtnState(newObj, false);
            i++;
        }

        // Fills group 0's characters and reward button before the base panel entry runs.
        PopulateGroup(GroupIndex);
        base.In();

    }

    /// <summary>
    /// Frees the master data noted in resetList, then lets the base panel exit and run action.
    /// </summary>
    public override void Out(UnityAction action)
    {
        MonoBehaviourSingleton<MasterDataManager>.Instance.ResetMasterData(resetList);
        base.Out(action);
    }

    protected override void OnIn()
    {
    }
    #endregion
    /// <summary>
    /// Styles the clicked button on and all others off, and rebuilds only when the clicked name
    /// differs from GroupIndex. Example: with GroupIndex 0, clicking the button named "2" calls
    /// PopulateGroup(2); clicking "0" again only restyles.
    /// </summary>
    private void OnClickGroup(GameObject btn)
    {
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Common);
        for (int i = 0; i < groupbtn_List.Count; i++)
        {
            if (btn == groupbtn_List[i])
            {
                if (GroupIndex.ToString() != btn.name)
                    PopulateGroup(Utility.LoadInt(btn.name));
            }
            if (btn == groupbtn_List[i])
                ChangeBtnState(groupbtn_List[i], true);
            else
                ChangeBtnState(groupbtn_List[i], false);
        }
    }

    /// <summary>
    /// The selected look uses a larger background (0.8 vs 0.65), white tints, a full-size icon
    /// raised to y 34.6 and a white-to-cream text gradient. The unselected look grays everything,
    /// shrinks the icon to 0.8 at y 11 and turns the text black.
    /// </summary>
    private void ChangeBtnState(GameObject obj, bool isOn)
    {
        if (isOn)
        {
            Utility.GetComponent<RectTransform>(obj, "ButtonBg_Image").localScale = new Vector2(0.8f, 0.8f);
            Utility.GetComponent<Image>(obj, "ButtonBg_Image").color = Color.white;

            Utility.GetComponent<RectTransform>(obj, "Icon_RawImage").localScale = new Vector2(1f, 1f);
            Utility.GetComponent<RawImage>(obj, "Icon_RawImage").color = Color.white;
            Utility.GetComponent<RawImage>(obj, "Icon_RawImage").gameObject.transform.localPosition = new Vector3(2.8f, 34.6f, 0);

            Utility.GetComponent<TextGradient>(obj, "Btn_Text").topColor = Color.white;
            Utility.GetComponent<TextGradient>(obj, "Btn_Text").bottomColor = new Color(1f, 0.98039216f, 0.68235296f);
            Utility.GetComponent<BetterOutline>(obj, "Btn_Text").effectColor = new Color(0.18823529f, 0.02745098f, 0.015686275f);
        }
        else
        {
            Utility.GetComponent<RectTransform>(obj, "ButtonBg_Image").localScale = new Vector2(0.65f, 0.65f);
            Utility.GetComponent<Image>(obj, "ButtonBg_Image").color = Color.gray;

            Utility.GetComponent<RectTransform>(obj, "Icon_RawImage").localScale = new Vector2(0.8f, 0.8f);
            Utility.GetComponent<RawImage>(obj, "Icon_RawImage").color = Color.gray;
            Utility.GetComponent<RawImage>(obj, "Icon_RawImage").gameObject.transform.localPosition = new Vector3(2.8f, 11f, 0);

            Utility.GetComponent<TextGradient>(obj, "Btn_Text").topColor = Color.black;
            Utility.GetComponent<TextGradient>(obj, "Btn_Text").bottomColor = Color.black;
            Utility.GetComponent<BetterOutline>(obj, "Btn_Text").effectColor = Color.gray;
        }
    }
    /// <summary>
    /// Back plays SE_Close, the background button plays nothing, and any other button plays
    /// SE_Common; an empty se means no sound.
    /// </summary>
    private void PlayButtonSE(GameObject btn)
    {
        string se = string.Empty;
        if (btn == back_Btn)
            se = CONST.SE_Close;
        else if (btn != background_Btn)
            se = CONST.SE_Common;

        if (se != string.Empty)
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(se);
    }
    private void OnClickFunction(GameObject btn)
    {
        PlayButtonSE(btn);

        if (btn == back_Btn)
        {
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPreviousPanel();
        }
        else if (btn == view_Btn)
        {
            // Hides the panel content; isView lets a later background click bring it back.
            panelAnimation.Play("CollectionOut");
            isView = true;
        }
        else if (btn == share_Btn)
        {
            ShareScreenShot();
        }
        else if (btn == goGacha_Btn)
        {
            // Complete and not yet received sends a claim; complete and already received does
            // nothing; incomplete opens the GachaInfo panel.
            if (isComplete[GroupIndex])
            {
                if (!hadReward.Contains(groupKeys[GroupIndex]))
                    MonoBehaviourSingleton<GameAPI>.Instance.System_Receive_Collectreward(groupKeys[GroupIndex], OnSystemReceiveCollect);
            }
            else
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.GachaInfo);
            }
        }
        else if (btn == background_Btn && isView)
        {
            panelAnimation.Play("CollectionIn");
            isView = false;
        }
    }
    /// <summary>
    /// Swaps the visible group: old character entries are hidden and despawned, GroupIndex and the
    /// reward button are updated, gradients are recolored, and one pooled entry is spawned per unit
    /// id.
    /// </summary>
    private void PopulateGroup(int groupIndex)
    {
        foreach (GameObject i in charRaw_List)
        {
            i.SetActive(false);
        }
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(CHARRAW, charRaw_List);

        GroupIndex = groupIndex;
        // This runs before the gradient and character work, so the button and tip follow the new
        // group even if that work fails.
        SetGetRewardBtn(groupIndex);

        background_Image.gameObject.SetActive(false);
        pattern_Image.gameObject.SetActive(false);
        // Color2 goes to the top of each gradient and Color1 to the bottom, for both the
        // background and the pattern.
        background_Image.gameObject.GetComponent<TextGradient>().topColor = Utility.HexToColor(mainData[groupIndex].BackgroundColor2);
        background_Image.gameObject.GetComponent<TextGradient>().bottomColor = Utility.HexToColor(mainData[groupIndex].BackgroundColor1);
        pattern_Image.gameObject.GetComponent<TextGradient>().topColor = Utility.HexToColor(mainData[groupIndex].PatternColor2);
        pattern_Image.gameObject.GetComponent<TextGradient>().bottomColor = Utility.HexToColor(mainData[groupIndex].PatternColor1);
        background_Image.gameObject.SetActive(true);
        pattern_Image.gameObject.SetActive(true);

        for (int i = 0; i < mainData[groupIndex].unit_array.Length; i++)
        {
            GameObject raw = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(CHARRAW, charRaw_Obj, charRaw_List);
            // Each entry gets the unit id and whether the player owns it; CheckHaveUnit takes the
            // id as a string.
            raw.GetComponent<CollectionCharControl>().SetCharacter(mainData[groupIndex].unit_array[i], MonoBehaviourSingleton<DataManager>.Instance.CheckHaveUnit(mainData[groupIndex].unit_array[i].ToString()));
        }
    }

    /// <summary>
    /// Grows the tip in 0.3 s, holds it for 5 s, shrinks it in 0.3 s, waits 8 s, then calls itself.
    /// That gives a 13.6 s cycle that repeats until tipTween is killed; each call stores the new
    /// sequence in tipTween.
    /// </summary>
    private void ShowTip()
    {
        tipTween = DOTween.Sequence()
             .Append(gachaTip_Obj.transform.DOScale(new Vector3(1, 1, 1), 0.3f)).SetEase(Ease.InBack)
             .AppendInterval(5)
             .Append(gachaTip_Obj.transform.DOScale(new Vector3(0, 0, 0), 0.3f)).SetEase(Ease.InBack)
             .AppendInterval(8)
             .AppendCallback(() =>
             {
                 ShowTip();
             });
    }
    /// <summary>
    /// Shows the first entry of the group's common reward as a hint. cmn_reward_id selects the
    /// reward, its reward_list[0].item_id selects the item, and that item's icon_resource gives the
    /// image, with the entry's count as text.
    /// </summary>
    private void SetGachaTip(int groupIndex)
    {
        // Stops any earlier loop before restarting it at zero scale.
        tipTween.Kill(false);
        gachaTip_Obj.transform.localScale = new Vector3(0, 0, 0);
        Utility.GetComponent<Text>(gachaTip_Obj, "Grid/Tip_Text").text = Localization.GetString("041000118");
        string path = master_ItemData[master_cmnReward[mainData[groupIndex].cmn_reward_id].reward_list[0].item_id].icon_resource;
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadUI(path, Utility.GetComponent<RawImage>(gachaTip_Obj, "Grid/Item_RawImage"));
        Utility.GetComponent<Text>(gachaTip_Obj, "Grid/Count_Text").text = master_cmnReward[mainData[groupIndex].cmn_reward_id].reward_list[0].count.ToString();
        ShowTip();
    }
    /// <summary>
    /// Three states: complete and unclaimed gives a white yellow button; complete and claimed gives
    /// a grayed yellow one; incomplete gives a red button plus the looping tip.
    /// </summary>
    private void SetGetRewardBtn(int groupIndex)
    {
        if (isComplete[groupIndex])
        {
            // A complete group never shows the tip, so any loop left from another group is stopped
            // and the tip hidden.
            tipTween.Kill(false);
            gachaTip_Obj.transform.localScale = new Vector3(0, 0, 0);
            if (!hadReward.Contains(groupKeys[groupIndex]))
            {
                goGacha_Btn.GetComponent<Image>().sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.COMMON_BUTTON_YELLOW_TYPE_ONE);
                goGacha_Btn.GetComponent<Image>().color = Color.white;
                Utility.GetComponent<Text>(goGacha_Btn, "Btn_Text").text = Localization.GetString("041000084");
                Utility.GetComponent<Text>(goGacha_Btn, "Btn_Text").color = Color.white;

            }
            else
            {
                goGacha_Btn.GetComponent<Image>().sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.COMMON_BUTTON_YELLOW_TYPE_ONE);
                goGacha_Btn.GetComponent<Image>().color = Color.gray;
                Utility.GetComponent<Text>(goGacha_Btn, "Btn_Text").text = Localization.GetString("041000069");
                Utility.GetComponent<Text>(goGacha_Btn, "Btn_Text").color = Color.gray;
            }
        }
        else
        {
            goGacha_Btn.GetComponent<Image>().sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.COMMON_BUTTON_RED_TYPE_ONE);
            goGacha_Btn.GetComponent<Image>().color = Color.white;
            Utility.GetComponent<Text>(goGacha_Btn, "Btn_Text").text = Localization.GetString("041000086");
            Utility.GetComponent<Text>(goGacha_Btn, "Btn_Text").color = Color.white;
            SetGachaTip(groupIndex);
        }
    }

    #region CallBackFunction
    /// <summary>
    /// On success, each returned reward becomes an ItemInfo with reward_type cast to
    /// ItemOneSlotType and is shown in the obtain popup. Collect info is then refreshed with
    /// ResetState as the callback; a failed claim does nothing here.
    /// </summary>
    private void OnSystemReceiveCollect(bool isSuccess, int errorcode, object mobj)
    {
        if (isSuccess)
        {
            APIClass.System_Receive_Collectreward.Reward_List[] obtainlist = MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Receive_Collectreward().reward_list;
            CLASS.ItemInfo[] obtain_list = new CLASS.ItemInfo[obtainlist.Length];
            for (int i = 0; i < obtainlist.Length; i++)
            {
                obtain_list[i] = new CLASS.ItemInfo(obtainlist[i].reward_id, (ENUM.ItemOneSlotType)obtainlist[i].reward_type, obtainlist[i].quantity, obtainlist[i].reward_lv);
            }
            MonoBehaviourSingleton<GameManager>.Instance.ShowCommonObtain(obtain_list, true);
            MonoBehaviourSingleton<GameAPI>.Instance.System_Collect_Info(ResetState);
        }
    }

    /// <summary>
    /// Runs whatever the refresh result. It rebuilds hadReward from the latest collect info and
    /// redraws the current group so the reward button reads as received. It also hides the red dot
    /// on the button whose name parses to GroupIndex.
    /// </summary>
    private void ResetState(bool isSuccess, int errorcode, object mobj)
    {
        hadReward.Clear();
        if (MonoBehaviourSingleton<GameAPI>.Instance.Get_System_Collect_Info().collect_reward_receive != null)
        {
            foreach (string i in MonoBehaviourSingleton<GameAPI>.Instance.Get_System_Collect_Info().collect_reward_receive)
            {
                hadReward.Add(i);
            }
        }
        PopulateGroup(GroupIndex);
        foreach (var obj in groupbtn_List)
        {
            if (Utility.LoadInt(obj.name) == GroupIndex)
            {
                obj.transform.Find("RedPoint").gameObject.SetActive(false);
            }
        }
    }
    /// <summary>
    /// On success, asks for the "collect_reward" system reward and shows what comes back; on
    /// failure, shows a message built from two localized strings.
    /// </summary>
    private void OnFeedShare(bool isSuccess, object mobj)
    {
        if (isSuccess)
        {
            MonoBehaviourSingleton<GameAPI>.Instance.System_Receive_Systemreward("collect_reward", (bool isSuccess2, int errorCode, object userData) =>
            {

                if (isSuccess2 && MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Receive_Systemreward().reward_list.Length > 0)
                {
                    for (int i = 0; i < MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Receive_Systemreward().reward_list.Length; i++)
                    {
                        // Only entries whose reward_type is 2 go to the local item store through
                        // AddPlayerItem; every entry still appears in the popup.
                        if (MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Receive_Systemreward().reward_list[i].reward_type == 2)
                            MonoBehaviourSingleton<DataManager>.Instance.AddPlayerItem(MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Receive_Systemreward().reward_list[i].reward_id, MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Receive_Systemreward().reward_list[i].quantity);
                    }
                    APIClass.System_Receive_Systemreward.Reward_List[] obtainlist = MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Receive_Systemreward().reward_list;
                    CLASS.ItemInfo[] obtain_list = new CLASS.ItemInfo[obtainlist.Length];
                    for (int i = 0; i < obtainlist.Length; i++)
                    {
                        obtain_list[i] = new CLASS.ItemInfo(obtainlist[i].reward_id, (ENUM.ItemOneSlotType)obtainlist[i].reward_type, obtainlist[i].quantity, obtainlist[i].reward_lv);
                    }
                    GameManager.Instance.ShowCommonObtain(obtain_list, true);
                }
            }
            );
        }
        else
        {
            MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("041000103"), MessageType.Confirm);
        }
    }
    #endregion
    /// <summary>
    /// Hides the mask objects, writes one localized line into both store labels and shows the share
    /// overlay. It then fades the flash in and out over 0.1 s each; only after the flash is gone
    /// does it hide the chat button, disable the mouse effect and start the capture.
    /// </summary>
    private void ShareScreenShot()
    {
        #region close object
        foreach (GameObject obj in maskObjs)
        {
            obj.SetActive(false);
        }
        string str = Localization.GetString("805020323");
        Text text1 = Utility.GetComponent<Text>(shareObj, "Right/AppStore/Text");
        text1.text = str;
        Text text2 = Utility.GetComponent<Text>(shareObj, "Right/Google/Text");
        text2.text = str;

        shareObj.SetActive(true);
        #endregion
        Sequence sequence1 = DOTween.Sequence();
        sequence1.PrependCallback(() =>
        {
            flashImage.gameObject.SetActive(true);
        })
            .Append(flashImage.DOFade(1, 0.1f))
            .Append(flashImage.DOFade(0, 0.1f))
            .AppendCallback(() =>
            {
                flashImage.gameObject.SetActive(false);
                MonoBehaviourSingleton<ChatManager>.Instance.HideButton(true);
                MonoBehaviourSingleton<GameManager>.Instance.DisableMouseEffect();
                StartCoroutine(TakeScreenShot());
            });
    }

    /// <summary>
    /// Waits for the end of the frame so ReadPixels reads the fully rendered screen. It copies the
    /// whole screen into an RGB24 texture and writes it as a PNG named by the UTC timestamp in the
    /// temporary cache folder.
    /// </summary>
    private IEnumerator TakeScreenShot()
    {
        yield return new WaitForEndOfFrame();

        Texture2D screenshot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        screenshot.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        screenshot.Apply();
        long timestamp = Utility.GetUtcTimestamp();
        string filePath = Path.Combine(Application.temporaryCachePath, $"{timestamp}.png");
        // Save the screenshot as a file to share it
        File.WriteAllBytes(filePath, screenshot.EncodeToPNG());

        // To avoid memory leaks
        Destroy(screenshot);

        // Set before the share sheet opens so the focus regained after sharing triggers the reward
        // request.
        _isSharing = true;
        new NativeShare().AddFile(filePath)
            .SetSubject(Localization.GetString("805020322")).SetText(Localization.GetString("805020324"))
            .Share();

        // Restores the screen after the capture: masks back on, share overlay off, chat button
        // shown again.
        foreach (GameObject obj in maskObjs)
        {
            obj.SetActive(true);
        }
        shareObj.SetActive(false);
        MonoBehaviourSingleton<ChatManager>.Instance.HideButton(false);
    }

    /// <summary>
    /// When focus returns while a share is pending, the flag is cleared first so the request goes
    /// out once. The reply is handled as in OnFeedShare: reward_type 2 entries go to local items,
    /// and all entries are shown.
    /// </summary>
    private void OnApplicationFocus(bool focus)
    {
        if (focus && _isSharing)
        {
            _isSharing = false;
            MonoBehaviourSingleton<GameAPI>.Instance.System_Receive_Systemreward("collect_reward", (bool isSuccess, int errorCode, object userData) =>
            {

                if (isSuccess && MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Receive_Systemreward().reward_list.Length > 0)
                {
                    for (int i = 0; i < MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Receive_Systemreward().reward_list.Length; i++)
                    {
                        if (MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Receive_Systemreward().reward_list[i].reward_type == 2)
                            MonoBehaviourSingleton<DataManager>.Instance.AddPlayerItem(MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Receive_Systemreward().reward_list[i].reward_id, MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Receive_Systemreward().reward_list[i].quantity);
                    }
                    APIClass.System_Receive_Systemreward.Reward_List[] obtainlist = MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Receive_Systemreward().reward_list;
                    CLASS.ItemInfo[] obtain_list = new CLASS.ItemInfo[obtainlist.Length];
                    for (int i = 0; i < obtainlist.Length; i++)
                    {
                        obtain_list[i] = new CLASS.ItemInfo(obtainlist[i].reward_id, (ENUM.ItemOneSlotType)obtainlist[i].reward_type, obtainlist[i].quantity, obtainlist[i].reward_lv);
                    }
                    GameManager.Instance.ShowCommonObtain(obtain_list, true);
                }
            });
        }
    }
}
