/*
 * Runs a panel that lists the player's beasts as pooled slots, shows the selected beast's name
 * art, Spine figure, level and experience, and switches between four right-hand boards: attributes
 * with fate links, feeding, quality upgrade, and a total of all unlocked beasts' bonuses. In
 * requests the beast list and, only on success, builds the slots, selects the first beast and the
 * attribute tab, and starts the per-frame checks; OnOut undoes that. Every lookup keys on
 * targetMonsterObj.name, which holds the beast key. Feeding, upgrading and unlocking call server
 * APIs, then patch the cached beast data and refresh the views they touch.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine;
using Spine.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using ElneRo;
using ENUM;
using CLASS;

public class MythMonster_Main : GamePanel
{
    public RawImage bgRawImage;
    public GameObject monsterOneslotObj;
    public Image nameFrameImage;
    public RawImage nameRawImage;
    public Image rarityImage;
    public SkeletonGraphic monsterSpine;
    public GameObject notGotYetObj;
    public Text monsterLvText;
    public Text monsterNameText;
    public Text monsterExpText;
    public Image monsterExpBarImage;
    public Text nextTimeEatValueText;
    public GameObject feedObj;
    public GameObject attributeBoardObj;
    public ScrollRect attributeScrollRect;
    public GameObject moreObj;
    public Transform moreArrowImageTransform;

    public Text storyText;
    public GameObject[] attributeArray;
    public GameObject[] fateMonsterArray;

    public GameObject foodBoardObj;
    public GameObject[] foodArray;

	public GameObject upGradeBoardObj;
    public GameObject beforeObj;
    public GameObject afterObj;
    public GameObject[] attribute2Array;
    public Item_OneSlot upgradeCostItemScript;
    public Text upgradeGuildGoldCostText;

    public GameObject allAttributeBoardObj;
    public GameObject attributeObj;

    public GameObject helpBtnObj;
    public GameObject attributeTabObj;
    public GameObject foodTabObj;
    public GameObject upGradeTabObj;
    public GameObject allAttributeTabObj;
    public GameObject guildShopBtnObj;

    public GameObject expNodeObj;
    public Text storyTitleText;
    public Text attriButeTitleText;
    public Text fateTitleText;
    public Text needText;
    public GameObject upGradeBtnObj;
    public Text allAttributeTitleText;
    public Text nextTimeEatTitleText;
    public GameObject showPower_Obj;

    /// <summary>
    /// Pool tag for the left-hand beast slots; both the SpawnInList calls in
    /// CreateMonsterOneslotAndSetInfo and the DespawnList call in OnOut use it together with
    /// m_MonsterObjList.
    /// </summary>
    private readonly string MONSTER_OBJ_TAG = "MONSTER_OBJ_TAG";
    private List<GameObject> m_MonsterObjList = new List<GameObject>();

    /// <summary>
    /// Pool tag for the summed attribute rows; RefreshAllAttributeBoard despawns and respawns
    /// m_AttributeList under it on every call, and OnOut despawns it too.
    /// </summary>
    private readonly string ATTRIBUTE_OBJ_TAG = "ATTRIBUTE_OBJ_TAG";
    private List<GameObject> m_AttributeList = new List<GameObject>();
    /// <summary>
    /// Gates CheckMeatTimeLeft in Update. It turns true only after the beast list has arrived and a
    /// beast is selected, because targetMonsterPlayerData dereferences targetMonsterObj, which is
    /// null before that. OnOut turns it off again.
    /// </summary>
    private bool startCheckTimeLeft;

    /// <summary>
    /// Quality level at which a beast counts as grown. RefreshSpine loads the "_ad" skeleton from
    /// this level up and "_ch" below it. An upgrade that lands exactly on it opens the evolution
    /// popup instead of the plain upgrade popup.
    /// </summary>
    private const int ADULT_LV = 12;

    private Dictionary<string, MasterClass.Rule_Description_Setting_Data> rule_description_setting;
    private Dictionary<string, MasterClass.Item_Data> item_data;    
    private Dictionary<string, MasterClass.Quality_Disp_Data> quality_disp_data;
    private Dictionary<string, MasterClass.M_Creature_Data> m_creature_data;
    private MasterClass.Game_Settings_Table_Data game_settings_table_data;

    /// <summary>
    /// Collects the tables requested in SetMasterData, since the list is passed to every
    /// GetMaster_Data call there; Out hands the same list to ResetMasterData.
    /// </summary>
    private List<MasterData> masterDataList = new List<MasterData>();

    /// <summary>
    /// Maximum saturation window in timestamp units. Feeding never pushes saturation_end_timestamp
    /// past now plus this value. CheckMonsterHungry and RefreshRedPoint measure the remaining time
    /// against fractions of it: 0.5 gives 21600 and 0.3 gives 12960.
    /// </summary>
    private int fullEatFoodTime = 43200;

    /// <summary>
    /// Looks up the creature table row for the selected slot on every read. The key is the slot's
    /// object name, which is set to the beast key when slots are created, so the read throws if
    /// targetMonsterObj is null or the key is absent.
    /// </summary>
    private MasterClass.M_Creature_Data targetMonsterMasterData
    {
        get 
        { 
            return MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.M_Creature_Data>>(MasterData.m_creature_data)[targetMonsterObj.name];
        }
    }

    /// <summary>
    /// Same lookup against the player beast list. The object it returns is the one that feeding,
    /// upgrading and unlocking change in place after their server calls.
    /// </summary>
    private APIClass.Player_Beast_List.Beast_Data targetMonsterPlayerData
    {
        get
        {
            return GameAPI.Instance.GetPlayer_Beast_List().beast_data[targetMonsterObj.name];
        }
    }

    private GameObject targetMonsterObj; //當前選擇的mon
    private GameObject targetTabObj; //當前選擇的頁面

    /// <summary>
    /// Long-press feeding state. isEatFoodPress is set on press and cleared on release or when a
    /// batch is sent. longPressFoodAmount counts the items eaten locally during the current press.
    /// The three backup fields snapshot level, exp and saturation at press start, so a failed batch
    /// request can be rolled back.
    /// </summary>
    private bool isEatFoodPress;
    private int longPressFoodAmount;
    private GameObject longPressTargetFoodObj;
    private int backup_lv;
    private int backup_exp;
    private int backup_saturation_end_timestamp;

    private readonly Color UNSELECTED_TEXT_COLOR = new Color(0.84705883f, 0.67058825f, 0.5803922f);
    private readonly Color SELECTED_TEXT_COLOR = new Color(0.98039216f, 0.972549f, 0.8509804f);

    /// <summary>
    /// Seconds the current food press has lasted, summed from Time.deltaTime in
    /// CheckLongPressEatFood; once it passes 1, the press counts as a long press.
    /// </summary>
    private float press_time;
    private const float PRESS_START_CHECK_TIME = 1f;
    /// <summary>
    /// Item id spent on quality upgrades. The upgrade button checks, the cost slot and the upgrade
    /// red point all read it, so the three agree on which item is counted.
    /// </summary>
    private const string UPGRADE_ITEM_ID = "creature_quality";

    public ParticleSystem useFood_particle;
    public ParticleSystem eat_particle;
    public ParticleSystem levelUp_particle;
    public ParticleSystem levelUp2_particle;
    public ParticleSystem unLockNormal_particle;
    public ParticleSystem unLockRainbow_particle;
    public ParticleSystem unLockOpen_particle;
    public Material gray_material;
    public Material default_material;
    public Text boardTitle_text;
    public Image maskWhite_image;
    public GameObject bottom_obj;
    public GameObject foodRedPoint_obj;
    public GameObject upGradeRedPoint_obj;

    /// <summary>
    /// Button wiring and the fixed labels are set once per instance here, while per-visit data is
    /// loaded in In.
    /// </summary>
    private void Awake()
    {
        RegisterBtnsEvent();
        SetUILocalizationLabel();
    }

    /// <summary>
    /// Runs three polls every frame: the more-arrow visibility, the saturation countdown text, and
    /// long-press feeding, which eats items frame by frame once a press passes its threshold.
    /// </summary>
    private void Update()
    {
        CheckMoreObjDisplayStatus();
        CheckMeatTimeLeft();
        CheckLongPressEatFood();
    }

    public override void In()
    {
        // Master tables are fetched before the request so that the success callback can already
        // use them. base.In runs only after the list request succeeds and the background has
        // loaded; on a failed request nothing after this point happens.
        SetMasterData();
        boardTitle_text.text = Localization.GetString("038000087");
        GameAPI.Instance.Player_Beast_List((isSuccess, errorCode, userData) =>
        {
            // On success the order below matters. Slots must exist before ChangeMonster(null,
            // true) takes m_MonsterObjList[0], and a beast must be selected before ChangeBoard or
            // the timer read targetMonsterPlayerData.
            if (isSuccess)
            {
                //set monster oneslot
                CreateMonsterOneslotAndSetInfo();

                //set left infomation
                ChangeMonster(null, true);

                //set right board and tab
                ChangeBoard(null, true);

                //start checking time left
                startCheckTimeLeft = true;

                AssetBundleManager.Instance.LoadBackground("mythmonster_bg", bgRawImage, () => 
                {
                    base.In();
                });
            }
        });
    }

    #region ------------ Override ------------

    public override void Out(UnityEngine.Events.UnityAction action)
    {
        // Releases the tables gathered in SetMasterData, then calls CheckSetRecheckCharacterPower
        // before the base transition; feeding and upgrading on this panel set
        // ShouldRecheckCharacterPower.
        MasterDataManager.Instance.ResetMasterData(masterDataList);
        DataManager.Instance.CheckSetRecheckCharacterPower();
        base.Out(action);
    }

    /// <summary>
    /// Resets everything a later In would otherwise inherit. Cleared textures prevent a flash of
    /// the last images. Selection frames are hidden before the slots go back to the pool. Timers
    /// and press state stop. All four tabs return to their off look, and the name image stays
    /// transparent until RefreshNameRawImage's load callback restores it.
    /// </summary>
    protected override void OnOut()
    {
        //把2D怪獸立繪全部關掉，且把原圖拿掉，避免下次顯示的時候會閃現之前暫存的圖
        foreach (GameObject item in fateMonsterArray)
        {
            item.SetActive(false);
            Utility.GetComponent<RawImage>(item, "RawImage").texture = null;
        }

        //關of好麻煩.. 所以直接把原圖拿掉omo.......
        Utility.GetComponent<RawImage>(beforeObj, "RawImage").texture = null;
        Utility.GetComponent<RawImage>(afterObj, "RawImage").texture = null;
        nameRawImage.texture = null;

        //左邊選到的圖關掉                    
        foreach (GameObject item in m_MonsterObjList)
        {
            item.transform.Find("Select_Image").gameObject.SetActive(false);
        }

        //回收
        PoolManager.Instance.DespawnList(MONSTER_OBJ_TAG, m_MonsterObjList);
        PoolManager.Instance.DespawnList(ATTRIBUTE_OBJ_TAG, m_AttributeList);

        startCheckTimeLeft = false;
        monsterSpine.Clear();

        moreObj.SetActive(false);

        //拿掉右邊的tab
        ChaneTabImage(attributeTabObj, false);
        ChangeTabTextColor(attributeTabObj, false);
        ChaneTabImage(foodTabObj, false);
        ChangeTabTextColor(foodTabObj, false);
        ChaneTabImage(upGradeTabObj, false);
        ChangeTabTextColor(upGradeTabObj, false);
        ChaneTabImage(allAttributeTabObj, false);
        ChangeTabTextColor(allAttributeTabObj, false);

        //把nameRawImage的圖拿掉避免在跳轉頁面中看到舊圖
        Utility.SetAlpha(nameRawImage.transform, 0);

        isEatFoodPress = false;
        press_time = 0;

        //不知道為什麼如果不先Clear的話，下次In進來的時候spine會翻轉為反向，有夠奇怪
        monsterSpine.Clear();

        //在OutHandler要把粒子效果設回原本的parent
        unLockOpen_particle.transform.SetParent(Utility.GetGameObject(gameObject, "Animation").transform);
        unLockOpen_particle.transform.localPosition = Vector3.zero;
    }

    #endregion

    private void RegisterBtnsEvent()
    {
        // Help, guild shop, upgrade and more all share OnClickFunction, which tells them apart by
        // reference. The four tabs share OnClickTab. Each food object gets a click handler for
        // single feeding and a press handler for long-press feeding, and its object name doubles
        // as the food item id.
        EventListener.Get(helpBtnObj).onClick = OnClickFunction; //說明
        EventListener.Get(guildShopBtnObj).onClick = OnClickFunction; //公會商店

        #region Right Upper Tab
        EventListener.Get(upGradeBtnObj).onClick = OnClickFunction; //升階按鈕
        EventListener.Get(moreObj).onClick = OnClickFunction;      

        //Tabs
        EventListener.Get(attributeTabObj).onClick = OnClickTab;
        EventListener.Get(foodTabObj).onClick = OnClickTab;
        EventListener.Get(upGradeTabObj).onClick = OnClickTab;
        EventListener.Get(allAttributeTabObj).onClick = OnClickTab;
        #endregion

        #region Food board

        for (int i = 0; i < foodArray.Length; i++)
        {
            EventListener.Get(foodArray[i]).onClick = OnClickEatFood;
            EventListener.Get(foodArray[i]).onPress = OnPressEatFood;
        }

        #endregion
    }

    private void SetUILocalizationLabel()
    {
        #region right top
        // Tab labels are read from a child named Text on each tab object.
        Utility.GetComponent<Text>(attributeTabObj, "Text").text = Localization.GetString("038000066"); //data
        Utility.GetComponent<Text>(foodTabObj, "Text").text = Localization.GetString("038000067"); //monstergrowth
        Utility.GetComponent<Text>(upGradeTabObj, "Text").text = Localization.GetString("036000049"); //uplevel
        Utility.GetComponent<Text>(allAttributeTabObj, "Text").text = Localization.GetString("038000068"); //all
        Utility.GetComponent<Text>(upGradeBtnObj, "Text").text = Localization.GetString("036000049"); //uplevel
        Utility.GetComponent<Text>(notGotYetObj, "Text").text = Localization.GetString("036000094"); //notUnlock
        storyTitleText.text = Localization.GetString("038000071");
        attriButeTitleText.text = Localization.GetString("038000072");
        fateTitleText.text = Localization.GetString("038000073");
        needText.text = Localization.GetString("036000084");
        allAttributeTitleText.text = Localization.GetString("038000076");
        nextTimeEatTitleText.text = Localization.GetString("038000070");
        #endregion
    }

    #region On click functions
    /// <summary>
    /// 各種功能性按鈕      
    /// </summary>
    /// <param name="clickedObj"></param>
    public void OnClickFunction(GameObject clickedObj)
    {
        AudioManager.Instance.PlayEffect(CONST.SE_Common);
        // Help opens the tutorial popup only when the rule table has an entry keyed by this panel
        // type's name; otherwise it opens an information popup with a fixed text key.
        if (clickedObj == helpBtnObj)
        {
            if (rule_description_setting.ContainsKey(GamePanelType.MythMonster.ToString()))
            {
                PanelManager.Instance.SetPopPanelInfo(PopPanelType.Tutorials, new object[] { GamePanelType.MythMonster });
                PanelManager.Instance.ShowPopPanel(PopPanelType.Tutorials);
            }
            else
            {
                PanelManager.Instance.SetPopPanelInfo(PopPanelType.Information, new object[] { "038000077" });
                PanelManager.Instance.ShowPopPanel(PopPanelType.Information);
            }
        }
        else if (clickedObj == guildShopBtnObj)
        {
            PanelManager.Instance.SetPanelInfo(GamePanelType.Shop, PanelType.Main, new object[] { SHOP_STORE_TYPE.Guild });
            PanelManager.Instance.ShowPanel(GamePanelType.Shop);
        }
        else if (clickedObj == upGradeBtnObj)
        {
            #region 先判斷啟神等級是否是可以升階的狀態
            // The checks run in order, each showing a toast and stopping before any request: first
            // the quality cap from the game settings table, then the upgrade items, then the guild
            // gold.
            if (targetMonsterPlayerData.quality_lv >= game_settings_table_data.creature_quality)
            {
                PanelManager.Instance.ShowToastMessage(Localization.GetString("038000082"), 1f);
                return;
            }
            #endregion

            #region 再判斷式神升階道具         
            string cost_item_id = UPGRADE_ITEM_ID;
            int owned_item_amount = DataManager.Instance.GetPlayerItem(cost_item_id);
            // Both costs depend on the current quality level. item_cost_amount is captured here
            // and reused in the success callback, so the amount deducted is the same amount that
            // was checked.
            int item_cost_amount = GameManager.Instance.GetUpgradeItemCost(targetMonsterPlayerData.quality_lv);
            if (owned_item_amount < item_cost_amount)
            {
                PanelManager.Instance.ShowToastMessage(Localization.GetString("038000083"), 1f); //not enough item
                return;
            }
            #endregion

            #region 再判斷公會金幣          
            int owned_guild_gold = GameAPI.Instance.GetPlayer_Me().user_data.guild_gold;
            int guild_gold_cost = GameManager.Instance.GetGuildGoldCost(targetMonsterPlayerData.quality_lv);
            if (owned_guild_gold < guild_gold_cost)
            {
                PanelManager.Instance.ShowToastMessage(Localization.GetString("038000084"),1f); //not enough gold
                return;
            }
            #endregion

            GameAPI.Instance.Player_Beast_Quality_Up(targetMonsterObj.name, (isSuccess, errorCode, userData) =>
                {
                    if (isSuccess)
                    {
                        //set power
                        DataManager.Instance.TmpPowerBeforeLvUp = DataManager.Instance.ShouldRecheckCharacterPower ? 
                            DataManager.Instance.TmpPowerAfterLvUp : DataManager.Instance.GetTotalPowerOfUsingParty();
                        // The before value is chained. When an earlier change has already set
                        // ShouldRecheckCharacterPower, the previous after value becomes this
                        // before value instead of a fresh party total. The server's power_after
                        // then becomes the new after value.
                        DataManager.Instance.TmpPowerAfterLvUp = GameAPI.Instance.GetPlayer_Beast_Quality_Up().power_after;

                        //set animation
                        bool show_grow_animation = (targetMonsterPlayerData.quality_lv + 1 == ADULT_LV);

                        //set monster data
                        targetMonsterPlayerData.quality_lv++;
                        // show_grow_animation is worked out before the local increment. For
                        // quality_lv 11, 11 + 1 equals ADULT_LV, so the evolution popup plays, and
                        // RefreshSpine later swaps the child skeleton for the adult one. The Spine
                        // figure stays hidden until the popup's callback runs.
                        monsterSpine.gameObject.SetActive(false);

                        // Runs when the popup calls it back. The upgrade items are deducted
                        // locally only at that point, and the spine is reloaded only when the
                        // skeleton actually changes.
                        UnityEngine.Events.UnityAction callBack = () =>
                        {
                            targetMonsterObj.GetComponent<MythMonster_OneSlot>().RefreshUI();
                            DataManager.Instance.DeductPlayerItem(cost_item_id, item_cost_amount);

                            monsterSpine.gameObject.SetActive(true);
                            RefreshLv();
                            RefreshName();

                            if (show_grow_animation)
                            {
                                RefreshSpine();
                            }

                            RefreshAttributeBoard();
                            RefreshUpGradeBoard();
                            RefreshAllAttributeBoard();
                            RefreshRedPoint();
                        };

                        //set animation - screen shake and replace image, 動畫播完後重新refresh ui                     
                        if (show_grow_animation)
                        {
                            // Both popups receive the beast key and the callback in their info
                            // array.
                            PanelManager.Instance.SetPopPanelInfo(PopPanelType.MythMonsterEvolution, new object[] { targetMonsterObj.name, callBack });
                            PanelManager.Instance.ShowPopPanel(PopPanelType.MythMonsterEvolution);                     
                        }
                        else
                        {
                            PanelManager.Instance.SetPopPanelInfo(PopPanelType.MythMonsterUpgrade, new object[] { targetMonsterObj.name, callBack });
                            PanelManager.Instance.ShowPopPanel(PopPanelType.MythMonsterUpgrade);                         
                        }                                                                       
                    }
                });
        }
        else if (clickedObj == moreObj)
        {
            // A vertical normalized position of 0 is the bottom of a Unity ScrollRect, so the more
            // button jumps the attribute board to its end.
            attributeScrollRect.verticalNormalizedPosition = 0;
        }
    }
    #endregion

    private void SetMasterData()
    {
        // Caches the tables this panel reads. Each call also passes masterDataList, the same list
        // that Out returns to ResetMasterData.
        rule_description_setting = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Rule_Description_Setting_Data>>(MasterData.rule_description_setting_data, masterDataList);
        item_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Item_Data>>(MasterData.item_data, masterDataList);
        quality_disp_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Quality_Disp_Data>>(MasterData.quality_disp_data, masterDataList);
        m_creature_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.M_Creature_Data>>(MasterData.m_creature_data, masterDataList);
        game_settings_table_data = MasterDataManager.Instance.GetMaster_Data<MasterClass.Game_Settings_Table_Data>(MasterData.game_settings_table_data, masterDataList);
    }

    /// <summary>
    /// 產生怪獸oneslot & 設定資訊
    /// </summary>
    private void CreateMonsterOneslotAndSetInfo()
    {
        //設定mon oneslot 基本資料 
        foreach (var key in GameAPI.Instance.GetPlayer_Beast_List().beast_data.Keys)
        {
            //生成單獨的怪獸oneslot，並把資料寫入
            APIClass.Player_Beast_List.Beast_Data beast_data = GameAPI.Instance.GetPlayer_Beast_List().beast_data[key];
            // One pooled slot is created per beast key, in the dictionary's enumeration order, and
            // the first slot becomes the default selection. Naming the object after the key is
            // what lets targetMonsterObj.name index both the player beast list and the creature
            // table.
            GameObject obj = PoolManager.Instance.SpawnInList(MONSTER_OBJ_TAG, monsterOneslotObj, m_MonsterObjList);
            obj.name = key;

            //如果關卡還未開啟就上灰色，且上呼吸遮照
            if (!beast_data.is_unlock)
            {
                // Locked beasts get the gray material and a gray tint on the whole slot. The
                // NotHave overlay is then set back to white over that tint.
                Utility.GetComponent<RawImage>(obj, "RawImage").material = gray_material;
                Utility.SetColor(obj.transform, Color.gray);

                //常亮or下亮
                Utility.SetColor(Utility.GetGameObject(obj, "NotHave").transform, Color.white);

                //可解鎖的話亮光閃爍  
                if (beast_data.can_unlock)
                {
                    // Beasts that can be unlocked get an endless yoyo tween that moves the
                    // Light_Image alpha between 0 and 1, taking 1 second each way. The null check
                    // runs on every update because the loop never ends by itself and the slot may
                    // be destroyed.
                    float alpha = 0.0f;
                    Utility.GetGameObject(Utility.GetGameObject(obj, "NotHave"), "Light_Image").SetActive(true);
                    Sequence seq = DOTween.Sequence();
                    seq.Append(DOTween.To(() => alpha, x => alpha = x, 1f, 1f).OnUpdate(() =>
                    {
                        if (obj != null)
                        {
                            Utility.SetAlpha(Utility.GetComponent<Image>(Utility.GetGameObject(obj, "NotHave"), "Light_Image").transform, alpha);
                        }
                    })).SetLoops(-1, LoopType.Yoyo);
                }
                else
                {
                    Utility.GetGameObject(Utility.GetGameObject(obj, "NotHave"), "Light_Image").SetActive(false);
                }
            }
            else //銷去其它狀態
            {
                // Unlocked slots drop the material and tint, so a reused pooled slot does not keep
                // a previous locked look.
                Utility.GetComponent<RawImage>(obj, "RawImage").material = null;
                Utility.SetColor(obj.transform, Color.white);
            }

            //選取時在開啟
            Utility.GetComponent<Image>(obj, "Select_Image").color = Color.white;

            //更換圖片與設定事件
            EventListenerScroll.Get(obj).onClick = OnClickMonster;
            // SetInfo receives the same key that was used as the object name.
            obj.GetComponent<MythMonster_OneSlot>().SetInfo(key);
            obj.SetActive(true);
        }
    }

    #region 1. 左上monster
    /// <summary>
    /// 決定顯示的monster
    /// </summary>
    /// <param name="_targetMonsterObj">現在想看的monster Object</param>
    /// <param name="choiceFirstMonster">是否選第一項</param>
    private void ChangeMonster(GameObject _targetMonsterObj, bool choiceFirstMonster = false)
    {
        // All the refreshes below run even when GetTargetMonster returns early for the same beast,
        // so clicking the selected beast again redraws everything. CheckTabLockStatus may switch a
        // locked beast's board back to the attribute tab.
        GetTargetMonster(_targetMonsterObj, choiceFirstMonster);
        RefreshMiddleTitle();
        RefreshMiddleMonster();
        RefreshMonsterSpineMaterial();
        RefreshMiddleBottom();
        RefreshRightBoard();
        CheckTabLockStatus();
        RefreshRedPoint();
    }

	private void CheckTabLockStatus()
    {
		// The lock icons on the food and upgrade tabs mirror the beast's lock state. If a locked
		// beast is selected while one of those boards is open, the board falls back to attributes
		// through OnClickTab, which also plays the click sound.
		foodTabObj.transform.Find ("Lock_Image").gameObject.SetActive (!targetMonsterPlayerData.is_unlock);
		upGradeTabObj.transform.Find ("Lock_Image").gameObject.SetActive (!targetMonsterPlayerData.is_unlock);
        if (!targetMonsterPlayerData.is_unlock)
        {
			if (targetTabObj == foodTabObj || targetTabObj == upGradeTabObj)
            {
                OnClickTab(attributeTabObj);
			}
        }
    }

    /// <summary>
    /// 檢查怪獸狀態
    /// </summary>
    private void CheckMonsterHungry(bool isAddAnimation = false)
    {
        // The remaining saturation picks the looping animation. With fullEatFoodTime at 43200,
        // 21600 to 43200 plays idle, 12960 to 21600 plays sad (21600 itself matches idle first),
        // and below 12960 plays hungry; above 43200 the current animation is left alone. With
        // isAddAnimation the choice is queued behind the current animation, which the feeding
        // handlers use to follow a one-shot happy.
        long timeLeft = GameAPI.Instance.GetPlayer_Beast_List().beast_data[targetMonsterObj.name].saturation_end_timestamp - Utility.GetTimestamp(DateTime.Now);
		if (timeLeft >= (int)(fullEatFoodTime * 0.5f) && timeLeft <= fullEatFoodTime)
        {
            if (isAddAnimation)
            {
                monsterSpine.AnimationState.AddAnimation(0, "idle", true, 0f);
            }
            else
            {
                monsterSpine.AnimationState.SetAnimation(0, "idle", true);
            }
        }
		else if (timeLeft >= (int)(fullEatFoodTime * 0.3f) && timeLeft <= (int)(fullEatFoodTime * 0.5f))
        {
            if (isAddAnimation)
            {
                monsterSpine.AnimationState.AddAnimation(0, "sad", true, 0f);
            }
            else
            {
                monsterSpine.AnimationState.SetAnimation(0, "sad", true);
            }

        }
		else if (timeLeft < (int)(fullEatFoodTime * 0.3f))
        {
            if (isAddAnimation)
            {
                monsterSpine.AnimationState.AddAnimation(0, "hungry", true, 0f);
            }
            else
            {
                monsterSpine.AnimationState.SetAnimation(0, "hungry", true);
            }
        }
    }

    #endregion

    #region 2. 右邊的頁面資訊
    /// <summary>
    /// 改變右上角顯示的分頁    
    /// </summary>
    /// <param name="_targetTab"></param>
    /// <param name="choiceFirstTab"></param>
    private void ChangeBoard(GameObject _targetTab, bool choiceFirstTab = false)
    {
        #region 先判斷怪獸是否解鎖，沒解鎖的話特別的頁面不讓轉換
        // The food and upgrade boards refuse locked beasts with a toast and leave the current tab
        // as it is.
        if (_targetTab == foodTabObj || _targetTab == upGradeTabObj)
        {
            if (!targetMonsterPlayerData.is_unlock)
            {
				PanelManager.Instance.ShowToastMessage(Localization.GetString("038000081"), 1f);
                return;
            }
        }
        #endregion

        // choiceFirstTab forces the attribute tab without turning off the previous tab's look, and
        // relies on OnOut having reset all tabs. Otherwise a click on the open tab does nothing,
        // and a click on a different tab first sets the old tab back to its off image and color.
        if (choiceFirstTab)
        {
            targetTabObj = attributeTabObj;
        }
        else
        {
            if (targetTabObj == _targetTab)
            {
                return;
            }

            ChaneTabImage(targetTabObj, false);
            ChangeTabTextColor(targetTabObj, false);

            targetTabObj = _targetTab;
        }

        ActionByTab(targetTabObj);
        ChaneTabImage(targetTabObj, true);
        ChangeTabTextColor(targetTabObj, true);

        // The more arrow belongs to the attribute board only. Leaving that board kills the bob
        // tween that ActionByTab starts on moreArrowImageTransform.
        moreObj.SetActive(targetTabObj == attributeTabObj);
        if (targetTabObj != attributeTabObj)
        {
            DOTween.Kill(moreArrowImageTransform);
        }

        ////決定要開啟的board        
        attributeBoardObj.SetActive(targetTabObj == attributeTabObj);
        foodBoardObj.SetActive(targetTabObj == foodTabObj);
        upGradeBoardObj.SetActive(targetTabObj == upGradeTabObj);
        allAttributeBoardObj.SetActive(targetTabObj == allAttributeTabObj);
    }

    private void ActionByTab(GameObject _targetTab)
    {
        if (_targetTab == attributeTabObj)
        {
            // The arrow is reset to local zero before an endless 15-unit yoyo down and back every
            // 0.5 s starts. Repeated visits therefore begin from the same spot instead of wherever
            // the killed tween left it.
            moreArrowImageTransform.localPosition = new Vector3(0, 0, 0);
            moreArrowImageTransform.DOLocalMoveY(moreArrowImageTransform.localPosition.y - 15f, 0.5f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
        }
    }

    private void ChangeTabTextColor(GameObject tab, bool selected)
    {
        Color color = selected ? SELECTED_TEXT_COLOR : UNSELECTED_TEXT_COLOR;
        Utility.GetComponent<Text>(tab, "Text").color = color;
    }

    private void ChaneTabImage(GameObject tab, bool use_light_image)
    {
        string spriteName = use_light_image ? CONST.TAB_H_ON_SPRITE_NAME : CONST.TAB_H_OFF_SPRITE_NAME;
        Utility.GetComponent<Image>(tab, "Image").sprite = SpriteManager.Instance.LoadSprite(spriteName);
    }

    #endregion

    #region 3. no function
    /// <summary>
    /// 取得現在要操作的monster   
    /// </summary>
    /// <param name="choiceFirstMonster">預設第一隻</param>
    private void GetTargetMonster(GameObject _targetMonsterObj, bool choiceFirstMonster = false)
    {
        // choiceFirstMonster takes slot 0, so at least one beast must be in the list. Otherwise,
        // selecting the current beast again returns without changes, and selecting a new one hides
        // the old selection frame before the new frame is shown.
        if (choiceFirstMonster)
        {
            targetMonsterObj = m_MonsterObjList[0];
        }
        else
        {
            //如果是同一個的話直接return
            if (targetMonsterObj == _targetMonsterObj)
            {
                return;
            }

            //把先前的setenable(false)
            targetMonsterObj.transform.Find("Select_Image").gameObject.SetActive(false);

            //尋找現在這個monster
            targetMonsterObj = _targetMonsterObj;
        }

        targetMonsterObj.transform.Find("Select_Image").gameObject.SetActive(true);
    }
    #endregion

    #region 2. 右邊的頁面資訊

    #region A. 數據
    /// <summary>
    /// 更新右邊的面板信息(根據當前選擇的monster)
    /// </summary>
    private void RefreshRightBoard()
    {
        // Refreshes all four boards, not only the visible one, so switching tabs later needs no
        // reload.
        RefreshAttributeBoard();
        RefreshFoodBoard();
        RefreshUpGradeBoard();
        RefreshAllAttributeBoard();
    }

    private void RefreshAttributeBoard()
    {
        RefreshStoryText();
        RefreshAttributeArray();
        RefreshFateMonsterArray();
    }

    private void RefreshStoryText()
    {
        // story holds a localization key.
        storyText.text = Localization.GetString(targetMonsterMasterData.story);
    }

    private void RefreshAttributeArray()
    {
        // Each addition_ability row holds a type at index 0 and a base value at index 1, and
        // GetAttributeValue works out the value from that base plus the beast's level and quality
        // level. The row count must not exceed attributeArray's length, and slots past the row
        // count keep whatever they showed before.
        int type;
        float value = 0;

        //Type & 數據圖片
        for (int i = 0; i < targetMonsterMasterData.addition_ability.Length; i++)
        {
            type = Utility.LoadInt(targetMonsterMasterData.addition_ability[i][0]);
            value = GameManager.Instance.GetAttributeValue(targetMonsterMasterData.addition_ability[i][1], targetMonsterPlayerData.lv, targetMonsterPlayerData.quality_lv);

            Utility.GetComponent<Image>(attributeArray[i], "Type_Image").sprite = SpriteManager.Instance.LoadSprite(CONST.FIGHTING_ICON_DEFAULT_NAME + type);
            Utility.GetComponent<Text>(attributeArray[i], "TypeTitle_Text").text = DataManager.Instance.GetValueTypeString(type);
            Utility.GetComponent<Text>(attributeArray[i], "Value_Text").text = "+" + DataManager.Instance.GetValueString(type, value);
        }
    }

    /// <summary>
    /// 刷新關係的面板
    /// </summary>
    private void RefreshFateMonsterArray()
    {
        //開啟特定的obj & 先把全部的disable掉
        int index = 0;
        // All slots are hidden first, then filled in order for each fate key whose creature is
        // valid. index advances only for valid keys, so the shown slots are packed from the start:
        // with fate keys A, B and C and B invalid, slot 0 gets A and slot 1 gets C. The frame
        // always uses quality row "1".
        foreach (GameObject item in fateMonsterArray)
        {
            item.SetActive(false);
        }

        foreach (var key in targetMonsterMasterData.fate.Keys)
        {
            if (!m_creature_data[key].is_valid)
            { continue; }

            fateMonsterArray[index].SetActive(true);
            Utility.GetComponent<Image>(fateMonsterArray[index], "Frame_Image").sprite = SpriteManager.Instance.LoadSprite(CONST.CHARACTER_FRAME_BASE_SPRITE_NAME + quality_disp_data["1"].equip_frame);
            AssetBundleManager.Instance.LoadMythMonsterHead(key, true, Utility.GetComponent<RawImage>(fateMonsterArray[index], "RawImage"));
            Utility.GetComponent<Image>(fateMonsterArray[index], "Rarity_Image").sprite = SpriteManager.Instance.GetRarityImage(m_creature_data[key].rarity);
            Utility.GetComponent<Text>(fateMonsterArray[index], "Name_Text").text = Localization.GetString(m_creature_data[key].name);

            //比較關係上鎖還是解鎖 & 對應到說明列
            SetMonsterFateState(index, key);
            index++;
        }
    }

    private void RefreshRedPoint()
    {
        // The food red point needs four things: the beast is unlocked, its level is under
        // creature_lv, at least one food item is owned, and less than half of fullEatFoodTime is
        // left (under 21600 with 43200). The upgrade red point needs the beast unlocked, quality
        // under creature_quality, and enough upgrade items and guild gold for the current quality,
        // the same tests the upgrade button makes.
        bool enable_food_redpoint = false;
        for (int i = 0; i < foodArray.Length; i++)
        {
            string item_id = foodArray[i].name;
            int item_amount = DataManager.Instance.GetPlayerItem(item_id);
            if (item_amount > 0)
            { enable_food_redpoint = true; break; }
        }
        bool monster_unlocked = GameAPI.Instance.GetPlayer_Beast_List().beast_data[targetMonsterObj.name].is_unlock;
        bool level_lv_lower_than_game_settings = GameAPI.Instance.GetPlayer_Beast_List().beast_data[targetMonsterObj.name].lv < game_settings_table_data.creature_lv;
        bool time_left_lower_than_half_time = GameAPI.Instance.GetPlayer_Beast_List().beast_data[targetMonsterObj.name].saturation_end_timestamp - Utility.GetTimestamp(DateTime.Now) < (int)(fullEatFoodTime * 0.5f);
        foodRedPoint_obj.SetActive(monster_unlocked && level_lv_lower_than_game_settings && enable_food_redpoint && time_left_lower_than_half_time);


        bool level_lv_lower_than_quality_settings = GameAPI.Instance.GetPlayer_Beast_List().beast_data[targetMonsterObj.name].quality_lv < game_settings_table_data.creature_quality;
        bool enough_item_amount = DataManager.Instance.GetPlayerItem(UPGRADE_ITEM_ID) >=
            GameManager.Instance.GetUpgradeItemCost(targetMonsterPlayerData.quality_lv);
        bool enough_gold = GameAPI.Instance.GetPlayer_Me().user_data.guild_gold >=
            GameManager.Instance.GetGuildGoldCost(targetMonsterPlayerData.quality_lv);
        upGradeRedPoint_obj.SetActive(monster_unlocked && level_lv_lower_than_quality_settings && enough_item_amount && enough_gold);
    }

    private void SetMonsterFateState(int index, string key)
    {
        // When the player data has a non-empty Fate entry, the slot shows that entry's bonus text,
        // taking the key at the same index as the slot, so the Fate dictionary and the valid fate
        // keys must enumerate in matching order. The slot is full color with a colored label if
        // the linked beast is unlocked, and gray otherwise. Without Fate data, the slot is gray
        // and shows the table's fate_addition_ability, with the type at index 0 and the value at
        // index 1.
        string cur_monster_key = targetMonsterObj.name;

        //確認是否有養成的有養到這個精怪，有的話顯示名稱跟數值 沒有的話顯示問號(及需求的加成數值)
        if (GameAPI.Instance.GetPlayer_Beast_List().beast_data[cur_monster_key].addition_ability_info.Count > 0 &&
           GameAPI.Instance.GetPlayer_Beast_List().beast_data[cur_monster_key].addition_ability_info.ContainsKey("Fate") &&
           GameAPI.Instance.GetPlayer_Beast_List().beast_data[cur_monster_key].addition_ability_info["Fate"].Count > 0)
        {
            //解鎖關係的氣泡顯示的是該隻怪獸的關係加成屬性
            int type = int.Parse(GameAPI.Instance.GetPlayer_Beast_List().beast_data[cur_monster_key].addition_ability_info["Fate"].Keys.ElementAt(index));
            // type.ToString() turns the parsed key back into the string form that the inner Fate
            // dictionary is keyed by.
            string value = DataManager.Instance.GetValueString(type, GameAPI.Instance.GetPlayer_Beast_List().beast_data[cur_monster_key].addition_ability_info["Fate"][type.ToString()]);
            Utility.GetComponent<Text>(fateMonsterArray[index], "Attribute/Name_Text").text = DataManager.Instance.GetValueTypeString(type) + "+" + value;

            if (GameAPI.Instance.GetPlayer_Beast_List().beast_data[key].is_unlock) //該隻妖怪是否有解鎖 on
            {
                Utility.SetColor(fateMonsterArray[index].transform, Color.white);
                Utility.GetComponent<Text>(fateMonsterArray[index], "Attribute/Name_Text").color = Utility.HexToColor("fff100");
                Utility.GetComponent<BetterOutline>(fateMonsterArray[index], "Attribute/Name_Text").effectColor = Utility.HexToColor("614508");
            }
            else ///off
            {
                Utility.SetColor(fateMonsterArray[index].transform, Color.gray);
                Utility.GetComponent<BetterOutline>(fateMonsterArray[index], "Attribute/Name_Text").effectColor = Color.black;
            }
        }
        else //未養成到該精怪，按文字說明表
        {
            Utility.SetColor(fateMonsterArray[index].transform, Color.gray);
            int type = (int)m_creature_data[targetMonsterObj.name].fate[key].fate_addition_ability[0];
            string value = DataManager.Instance.GetValueString(type, m_creature_data[targetMonsterObj.name].fate[key].fate_addition_ability[1]);
            Utility.GetComponent<Text>(fateMonsterArray[index], "Attribute/Name_Text").text = DataManager.Instance.GetValueTypeString(type) + "+" + value;
        }
    }

    #endregion

    #region B. 養成
    /// <summary>
    /// 刷新吃食物的board
    /// </summary>
    private void RefreshFoodBoard()
    {
        // Each food object's name is its item id. Its Item_OneSlot gets the owned count, Exp_Text
        // gets the table exp, and Full_Text gets the saturation the item adds, which CheckTimeLeft
        // formats from common_value; the color tag it opens is closed here.
        for (int i = 0; i < foodArray.Length; i++)
        {
            string itemID = foodArray[i].name;
            foodArray[i].GetComponentInChildren<Item_OneSlot>(true).SetInfo(
                itemID,
                DataManager.Instance.GetPlayerItem(itemID),
                ItemOneSlotType.Item).DisableSetAlphaInAwake();
            Utility.GetComponent<Text>(foodArray[i], "Exp_Text").text = string.Format("+{0}EXP", item_data[itemID].exp);

            //計算剩餘飽足感
            TimeLeftInfo timeLeft = GameManager.Instance.CheckTimeLeft(item_data[itemID].common_value, false);
            Utility.GetComponent<Text>(foodArray[i], "Full_Text").text = timeLeft.displayStringColorStr + "+" + timeLeft.displayString + Localization.GetString("038000078") + "</color>"; //interval                        
        }
    }
    #endregion

    #region C. 升階
    /// <summary>
    /// 刷新升階的board
    /// </summary>
    private void RefreshUpGradeBoard()
    {
        // Shows the current and the next quality side by side with their costs. Every part reads
        // quality_lv, which is why the upgrade callback calls it again.
        RefreshBefore();
        RefreshAfter();
        RefreshAttribute2Array();
        RefreshUpGradeCostItem();
        RefreshUpGradeCostGuidGold();
    }

    private void RefreshUpGradeCostGuidGold()
    {
        upgradeGuildGoldCostText.text = GameManager.Instance.GetGuildGoldCost(targetMonsterPlayerData.quality_lv).ToString();
    }

    private void RefreshUpGradeCostItem()
    {
        upgradeCostItemScript.SetInfo(UPGRADE_ITEM_ID, DataManager.Instance.GetPlayerItem(UPGRADE_ITEM_ID), GameManager.Instance.GetUpgradeItemCost(targetMonsterPlayerData.quality_lv)).DisableSetAlphaInAwake();
    }

    private void RefreshAttribute2Array()
    {
        // Computes each bonus at the current quality and at one quality higher, then shows the
        // current value and the gain. Example: 120 now and 150 at the next quality show 120 and
        // +30, each formatted for its type.
        int type;
        float value1 = 0;
        float value2 = 0;
        for (int i = 0; i < targetMonsterMasterData.addition_ability.Length; i++)
        {
            type = Utility.LoadInt(targetMonsterMasterData.addition_ability[i][0]);
            value1 = GameManager.Instance.GetAttributeValue(targetMonsterMasterData.addition_ability[i][1], targetMonsterPlayerData.lv, targetMonsterPlayerData.quality_lv);
            value2 = GameManager.Instance.GetAttributeValue(targetMonsterMasterData.addition_ability[i][1], targetMonsterPlayerData.lv, targetMonsterPlayerData.quality_lv + 1);

            Utility.GetComponent<Image>(attribute2Array[i], "Type_Image").sprite = SpriteManager.Instance.LoadSprite(CONST.FIGHTING_ICON_DEFAULT_NAME + type);
            Utility.GetComponent<Text>(attribute2Array[i], "TypeTitle_Text").text = DataManager.Instance.GetValueTypeString(type);
            Utility.GetComponent<Text>(attribute2Array[i], "OldValue_Text").text = DataManager.Instance.GetValueString(type, value1);
            Utility.GetComponent<Text>(attribute2Array[i], "PlusValue_Text").text = "+" + DataManager.Instance.GetValueString(type, value2 - value1);
        }
    }



    private void RefreshAfter()
    {
        // Uses the quality_disp_data row for quality_lv + 1, so that row must exist. The head
        // loader's flag is true while the next quality is still below ADULT_LV: at quality 11 it
        // is false here, while RefreshBefore passes true. A tag that fails Utility.StringCheck is
        // shown as empty.
        bool show_question = (targetMonsterPlayerData.quality_lv + 1 < ADULT_LV);

        string tag = quality_disp_data[(targetMonsterPlayerData.quality_lv + 1).ToString()].quality_tag;
        tag = !Utility.StringCheck(tag) ? string.Empty : tag;

        Utility.GetComponent<Image>(afterObj, "Frame_Image").sprite = SpriteManager.Instance.LoadSprite(CONST.CHARACTER_FRAME_BASE_SPRITE_NAME + quality_disp_data[(targetMonsterPlayerData.quality_lv + 1).ToString()].equip_frame);
        AssetBundleManager.Instance.LoadMythMonsterHead(targetMonsterObj.name, show_question, Utility.GetComponent<RawImage>(afterObj, "RawImage"));
        Utility.GetComponent<Text>(afterObj, "Quality_Text").text = tag;
    }

    private void RefreshBefore()
    {
        // Same layout for the current quality row; the head loader's flag is true while quality_lv
        // is below ADULT_LV.
        bool show_question = (targetMonsterPlayerData.quality_lv < ADULT_LV);
        string tag = quality_disp_data[targetMonsterPlayerData.quality_lv.ToString()].quality_tag;
        tag = !Utility.StringCheck(tag) ? string.Empty : tag;

        Utility.GetComponent<Image>(beforeObj, "Frame_Image").sprite = SpriteManager.Instance.LoadSprite(CONST.CHARACTER_FRAME_BASE_SPRITE_NAME + quality_disp_data[targetMonsterPlayerData.quality_lv.ToString()].equip_frame);
        AssetBundleManager.Instance.LoadMythMonsterHead(targetMonsterObj.name, show_question, Utility.GetComponent<RawImage>(beforeObj, "RawImage"));
        Utility.GetComponent<Text>(beforeObj, "Quality_Text").text = tag;
    }
    #endregion

    #region D. 全服信息
    /// <summary>
    /// 刷新所有屬性的board
    /// </summary>
    private void RefreshAllAttributeBoard()
    {
        // Rows from the previous call go back to the pool first, because this runs again after
        // upgrades and level-ups and would otherwise stack duplicate rows.
        PoolManager.Instance.DespawnList(ATTRIBUTE_OBJ_TAG, m_AttributeList);

        #region 計算出所有屬性的顯示數值
        //Key - type attribute ; Value - 加成數值
        Dictionary<int, float> attributeDictionary = new Dictionary<int, float>();

        // Sums every bonus of every unlocked beast across all categories of addition_ability_info,
        // keyed by the integer attribute type. Example: one beast with Fate {"3": 10} and another
        // with a second category {"3": 5} give a single row for type 3 showing 15. Locked beasts
        // add nothing.
        foreach (var key_01 in GameAPI.Instance.GetPlayer_Beast_List().beast_data.Keys)
        {
            APIClass.Player_Beast_List.Beast_Data beast_data = GameAPI.Instance.GetPlayer_Beast_List().beast_data[key_01];

            if (beast_data.is_unlock)
            {
                foreach (var key_02 in beast_data.addition_ability_info.Keys)//這樣寫是為了搜尋"fate"
                {
                    Dictionary<string, float> info = beast_data.addition_ability_info[key_02];
                    foreach (var key_03 in info.Keys)//這樣寫是為了搜尋gem、passive....等等的字串來當作"key"(0、1、2.....來當key的值)
                    {
                        int _key = Utility.LoadInt(key_03);
                        if (attributeDictionary.ContainsKey(_key))
                        {
                            attributeDictionary[_key] += info[key_03];
                        }
                        else
                        {
                            attributeDictionary.Add(_key, info[key_03]);
                        }
                    }
                }
            }
        }
        #endregion

        #region 產生及分配數值
        // One pooled row is spawned per summed type, in the dictionary's enumeration order.
        foreach (var key in attributeDictionary.Keys)
        {
            GameObject obj = PoolManager.Instance.SpawnInList(ATTRIBUTE_OBJ_TAG, attributeObj, m_AttributeList);
            Utility.GetComponent<Image>(obj, "Type_Image").sprite = SpriteManager.Instance.LoadSprite(CONST.FIGHTING_ICON_DEFAULT_NAME + key);
            Utility.GetComponent<Text>(obj, "TypeTitle_Text").text = DataManager.Instance.GetValueTypeString(key);
            Utility.GetComponent<Text>(obj, "Value_Text").text = DataManager.Instance.GetValueString(key, attributeDictionary[key]);
            obj.SetActive(true);
        }
        #endregion
    }
    #endregion

    #endregion

    #region 刷新左下角的資訊
    private void RefreshMiddleTitle()
    {
        RefreshRarityImage();
        RefreshNameRawImage();
        RefreshNameFrameImage();
    }

    private void RefreshRarityImage()
    {
        rarityImage.sprite = SpriteManager.Instance.GetTalentImage(targetMonsterMasterData.rarity);
    }

    private void RefreshNameRawImage()
    {
        // The name art is made visible only in the load callback. OnOut sets its alpha to 0, so
        // the old art is not shown while the new one loads.
        AssetBundleManager.Instance.LoadUI(targetMonsterMasterData.name_pic, nameRawImage, () =>
        {
            Utility.SetAlpha(nameRawImage.transform, 1);
        });
    }

    private void RefreshNameFrameImage()
    {
        nameFrameImage.sprite = SpriteManager.Instance.LoadSprite(targetMonsterMasterData.name_pic_bg);
    }

    private void RefreshMiddleMonster()
    {
        RefreshSpine();
        RefreshUnGotYet();
    }

    private void RefreshSpine()
    {
        // Quality below ADULT_LV loads the key plus "_ch", and anything else loads "_ad". After
        // the load the skeleton is re-initialized, shown and given its hunger animation, which
        // also brings it back after the upgrade flow has hidden it.
        bool is_child = targetMonsterPlayerData.quality_lv < ADULT_LV;
        string spine_path = is_child ? targetMonsterObj.name + "_ch" : targetMonsterObj.name + "_ad";
        AssetBundleManager.Instance.LoadMythMonsterSpine(spine_path, monsterSpine, () =>
        {
            monsterSpine.Initialize(true);
            monsterSpine.gameObject.SetActive(true);
            CheckMonsterHungry();
        });
    }

    private void RefreshUnGotYet()
    {
        notGotYetObj.SetActive(!targetMonsterPlayerData.is_unlock);
    }

    private void RefreshMiddleBottom()
    {
        // Locked beasts hide level, name and exp and push bottom_obj 1000 units down, while
        // unlocked beasts put it back at y 0. UnLockAnimation relies on these same two positions
        // when it hides the bar and slides it back in.
        monsterLvText.gameObject.SetActive(targetMonsterPlayerData.is_unlock);
        monsterNameText.gameObject.SetActive(targetMonsterPlayerData.is_unlock);
        expNodeObj.SetActive(targetMonsterPlayerData.is_unlock);

        if (targetMonsterPlayerData.is_unlock)
        {
            bottom_obj.GetComponent<RectTransform>().anchoredPosition = new Vector3(910f, 0, 0);
            RefreshLv();
            RefreshName();
            RefreshExp();
        }
        else
        {
            bottom_obj.GetComponent<RectTransform>().anchoredPosition = new Vector3(910f, -1000f, 0);
        }
    }

    private void RefreshMonsterSpineMaterial()
    {
        if (!targetMonsterPlayerData.is_unlock)
        {
            monsterSpine.material = gray_material;
        }
        else
        {
            monsterSpine.material = default_material;
        }
    }

    private void RefreshLv()
    {
        // The level color comes from the quality row, so the level text changes color with
        // quality, not with level.
        string colorValue = quality_disp_data[targetMonsterPlayerData.quality_lv.ToString()].color;
        monsterLvText.text = "<color=#" + colorValue + ">Lv." + targetMonsterPlayerData.lv.ToString() + "</color>";
    }

    private void RefreshName()
    {
        string tag = quality_disp_data[targetMonsterPlayerData.quality_lv.ToString()].quality_tag;
        string colorValue = quality_disp_data[targetMonsterPlayerData.quality_lv.ToString()].color;
        tag = !Utility.StringCheck(tag) ? string.Empty : tag;

        monsterNameText.text = "<color=#" + colorValue + ">" + Localization.GetString(targetMonsterMasterData.name) + tag + "</color>";

    }

    private void RefreshExp()
    {
        // Shows exp against the cost of leaving the current level, and the bar fill is their
        // ratio: 30 of 200 fills 0.15.
        monsterExpText.text = targetMonsterPlayerData.exp + " / " + GameManager.Instance.GetLvUpExpCost(targetMonsterPlayerData.lv).ToString();
        monsterExpBarImage.fillAmount = (float)targetMonsterPlayerData.exp / (float)GameManager.Instance.GetLvUpExpCost(targetMonsterPlayerData.lv);
    }
    #endregion

    private void CheckMoreObjDisplayStatus()
    {
        // In a Unity ScrollRect a vertical normalized position of 1 is the top. The more button
        // therefore shows while the attribute board is open and scrolled within its top 15
        // percent, and hides otherwise. The activeSelf checks skip SetActive calls when nothing
        // changes.
        if (attributeBoardObj.activeSelf)
        {
            if (attributeScrollRect.verticalNormalizedPosition >= 0.85f)
            {
                if (!moreObj.activeSelf)
                {
                    moreObj.SetActive(true);
                }
            }
            else
            {
                if (moreObj.activeSelf)
                {
                    moreObj.SetActive(false);
                }
            }
        }
        else
        {
            if (moreObj.activeSelf)
            {
                moreObj.SetActive(false);
            }
        }
    }

   private void CheckMeatTimeLeft()
    {       
        // Updates the countdown text every frame for unlocked beasts. CheckTimeLeft receives the
        // end timestamp with true here, while RefreshFoodBoard passes it an item's common_value
        // with false.
        if (startCheckTimeLeft)
        {
            if (targetMonsterPlayerData.is_unlock)
            {
                if (!feedObj.activeSelf)
                {
                    feedObj.SetActive(true);
                }
                TimeLeftInfo timeLeft = GameManager.Instance.CheckTimeLeft(targetMonsterPlayerData.saturation_end_timestamp, true);
                nextTimeEatValueText.text = timeLeft.displayString;

            }
            else
            {
                if (feedObj.activeSelf)
                {
                    feedObj.SetActive(false);
                }
            }
        }
    }

    private void CheckUnlock()
    {
        // Clicking a locked beast shows the not-yet label at full alpha so UnLockAnimation can
        // fade it out. If the beast can be unlocked, the request is sent at once. On success the
        // beast is marked unlocked locally and the bottom bar refreshed. The unlock item is
        // deducted, the slot redrawn and the tab locks updated only when the animation reaches its
        // callback.
        if (!targetMonsterPlayerData.is_unlock)
        {
            notGotYetObj.SetActive(true);
            SetNotGetYetAlpha(1f);
            if (targetMonsterPlayerData.can_unlock)
            {
                GameAPI.Instance.Player_Beast_Unlock(targetMonsterObj.name, (isSuccess, errorCode, userData) =>
                {
                    if (isSuccess)
                    {
                        targetMonsterPlayerData.is_unlock = true;
                        RefreshMiddleBottom();

                        UnityEngine.Events.UnityAction callBack = () =>
                            {
                                DataManager.Instance.DeductPlayerItem(targetMonsterMasterData.unlock_item, 1);
                                targetMonsterObj.GetComponent<MythMonster_OneSlot>().RefreshUI();
                                CheckTabLockStatus();
                                RefreshUnGotYet();
                            };

                        UnLockAnimation(callBack);
                    }
                });
            }
        }
    }

    private void UnLockAnimation(UnityEngine.Events.UnityAction _callBack)
    {
        float alpha = 0f;
        float alpha2 = 1f;
        // Builds a DOTween sequence. At the start, the burst particle moves under the selected
        // slot, the bottom bar drops out of view, and the slot and the Spine figure turn gray. At
        // 0.5 s the burst plays and the slot loses its gray. After a 1 s interval, the white mask
        // fades in while the not-yet label fades out, together over 0.5 s. Then the mask clears, a
        // rarity particle and the happy animation play, the labels return and the callback runs.
        // Finally the bar slides up to y 0 over 1 s.
        Sequence seq = DOTween.Sequence();
        seq.PrependCallback(() =>
            {
                unLockOpen_particle.transform.SetParent(targetMonsterObj.transform);
                unLockOpen_particle.transform.localPosition = Vector3.zero;

                bottom_obj.GetComponent<RectTransform>().anchoredPosition = new Vector3(910f, -1000f, 0);
                Utility.GetComponent<RawImage>(targetMonsterObj, "RawImage").material = gray_material;
                monsterSpine.material = gray_material;
            })
            .InsertCallback(0.5f, () =>
            {
                unLockOpen_particle.Play();
                Utility.SetColor(targetMonsterObj.transform, Color.white);
                Utility.GetComponent<RawImage>(targetMonsterObj, "RawImage").material = null;
            })
            .AppendInterval(1f)
            .Append(
                DOTween.To(() => alpha, x => alpha = x, 1f, 0.5f).OnUpdate(() =>
                {
                    Utility.SetAlpha(maskWhite_image.transform, alpha);
                })
            )
            .Join(
                DOTween.To(() => alpha2, x => alpha2 = x, 0f, 0.5f).OnUpdate(() =>
                {
                    SetNotGetYetAlpha(alpha2);
                })
            )
            .InsertCallback(1.5f, () =>
                {
                    monsterSpine.material = default_material;
                    Utility.GetGameObject(targetMonsterObj, "NotHave").SetActive(false);
                })
            .AppendInterval(0.3f)
            .AppendCallback(() =>
                {
                    Utility.SetAlpha(maskWhite_image.transform, 0f);
                    monsterSpine.material = default_material;

                    if (targetMonsterMasterData.rarity == ADULT_LV)
                    {
                        unLockNormal_particle.Play();
                    }
                    else if (targetMonsterMasterData.rarity == 13)
                    {
                        eat_particle.Play();
                    }
                    else if (targetMonsterMasterData.rarity == 14)
                    {
                        unLockRainbow_particle.Play();
                    }

                    // happy plays once and idle is queued to loop after it.
                    monsterSpine.AnimationState.SetAnimation(0, "happy", false);
                    monsterSpine.AnimationState.AddAnimation(0, "idle", true, 0f);
                    monsterLvText.gameObject.SetActive(true);
                    monsterNameText.gameObject.SetActive(true);
                    expNodeObj.SetActive(true);

                    if (_callBack != null)
                    {
                        _callBack();
                    }
                })
            .AppendInterval(0.5f).Append(bottom_obj.GetComponent<RectTransform>().DOAnchorPosY(0, 1f));
    }

    private void SetNotGetYetAlpha(float alpha)
    {
        // The gradient's top and bottom colors and the outline color each carry their own alpha,
        // so all three are set to the same value as the label for the fade.
        Utility.SetAlpha(notGotYetObj.transform, alpha);
        Color topColor = Utility.GetComponent<TextGradient>(notGotYetObj, "Text").topColor;
        Color bottomColor = Utility.GetComponent<TextGradient>(notGotYetObj, "Text").bottomColor;
        Color effectColor = Utility.GetComponent<BetterOutline>(notGotYetObj, "Text").effectColor;

        topColor.a = alpha;
        bottomColor.a = alpha;
        effectColor.a = alpha;

        Utility.GetComponent<TextGradient>(notGotYetObj, "Text").topColor = topColor;
        Utility.GetComponent<TextGradient>(notGotYetObj, "Text").bottomColor = bottomColor;
        Utility.GetComponent<BetterOutline>(notGotYetObj, "Text").effectColor = effectColor;
    }

    private void CheckLongPressEatFood()
    {
        // Once a press passes 1 second, press_time is not reset, so one food item is eaten locally
        // on every following frame until release, until the items run out, or until the level cap
        // is reached. Each item is applied to the cached beast right away. The server receives the
        // whole batch count in one Player_Beast_Lv_Up call when the press ends, either here or in
        // OnPressEatFood.
        if (isEatFoodPress)
        {
            press_time += Time.deltaTime;
            if (press_time > 1f)
            {
                var useFood_particle_main = useFood_particle.main;
                var eat_particle_main = eat_particle.main;

                string item_id = longPressTargetFoodObj.name;
                int cur_own_amount = DataManager.Instance.GetPlayerItem(item_id);
                // Reaching creature_lv ends the press and submits what was eaten so far. On
                // failure the eaten items are returned, and level, exp and saturation are restored
                // from the press-start snapshot.
                if (targetMonsterPlayerData.lv >= game_settings_table_data.creature_lv)
                {
                    isEatFoodPress = false;
                    Dictionary<string, int> dict = new Dictionary<string, int>();
                    dict.Add(item_id, longPressFoodAmount);
                    GameAPI.Instance.Player_Beast_Lv_Up(targetMonsterObj.name, dict, (isSuccess, errorCode, userData) =>
                    {
                        if (isSuccess)
                        {
                            // The power change is shown only when the server accepted a batch that
                            // raised the level above the snapshot.
                            if (targetMonsterPlayerData.lv > backup_lv)
                            {
                                SetAndShowPowerUp();
                                DataManager.Instance.ShouldRecheckCharacterPower = true;
                            }
                        }
                        else
                        {
                            DataManager.Instance.AddPlayerItem(item_id, longPressFoodAmount);
                            longPressTargetFoodObj.GetComponentInChildren<Item_OneSlot>().UpdateCountText(longPressFoodAmount);

                            targetMonsterPlayerData.lv = backup_lv;
                            targetMonsterPlayerData.exp = backup_exp;
                            targetMonsterPlayerData.saturation_end_timestamp = backup_saturation_end_timestamp;
                            targetMonsterObj.GetComponent<MythMonster_OneSlot>().RefreshUI();
                            RefreshLv();
                            RefreshExp();
                        }
                        useFood_particle_main.loop = false;
                        eat_particle_main.loop = false;

                        useFood_particle.Stop();
                        eat_particle.Stop();
                        press_time = 0;
                        longPressFoodAmount = 0;
                    });
                    return;
                }

                if (cur_own_amount > 0)
                {
                    useFood_particle_main.loop = true;
                    eat_particle_main.loop = true;
                    // The particle is kept at the food's offset because it is parented under the
                    // pressed food.
                    useFood_particle.transform.localPosition = new Vector3(209f, 0f, 0f);
                    useFood_particle.Play();
                    eat_particle.Play();

                    longPressFoodAmount += 1;
                    DataManager.Instance.DeductPlayerItem(item_id, 1);
                    longPressTargetFoodObj.GetComponentInChildren<Item_OneSlot>().UpdateCountText(-1);

                    // This saturation rule is shared with OnClickEatFood: cap at now plus
                    // fullEatFoodTime, start from now when the end is 0, and otherwise extend the
                    // end. Example with now 1000 and value 3600: an end of 5000 gives 8600, an end
                    // of 0 gives 4600, and an end of 42000 gives 44200, because 45600 reaches the
                    // cap.
                    if (targetMonsterPlayerData.saturation_end_timestamp + item_data[item_id].common_value >= (Utility.GetTimestamp(DateTime.Now) + fullEatFoodTime))
                    {
                        targetMonsterPlayerData.saturation_end_timestamp = (int)Utility.GetTimestamp(DateTime.Now) + fullEatFoodTime;
                    }
                    else if (targetMonsterPlayerData.saturation_end_timestamp == 0)
                    {
                        targetMonsterPlayerData.saturation_end_timestamp = (int)Utility.GetTimestamp(DateTime.Now) + item_data[item_id].common_value;
                    }
                    else
                    {
                        targetMonsterPlayerData.saturation_end_timestamp = targetMonsterPlayerData.saturation_end_timestamp + item_data[item_id].common_value;
                    }
                    targetMonsterPlayerData.exp += item_data[item_id].exp;
                    PlayTextAnimation();

                    bool hasLevelUp = false;
                    // Leftover exp can cross several levels, and each pass pays the current
                    // level's cost. Example: level 3 with 130 exp and costs of 100 and then 200
                    // ends at level 4 with 30 exp.
                    while (targetMonsterPlayerData.exp >= GameManager.Instance.GetLvUpExpCost(targetMonsterPlayerData.lv))
                    {
                        targetMonsterPlayerData.exp -= (int)GameManager.Instance.GetLvUpExpCost(targetMonsterPlayerData.lv);
                        targetMonsterPlayerData.lv += 1;
                        if (!hasLevelUp)
                        {
                            hasLevelUp = true;
                        }
                    }
                    // A level-up refreshes the slot and every board because the attribute values
                    // depend on level. The power popup waits for the server's response.
                    if (hasLevelUp)
                    {
                        targetMonsterObj.GetComponent<MythMonster_OneSlot>().RefreshUI();
                        RefreshRightBoard();
                        RefreshLv();
                        levelUp_particle.Play();
                        PlayLevelTextAnimation();
                    }

                    RefreshExp();
                    RefreshRedPoint();
                }
                else
                {
                    // With no items left, the press ends and the batch eaten so far is sent, with
                    // the same rollback on failure.
                    isEatFoodPress = false;
                    Dictionary<string, int> dict = new Dictionary<string, int>();
                    dict.Add(item_id, longPressFoodAmount);
                    GameAPI.Instance.Player_Beast_Lv_Up(targetMonsterObj.name, dict, (isSuccess, errorCode, userData) =>
                    {
                        if (isSuccess)
                        {
                            if (targetMonsterPlayerData.lv > backup_lv)
                            {
                                SetAndShowPowerUp();
                                DataManager.Instance.ShouldRecheckCharacterPower = true;
                            }
                        }
                        else
                        {
                            DataManager.Instance.AddPlayerItem(item_id, longPressFoodAmount);
                            longPressTargetFoodObj.GetComponentInChildren<Item_OneSlot>().UpdateCountText(longPressFoodAmount);

                            targetMonsterPlayerData.lv = backup_lv;
                            targetMonsterPlayerData.exp = backup_exp;
                            targetMonsterPlayerData.saturation_end_timestamp = backup_saturation_end_timestamp;
                            targetMonsterObj.GetComponent<MythMonster_OneSlot>().RefreshUI();
                            RefreshLv();
                            RefreshExp();
                        }
                        useFood_particle_main.loop = false;
                        eat_particle_main.loop = false;

                        useFood_particle.Stop();
                        eat_particle.Stop();
                        press_time = 0;
                        longPressFoodAmount = 0;
                    });
                }
            }
        }
    }

    private void PlayTextAnimation()
    {
        // Pulses the countdown text up to 1.3 scale and back, taking 0.25 s each way.
        Sequence seq = DOTween.Sequence();
        seq.Append(nextTimeEatValueText.transform.DOScale(new Vector3(1.3f, 1.3f, 1), 0.25f))
           .Append(nextTimeEatValueText.transform.DOScale(new Vector3(1, 1, 1), 0.25f));
    }

    private void PlayLevelTextAnimation()
    {
        Sequence seq = DOTween.Sequence();
        seq.PrependCallback(() =>
            {
                levelUp2_particle.Play();
            })
            .Append(monsterLvText.transform.DOScale(new Vector3(1.3f, 1.3f, 1), 0.25f))
           .Append(monsterLvText.transform.DOScale(new Vector3(1, 1, 1), 0.25f));
    }

    private void OnPressEatFood(GameObject clickedObj, bool isPressed)
    {
        longPressTargetFoodObj = clickedObj;

        var useFood_particle_main = useFood_particle.main;
        var eat_particle_main = eat_particle.main;

        // The particle is parented under the pressed food on both press and release.
        useFood_particle.transform.SetParent(clickedObj.transform);
        useFood_particle.transform.localPosition = new Vector3(209f, 0f, 0f);

        if (isPressed)
        {
            // A press at the level cap is refused with a toast. With the item owned, the press
            // starts the looping particles, clears the counters, snapshots level, exp and
            // saturation for rollback, and loops happy. Without the item, the item source popup
            // opens instead.
            if (targetMonsterPlayerData.lv >= game_settings_table_data.creature_lv)
            {
                PanelManager.Instance.ShowToastMessage(Localization.GetString("038000085"), 1f);
                return;
            }

            string item_id = clickedObj.name;
            int cur_own_amount = DataManager.Instance.GetPlayerItem(item_id);
            if (cur_own_amount > 0)
            {
                useFood_particle_main.loop = true;
                eat_particle_main.loop = true;
                useFood_particle.Play();
                eat_particle.Play();

                isEatFoodPress = true;
                press_time = 0;
                longPressFoodAmount = 0;
                backup_lv = targetMonsterPlayerData.lv;
                backup_exp = targetMonsterPlayerData.exp;
                backup_saturation_end_timestamp = targetMonsterPlayerData.saturation_end_timestamp;

                monsterSpine.AnimationState.SetAnimation(0, "happy", true);
            }
            else
            {
                PanelManager.Instance.SetPopPanelInfo(PopPanelType.ItemGetWay, new object[] { item_id });
                PanelManager.Instance.ShowPopPanel(PopPanelType.ItemGetWay);
            }
        }
        else
        {
            // On release, if items were eaten during this press, the batch is sent, happy plays
            // once, and the hunger animation is queued behind it. A press released before the 1
            // second threshold only clears its counters. If CheckLongPressEatFood has already sent
            // the batch, isEatFoodPress is false and nothing more happens.
            bool wasPressing = isEatFoodPress;
            isEatFoodPress = false;
            if (wasPressing && longPressFoodAmount > 0)
            {
                string item_id = longPressTargetFoodObj.name;
                Dictionary<string, int> dict = new Dictionary<string, int>();
                dict.Add(item_id, longPressFoodAmount);
                GameAPI.Instance.Player_Beast_Lv_Up(targetMonsterObj.name, dict, (isSuccess, errorCode, userData) =>
                {
                    if (isSuccess)
                    {
                        if (targetMonsterPlayerData.lv > backup_lv)
                        {
                            SetAndShowPowerUp();
                            DataManager.Instance.ShouldRecheckCharacterPower = true;
                        }
                    }
                    else
                    {
                        DataManager.Instance.AddPlayerItem(item_id, longPressFoodAmount);
                        longPressTargetFoodObj.GetComponentInChildren<Item_OneSlot>().UpdateCountText(longPressFoodAmount);
                        targetMonsterPlayerData.lv = backup_lv;
                        targetMonsterPlayerData.exp = backup_exp;
                        targetMonsterPlayerData.saturation_end_timestamp = backup_saturation_end_timestamp;
                        targetMonsterObj.GetComponent<MythMonster_OneSlot>().RefreshUI();
                        RefreshLv();
                        RefreshExp();
                    }
                    press_time = 0;
                    longPressFoodAmount = 0;
                    useFood_particle_main.loop = false;
                    eat_particle_main.loop = false;
                    useFood_particle.Stop();
                    eat_particle.Stop();
                });

                monsterSpine.AnimationState.SetAnimation(0, "happy", false);
                CheckMonsterHungry(true);
            }
            else if (wasPressing)
            {
                press_time = 0;
                longPressFoodAmount = 0;
            }
        }
    }

    private void OnClickEatFood(GameObject clickedObj)
    {
        AudioManager.Instance.PlayEffect(CONST.SE_Common);

        //檢測式神等級，判斷是否可以吃魚        
        if (targetMonsterPlayerData.lv >= game_settings_table_data.creature_lv)
        {
            PanelManager.Instance.ShowToastMessage(Localization.GetString("038000085"), 1f);
            return;
        }

        string item_id = clickedObj.name;
        int cur_own_amount = DataManager.Instance.GetPlayerItem(item_id);
        if (cur_own_amount > 0)//有餇料可以吃
        {
            useFood_particle.transform.SetParent(clickedObj.transform);
            useFood_particle.transform.localPosition = new Vector3(209f, 0f, 0f);
            useFood_particle.Play();
            eat_particle.Play();
            PlayTextAnimation();

            Dictionary<string, int> dict = new Dictionary<string, int>();
            dict.Add(item_id, 1);
            GameAPI.Instance.Player_Beast_Lv_Up(targetMonsterObj.name, dict, (isSuccess, errorCode, userData) =>
            {
                if (isSuccess)
                {
                    // After success, one item is deducted, and the same saturation, exp and
                    // level-loop rules as the long press are applied for one item. A level-up
                    // shows the power change at once.
                    DataManager.Instance.DeductPlayerItem(item_id, 1);
                    clickedObj.GetComponentInChildren<Item_OneSlot>().UpdateCountText(-1);

                    if (targetMonsterPlayerData.saturation_end_timestamp + item_data[item_id].common_value >= (Utility.GetTimestamp(DateTime.Now) + fullEatFoodTime))
                    {
                        targetMonsterPlayerData.saturation_end_timestamp = (int)Utility.GetTimestamp(DateTime.Now) + fullEatFoodTime;
                    }
                    else if (targetMonsterPlayerData.saturation_end_timestamp == 0)
                    {
                        targetMonsterPlayerData.saturation_end_timestamp = (int)Utility.GetTimestamp(DateTime.Now) + item_data[item_id].common_value;
                    }
                    else
                    {
                        targetMonsterPlayerData.saturation_end_timestamp = targetMonsterPlayerData.saturation_end_timestamp + item_data[item_id].common_value;
                    }
                    targetMonsterPlayerData.exp += item_data[item_id].exp;

                    bool hasLevelUp = false;
                    while (targetMonsterPlayerData.exp >= GameManager.Instance.GetLvUpExpCost(targetMonsterPlayerData.lv))
                    {
                        targetMonsterPlayerData.exp -= (int)GameManager.Instance.GetLvUpExpCost(targetMonsterPlayerData.lv);
                        targetMonsterPlayerData.lv += 1;
                        if (!hasLevelUp)
                        {
                            hasLevelUp = true;
                        }
                    }
                    if (hasLevelUp)
                    {
                        SetAndShowPowerUp();
                        DataManager.Instance.ShouldRecheckCharacterPower = true;
                        targetMonsterObj.GetComponent<MythMonster_OneSlot>().RefreshUI();
                        RefreshRightBoard();
                        RefreshLv();
                        levelUp_particle.Play();
                        PlayLevelTextAnimation();
                    }

                    RefreshExp();
                    RefreshRedPoint();

                    monsterSpine.AnimationState.SetAnimation(0, "happy", false);
                    CheckMonsterHungry(true);
                }
            });
        }
        else //顧料數量為0，提示跳轉
        {
            PanelManager.Instance.SetPopPanelInfo(PopPanelType.ItemGetWay, new object[] { item_id });
            PanelManager.Instance.ShowPopPanel(PopPanelType.ItemGetWay);
        }
    }

    private void OnClickTab(GameObject clickedObj)
    {
        AudioManager.Instance.PlayEffect(CONST.SE_Common);
        ChangeBoard(clickedObj);
    }

    private void OnClickMonster(GameObject clickedObj)
    {
        AudioManager.Instance.PlayEffect(CONST.SE_Common);
        // Selection and refresh come first, then CheckUnlock, so the unlock request targets the
        // newly selected beast.
        ChangeMonster(clickedObj);
        CheckUnlock();
    }

    private void SetAndShowPowerUp()
    {
        // The starting power is chained like the upgrade path: while ShouldRecheckCharacterPower
        // is set it reuses TmpPowerBeforeLvUp, and otherwise it takes the party total. Both stored
        // values are then set to the server's power_after, so a later level-up during this visit
        // starts from it. Example: 5000 before and a power_after of 5200 show 5000 with a gain of
        // 200.
        int current_power = DataManager.Instance.ShouldRecheckCharacterPower ? DataManager.Instance.TmpPowerBeforeLvUp : DataManager.Instance.GetTotalPowerOfUsingParty();
        DataManager.Instance.TmpPowerBeforeLvUp = GameAPI.Instance.GetPlayer_Beast_Lv_Up().power_after;
        DataManager.Instance.TmpPowerAfterLvUp = GameAPI.Instance.GetPlayer_Beast_Lv_Up().power_after;
        int updated_power = GameAPI.Instance.GetPlayer_Beast_Lv_Up().power_after;
        showPower_Obj.GetComponent<PowerUpShow>().ShowPower(current_power, (updated_power - current_power), true);
    }
}
