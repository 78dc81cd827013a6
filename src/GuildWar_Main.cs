/*
 * Drives a guild-war city screen: it loads the war map and building animations, asks the server
 * for the city's state for either the defending or attacking side, and then shows the
 * stage-specific title, buildings and bottom controls. In() starts the loads and the first city
 * request, and OnCityInfo finishes opening the panel. After that, Update runs a countdown to the
 * stage's end time, while the UpdataToCityInfo coroutine polls the server. When polling reports a
 * new stage, Update calls ChangeStatus, which plays a one-time transition and rebuilds the view.
 * Building, castle and party clicks open menus or popups whose contents depend on the current
 * stage and camp. In the final stage, the attack and defence results are fetched in turn and shown
 * in a result popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ElneRo;
using MasterClass;
using UnityEngine.UI;
using DG.Tweening;
using Spine.Unity;

/// <summary>
/// Panel for one contested city, keyed by mainCityKey. m_WarCamp selects which server city-info
/// getter every method reads, GetSystem_Corps_War_Def_City_Info or
/// GetSystem_Corps_War_Atk_City_Info, so both must stay in step with the camp passed to SetInfo.
/// </summary>
public class GuildWar_Main : GamePanel {
    #region Component
    public Image sky_Image;
    #endregion

    #region public 
    /// <summary>
    /// The order of the values matters: m_WarStatus is cast straight from the server's integer
    /// stage, so 0 is Wait, 1 Strategy, 2 Siege, 3 FullAttack and 4 Final. Reordering them would
    /// change how stage numbers are read.
    /// </summary>
    public enum WarStatus
    {
        Wait,
        Strategy,
        Siege,
        FullAttack,
        Final
    }

    /// <summary>
    /// defensive is 0 and offensive is 1. These integers come in through SetInfo and go out again,
    /// as (int)m_WarCamp, to SetBuildingInfo and to several popups.
    /// </summary>
    public enum WarCamp
    {
        defensive,
        offensive
    }

    /// <summary>
    /// m_WarStatus is the stage most recently received from the server. Update compares it with
    /// nowWarStatus to detect a stage change.
    /// </summary>
    WarStatus m_WarStatus = WarStatus.Wait;
    WarCamp m_WarCamp= WarCamp.defensive;

    public GameObject top_Obj;
    public GameObject bot_Obj;

    public Image titleWord_Image;
    public Image titleBg_Image;

    /// <summary>
    /// Title word sprites are indexed by stage: 0 for Strategy, 1 for Siege and 2 for FullAttack.
    /// ChangeStatus uses them, and Wait and Final have no entry here.
    /// </summary>
    string[] StatusNameBase = new string[] {"tittle_strategy",
                                            "tittle_siege",
                                            "tittle_fattack"};


    public GameObject timer_Obj;
    public Text timerTitle_Text;
    public Text timerTime_Text;

    public Image camp_Image;

    public GameObject back_Btn;
    #endregion

    #region CityInfo
    public RawImage cityBack_RawImage;

    public GameObject main_OBj;
    public SkeletonGraphic mainCastle_Spine;
    /// <summary>
    /// Joined with the suffix after the underscore in mainCityKey. For example, "castle_02" gives
    /// the badge sprite "War_Badge_02".
    /// </summary>
    string castleIconBase = "War_Badge_";

    public Text cityName_Text;
    public Image cityIcon_Image;

    public GameObject door_Obj;
    public GameObject tower_Obj;
    public GameObject sub_Obj;
    public GameObject main_Obj;

    #endregion

    #region BotObj
    public GameObject offensiveSiege_Obj;
    public GameObject offensiveSiegeHelp_Btn;
    public Text offensiveSiegeMessage1_Text;
    public Text offensiveSiegeMessage2_Text;
    public Text offensiveSiegeMessageTop_Text;
    public Text offensiveSiegeMessageBot_Text;

    public Text offensiveStrategyTop_Text;
    public Text offensiveStrategyBot_Text;
    public Text defensiveStrategyTop_Text;
    public Text defensiveStrategyBot_Text;
    public Text defensiveSiegeTop_Text;
    public Text defensiveSiegeBot_Text;

    public GameObject offensiveStrategy_Obj;
    public RectTransform offensiveparty_Obj;
    public GameObject[] offensivepartyUnit_Obj = new GameObject[5];
    public GameObject offensivechangeParty_Btn;
    public GameObject offensivePartyIn_Btn;
    public Text offensivePartyIn_Text;
    public GameObject offensivePartyOut_Btn;

    /// <summary>
    /// showdone is true when no party slide tween is running. The party in and out buttons are
    /// ignored while it is false, so a second slide cannot start midway through the first.
    /// </summary>
    bool isPartyIn;
    bool showdone = true;

    public Text offensiveChangeParty_Text;
    public Text offensivepartyPowerTitle_Text;
    public Text offensivepartyPowerValue_Text;

    public Text offensiveStrategyMessage_Text;
    public GameObject offensiveStrategyImprove_Btn;
    public Text offensiveStrategyImprove_Text;
    public GameObject offensiveStrategyHelp_Btn;

    public GameObject defensiveSiege_Obj;
    public Text defensiveSiegeMessage1_Text;
    public Text defensiveSiegeMessage2_Text;
    public GameObject defensiveSiegeHelp_Btn;

    public GameObject defensiveStrategy_Obj;
    public Text defensiveStrategyMessage_Text;
    public GameObject defensiveStrategyHelp_Btn;
    #endregion

    #region BuildingMenu
    public GameObject buildingMenu_Obj;
    public Text buildingName_Text;
    public Text buildingLv_Text;
    public Text buildingDurability_Text;
    public GameObject buildingMenu_Btn;
    public Text buildingMenuBtn_Text;
    public Image buildingMenuBtn_Image;
    public Image buildinghpBar_Image;
    public GameObject buildinghpBarPoint_Obj;
    public Text buildingHp_Text;
    public GameObject buildingMask_Obj;

    #endregion

    #region MainCastleMenu
    public GameObject mainCastleMenu_Obj;
    public GameObject mainCastleMask_Obj;
    public Text mainCastleName_Text;
    public Text mainCastlePowerTitle_Text;
    public Text mainCastlePower_Text;
    public Text mainCastelApply_Text;
    public Text mainCastleCount_Text;
    #endregion

    #region Particle
    public ParticleSystem fullOffensive_Particle;
    public ParticleSystem fullDefensive_Particle;
    public ParticleSystem siegeOffensive_Particle;
    public ParticleSystem siegeDefensive_Particle;
    public ParticleSystem strategyOffensive_Particle;
    public ParticleSystem strategyDefensive_Particle;
    #endregion

    #region TitleDamage
    public GameObject damage_Obj;
    public GameObject Arrow_Obj;
    public SkeletonGraphic Attack_Spine;
    #endregion

    #region FullMode
    public GameObject fullAttack_Obj;
    public GameObject fullAttact_Btn;
    public SkeletonGraphic fullAttack_Spine;
    public Text fullAttackCounting_Text;
    #endregion

    #region Data
    string mainCityKey;
    int atkHp;
    string atkBuildingKey;
    /// <summary>
    /// Turned on only by a successful OnCityInfo and off again by In(). Update does nothing until
    /// the first city info has arrived.
    /// </summary>
    bool isCountDown;
    /// <summary>
    /// The building whose menu is open: 0 is the door, 1 the tower, 2 the sub building. It indexes
    /// buildingkey and buildingNameKey when the menu button is pressed.
    /// </summary>
    int focusBuilding;
    public bool haveShowAlready;

    /// <summary>
    /// The arrays buildingPosi, buildingkey, buildingSpineKey and buildingNameKey are parallel and
    /// share one index: 0 for the door, 1 for the tower and 2 for the sub building. buildingPosi
    /// gives the local point that the building menu moves to for each one.
    /// </summary>
    Vector3[] buildingPosi = new Vector3[] { new Vector3(0, -168, 1), new Vector3(231, 91, 1), new Vector3(-195, -150, 1) };
    string[] buildingkey = new string[] { "war_door", "war_tower", "war_sub" };
    string[] buildingSpineKey = new string[] { "War_Door_01", "War_Tower_01", "War_Sub_01" };
    string castleBase = "War_Main_";
    string[] buildingNameKey = new string[] { "024000179", "024000178", "024000177" };
    /// <summary>
    /// mainCityKey must be one of these keys. The Dictionary indexer in In(), OnCityInfo and
    /// OnUpdateCityInfo throws KeyNotFoundException for any other key.
    /// </summary>
    Dictionary<string, string> castleMainName_Dic = new Dictionary<string, string>()
    {
        { "castle_01", "024000395" },
        { "castle_02", "024000396" },
        { "castle_03", "024000397" },
        { "castle_04", "024000398" }
    };

    /// <summary>
    /// The wait in seconds before the first poll in UpdataToCityInfo. In() sets it to 5 and the
    /// first successful OnUpdateCityInfo sets it to 0, so later poll rounds start with no initial
    /// wait.
    /// </summary>
    float delayTime = 5;
    /// <summary>
    /// nowWarStatus holds the stage the view was last built for. OnCityInfo sets it equal to the
    /// server stage, but OnUpdateCityInfo only updates m_WarStatus. That gap is how Update notices
    /// a new stage. alreadyCall stops Update from starting more than one extra poll when the timer
    /// reaches zero.
    /// </summary>
    int nowWarStatus;
    bool alreadyCall;

    /// <summary>
    /// Passed to every GetMaster_Data call in In(), then handed to ResetMasterData in Out(), so the
    /// master tables loaded here are released together with the panel.
    /// </summary>
    List<ENUM.MasterData> resetList = new List<ENUM.MasterData>();
    Dictionary<string, Vip_Data> master_Vip;
    Game_Settings_Table_Data master_Gamesetting;
    Dictionary<string, Guild_Castle_Data> master_Castle;
    #endregion

    /// <summary>
    /// Wires each clickable object to one of three dispatchers. OnClickFunction handles navigation,
    /// buildings, the castle and the party. OnBotClick handles the help and improve buttons.
    /// OnClickTemp handles the tempbtn array. The handlers compare the clicked object by reference,
    /// so they must be given the same objects wired here.
    /// </summary>
    void Start () {
        foreach (var item in tempbtn)
        {
            EventListener.Get (item).onClick = OnClickTemp;
        }

        SetLocalization ();

        EventListener.Get(main_OBj).onClick = OnClickFunction;

        EventListener.Get(back_Btn).onClick = OnClickFunction;

        EventListener.Get(tower_Obj).onClick = OnClickFunction;
        EventListener.Get(sub_Obj).onClick = OnClickFunction;
        EventListener.Get(door_Obj).onClick = OnClickFunction;

        EventListener.Get(offensivePartyIn_Btn).onClick = OnClickFunction;
        EventListener.Get(offensivePartyOut_Btn).onClick = OnClickFunction;
        EventListener.Get(offensivechangeParty_Btn).onClick = OnClickFunction;

        EventListener.Get(buildingMenu_Btn).onClick = OnClickFunction;
        EventListener.Get(buildingMask_Obj).onClick = OnClickFunction;
        EventListener.Get(mainCastleMask_Obj).onClick = OnClickFunction;

        EventListener.Get(offensiveStrategyHelp_Btn).onClick = OnBotClick;
        EventListener.Get(offensiveStrategyImprove_Btn).onClick = OnBotClick;
        EventListener.Get(offensiveSiegeHelp_Btn).onClick = OnBotClick;
        EventListener.Get(defensiveSiegeHelp_Btn).onClick = OnBotClick;
        EventListener.Get(defensiveStrategyHelp_Btn).onClick = OnBotClick;
        EventListener.Get(fullAttact_Btn).onClick = OnClickFunction;
    }

    /// <summary>
    /// Runs each frame once OnCityInfo has succeeded. It redraws the remaining time, starts an
    /// extra poll when the time reaches zero, and rebuilds the view when the polled stage differs
    /// from the one last shown.
    /// </summary>
    private void Update()
    {
        if (isCountDown)
        {
            DateTime _endTime = new DateTime();
            switch (m_WarCamp)
            {
                case WarCamp.defensive:
                    _endTime = MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_War_Def_City_Info().end_time.ReturnTimestamp();
                    break;
                case WarCamp.offensive:
                    _endTime = MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_War_Atk_City_Info().end_time.ReturnTimestamp();
                    break;
            }
            // The time left, shown as hours, minutes and seconds. For example, 1 h 5 min 9 s left
            // gives "01 : 05 : 09". Only the Hours component is shown, so a span of a day or more
            // drops the days.
            TimeSpan span = _endTime.Subtract(DateTime.Now);
            timerTime_Text.text = span.Hours.ToString("00")+" : "+ span.Minutes.ToString("00")+" : "+span.Seconds.ToString("00");

            if (span.TotalSeconds ==0 && !alreadyCall)
            {
                StartCoroutine("UpdataToCityInfo");
                alreadyCall = true;
            }

            // A change to Wait is not acted on, so nowWarStatus keeps its old value. Resetting
            // alreadyCall lets the next zero countdown start another poll.
            if (nowWarStatus != (int)m_WarStatus && m_WarStatus != WarStatus.Wait)
            {
                ChangeStatus();
                nowWarStatus = (int)m_WarStatus;
                alreadyCall = false;
            }
        }
    }

    /// <summary>
    /// Expects a city key and a camp integer, optionally followed by the damage taken and the key
    /// of the building that was hit. atkHp and atkBuildingKey are set only when more than two
    /// arguments are given. Otherwise they keep earlier values, and Out() resets atkHp to 0.
    /// </summary>
    public override void SetInfo(params object[] _data)
    {
        if (_data.Length > 0)
        {
            mainCityKey = _data[0].LoadString(string.Empty);
            m_WarCamp = (WarCamp)_data[1].LoadInt(0);
        }
        if (_data.Length > 2)
        {
            atkHp = _data[2].LoadInt(0);
            atkBuildingKey = _data[3].LoadString(string.Empty);
        }
    }

    /// <summary>
    /// Starts opening the panel without finishing it: base.In() is called later by OnCityInfo. The
    /// background loads on its own and becomes visible when it is ready. Master tables are fetched,
    /// and the countdown and overlays are reset.
    /// </summary>
    public override void In() {
        MonoBehaviourSingleton<AssetBundleManager>.Instance.
            LoadBackground("Warmap_01",cityBack_RawImage,()=> 
            { ((RectTransform)cityBack_RawImage.transform).SetAlpha(1); });

        master_Vip = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Vip_Data>>(ENUM.MasterData.vip_data, resetList);
        master_Castle = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Guild_Castle_Data>>(ENUM.MasterData.guild_castle_data, resetList);
        master_Gamesetting = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Game_Settings_Table_Data>(ENUM.MasterData.game_settings_table_data, resetList);

        isCountDown = false;
        delayTime = 5;
        damage_Obj.SetActive(false);
        fullAttack_Obj.SetActive(false);

        // The door, tower and sub spines load one after another through nested callbacks. Only
        // after all three load does the code set up the main castle and send the city request, so
        // OnCityInfo cannot run before the buildings are ready.
        MonoBehaviourSingleton<AssetBundleManager>.Instance.
            LoadGuildWarSpine(buildingSpineKey[0], door_Obj.GetComponent<WarBuildingControl>().building_Spine[0], () => {
                MonoBehaviourSingleton<AssetBundleManager>.Instance.
                    LoadGuildWarSpine(buildingSpineKey[1], tower_Obj.GetComponent<WarBuildingControl>().building_Spine[0], () => {
                MonoBehaviourSingleton<AssetBundleManager>.Instance.
                    LoadGuildWarSpine(buildingSpineKey[2], sub_Obj.GetComponent<WarBuildingControl>().building_Spine[0], () => {
                            // The tower has three skeleton slots, and slots 1 and 2 reuse the data
                            // asset loaded into slot 0. This is why they are initialised only
                            // after that load completes.
                            tower_Obj.GetComponent<WarBuildingControl>().building_Spine[1].skeletonDataAsset = tower_Obj.GetComponent<WarBuildingControl>().building_Spine[0].skeletonDataAsset;
                            tower_Obj.GetComponent<WarBuildingControl>().building_Spine[2].skeletonDataAsset = tower_Obj.GetComponent<WarBuildingControl>().building_Spine[0].skeletonDataAsset;

                            door_Obj.GetComponent<WarBuildingControl>().building_Spine[0].Initialize(true);
                            tower_Obj.GetComponent<WarBuildingControl>().building_Spine[0].Initialize(true);
                            tower_Obj.GetComponent<WarBuildingControl>().building_Spine[1].Initialize(true);
                            tower_Obj.GetComponent<WarBuildingControl>().building_Spine[2].Initialize(true);
                            sub_Obj.GetComponent<WarBuildingControl>().building_Spine[0].Initialize(true);

                            // The text after the first underscore picks the castle badge and
                            // spine. For "castle_03", _split[1] is "03", which gives
                            // "War_Badge_03" and "War_Main_03". A key with no underscore would
                            // make _split[1] out of range.
                            string[] _split = mainCityKey.Split('_');
                            cityName_Text.text = Localization.GetString(castleMainName_Dic[mainCityKey]);
                            cityIcon_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(castleIconBase + _split[1]);

                            MonoBehaviourSingleton<AssetBundleManager>.Instance.
                                LoadGuildWarSpine(castleBase + _split[1], mainCastle_Spine, () => {
                                    mainCastle_Spine.Initialize(true);
                                    mainCastle_Spine.AnimationState.SetAnimation(0, "Damage_0", true);
                                    switch (m_WarCamp)
                                    {
                                        case WarCamp.defensive:
                                            // 防守方專用
                                            MonoBehaviourSingleton<GameAPI>.Instance.System_Corps_War_Def_City_Info(mainCityKey, OnCityInfo);
                                            break;
                                        case WarCamp.offensive:
                                            MonoBehaviourSingleton<GameAPI>.Instance.System_Corps_War_Atk_City_Info(mainCityKey, OnCityInfo);
                                            break;
                                    }
                                });
                            });
                    });
            });
        // Runs at once, not after the loads. It parks the party panel at x -3200, away from the
        // -265 it slides to when the party-in button is pressed.
        offensiveparty_Obj.localPosition = new Vector2(-3200, offensiveparty_Obj.localPosition.y);
    }

    /// <summary>
    /// Builds the stage view, starts polling and, if SetInfo passed a damage value, plays the hit
    /// feedback. The number shown is -atkHp, so a positive damage of 1200 is displayed as -1200
    /// through the localized format.
    /// </summary>
    protected override void OnIn() {
        ChangeStatus();
        StartCoroutine("UpdataToCityInfo");
        if (atkHp != 0)
        {
            damage_Obj.SetActive(true);
            damage_Obj.GetComponent<Text>("Text").text = Localization.GetString("024000219", -atkHp);
            var alpha = 1f;

            // Moves the damage label and attack animation to the building named by atkBuildingKey.
            // An unmatched key leaves both where they were.
            switch (atkBuildingKey)
            {
                case "war_door":
                    damage_Obj.transform.position = door_Obj.transform.position;
                    Attack_Spine.transform.position = door_Obj.transform.position;
                    break;
                case "war_tower":
                    damage_Obj.transform.position = tower_Obj.transform.position;
                    Attack_Spine.transform.position = tower_Obj.transform.position;
                    break;
                case "war_sub":
                    damage_Obj.transform.position = sub_Obj.transform.position;
                    Attack_Spine.transform.position = sub_Obj.transform.position;
                    break;
            }
            Attack_Spine.Initialize(true);
            Attack_Spine.AnimationState.SetAnimation(0, "attack", false);
            // The label rises to local y 200 over 5 seconds, holds for 3 seconds, then fades from
            // alpha 1 to 0 over 0.5 seconds. The fade skips its update once damage_Obj no longer
            // exists, for example after the panel is destroyed mid-tween.
            var mySequence = DOTween.Sequence();
            mySequence.Append(damage_Obj.transform.DOLocalMoveY(200, 5))
                .AppendInterval(3).Append(DOTween.To(() => alpha, x => alpha = x, 0, 0.5f).OnUpdate(() =>
                {
                    if (damage_Obj != null)
                    {
                        ((RectTransform)damage_Obj.transform).SetAlpha(alpha);
                    }
                }));
        }
    }

    /// <summary>
    /// Clears the damage value so that reopening without damage arguments shows no hit. It also
    /// releases the master tables loaded in In() and hides all four bottom panels before handing
    /// off to the base close.
    /// </summary>
    public override void Out(UnityEngine.Events.UnityAction action)
    {
        atkHp = 0;
        MonoBehaviourSingleton<MasterDataManager>.Instance.ResetMasterData(resetList);
        offensiveSiege_Obj.SetActive(false);
        defensiveSiege_Obj.SetActive(false);
        offensiveStrategy_Obj.SetActive(false);
        defensiveStrategy_Obj.SetActive(false);
        base.Out(action);
    }

    /// <summary>
    /// Closes the building menu, clears all five building skeletons and the main castle skeleton,
    /// and stops the polling coroutine. It is started and stopped by the name "UpdataToCityInfo",
    /// so renaming the method means changing all these string calls.
    /// </summary>
    protected override void OnOut()
    {
        ShowBuildingMenu(false,0);
        offensiveSiege_Obj.SetActive(false);
        defensiveSiege_Obj.SetActive(false);
        offensiveStrategy_Obj.SetActive(false);
        defensiveStrategy_Obj.SetActive(false);
        door_Obj.GetComponent<WarBuildingControl>().building_Spine[0].Clear();
        tower_Obj.GetComponent<WarBuildingControl>().building_Spine[0].Clear();
        tower_Obj.GetComponent<WarBuildingControl>().building_Spine[1].Clear();
        tower_Obj.GetComponent<WarBuildingControl>().building_Spine[2].Clear();
        sub_Obj.GetComponent<WarBuildingControl>().building_Spine[0].Clear();
        mainCastle_Spine.Clear();
        StopCoroutine("UpdataToCityInfo");
    }

    /// <summary>
    /// Polls the city state for the current camp and then restarts itself by name after 10 seconds.
    /// Each round waits delayTime (5 s first, then 0), sends one request, waits 10 s, then begins
    /// again. The result arrives asynchronously in OnUpdateCityInfo.
    /// </summary>
    IEnumerator UpdataToCityInfo()
    {
        yield return new WaitForSeconds(delayTime);
        switch (m_WarCamp)
        {
            case WarCamp.defensive:
                MonoBehaviourSingleton<GameAPI>.Instance.System_Corps_War_Def_City_Info(mainCityKey, OnUpdateCityInfo);
                break;
            case WarCamp.offensive:
                MonoBehaviourSingleton<GameAPI>.Instance.System_Corps_War_Atk_City_Info(mainCityKey, OnUpdateCityInfo);
                break;
        }
        yield return new WaitForSeconds(10);
        StartCoroutine("UpdataToCityInfo");
    }

    /// <summary>
    /// Redraws the buildings and the open building menu from the latest cached server data without
    /// asking the server again.
    /// </summary>
    public void RefreshCityInfo()
    {
        SetCityInfo(m_WarStatus);
        SetBuildingMenu(focusBuilding);
    }

    /// <summary>
    /// Rebuilds the view for m_WarStatus. For Strategy, Siege and FullAttack it first picks the
    /// title art and reads a per-camp "already shown" flag from DataManager.guildWarShow. The
    /// indexes are 0 and 1 for Strategy, 2 and 3 for Siege, and 4 and 5 for FullAttack, with the
    /// offensive side at the even index. An unshown flag plays the full transition. Otherwise, or
    /// in Wait and Final, the view is refreshed directly.
    /// </summary>
    public void ChangeStatus() {
        var show = false;
        titleWord_Image.SetNativeSize();
        switch (m_WarStatus)
        {
            case WarStatus.Strategy:
                //出現title
                titleBg_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("title_bg4");
                titleWord_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(StatusNameBase[0]);

                if (m_WarCamp == WarCamp.offensive)
                {
                    show = MonoBehaviourSingleton<DataManager>.Instance.guildWarShow[0];
                }
                else
                {
                    show = MonoBehaviourSingleton<DataManager>.Instance.guildWarShow[1];
                }

                break;
            case WarStatus.Siege:
                titleBg_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("title_bg1");
                titleWord_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(StatusNameBase[1]);

                if (m_WarCamp == WarCamp.offensive)
                {
                    show = MonoBehaviourSingleton<DataManager>.Instance.guildWarShow[2];
                }
                else
                {
                    show = MonoBehaviourSingleton<DataManager>.Instance.guildWarShow[3];
                }

                break;
            case WarStatus.FullAttack:
                titleBg_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("title_bg5");
                titleWord_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(StatusNameBase[2]);

                if (m_WarCamp == WarCamp.offensive)
                {
                    show = MonoBehaviourSingleton<DataManager>.Instance.guildWarShow[4];
                }
                else
                {
                    show = MonoBehaviourSingleton<DataManager>.Instance.guildWarShow[5];
                }

                break;
        }

        // Transition order: hide the building menu and lock buttons; slide top_Obj up and bot_Obj
        // down by 300 over 0.3 s; hold 4 s; play the stage particle, mark the flag and rebuild;
        // slide both back; open the stage help; then unlock. The return targets are read when the
        // sequence is built, so both bars come back to where they started.
        if (!show &&
            m_WarStatus != WarStatus.Final &&
            m_WarStatus != WarStatus.Wait)
        {
            //show 過渡畫面
            var sequence = DOTween.Sequence();
            sequence.PrependCallback(()=> {
                ShowBuildingMenu(false,0);
                GameManager.Instance.SetButtonLock(true);
            }).Append(
                top_Obj.transform.DOLocalMoveY((top_Obj.transform.localPosition.y + 300), 0.3f).SetEase(Ease.OutBack))
                .Join(bot_Obj.transform.DOLocalMoveY((bot_Obj.transform.localPosition.y - 300), 0.3f).SetEase(Ease.OutBack))
                .AppendInterval(4).AppendCallback(()=> {

                    // Setting the guildWarShow flag here means this stage's transition is skipped
                    // on later calls for the same camp, for as long as DataManager keeps the
                    // flags.
                    switch (m_WarStatus)
                    {
                        case WarStatus.Strategy:
                            if (m_WarCamp == WarCamp.offensive)
                            {
                                strategyOffensive_Particle.gameObject.SetActive(true);
                                strategyOffensive_Particle.Play();
                                MonoBehaviourSingleton<DataManager>.Instance.guildWarShow[0] = true;
                            }
                            else
                            {
                                strategyDefensive_Particle.gameObject.SetActive(true);
                                strategyDefensive_Particle.Play();
                                MonoBehaviourSingleton<DataManager>.Instance.guildWarShow[1] = true;
                            }
                            break;
                        case WarStatus.Siege:
                            if (m_WarCamp == WarCamp.offensive)
                            {
                                siegeOffensive_Particle.gameObject.SetActive(true);
                                siegeOffensive_Particle.Play();
                                MonoBehaviourSingleton<DataManager>.Instance.guildWarShow[2] = true;
                            }
                            else
                            {
                                siegeDefensive_Particle.gameObject.SetActive(true);
                                siegeDefensive_Particle.Play();
                                MonoBehaviourSingleton<DataManager>.Instance.guildWarShow[3] = true;
                            }
                            break;
                        case WarStatus.FullAttack:
                            if (m_WarCamp == WarCamp.offensive)
                            {
                                fullOffensive_Particle.gameObject.SetActive(true);
                                fullOffensive_Particle.Play();
                                MonoBehaviourSingleton<DataManager>.Instance.guildWarShow[4] = true;
                            }
                            else
                            {
                                fullDefensive_Particle.gameObject.SetActive(true);
                                fullDefensive_Particle.Play();
                                MonoBehaviourSingleton<DataManager>.Instance.guildWarShow[5] = true;
                            }
                            break;
                        case WarStatus.Final:

                            break;
                    }
                    SetBotInfo();
                    SetCityInfo(m_WarStatus);


                }).Append(
                top_Obj.transform.DOLocalMoveY((top_Obj.transform.localPosition.y), 0.3f).SetEase(Ease.OutBack))
                .Join(bot_Obj.transform.DOLocalMoveY((bot_Obj.transform.localPosition.y), 0.3f).SetEase(Ease.OutBack))
                .AppendCallback(()=> {
                // The help popup opens automatically only for Strategy and Siege. Button lock is
                // released only at the end of the sequence, so input stays locked for the whole
                // transition.
                switch (m_WarStatus)
                {
                    case WarStatus.Strategy:
                        if (m_WarCamp == WarCamp.offensive)
                        {
                            OnBotClick(offensiveStrategyHelp_Btn);
                        }
                        else
                        {
                            OnBotClick(defensiveStrategyHelp_Btn);
                        }
                        break;
                    case WarStatus.Siege:
                        if (m_WarCamp == WarCamp.offensive)
                        {
                            OnBotClick(offensiveSiegeHelp_Btn);
                        }
                        else
                        {
                            OnBotClick(defensiveSiegeHelp_Btn);
                        }
                        break;
                }
                GameManager.Instance.SetButtonLock(false);
                if (m_WarStatus == WarStatus.FullAttack)
                {
                    fullAttack_Obj.SetActive(true);
                    fullAttack_Spine.Initialize(true);
                    fullAttack_Spine.AnimationState.SetAnimation(0, "attack_cont", true);
                }
            });
        }
        else
        {
            SetCityInfo(m_WarStatus);
            SetBotInfo();

            // Final stage: the full-attack overlay is hidden and the attack result is requested.
            // OnAtkResultBack then requests the defence result, and OnDefResultBack shows the
            // combined popup.
            if (m_WarStatus == WarStatus.Final)
            {
                //其他防禦場計算的hp
                fullAttack_Obj.SetActive(false);
                MonoBehaviourSingleton<GameAPI>.Instance.System_Corps_War_Atk_Result(OnAtkResultBack);
            }
            else if (m_WarStatus == WarStatus.FullAttack)
            {
                fullAttack_Obj.SetActive(true);
                fullAttack_Spine.Initialize(true);
                fullAttack_Spine.AnimationState.SetAnimation(0, "attack_cont", true);
            }
        }
    }

    /// <summary>
    /// Sets the camp badge and has each building refresh itself from its key, name key and camp
    /// number. The mStatus argument is not read; the camp alone decides what is drawn.
    /// </summary>
    public void SetCityInfo(WarStatus mStatus)
    {
        //top
        switch (m_WarCamp)
        {
            case WarCamp.defensive:
                camp_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("war_defence");
                break;
            case WarCamp.offensive:
                camp_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("war_attack");
                break;
        }

        //中間建物
        door_Obj.GetComponent<WarBuildingControl>().SetBuildingInfo(buildingkey[0], buildingNameKey[0], (int)m_WarCamp);
        tower_Obj.GetComponent<WarBuildingControl>().SetBuildingInfo(buildingkey[1], buildingNameKey[1], (int)m_WarCamp);
        sub_Obj.GetComponent<WarBuildingControl>().SetBuildingInfo(buildingkey[2], buildingNameKey[2], (int)m_WarCamp);
    }

    /// <summary>
    /// Handles clicks by comparing the sender with known objects. fullAttact_Btn goes back just as
    /// back_Btn does. Buildings open their menu only in Siege or Strategy, with the door as target
    /// 0, the tower 1 and the sub building 2.
    /// </summary>
    public void OnClickFunction(GameObject btn)
    {       
        if (btn == back_Btn || btn == fullAttact_Btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Close);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPreviousPanel();
        }
        else if ((btn == tower_Obj && (m_WarStatus == WarStatus.Siege || m_WarStatus == WarStatus.Strategy)) ||
            (btn == sub_Obj && (m_WarStatus == WarStatus.Siege || m_WarStatus == WarStatus.Strategy)) ||
            (btn == door_Obj && (m_WarStatus == WarStatus.Siege || m_WarStatus == WarStatus.Strategy)))
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Common);
            int _Target = 0;
            if (btn == tower_Obj)
            {
                _Target = 1;
            }
            else if (btn == sub_Obj)
            {
                _Target = 2;
            }
            ShowBuildingMenu(true,_Target);
        }
        else if (btn == buildingMask_Obj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Close);
            ShowBuildingMenu(false,0);
        }
        else if (btn == buildingMenu_Btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Common);
            // Defending side: in Strategy the button upgrades the focused building while its level
            // is below defence_limit. In Siege it repairs it, unless no attempts remain, the
            // building is flagged isdamage, or it is already at full hp. Each case ends in its own
            // toast or popup.
            if (m_WarCamp == WarCamp.defensive)
            {
                if (m_WarStatus == WarStatus.Strategy)
                {
                    if (MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_War_Def_City_Info().city_info[buildingkey[focusBuilding]].lv < master_Gamesetting.defence_limit)
                    {
                        // The upgrade popup is given the sum of all three building levels. For
                        // example, levels 2, 3 and 1 pass 6, along with the city, the building key
                        // and the name key.
                        int _h = MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_War_Def_City_Info().city_info[buildingkey[0]].lv +
            MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_War_Def_City_Info().city_info[buildingkey[1]].lv +
            MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_War_Def_City_Info().city_info[buildingkey[2]].lv;
                         MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.BuildingConfirm, _h, mainCityKey, buildingkey[focusBuilding], buildingNameKey[focusBuilding]);
                        MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.BuildingConfirm);
                    }
                    else
                    {
                        MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("024000406"), 1f);
                    }
                }
                else if (m_WarStatus == WarStatus.Siege)
                {
                    if (MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_War_Def_City_Info().remaining_count == 0)
                    {
                        MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.FixVipConfirm, (int)m_WarCamp);
                        MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.FixVipConfirm);
                    }
                    else if (MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_War_Def_City_Info().city_info[buildingkey[focusBuilding]].isdamage)
                    {
                        MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("024000183"), 1f);
                    }
                    else if (MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_War_Def_City_Info().city_info[buildingkey[focusBuilding]].hp ==
                        MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_War_Def_City_Info().city_info[buildingkey[focusBuilding]].maxhp)
                    {
                        MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("024000390"), 1f);
                    }
                    else
                    {
                        MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.BuildingFixConfirm, mainCityKey, buildingkey[focusBuilding], buildingNameKey[focusBuilding]);
                        MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.BuildingFixConfirm);
                    }

                }
            }
            else
            {
                // Attacking side: in Siege, a building flagged isdamage shows a toast. Otherwise,
                // one or more remaining attempts open the attack confirmation, and zero attempts
                // open the VIP popup. In Strategy the button only shows a toast.
                if (m_WarStatus == WarStatus.Siege)
                {
                    if (MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_War_Atk_City_Info().city_info[buildingkey[focusBuilding]].isdamage)
                    {
                        MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("024000394"), 1f);
                    }
                    else if (MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_War_Atk_City_Info().remaining_count > 0)
                    {
                        MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.AttackBuildingConfirm, mainCityKey, buildingkey[focusBuilding], buildingNameKey[focusBuilding],(int)m_WarCamp);
                        MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.AttackBuildingConfirm);
                    }
                    else
                    {
                        MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.FixVipConfirm, (int)m_WarCamp);
                        MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.FixVipConfirm);
                    }
                }
                else if (m_WarStatus == WarStatus.Strategy)
                {
                    MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("024000223"), 1f);
                }
            }
            if(m_WarStatus == WarStatus.Wait)
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("024000404"), 1f);
            }
        }
        else if (btn == main_OBj)
        {
            // Opens the castle info menu by activating it at scale 0 and easing it up to full size
            // over 0.4 s. The mask click reverses this and deactivates the menu once it has
            // shrunk.
            var sequence = DOTween.Sequence();
            sequence.PrependCallback(() => {
                mainCastleMenu_Obj.SetActive(true);
                mainCastleMenu_Obj.transform.localScale = new Vector3(0, 0, 0);
            }).Append(
           mainCastleMenu_Obj.transform.DOScale(new Vector3(1, 1, 1), 0.4f)).SetEase(Ease.OutBack);
        }
        else if (btn == mainCastleMask_Obj)
        {
            var sequence = DOTween.Sequence();
            sequence.Append(
           mainCastleMenu_Obj.transform.DOScale(new Vector3(0, 0, 0), 0.4f)).SetEase(Ease.OutBack).AppendCallback(() => {
               mainCastleMenu_Obj.SetActive(false);
           });
        }
        else if (btn == offensivechangeParty_Btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Common);
            MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.SelectUnit, ENUM.SelectType.GuildBattle);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.SelectUnit);
        }
        else if (btn == offensivePartyIn_Btn && showdone)
        {
            isPartyIn = true;
            showdone = false;
            var sequence = DOTween.Sequence();
            sequence.Append(
           offensiveparty_Obj.DOAnchorPosX(-265, 0.4f).SetEase(Ease.OutCirc)).AppendCallback(()=> { showdone = true; });
        }
        else if (btn == offensivePartyOut_Btn && showdone)
        {
            isPartyIn = false;
            showdone = false;
            var sequence = DOTween.Sequence();
            sequence.Append(
           offensiveparty_Obj.DOAnchorPosX(-2000, 0.4f).SetEase(Ease.InCirc)).AppendCallback(()=> { showdone = true; });
        }
    }

    /// <summary>
    /// Plays the click sound for any sender, then shows the help text for the matching help button.
    /// For the improve button it opens the improve confirmation while embrave_count is below
    /// offence_limit, and shows a toast otherwise.
    /// </summary>
    public void OnBotClick(GameObject btn)
    {
         MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Common);
       if (btn == offensiveStrategyHelp_Btn)
        {
            var text = Localization.GetString("024000171");
            MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.Information, text);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.Information);
        }
        else if (btn == offensiveStrategyImprove_Btn)
        {
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_War_Atk_City_Info().embrave_count < master_Gamesetting.offence_limit)
            {
                MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.ImproveConfirm,mainCityKey);
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.ImproveConfirm);
            }else
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("024000405"), 1f);
            }
        }
        else if (btn == offensiveSiegeHelp_Btn)
        {
            var text = Localization.GetString("024000407");
            MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.Information, text);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.Information);
        }
        else if (btn == defensiveSiegeHelp_Btn)
        {
            var text = Localization.GetString("024000409");
            MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.Information, text);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.Information);
        }
        else if (btn == defensiveStrategyHelp_Btn)
        {
            var text = Localization.GetString("024000408");
            MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.Information, text);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.Information);
        }

    }

    /// <summary>
    /// Fills one CharacterFrame per unit id in the player's active party (use_party as a string
    /// key), then shows that party's power. There are five unit slots, and index i of the party
    /// array maps to slot i.
    /// </summary>
    public void SetPartyInfo()
    {
        for (int i = 0; i < MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().party_data[MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().use_party.ToString()].Length; i++)
        {
            offensivepartyUnit_Obj[i].GetComponent<CharacterFrame>().SetInfo(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().party_data[MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().use_party.ToString()][i].ToString());
        }
        offensivepartyPowerValue_Text.text = Localization.GetString("036000119")+MonoBehaviourSingleton<DataManager>.Instance.GetPartyPower(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().use_party.ToString()).ToString();
    }

    /// <summary>
    /// Records the focused building, points the arrow at it, refreshes the menu contents, and then
    /// animates the menu. For target 2 the arrow is mirrored by an x scale of -1 and moved to x
    /// 240. The name set here is overwritten at the end of SetBuildingMenu, which sets it from
    /// buildingNameKey for every target.
    /// </summary>
    public void ShowBuildingMenu(bool isShow, int target = 0)
    {
        focusBuilding = target;
        switch (target)
        {
            case 0:
                Arrow_Obj.transform.localPosition = new Vector3(-240, 100, 0);
                Arrow_Obj.transform.localScale = new Vector3(1, 1, 1);
                break;
            case 1:
                //塔
                Arrow_Obj.transform.localPosition = new Vector3(-240, 100, 0);
                Arrow_Obj.transform.localScale = new Vector3(1, 1, 1);
                buildingName_Text.text = Localization.GetString("024000178");
                break;
            case 2:
                //支撐堡
                Arrow_Obj.transform.localScale = new Vector3(-1, 1, 1);
                Arrow_Obj.transform.localPosition = new Vector3(240, 100, 0);
                buildingName_Text.text = Localization.GetString("024000177");
                break;
        }
        SetBuildingMenu(target);
        var sequence = DOTween.Sequence();
        // Showing the menu moves it to buildingPosi[target] while growing it from 0 to full size
        // over 0.4 s. Hiding shrinks it to 0 and then deactivates it. Because hiding also calls
        // SetBuildingMenu(0), the menu's data is refreshed for the door.
        if (isShow)
        {
            sequence.PrependCallback(() => {
                buildingMenu_Obj.SetActive(true);
                buildingMenu_Obj.transform.localScale = new Vector3(0, 0, 0);
            }).Append(
           buildingMenu_Obj.transform.DOLocalMove(buildingPosi[target], 0.4f)).SetEase(Ease.OutBack)
                .Join(buildingMenu_Obj.transform.DOScale(new Vector3(1, 1, 1), 0.4f)).SetEase(Ease.OutBack);

        }
        else
        {
            sequence.Append(
           buildingMenu_Obj.transform.DOScale(new Vector3(0, 0, 0), 0.4f)).SetEase(Ease.OutBack).AppendCallback(() =>
           {
               buildingMenu_Obj.SetActive(false);
           });
        }
    }

    /// <summary>
    /// Fills the building menu from the cached city info for the current camp. The hp bar fill is
    /// hp / maxhp, and the marker x is -150 + 290 × fill. For example, 750 of 1000 hp gives a fill
    /// of 0.75 and x 67.5.
    /// </summary>
    void SetBuildingMenu(int target)
    {
        Utility.SetColor(buildingMenu_Btn.transform, Color.white);
        // Defending side: blue button, with hp values formatted with group separators ("N0"). The
        // button label depends on the stage, with separate text for Strategy and for Siege.
        if (m_WarCamp == WarCamp.defensive)
        {
            buildingMenuBtn_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.COMMON_BUTTON_BLUE_TYPE_ONE);
            buildingLv_Text.text = Localization.GetString("033000004") + MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_War_Def_City_Info().city_info[buildingkey[target]].lv;
            buildingHp_Text.text = MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_War_Def_City_Info().city_info[buildingkey[target]].hp.ToString("N0") + " / " + MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_War_Def_City_Info().city_info[buildingkey[target]].maxhp.ToString("N0");
            buildinghpBar_Image.fillAmount = (float)MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_War_Def_City_Info().city_info[buildingkey[target]].hp / (float)MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_War_Def_City_Info().city_info[buildingkey[target]].maxhp;
            buildinghpBarPoint_Obj.transform.localPosition = new Vector3(-150 + 290 * buildinghpBar_Image.fillAmount, buildinghpBarPoint_Obj.transform.localPosition.y, 0);
            if (m_WarStatus == WarStatus.Strategy)
            {
                buildingMenuBtn_Text.text = Localization.GetString("024000210");
            }
            else if(m_WarStatus == WarStatus.Siege)
            {
                buildingMenuBtn_Text.text = Localization.GetString("024000189");
            }
  
        }
        else
        {
            // Attacking side: red button, greyed in Strategy. The level and hp lines are updated
            // only when the attack city info has at least one building entry. Otherwise the values
            // from the last update stay on screen.
            buildingMenuBtn_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.COMMON_BUTTON_RED_TYPE_ONE);
            Utility.SetColor(buildingMenu_Btn.transform, m_WarStatus == WarStatus.Strategy ? Color.gray : Color.white);
            if(MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_War_Atk_City_Info().city_info.Count != 0)
            {
                buildingLv_Text.text = Localization.GetString("033000004") + MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_War_Atk_City_Info().city_info[buildingkey[target]].lv;
                buildingHp_Text.text = MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_War_Atk_City_Info().city_info[buildingkey[target]].hp + " / " + MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_War_Atk_City_Info().city_info[buildingkey[target]].maxhp;
                buildinghpBar_Image.fillAmount = (float)MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_War_Atk_City_Info().city_info[buildingkey[target]].hp / (float)MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_War_Atk_City_Info().city_info[buildingkey[target]].maxhp;
                buildinghpBarPoint_Obj.transform.localPosition = new Vector3(-150 + 290 * buildinghpBar_Image.fillAmount, buildinghpBarPoint_Obj.transform.localPosition.y, 0);
                buildingMenuBtn_Text.text = Localization.GetString("024000386");
            }            
        }
        buildingName_Text.text = Localization.GetString(buildingNameKey[target]);
    }

    /// <summary>
    /// Chooses which of the four bottom panels is visible. Strategy and Wait share the strategy
    /// panels, Siege and FullAttack share the siege panels, and Final hides all four. Only the
    /// panel for the current camp is turned on.
    /// </summary>
    public void SetBotInfo()
    {
        switch (m_WarStatus)
        {
            case WarStatus.Strategy:
            case WarStatus.Wait:
                offensiveSiege_Obj.SetActive(false);
                offensiveStrategy_Obj.SetActive(m_WarCamp == WarCamp.offensive);
                defensiveSiege_Obj.SetActive(false);
                defensiveStrategy_Obj.SetActive(m_WarCamp == WarCamp.defensive);

                if (m_WarCamp == WarCamp.defensive)
                {
                    defensiveStrategyMessage_Text.text = Localization.GetString("024000181") + "：" + MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_War_Def_City_Info().challenge_corps_quantity;
                }
                else
                {      
                    offensiveStrategyImprove_Text.text = Localization.GetString("024000211");
                    offensiveStrategyMessage_Text.text = Localization.GetString("024000212") + MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_War_Atk_City_Info().embrave_count + "%";
                }
                break;
            case WarStatus.Siege:
            case WarStatus.FullAttack:
                offensiveSiege_Obj.SetActive(m_WarCamp == WarCamp.offensive);
                offensiveStrategy_Obj.SetActive(false);
                defensiveSiege_Obj.SetActive(m_WarCamp == WarCamp.defensive);
                defensiveStrategy_Obj.SetActive(false);

                if (m_WarCamp == WarCamp.defensive)
                {
                    // Remaining attempts are shown against the battle_ap of the player's VIP
                    // level, read from the VIP table keyed by the level as a string. For example,
                    // 2 left at a level allowing 5 shows "2/5" after the localized label.
                    defensiveSiegeMessage1_Text.text = Localization.GetString("024000180") + MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_War_Def_City_Info().remaining_count + "/" + master_Vip[MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.vip_level.ToString()].battle_ap;
                    defensiveSiegeMessage2_Text.text = Localization.GetString("024000181") + "：" + MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_War_Def_City_Info().challenge_corps_quantity;
                }
                else
                {
                    SetPartyInfo();
                    offensiveSiegeMessage1_Text.text = Localization.GetString("024000222", MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_War_Atk_City_Info().remaining_count, master_Vip[MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.vip_level.ToString()].battle_ap);
                    offensiveSiegeMessage2_Text.text = Localization.GetString("024000212") + MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_War_Atk_City_Info().embrave_count + "％";
                }
                break;
            case WarStatus.Final:
                offensiveSiege_Obj.SetActive(false);
                offensiveStrategy_Obj.SetActive(false);
                defensiveSiege_Obj.SetActive(false);
                defensiveStrategy_Obj.SetActive(false);

                break;
        }
    }
    /// <summary>
    /// Result of the first city request sent from In(). On success it sets both the stage and
    /// nowWarStatus, so Update does not see a change at once. It fills the castle menu for the
    /// defending side and the attacking side alike, refreshes the buildings, starts the countdown
    /// and only then completes opening through base.In(). On failure it returns to the previous
    /// panel.
    /// </summary>
    private void OnCityInfo(bool isSuccess, int errorCode, object mobj)
    {
        if (isSuccess)
        {
            switch (m_WarCamp)
            {
                case WarCamp.defensive:
                    m_WarStatus = (WarStatus)MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_War_Def_City_Info().stage.LoadInt(0);
                    mainCastleName_Text.text = Localization.GetString(castleMainName_Dic[mainCityKey]);
                    mainCastlePower_Text.text = MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_War_Def_City_Info().war_main.apply_total_power.ToString("N0");
                    mainCastleCount_Text.text = MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_War_Def_City_Info().war_main.apply_persons + " / " + MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_War_Def_City_Info().war_main.corps_persons;
                    nowWarStatus = MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_War_Def_City_Info().stage.LoadInt(0);
                    break;
                case WarCamp.offensive:
                    m_WarStatus = (WarStatus)MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_War_Atk_City_Info().stage.LoadInt(0);
                    mainCastleName_Text.text = Localization.GetString(castleMainName_Dic[mainCityKey]);
                    mainCastlePower_Text.text = MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_War_Atk_City_Info().war_main.apply_total_power.ToString("N0");
                    mainCastleCount_Text.text = MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_War_Atk_City_Info().war_main.apply_persons + " / " + MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_War_Atk_City_Info().war_main.corps_persons;
                    nowWarStatus = MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_War_Atk_City_Info().stage.LoadInt(0);
                    break;
            }
            door_Obj.GetComponent<WarBuildingControl>().SetBuildingInfo(buildingkey[0], buildingNameKey[0], (int)m_WarCamp);
            tower_Obj.GetComponent<WarBuildingControl>().SetBuildingInfo(buildingkey[1], buildingNameKey[1], (int)m_WarCamp);
            sub_Obj.GetComponent<WarBuildingControl>().SetBuildingInfo(buildingkey[2], buildingNameKey[2], (int)m_WarCamp);
            isCountDown = true;
            base.In();
        }
        else
        {
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPreviousPanel();
        }
    }

    /// <summary>
    /// Result of each poll. It updates m_WarStatus, which Update compares with nowWarStatus to
    /// decide whether to call ChangeStatus, and redraws the buildings. Castle menu texts are
    /// refreshed only for the defending side. A failed poll changes nothing, and the coroutine
    /// keeps polling.
    /// </summary>
    private void OnUpdateCityInfo(bool isSuccess, int errorCode, object mobj)
    {
        if (isSuccess)
        {
            delayTime = 0;
            switch (m_WarCamp)
            {
                case WarCamp.defensive:
                    m_WarStatus = (WarStatus)MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_War_Def_City_Info().stage.LoadInt(0);
                    mainCastleName_Text.text = Localization.GetString(castleMainName_Dic[mainCityKey]);
                    mainCastlePower_Text.text = MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_War_Def_City_Info().war_main.apply_total_power.ToString("N0");
                    mainCastleCount_Text.text = MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_War_Def_City_Info().war_main.apply_persons + " / " + MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_War_Def_City_Info().war_main.corps_persons;
                    break;
                case WarCamp.offensive:
                    m_WarStatus = (WarStatus)MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_War_Atk_City_Info().stage.LoadInt(0);
                    break;
            }
            SetCityInfo(m_WarStatus);
        }
    }

    /// <summary>
    /// Sets the fixed labels once from localization keys, when Start runs. Labels that depend on
    /// the stage or on server data are set in SetBotInfo and SetBuildingMenu instead.
    /// </summary>
    void SetLocalization()
    {
        defensiveStrategyTop_Text.text = Localization.GetString("024000438");
        defensiveStrategyBot_Text.text = Localization.GetString("024000439");

        defensiveSiegeTop_Text.text = Localization.GetString("024000442");
        defensiveSiegeBot_Text.text = Localization.GetString("024000443");

        offensiveStrategyTop_Text.text = Localization.GetString("024000431");
        offensiveStrategyBot_Text.text = Localization.GetString("024000432");

        offensiveSiegeMessageTop_Text.text = Localization.GetString("024000434");
        offensiveSiegeMessageBot_Text.text = Localization.GetString("024000435");

        offensivePartyIn_Text.text = Localization.GetString("024000209");
        fullAttackCounting_Text.text = Localization.GetString("024000402");
        buildingDurability_Text.text = Localization.GetString("024000190");

        timerTitle_Text.text = Localization.GetString("024000184");
        mainCastlePowerTitle_Text.text = Localization.GetString("024000197");
        mainCastelApply_Text.text = Localization.GetString("024000198");

        offensiveChangeParty_Text.text = Localization.GetString("024000209");
        offensivepartyPowerTitle_Text.text = Localization.GetString("026000050");
    }

    #region 測試UI
    /// <summary>
    /// GB.0攻城方轉國家/1防守方轉國家/2發起者退出申請/3允許申請/4攻城方轉發起者
    /// GB.5重置公會戰次數
    /// GB.6取得結果 攻城
    /// GB.7取得結果 防禦
    /// </summary>
    public GameObject[] tempbtn = new GameObject[8];

    /// <summary>
    /// Each of the eight buttons sends one server request. Buttons 0 to 4 set a war type from
    /// CorpsType, 5 resets the war count, and 6 and 7 fetch the attack and defence results. Button
    /// 6 also runs the full result chain through OnAtkResultBack.
    /// </summary>
    void OnClickTemp(GameObject btn)
    {
        if (btn == tempbtn[0])
            MonoBehaviourSingleton<GameAPI>.Instance.System_Setting_Corps_War_Type((int)CorpsType.Atk_Country, null);
        else if (btn == tempbtn[1])
            MonoBehaviourSingleton<GameAPI>.Instance.System_Setting_Corps_War_Type((int)CorpsType.Def_Country, null);
        else if (btn == tempbtn[2])
            MonoBehaviourSingleton<GameAPI>.Instance.System_Setting_Corps_War_Type((int)CorpsType.LeaderQuit, null);
        else if (btn == tempbtn[3])
            MonoBehaviourSingleton<GameAPI>.Instance.System_Setting_Corps_War_Type((int)CorpsType.LeaderAllow, null);
        else if (btn == tempbtn[4])
            MonoBehaviourSingleton<GameAPI>.Instance.System_Setting_Corps_War_Type((int)CorpsType.AtkLeader, null);
        else if (btn == tempbtn[5])
            MonoBehaviourSingleton<GameAPI>.Instance.System_Reset_Corps_War_Count(null);
        else if (btn == tempbtn[6])
            MonoBehaviourSingleton<GameAPI>.Instance.System_Corps_War_Atk_Result(OnAtkResultBack);
        else if (btn == tempbtn[7])
            MonoBehaviourSingleton<GameAPI>.Instance.System_Corps_War_Def_Result(OnDefResultBack);
    }

    /// <summary>
    /// The defence result is requested only after the attack result succeeds. This way
    /// OnDefResultBack can read both cached results.
    /// </summary>
    private void OnAtkResultBack(bool isSuccess, int errorCode, object mobj)
    {
        if (isSuccess)
        {
            MonoBehaviourSingleton<GameAPI>.Instance.System_Corps_War_Def_Result(OnDefResultBack);
        }
    }

    /// <summary>
    /// Shows the result popup with mode 2 when both results hold data, 1 for attack data only, and
    /// 0 for defence data only. If neither has data, or the request fails, no popup opens.
    /// </summary>
    private void OnDefResultBack(bool isSuccess, int errorCode, object mobj)
    {
        if (isSuccess)
        {
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_War_Atk_Result().is_data &&
               MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_War_Def_Result().is_data)
            {
                MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.GuildWarResult, 2);
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.GuildWarResult);
            }
            else if (MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_War_Atk_Result().is_data)
            {
                MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.GuildWarResult, 1);
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.GuildWarResult);
            }
            else if (MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_War_Def_Result().is_data)
            {
                MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.GuildWarResult, 0);
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.GuildWarResult);
            }
        }
    }
    #endregion
}
