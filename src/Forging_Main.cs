/*
 * Runs the forging screen for one character, with four tabs: limit break, level upgrade, star up
 * (the Awake page) and skill up. SetInfo stores the character id and, optionally, the panel it
 * came from. In loads the master tables, computes the red-point hints, shows the character and
 * opens the upgrade tab, and calls base.In only once the background has loaded. Button clicks go
 * through one dispatcher to SetPageType and SetBoardActive. The skill tab opens only after a fate
 * query returns. Out releases the tables that SetMasterData registered in resetList, which both
 * methods share.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using ENUM;
using DG.Tweening;
using Spine.Unity;
using ElneRo;

public class Forging_Main : GamePanel
{
    /// <summary>
    /// Numbering starts at 1. nowPage holds one of these values, and OnFocus and SetPageType switch
    /// on it; the star-up tab maps to Awake.
    /// </summary>
    public enum pageType
    {
        limitBreak = 1,
        UpGrade  ,
        Awake,
        SkillUp
    }
    /// <summary>
    /// bg_rawImage shows the background, and char_rawImage shows the character as a flat texture
    /// when isRawImage is true.
    /// </summary>
    public RawImage bg_rawImage;
    public RawImage char_rawImage;
    
    /// <summary>
    /// Page roots. SetBoardActive keeps at most one of the four tab pages visible; charPage_obj is
    /// switched on or off on its own.
    /// </summary>
    public GameObject limitPage_obj;
    public GameObject lvUpPage_obj;
    public GameObject starUp_obj;
    public GameObject skillUp_obj;
    public GameObject charPage_obj;
    
    /// <summary>
    /// Each tab button has a red-point child object, which setRed drives from the matching
    /// checkNormalRedPoint slot.
    /// </summary>
    public GameObject limit_btn;
    public GameObject limitRedPoint_obj;
    public GameObject levelUp_btn;
    public GameObject levelRedPoint_obj;
    public GameObject starUp_btn;
    public GameObject starRedPoint_obj;
    public GameObject skillUp_btn;
    public GameObject skillRedPoint_obj;
    
    public Forging_CharInfo charInfo;
    public Forging_LimitBreak charLimitBreak;
    public Forging_UpGrade charUpGrade;
    public Forging_Awake charStarUp;
    public Forging_SkillUp charSkillUp;

    /// <summary>
    /// Set only when SetInfo gets a second argument; otherwise it keeps the value it held before.
    /// OnIn reads it to drop the Equip panel from the panel history.
    /// </summary>
    GamePanelType fromPanel;
    public pageType nowPage;
    /// <summary>
    /// True shows the texture and false shows the Spine skeleton. change_Btn flips it, In sets it
    /// back to true, and ShowLevelUp reads it to choose between the attack animation and the jump
    /// tween.
    /// </summary>
    public bool isRawImage = true;
    public string char_id;
    public GameObject exp_obj;
    public GameObject bg_Frame;
    public GameObject bg_FrameSkill;
    public GameObject leftFrame;
    public GameObject change_Btn;
    public SkeletonGraphic spine_Skeleton;
    public ParticleSystem levelUp01_Particle;
    public ParticleSystem levelUp02_Particle;
    public GameObject levelText_Obj;  
    public GameObject inParty_obj;
    public GameObject powerShow_Obj;

    /// <summary>
    /// Each table stays null until SetMasterData runs in In. checkNormalRedPoint, GetCharNextExp
    /// and the skill-tab unlock check read them, so those must not run before In.
    /// </summary>
    public Dictionary<string, MasterClass.UI_Activate_Data> master_UIActivate = null;
    public MasterClass.Game_Settings_Table_Data master_GameSettingTable = null;
    public Dictionary<string, MasterClass.Char_Rarity_Data> master_CharRarity = null;
    public Dictionary<string, MasterClass.Char_Level_Data> master_CharLevel = null;
    public Dictionary<string, MasterClass.Char_Quality_Data> master_CharQuality = null;
    public Dictionary<string, MasterClass.Skill_Level_Data> master_SkillLevel = null;
    public Dictionary<string, MasterClass.Item_Data> master_Item = null;
    public Dictionary<string, MasterClass.Character_Data> master_Character = null;
    public Dictionary<string, MasterClass.Quality_Disp_Data> master_QualityDisp = null;
    public Dictionary<string, MasterClass.Vip_Data> master_VipData = null;
    public Dictionary<string, MasterClass.Effect_Data> master_Effect = null;
    public Dictionary<string, MasterClass.Skill_Data> master_Skill = null;
    public Dictionary<string, MasterClass.Char_Fate_Data> master_CharFate = null;
    public Dictionary<string, MasterClass.Fate_Data> master_Fate = null;
    public Dictionary<string, MasterClass.Char_Skill_Data> master_CharSkill = null;
    public Dictionary<string, MasterClass.Guardian_Data> master_Guardian = null;

    /// <summary>
    /// Collects the MasterData keys that GetMaster_Data receives, so Out can pass them all to
    /// ResetMasterData.
    /// </summary>
    List<MasterData> resetList = new List<MasterData>();

    /// <summary>
    /// Local rest position of the character texture. It is applied before each texture setup so
    /// that jumpOri, read afterwards, is taken from the same spot.
    /// </summary>
    Vector2 defaultPosi = new Vector2(-226, 9);
    public GameObject toEquip_Btn;

    // Use this for initialization
    void Start()
    {
        // Every button goes to the single OnClickFunction, which tells them apart by comparing
        // GameObject references.
        toEquip_Btn.GetComponent<Text>("Text").text = Localization.GetString("036000112");//字串添加
		EventListener.Get(limit_btn).onClick += OnClickFunction;
        EventListener.Get(levelUp_btn).onClick += OnClickFunction;
        EventListener.Get(starUp_btn).onClick += OnClickFunction;
        EventListener.Get(skillUp_btn).onClick += OnClickFunction;
        EventListener.Get(change_Btn).onClick += OnClickFunction;
        EventListener.Get(toEquip_Btn).onClick += OnClickFunction;
    }

    /// <summary>
    /// 設定由Part Save的角色Id至此Script
    /// </summary>
    public override void SetInfo(params object[] _data)
    {
        // The first argument must be present; any extra argument past the second is ignored. The
        // second is cast straight to GamePanelType, so a value of another type throws an invalid
        // cast.
        char_id = _data[0].LoadString();
        if (_data.Length > 1)
        {
            fromPanel = (GamePanelType)_data[1];
        }
    }

    /// <summary>
    /// Hides all four hints so that a stale hint from the previously shown character cannot stay on
    /// screen.
    /// </summary>
    void resetRed()
    {
        limitRedPoint_obj.SetActive(false);
        levelRedPoint_obj.SetActive(false);
        starRedPoint_obj.SetActive(false);
        skillRedPoint_obj.SetActive(false);
    }

    void setRed()
    {
        // The slot order comes from checkNormalRedPoint (0 level, 1 limit break, 2 star, 3 skill),
        // which differs from the order of the pageType enum.
        bool[] red = checkNormalRedPoint(char_id);

        levelRedPoint_obj.SetActive(red[0]);
        limitRedPoint_obj.SetActive(red[1]);
        starRedPoint_obj.SetActive(red[2]);
        skillRedPoint_obj.SetActive(red[3]);
    }

    /// <summary>
    /// 檢查各項是否有紅點
    /// </summary>
    /// <param name="id"></param>
    public void SetCharactertInfo(string id)
    {
        // Clears the hints before switching char_id, then recomputes them for the new id. It is
        // called from In and again after each upgrade.
        resetRed();

        char_id = id;

        setRed();
    }

    public void SetCharacterTexture()
    {
        // Scans every slot of every team. Zero slots are empty and skipped. A match needs char_id
        // to be the plain decimal text of the unit id: unit 1023 matches "1023", but "01023" would
        // not match.
        bool inParty = false;
        //確認有無在隊伍中
        foreach (string team_index in GameAPI.Instance.GetPlayer_Party().party_data.Keys)
        {
            foreach (int unit_id in GameAPI.Instance.GetPlayer_Party().party_data[team_index])
            {
                if (unit_id != 0)
                {
                    if (unit_id.ToString() == char_id)
                        inParty = true;
                }
            }
        }
        inParty_obj.SetActive(inParty);

        // Both views start hidden, and the load callback reveals the chosen one once its asset is
        // ready.
        spine_Skeleton.gameObject.SetActive(false);
        
        // 先設定畫面的不顯示, 因為會有動畫處理
        char_rawImage.gameObject.SetActive(false);
        char_rawImage.transform.localPosition = defaultPosi;
        
        GameManager.Instance.SetCharTexture(CharDisplayType.wide, char_id, char_rawImage);
        // Taken after the rest position and texture are set, so the DOJump in ShowLevelUp lands
        // back where the image sits.
        jumpOri = char_rawImage.transform.position;
        if (isRawImage == true)
        {
            // The texture is shown only inside the load callback, so nothing appears until loading
            // completes.
            AssetBundleManager.Instance.LoadCharacter(char_id, char_rawImage,()=> 
            {
                char_rawImage.gameObject.SetActive(true);
            });
        }
        else
        {
            AssetBundleManager.Instance.LoadCharacterSpine(char_id, spine_Skeleton,()=> 
            {
                // The skeleton is initialized before AnimationState is used. The loop flag keeps
                // idle playing until ShowLevelUp replaces it.
                spine_Skeleton.Initialize(true);
                spine_Skeleton.AnimationState.SetAnimation(0, "idle", true);
                spine_Skeleton.gameObject.SetActive(true);
            });
        }
    }

    public override void OnFocus()
    {
        // Only the upgrade and limit-break pages are refreshed when focus returns; the star and
        // skill pages keep what they showed.
        if (IsIn)
        {
            switch (nowPage)
            {
                case pageType.UpGrade:
                    charUpGrade.SetInfo();
                    break;
                case pageType.limitBreak:
                    charLimitBreak.SetInfo();
                    break;
            }
        }
    }

    public override void In()
    {
        spine_Skeleton.gameObject.SetActive(false);
        char_rawImage.gameObject.SetActive(false);

        // Must come before SetCharactertInfo, because checkNormalRedPoint indexes
        // master_GameSettingTable, master_CharQuality, master_CharRarity and master_SkillLevel.
        SetMasterData();
        nowPage = pageType.UpGrade;
        char_rawImage.gameObject.SetActive(isRawImage);
        spine_Skeleton.gameObject.SetActive(!isRawImage);

        limit_btn.GetComponent<Text>("Tab_Text").text = Localization.GetString("036000049");//字串添加
        levelUp_btn.GetComponent<Text>("Tab_Text").text = Localization.GetString("036000050");//字串添加
        // Unlike the other tabs, the star tab label depends on the character's star level, so it
        // is computed in its own method.
        RefreshStarUpTab();//Starup字串可以動態變化
        skillUp_btn.GetComponent<Text>("Tab_Text").text = Localization.GetString("036000052");//字串添加

        // Order matters here. The hints need the master data, and SetCharacterTexture reads
        // isRawImage before the reset to true further down.
        SetCharactertInfo(char_id);

        charInfo.SetCharInfo();
        SetCharacterTexture();
        SetPageType(pageType.UpGrade);

        toEquip_Btn.SetActive(true);
        isRawImage = true;

        // base.In is deferred to the background load callback, so the panel's own entry runs only
        // after the background exists. The loading popup is closed right away, without waiting for
        // it.
        AssetBundleManager.Instance.LoadBackground("member_background", bg_rawImage, () =>
        {
            //play BGM
            AudioManager.Instance.PlayBGMSmooth("lobby_bgm_Loop", true);
            base.In();
        });
        PanelManager.Instance.ClosePopPanel(PopPanelType.Loading);
    }

    /// <summary>
    /// 動態變化Star Up Tab
    /// </summary>
    public void RefreshStarUpTab()
    {
        // Throws if char_id has no entry in unit_data. For example, star 5 or 6 picks the first
        // key and star 4 picks the second.
        int starLV = GameAPI.Instance.GetPlayer_Unit().unit_data[char_id].star_lv;
        string str = starLV >= 5 ? Localization.GetString("809000543") : Localization.GetString("036000051");
        starUp_btn.GetComponent<Text>("Tab_Text").text = str;
    }

    /// <summary>
    /// 等待所有需要的MasterData流程
    /// </summary>
    void SetMasterData()
    {
        // Each call passes resetList, so every table loaded here is released again in Out.
        master_UIActivate = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.UI_Activate_Data>>(MasterData.ui_activate_data, resetList);
        master_GameSettingTable = MasterDataManager.Instance.GetMaster_Data<MasterClass.Game_Settings_Table_Data>(MasterData.game_settings_table_data, resetList);
        master_CharRarity = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Char_Rarity_Data>>(MasterData.char_rarity_data, resetList);
        master_CharLevel = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Char_Level_Data>>(MasterData.char_level_data, resetList);
        master_CharQuality = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Char_Quality_Data>>(MasterData.char_quality_data, resetList);
        master_SkillLevel = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Skill_Level_Data>>(MasterData.skill_level_data, resetList);
        master_Item = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Item_Data>>(MasterData.item_data, resetList);
        master_Character = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Character_Data>>(MasterData.character_data, resetList);
        master_QualityDisp = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Quality_Disp_Data>>(MasterData.quality_disp_data, resetList);
        master_VipData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Vip_Data>>(MasterData.vip_data, resetList);
        master_Effect = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Effect_Data>>(MasterData.effect_data, resetList);
        master_Skill = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Skill_Data>>(MasterData.skill_data, resetList);
        master_CharFate = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Char_Fate_Data>>(MasterData.char_fate_data, resetList);
        master_Fate = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Fate_Data>>(MasterData.fate_data, resetList);
        master_CharSkill = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Char_Skill_Data>>(MasterData.char_skill_data, resetList);
        master_Guardian = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Guardian_Data>>(MasterData.guardian_data, resetList);
    }

    protected override void OnIn()
    {
        // Captured again after the panel has entered, so the jump target matches the texture's
        // final world position.
        jumpOri = char_rawImage.transform.position;
        if (fromPanel == GamePanelType.Equip)
            GamePanelManager.Instance.RemovePastPanel(GamePanelType.Equip);
    }

    protected override void OnOut()
    {
        // OnOut drops the loaded background and character images, clears the skeleton and resets
        // the star-up page, so the next In starts from hidden views.
        bg_rawImage.texture = null;//clear image, avoid image leaking memory
        spine_Skeleton.Clear();
        spine_Skeleton.gameObject.SetActive(false);
        char_rawImage.texture = null;//clear image, avoid image leaking memory
        char_rawImage.gameObject.SetActive(false);
        charStarUp.sixStarDiamondImageObj.SetActive(false);
        charStarUp.Reset();
    }

    public override void Out(UnityAction action)
    {
        // The tables are released before base.Out runs, so nothing after this should read the
        // master_ fields from this visit.
        MasterDataManager.Instance.ResetMasterData(resetList);
        CharacterStatManager.Instance.ResetMasterData();
        base.Out(action);
    }

    /// <summary>
    /// 判別是否要撥放昇級動畫
    /// </summary>
    /// <param name="isShow">True:強化成功要播放昇級動畫, false:大絕招LV1的強化, 只需要更新介面</param>
    public void CheckPlayLevelUpAnimation(bool isShow)
    {
        // Refreshes the bottom panel's unit data, the hints and the upgrade page first, so the
        // animation plays over the new values.
        PanelManager.Instance.GetPanelScript<Member_Bot>(GamePanelType.Forging, PanelType.Bottom).ResetUnitData(char_id);
        SetCharactertInfo(char_id);
        charUpGrade.SetInfo();
        if (isShow)
        {
            charUpGrade.UpgradeShow();
            ShowLevelUp();
        }
    }

    /// <summary>
    /// 回應是否為Spine(false)還是Rawimage(true)的狀態
    /// </summary>
    public bool GetUnitImageType()
    {
        return isRawImage;
    }
    /// <summary>
    /// 設定當前各Bar按鍵的圖片
    /// </summary>
    public void SetPageType(pageType type)
    {
        // Exactly the tab whose type matches gets the ON sprite, and the other three get OFF.
        limit_btn.GetComponent<Image>("TabBg_Image").sprite = SpriteManager.Instance.LoadSprite(type == pageType.limitBreak ? CONST.TAB_H_ON_SPRITE_NAME : CONST.TAB_H_OFF_SPRITE_NAME);
        levelUp_btn.GetComponent<Image>("TabBg_Image").sprite = SpriteManager.Instance.LoadSprite(type == pageType.UpGrade ? CONST.TAB_H_ON_SPRITE_NAME : CONST.TAB_H_OFF_SPRITE_NAME);
        starUp_btn.GetComponent<Image>("TabBg_Image").sprite = SpriteManager.Instance.LoadSprite(type == pageType.Awake ? CONST.TAB_H_ON_SPRITE_NAME : CONST.TAB_H_OFF_SPRITE_NAME);
        skillUp_btn.GetComponent<Image>("TabBg_Image").sprite = SpriteManager.Instance.LoadSprite(type == pageType.SkillUp ? CONST.TAB_H_ON_SPRITE_NAME : CONST.TAB_H_OFF_SPRITE_NAME);

        // The experience bar belongs only to the upgrade tab.
        if (type == pageType.UpGrade)
        {
            exp_obj.SetActive(true);

        }
        else
        {
            exp_obj.SetActive(false);
        }
        // The skill tab swaps in its own frame and hides the left frame. Each of the other three
        // tabs uses the normal frame.
        leftFrame.SetActive(type != pageType.SkillUp);
        bg_Frame.SetActive(type != pageType.SkillUp);
        bg_FrameSkill.SetActive(type == pageType.SkillUp);

        // OnClickFunction calls SetInfo and SetBoardActive again after this, so for the limit and
        // upgrade tabs a page's SetInfo runs twice per click. Star-up fragment data is set only
        // here.
        switch (type)
        {
            case pageType.UpGrade:
                charUpGrade.SetInfo();
                SetBoardActive(lvUpPage_obj, true);
                break;
            case pageType.limitBreak:
                charLimitBreak.SetInfo();
                SetBoardActive(limitPage_obj, true);
                break;
            case pageType.Awake:
                charStarUp.SetFragmentInfo();
                charStarUp.SetStarUpBtnStr();
                SetBoardActive(starUp_obj, true);
                break;
            case pageType.SkillUp:
                charSkillUp.SetInfo();
                SetBoardActive(skillUp_obj, true);
                break;
        }
    }

    /// <summary>
    /// 依點選的按鍵來判別該呼叫哪項方法
    /// </summary>
    void OnClickFunction(GameObject btn)
    {
        // The skill tab's sound is left to its own branch, so a locked skill tab gives only the
        // toast and no click sound.
        if (btn != skillUp_btn)
        {
            // Buttons that open a view or panel use the common sound, while the tab switches use
            // the tab sound.
            var soundName = (btn == change_Btn || btn == toEquip_Btn) ? CONST.SE_Common : CONST.SE_Tab;
            AudioManager.Instance.PlayEffect(soundName);
        }
        if (btn == limit_btn)
        {
            toEquip_Btn.SetActive(true);
            nowPage = pageType.limitBreak;
            SetPageType(pageType.limitBreak);
            charLimitBreak.SetInfo();
            SetBoardActive(limitPage_obj, true);
        }
        else if (btn == levelUp_btn)
        {
            toEquip_Btn.SetActive(true);
            nowPage = pageType.UpGrade;
            SetPageType(pageType.UpGrade);
            charUpGrade.SetInfo();
            SetBoardActive(lvUpPage_obj, true);
        }
        else if (btn == starUp_btn)
        {
            toEquip_Btn.SetActive(true);
            nowPage = pageType.Awake;
            SetPageType(pageType.Awake);

            SetBoardActive(starUp_obj,true);
        }
        else if (btn == skillUp_btn)
        {
            // Compares the player's level with act_lv of the activation entry keyed "34". For
            // example, level 20 against act_lv 25 shows the toast and leaves the page unchanged.
            if (GameAPI.Instance.GetPlayer_Me().user_data.level >= master_UIActivate["34"].act_lv)
            {
                AudioManager.Instance.PlayEffect(CONST.SE_Common);
                toEquip_Btn.SetActive(false);
                // The page switch happens only in OnQueryFate, once the fate query calls back.
                GameAPI.Instance.Player_Query_Fate(char_id.LoadInt(0), OnQueryFate);
            }
            else
            {
                toEquip_Btn.SetActive(true);
                PanelManager.Instance.ShowToastMessage(Localization.GetString("015000079"));
                
            }
        }
        else if (btn == change_Btn)
        {
            // Toggles the view. The texture path reloads and repositions the image, and the Spine
            // path hides the image and waits for the skeleton in a coroutine.
            isRawImage = !isRawImage;
            if (isRawImage)
            {
                AssetBundleManager.Instance.LoadCharacter(char_id, char_rawImage);
                char_rawImage.transform.localPosition = defaultPosi;
                GameManager.Instance.SetCharTexture(CharDisplayType.wide, char_id, char_rawImage);
                spine_Skeleton.gameObject.SetActive(false);
            }
            else
            {
                char_rawImage.gameObject.SetActive(false);
                AssetBundleManager.Instance.LoadCharacterSpine(char_id, spine_Skeleton,()=> 
                {
                    StartCoroutine(WaitUnitSpine());
                });
            }
        }
        else if (btn == toEquip_Btn)
        {
            // Passes Forging as the origin panel and gives Equip the current id before showing it.
            PanelManager.Instance.SetPanelInfo(GamePanelType.Equip, PanelType.Main, GamePanelType.Forging);
            PanelManager.Instance.GetPanelScript<Equip_Main>(GamePanelType.Equip, PanelType.Main).nowCharId = char_id;
            PanelManager.Instance.ShowPanel(GamePanelType.Equip);
        }
    }


    /// <summary>
    /// Initializes the skeleton, then yields until AnimationState exists, because setting idle on a
    /// null state would throw. The skeleton is shown only after that.
    /// </summary>
    IEnumerator WaitUnitSpine()
    {
        spine_Skeleton.Initialize(true);
        yield return new WaitUntil(()=>spine_Skeleton.AnimationState != null);
        spine_Skeleton.AnimationState.SetAnimation(0, "idle", true);
        spine_Skeleton.gameObject.SetActive(true);
    }

    /// <summary>
    /// 查詢Fate完成後將需要的部分切換至技能頁面
    /// </summary>
    public void OnQueryFate(bool isSuccess, int errorCode, object mobj)
    {
        // SetPageType opens the skill board with the character page on. The later SetBoardActive
        // call with false then hides charPage_obj and change_Btn, and its position after
        // SetPageType is what leaves them hidden.
        nowPage = pageType.SkillUp;
        SetPageType(pageType.SkillUp);
        charSkillUp.SetInfo();

        SetBoardActive(skillUp_obj, false);
    }


    /// <summary>
    /// 判別是否可以升級, 若可以則讀取       角色表的角色下一級的經驗質若未滿就顯示滿級
    /// </summary>
    /// <param name="char_data"></param>
    /// <returns></returns>
    public int GetCharNextExp(MasterClass.Character_Data char_data)
    {
        // The level comes from char_id's unit, and char_data supplies only talent. At level 30
        // with row "31" present, row 31 is used; at the top level with no next row, the current
        // row is used. Talents other than 11–14, and levels above char_level_max, return 0.
        if (GameAPI.Instance.GetPlayer_Unit().unit_data[char_id].lv <= master_GameSettingTable.char_level_max)
        {
            int lv = (master_CharLevel.ContainsKey((GameAPI.Instance.GetPlayer_Unit().unit_data[char_id].lv + 1).ToString())) ?
                        GameAPI.Instance.GetPlayer_Unit().unit_data[char_id].lv + 1 : GameAPI.Instance.GetPlayer_Unit().unit_data[char_id].lv;//is max level now set to previous
            //給"對應角色需求的下一級"搜尋
            switch (char_data.talent)
            {
                case 11:
                    return (master_CharLevel[lv.ToString()].talent_11);
                case 12:
                    return (master_CharLevel[lv.ToString()].talent_12);
                case 13:
                    return (master_CharLevel[lv.ToString()].talent_13);
                case 14:
                    return (master_CharLevel[lv.ToString()].talent_14);
            }
        }
        return 0;
    }
    /// <summary>
    /// 設定點選的各頁之狀態
    /// </summary>
    private void SetBoardActive(GameObject btn,bool active)
    {
        // Shows only the page equal to btn, and any other object hides all four. active controls
        // the character page and view toggle separately.
        limitPage_obj.SetActive(limitPage_obj == btn);
        lvUpPage_obj.SetActive(lvUpPage_obj == btn);
        starUp_obj.SetActive(starUp_obj == btn);
        skillUp_obj.SetActive(skillUp_obj == btn);
        charPage_obj.SetActive(active);
        change_Btn.SetActive(active);
    }

    /// <summary>撥放動畫陣營</summary>
    public bool isShow;

    /// <summary>
    /// World position the character texture rests at; SetCharacterTexture and OnIn set it.
    /// </summary>
    Vector3 jumpOri = new Vector3();
    /// <summary>
    /// 撥放昇級動畫陣營
    /// 1.文字撥放黑字到綠字變大再爆開效果
    /// 2.小人撥放動畫並做整體放大變色動畫
    /// 3.特效撥放
    /// </summary>
    public void ShowLevelUp()
    {
        // Two stages. Over 0.3 s the level text and five stat rows scale to 1.3; then the first
        // callback recolors them, plays the particles and animates the character. Over 0.5 s they
        // scale back to 1, and the second callback restores the colors and clears isShow.
        isShow = true;
        Sequence seq = DOTween.Sequence();
        seq.Append(levelText_Obj.transform.DOScale(new Vector3(1.3f, 1.3f, 1.0f), 0.3f).SetEase(Ease.OutBack)).Join
            (charInfo.power_obj.transform.DOScale(new Vector3(1.3f, 1.3f, 1.0f), 0.3f).SetEase(Ease.OutBack)).Join
            (charInfo.attack_obj.transform.DOScale(new Vector3(1.3f, 1.3f, 1.0f), 0.3f).SetEase(Ease.OutBack)).Join
            (charInfo.hp_obj.transform.DOScale(new Vector3(1.3f, 1.3f, 1.0f), 0.3f).SetEase(Ease.OutBack)).Join
            (charInfo.pDef_obj.transform.DOScale(new Vector3(1.3f, 1.3f, 1.0f), 0.3f).SetEase(Ease.OutBack)).Join
            (charInfo.mDef_obj.transform.DOScale(new Vector3(1.3f, 1.3f, 1.0f), 0.3f).SetEase(Ease.OutBack))
            .AppendCallback(() =>
            {
                charInfo.power_obj.SetActive(false);
                charInfo.power_obj.GetComponent<TextGradient>("Title_Text").topColor = new Color(1.0f, 0.9411765f, 0.003921569f);
                charInfo.power_obj.GetComponent<TextGradient>("Title_Text").bottomColor = new Color(0.5882353f, 1.0f, 0.3647059f);
                charInfo.power_obj.GetComponent<TextGradient>("Value_Text").topColor = new Color(1.0f, 0.9411765f, 0.003921569f);
                charInfo.power_obj.GetComponent<TextGradient>("Value_Text").bottomColor = new Color(0.5882353f, 1.0f, 0.3647059f);
                charInfo.power_obj.SetActive(true);

                charInfo.attack_obj.GetComponent<Text>("Value_Text").color = new Color(0.17254902f, 0.63529414f, 0.078431375f);
                charInfo.hp_obj.GetComponent<Text>("Value_Text").color = new Color(0.17254902f, 0.63529414f, 0.078431375f);
                charInfo.pDef_obj.GetComponent<Text>("Value_Text").color = new Color(0.17254902f, 0.63529414f, 0.078431375f);
                charInfo.mDef_obj.GetComponent<Text>("Value_Text").color = new Color(0.17254902f, 0.63529414f, 0.078431375f);

                levelUp01_Particle.Play();
                levelUp02_Particle.Play();

                // attack is set without looping; the second callback puts idle back. The raw image
                // instead jumps twice, 0.2 high over 0.5 s, ending at jumpOri.
                if (isRawImage == false)
                {
                    spine_Skeleton.AnimationState.SetAnimation(0, "attack", false);
                }
                else
                {
                    char_rawImage.transform.DOJump(jumpOri, 0.2f, 2, 0.5f, false).SetEase(Ease.Linear);
                }

                levelText_Obj.GetComponent<Text>().color = new Color(0.49411765f, 1.0f, 0.39215687f);
            })
            .Append(levelText_Obj.transform.DOScale(new Vector3(1.0f, 1.0f, 1.0f), 0.5f).SetEase(Ease.OutBack)).Join
            (charInfo.power_obj.transform.DOScale(new Vector3(1.0f, 1.0f, 1.0f), 0.5f).SetEase(Ease.OutBack)).Join
            (charInfo.attack_obj.transform.DOScale(new Vector3(1.0f, 1.0f, 1.0f), 0.5f).SetEase(Ease.OutBack)).Join
            (charInfo.hp_obj.transform.DOScale(new Vector3(1.0f, 1.0f, 1.0f), 0.5f).SetEase(Ease.OutBack)).Join
            (charInfo.pDef_obj.transform.DOScale(new Vector3(1.0f, 1.0f, 1.0f), 0.5f).SetEase(Ease.OutBack)).Join
            (charInfo.mDef_obj.transform.DOScale(new Vector3(1.0f, 1.0f, 1.0f), 0.5f).SetEase(Ease.OutBack))
            .AppendCallback(() =>
            {
                // Restores the resting colors, which are hard-coded here as well.
                charInfo.power_obj.SetActive(false);
                charInfo.power_obj.GetComponent<TextGradient>("Title_Text").topColor = new Color(1.0f, 0.9411765f, 0.003921569f);
                charInfo.power_obj.GetComponent<TextGradient>("Title_Text").bottomColor = new Color(0.93333334f, 0.1882353f, 0.23921569f);
                charInfo.power_obj.GetComponent<TextGradient>("Value_Text").topColor = new Color(1.0f, 0.9411765f, 0.003921569f);
                charInfo.power_obj.GetComponent<TextGradient>("Value_Text").bottomColor = new Color(0.93333334f, 0.1882353f, 0.23921569f);
                charInfo.power_obj.SetActive(true);

                charInfo.attack_obj.GetComponent<Text>("Value_Text").color = Color.black;
                charInfo.hp_obj.GetComponent<Text>("Value_Text").color = Color.black;
                charInfo.pDef_obj.GetComponent<Text>("Value_Text").color = Color.black;
                charInfo.mDef_obj.GetComponent<Text>("Value_Text").color = Color.black;

                levelText_Obj.GetComponent<Text>().color = new Color(0.8f, 0.26666668f, 0.13333334f);
                if (isRawImage == false)
                {
                    spine_Skeleton.AnimationState.SetAnimation(0, "idle", true);
                }
                isShow = false;
            });
    }

    /// <summary>
    /// 檢查各種按鍵是否有紅點提示
    /// </summary>
    public bool[] checkNormalRedPoint(string unit_ID)
    {
        // All three levels are read from unit_data, so unit_ID must exist there. The four slots
        // start false and are set true independently.
        int nowLV = GameAPI.Instance.GetPlayer_Unit().unit_data[unit_ID].lv;
        int nowQualityLV = GameAPI.Instance.GetPlayer_Unit().unit_data[unit_ID].quality_lv;
        int nowStarLV = GameAPI.Instance.GetPlayer_Unit().unit_data[unit_ID].star_lv;
        bool[] redCheck = new bool[] { false, false, false, false };

        // A level hint needs room below the level cap and below the player's own level, plus at
        // least one of the six experience items.
        if (nowLV < master_GameSettingTable.char_level_max && nowLV < GameAPI.Instance.GetPlayer_Me().user_data.level)
        {
            if (DataManager.Instance.GetPlayerItem("exp_water_01") > 0 ||
                DataManager.Instance.GetPlayerItem("exp_water_02") > 0 ||
                DataManager.Instance.GetPlayerItem("exp_water_03") > 0 ||
                DataManager.Instance.GetPlayerItem("exp_water_04") > 0 ||
                DataManager.Instance.GetPlayerItem("exp_water_05") > 0 ||
                DataManager.Instance.GetPlayerItem("exp_water_06") > 0)
            {
                redCheck[0] = true;
            }
        }

        // The next quality row is clamped to the maximum. For example, with a maximum of 10 and
        // quality 10, row "10" is read so the lookup cannot miss, and the later check stops the
        // hint.
        MasterClass.Char_Quality_Data quality_Data = master_CharQuality[Mathf.Min(nowQualityLV + 1, master_GameSettingTable.char_quality_max).ToString()];
        // The material dictionary must hold exactly three entries. A fourth overflows the array,
        // and fewer leave null ids that the material lookups below cannot use.
        string[] mode_id = new string[3];
        int count = 0;
        foreach (string id in quality_Data.material.Keys)
        {
            mode_id[count] = id;
            count++;
        }
        if (nowQualityLV < master_GameSettingTable.char_quality_max && nowLV >= quality_Data.lv_limit &&
            GameAPI.Instance.GetPlayer_Me().user_data.gold >= quality_Data.gold_cost &&
            DataManager.Instance.GetPlayerItem("breath") >= quality_Data.breath_cost &&
            DataManager.Instance.GetPlayerItem(mode_id[0]) >= quality_Data.material[mode_id[0]] &&
            DataManager.Instance.GetPlayerItem(mode_id[1]) >= quality_Data.material[mode_id[1]] &&
            DataManager.Instance.GetPlayerItem(mode_id[2]) >= quality_Data.material[mode_id[2]])
        {
            redCheck[1] = true;
        }

        // Same clamping as for quality. Fragments are looked up as the item "frag_" plus the unit
        // id.
        MasterClass.Char_Rarity_Data char_data = master_CharRarity[Mathf.Min(nowStarLV + 1, master_GameSettingTable.char_rarity_max).ToString()];

        if (nowStarLV < master_GameSettingTable.char_rarity_max && nowQualityLV >= char_data.quality_limit
            && DataManager.Instance.GetPlayerItem("frag_" + unit_ID) >= char_data.frag_cost
            && GameAPI.Instance.GetPlayer_Me().user_data.gold >= char_data.gold_cost)
        {
            redCheck[2] = true;
        }

        // The skill hint needs spare skill points. It then shows if any one skill passes; the loop
        // does not stop at the first match.
        if (GameAPI.Instance.GetPlayer_Me().user_data.skill_point > 0)
        {
            for (int i = 0; i < DataManager.Instance.GetCharacterSkill(unit_ID).Length; i++)
            {
                int nextCost = 0;

                // Only skill slots 0–4 have cost columns, so any further slot keeps nextCost at 0
                // and then needs only the level checks.
                switch (i)
                {
                    case 0:
                        // The skill level is clamped to char_level_max before lookup, so a skill
                        // at the cap reads the cap's row instead of a missing one.
                        nextCost = (master_SkillLevel[Mathf.Min(GameAPI.Instance.GetPlayer_Unit().unit_data[unit_ID].skill_info[i] + 1, master_GameSettingTable.char_level_max).ToString()].gold_cost_sk0);
                        break;
                    case 1:
                        nextCost = (master_SkillLevel[Mathf.Min(GameAPI.Instance.GetPlayer_Unit().unit_data[unit_ID].skill_info[i] + 1, master_GameSettingTable.char_level_max).ToString()].gold_cost_sk1);
                        break;
                    case 2:
                        nextCost = (master_SkillLevel[Mathf.Min(GameAPI.Instance.GetPlayer_Unit().unit_data[unit_ID].skill_info[i] + 1, master_GameSettingTable.char_level_max).ToString()].gold_cost_sk2);
                        break;
                    case 3:
                        nextCost = (master_SkillLevel[Mathf.Min(GameAPI.Instance.GetPlayer_Unit().unit_data[unit_ID].skill_info[i] + 1, master_GameSettingTable.char_level_max).ToString()].gold_cost_sk3);
                        break;
                    case 4:
                        nextCost = (master_SkillLevel[Mathf.Min(GameAPI.Instance.GetPlayer_Unit().unit_data[unit_ID].skill_info[i] + 1, master_GameSettingTable.char_level_max).ToString()].gold_cost_sk4);
                        break;
                }
                // Level 0 means not learned and is skipped. A skill also may not reach the unit's
                // own level or the cap, and the player must afford the next cost.
                if (GameAPI.Instance.GetPlayer_Unit().unit_data[unit_ID].skill_info[i] < master_GameSettingTable.char_level_max
                    && GameAPI.Instance.GetPlayer_Unit().unit_data[unit_ID].skill_info[i] != 0
                    && GameAPI.Instance.GetPlayer_Unit().unit_data[unit_ID].skill_info[i] < GameAPI.Instance.GetPlayer_Unit().unit_data[unit_ID].lv
                    && GameAPI.Instance.GetPlayer_Me().user_data.gold >= nextCost)
                {
                    redCheck[3] = true;
                }
            }
        }
        return redCheck;
    }


    /// <summary>
    /// A type of 1 moves the popup to the first position, and any other type moves it to the
    /// second. In both cases the popup receives the old value and the gain.
    /// </summary>
    public void ShowPowerUpShow(int before, int plusvalue, int type)
    {
        if (type == 1)//昇級
        {
            powerShow_Obj.transform.localPosition = new Vector3(-488, 76, 0);
        }
        else //昇2級以上
        {
            powerShow_Obj.transform.localPosition = new Vector3(195, 268, 0f);
        }
        powerShow_Obj.GetComponent<PowerUpShow>().ShowPower(before, plusvalue, false);
    }

}
