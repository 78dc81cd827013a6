/*
 * Groups the enum types and a few constant holders shared across the game. Many enums carry
 * explicit numbers matching server or master data fields; the rest take implicit values from 0 in
 * declaration order, so inserting or reordering members changes their numbers, including any
 * values Unity has serialized as integers. Several enums give more than one name to the same
 * value. C# accepts this, but ToString and Enum.GetName return just one unspecified name for a
 * shared value, Enum.GetValues lists the value once per name, and two aliases cannot both be case
 * labels in one switch. Many small enums reuse the CharacterType numbers 4 and 6.
 */
namespace ENUM
{
    #region Panel
    /// <summary>
    /// 全畫面面板, 其部件見CONST.PanelInfoDict
    /// </summary>
    public enum GamePanelType
    {
        /// <summary>
        /// Implicitly numbered from 0 (GameLogo 0, Title 1, GameLobby 2). CONST.PanelInfoDict has
        /// one entry per member, so a new member needs a row there or the dictionary indexer throws
        /// KeyNotFoundException.
        /// </summary>
        GameLogo,
        Title,
        GameLobby,
        Arena,
        Bag,
        Cave,
        CharStage,
        Collection,
        DailyStage,
        Equip,
        Event,
        EventBoss,
        EventIAP,
        EventPvp,
        EventSevenDays,
        EventSevenDaysExtended,
        EventStage,
        ExploreChoiceDifficulty,
        FieldExploration,
        FirstPurchase,
        Forging,
        GachaInfo,
        GachaShow,
        Gameplay,
        Guardian,
        Guild,
        GuildIsland,
        GuildWar,
        IAP,
        Improve,
        Leaderboard,
        Mail,
        Mission,
        MythEquip,
        MythMonster,
        NewBag,
        Novel,
        Party,
        PartyUnitInfo,
        PartyUnitSelect,
        Practice,
        PracticeMenu,
        Room,
        RoomFriend,
        Shop,
        SignIn,
        Soul,
        SoulWeapon,
        SPStage,
        Stage,
        TravelShop,
        UserReturn,
    }

    /// <summary>
    /// 面板的部件位置 (預製物名稱的後綴 _Main/_Top/_Bottom)
    /// </summary>
    public enum PanelType
    {
        Main,
        Top,
        Bottom,
    }

    /// <summary>
    /// 彈出視窗, 預製物為 "PopPanels/Popup_" + 名稱
    /// </summary>
    public enum PopPanelType
    {
        /// <summary>
        /// None is 0, the default for an unset field of this type. As the summary notes, the member
        /// name forms the prefab path, so Chat, which ChatManager opens, loads
        /// PopPanels/Popup_Chat, and renaming a member changes the path it loads.
        /// </summary>
        None,
        ALLGuildList,
        ApplyGuildLimitSetting,
        ArenaBattleResult,
        ArenaChallengeReward,
        ArenaReport,
        AttackBuildingConfirm,
        BattleLose,
        BattleWin,
        BuildingConfirm,
        BuildingFixConfirm,
        BuildingSuccess,
        BuyAp,
        BuyEventBossEnergy,
        BuyEventPvpEnergy,
        BuyGold,
        BuySkillPoint,
        CaveBuffList,
        CaveBuffSelect,
        CaveDrop,
        CaveFinish,
        CaveRewardList,
        CaveStrongEnemy,
        CaveSweepResult,
        ChangeName,
        ChapterTip,
        CharStageSweepResult,
        Chat,
        ChoiceEventStage,
        ChoiceServer,
        CommonMessage,
        CommonObtain,
        DeleteFriendConfirm,
        DrawLotsItemConfirm,
        DrawPoolInfo,
        EditorTest,
        EnterStageConfirm,
        EquipDowngradeConfirm,
        EquipQualityUp,
        EquipStarUp,
        EventBossEntry,
        EventBossFinish,
        EventBossMission,
        EventBossRankUp,
        EventBossReward,
        EventBossUnitRanking,
        EventFlowerCardDrawConfirm,
        EventFlowerCardRewardBoxConfirm,
        EventIAP,
        EventPvpEntry,
        EventPvpMission,
        EventPvpRank,
        EventPvpRankUp,
        EventPvpUnitRanking,
        ExceedGradeUp,
        ExceedSkill_List,
        ExceedSkill_Reset,
        ExchangeConfirm,
        ExchangeSoulConfirm,
        ExploreBlessingLvUpConfirm,
        FixVipConfirm,
        FurnitureInfo,
        GachaInfo,
        GetNewGuardian,
        GetNewUnit,
        Guardian,
        GuardianOneKeyLvUpConfirm,
        GuardianReleaseConfirm,
        GuildIslandInvestment,
        GuildLobby,
        GuildWarResult,
        ImproveConfirm,
        ImproveSuccess,
        Information,
        ItemChoiceGiftBox,
        ItemExchange,
        ItemGetWay,
        ItemInfo,
        ItemUse,
        LargeQuantityBuy,
        LeaderboardPlayerInfo,
        LimitBreakSuccess,
        Loading,
        MailDetail,
        MiniGameResult,
        MiniGameRule,
        Mission,
        MythEquipDonate,
        MythEquipDonateTransfer,
        MythEquipUpgrade,
        MythMonsterEvolution,
        MythMonsterUpgrade,
        NewFirstPurchase,
        NewSelectUnit,
        News,
        OneKeyLevelUp,
        PlayerInfo,
        PlayerLevelUp,
        ReceiveExploreReward,
        RecoverStamina,
        RelationOneClick,
        Relationship,
        RelationshipGradeUp,
        RelationshipHigherGradeUp,
        RoomLevelUp,
        Rule,
        Sel,
        SelectExploreTime,
        SelectUnit,
        SelectedFriendSupport,
        SetGuildIcon,
        SevenDayReward,
        ShopBuy,
        SignIn,
        SkillInfo,
        SoulCombine,
        SoulExchange,
        SoulSelect,
        SoulWeaponCombine,
        SPStageFinish,
        SPStageSweepResult,
        StageFinish,
        StageSweepResult,
        StarUp,
        ToastMessage,
        TreasureBoxConfirm,
        TurntableReward,
        Tutorials,
        UniversalExchange,
        UniversalFragment,
        VIPTips,
        VipUp,
        VisitFriend,
    }

    public enum MsgType
    {
        /// <summary>
        /// Toast 0, Common 1, GoGameLobby 2 and Other 3, by position.
        /// </summary>
        Toast,
        Common,
        GoGameLobby,
        Other,
    }
    #endregion

    #region Master Data
    /// <summary>
    /// 企劃表 (伺服器的 master data 鍵值, 亦為存檔名稱)
    /// </summary>
    public enum MasterData
    {
        /// <summary>
        /// The names double as server keys and save names, so a rename changes both.
        /// stage_type_data comes first, ahead of the alphabetical rest, which gives it value 0;
        /// every other member's value is its position, so area_box_data is 1.
        /// </summary>
        stage_type_data,
        area_box_data,
        area_data,
        attributes_data,
        cave_buff_data,
        cave_data,
        char_equip_data,
        char_fate_data,
        char_info_data,
        char_intimacy_data,
        char_level_data,
        char_quality_data,
        char_rarity_data,
        char_skill_data,
        char_voice_info_data,
        character_data,
        cmn_reward_data,
        daily_reward_data,
        effect_data,
        enemy_group_data,
        energy_charge_data,
        equip_data,
        equip_level_data,
        equip_quality_data,
        equip_rarity_data,
        event_boss_data,
        event_boss_rank_data,
        event_data,
        event_pvp_class_data,
        exceed_skill_data,
        exceed_table_data,
        explore_data,
        explore_level_data,
        explore_timereward_data,
        fate_data,
        formula_table_data,
        furniture_data,
        game_settings_table_data,
        giftbox_reward_data,
        guardian_data,
        guardian_lv_data,
        guild_castle_data,
        house_data,
        intimacy_lv_data,
        item_data,
        m_creature_data,
        map_reward_data,
        mission_data,
        money_charge_data,
        pk_reward_data,
        power_table_data,
        practice_data,
        quality_disp_data,
        role_ambiguous_value_data,
        rule_description_setting_data,
        shop_discount_data,
        skill_data,
        skill_level_data,
        skill_power_table_data,
        soul_elc_data,
        soul_number_data,
        soul_quench_data,
        soul_star_data,
        soul_weapon_data,
        soul_weapon_number_data,
        stage_data,
        stage_drop_data,
        star_box_data,
        status_data,
        story_data,
        story_script_data,
        trans_data,
        ui_activate_data,
        user_level_data,
        vip_data,
        vip_info_data,
        vip_pack_data,
    }

    /// <summary>
    /// 傷害公式 (effect_data.effect_resource)
    /// </summary>
    public static class Formula20 { public const string formula_20_1 = "formula_20_1"; }
    /// <summary>
    /// As with Formula20 above, each constant's text equals its own name, so effect_resource
    /// strings compare to it directly. Formula22 and Formula31 hold two variants each; the others
    /// hold one.
    /// </summary>
    public static class Formula21 { public const string formula_21_1 = "formula_21_1"; }
    public static class Formula22 { public const string formula_22_1 = "formula_22_1"; public const string formula_22_2 = "formula_22_2"; }
    public static class Formula23 { public const string formula_23_1 = "formula_23_1"; }
    public static class Formula28 { public const string formula_28_1 = "formula_28_1"; }
    public static class Formula29 { public const string formula_29_1 = "formula_29_1"; }
    public static class Formula30 { public const string formula_30_1 = "formula_30_1"; }
    public static class Formula31 { public const string formula_31_1 = "formula_31_1"; public const string formula_31_2 = "formula_31_2"; }
    public static class Formula32 { public const string formula_32_1 = "formula_32_1"; }
    public static class Formula34 { public const string formula_34_1 = "formula_34_1"; }
    public static class Formula41 { public const string formula_41_1 = "formula_41_1"; }
    public static class Formula45 { public const string formula_45_1 = "formula_45_1"; }
    public static class Formula46 { public const string formula_46_1 = "formula_46_1"; }
    public static class Formula50 { public const string formula_50_1 = "formula_50_1"; }
    #endregion

    #region Reward / Item
    /// <summary>
    /// 獎勵類型 (伺服器 reward_type: 2 道具, 3 貨幣, 4 經驗)
    /// </summary>
    public enum ItemOneSlotType
    {
        /// <summary>
        /// None 0 is the default; 1 to 9 are the distinct slot types.
        /// </summary>
        None = 0,
        unit = 1,
        Item = 2,
        Currency = 3,
        Exp = 4,
        Ap = 5,
        RoomExp = 6,
        UnitWithNoLv = 7,
        TrainingMethod = 8,
        Event = 9,

        /// <summary>
        /// ITEM, Data, equip, Charater, Lv_Card and 經驗書 all alias Item (2). So
        /// ItemOneSlotType.equip == ItemOneSlotType.Item is true, and ToString on 2 returns one of
        /// the seven names.
        /// </summary>
        ITEM = Item,
        Data = Item,
        equip = Item,
        Charater = Item,
        Lv_Card = Item,
        經驗書 = Item,
    }

    public enum ItemIconType
    {
        /// <summary>
        /// ItemIconType, RewardIdType, MailRewardType and EVENT_REWARD_TYPE each have a single
        /// member equal to ItemOneSlotType.Item, so any of them cast to int is 2.
        /// </summary>
        ITEM = ItemOneSlotType.Item,
    }

    public enum RewardIdType
    {
        Item = ItemOneSlotType.Item,
    }

    public enum MailRewardType
    {
        Item = ItemOneSlotType.Item,
    }

    public enum EVENT_REWARD_TYPE
    {
        Equipment = ItemOneSlotType.Item,
    }

    /// <summary>
    /// 道具類型 (item_data.type)
    /// </summary>
    public enum CharacterType
    {
        /// <summary>
        /// Explicit 1, 3, 4 and 6. 2 and 5 have no name here, so (CharacterType)2 is a legal value
        /// that Enum.IsDefined reports as undefined.
        /// </summary>
        normal = 1,
        chara_fragment = 3,
        pet_fragment = 4,
        weapon = 6,
    }

    /// <summary>
    /// 背包分頁, 數值同道具類型 (item_data.type)
    /// </summary>
    public enum BAG_TAB_TYPE
    {
        /// <summary>
        /// Tabs 1 to 6 line up with item types by value:
        /// (BAG_TAB_TYPE)(int)CharacterType.pet_fragment is SoulFragment (4), and weapon (6)
        /// becomes SoulWeapon. All (0) matches no item type.
        /// </summary>
        All = 0,
        Item = 1,
        Material = 2,
        Fragment = 3,
        SoulFragment = 4,
        Other = 5,
        SoulWeapon = 6,
    }

    /// <summary>
    /// 帶等級的道具類型 (item_data.type: 6 靈魂武器, 4 靈魂碎片)
    /// </summary>
    public enum ItemType
    {
        /// <summary>
        /// Every member equals either CharacterType.weapon (6) or CharacterType.pet_fragment (4),
        /// so the values can't tell these names apart: ItemType.Lv == ItemType.Decomposition is
        /// true, and a switch can hold only one case for 6 and one for 4.
        /// </summary>
        weapon = CharacterType.weapon,
        normal_stone = CharacterType.pet_fragment,
        Equipment = CharacterType.weapon,
        UnitMaterial = CharacterType.pet_fragment,
        Char_Type = CharacterType.weapon,
        Pieces = CharacterType.pet_fragment,
        ITEM_TYPE_WEAPON = CharacterType.weapon,
        ITEM_TYPE_GEM = CharacterType.pet_fragment,
        HORN_ITEM = CharacterType.weapon,
        COMPASS_ITEM = CharacterType.pet_fragment,
        MaterialAll = CharacterType.weapon,
        Card_Material = CharacterType.pet_fragment,
        Decomposition = CharacterType.weapon,
        Lv = CharacterType.weapon,
        Lv2 = CharacterType.pet_fragment,
        Redemption = CharacterType.weapon,
        QuartzExchange = CharacterType.pet_fragment,
        CornucopiaEffect = CharacterType.weapon,
        CornucopiaDamage = CharacterType.pet_fragment,
        Character = CharacterType.weapon,
        Equitment = CharacterType.pet_fragment,
        EVOLUTION = CharacterType.weapon,
        FAVORITE_ITEM = CharacterType.pet_fragment,
    }

    public enum ITEM_TYPE
    {
        /// <summary>
        /// Weapon 6 and Armor 4, the same two numbers ItemType uses.
        /// </summary>
        Weapon = CharacterType.weapon,
        Armor = CharacterType.pet_fragment,
    }

    public static class Item_TYPE
    {
        /// <summary>
        /// Unlike the enums around them, these are plain int constants, so they compare with
        /// integer item types without a cast: MAT_SKILL is 6 and MAT_DEV is 4.
        /// </summary>
        public const int MAT_SKILL = (int)CharacterType.weapon;
        public const int MAT_DEV = (int)CharacterType.pet_fragment;
    }

    public enum Item_Type
    {
        /// <summary>
        /// EquipMaterial is 6 and Gashapon is 4.
        /// </summary>
        EquipMaterial = CharacterType.weapon,
        Gashapon = CharacterType.pet_fragment,
    }

    /// <summary>
    /// 道具可否丟棄 (item_data.abandon)
    /// </summary>
    public enum ITEM_ABANDON_TYPE
    {
        /// <summary>
        /// None 0 is also the default value.
        /// </summary>
        None = 0,
        Sell = 1,
        Decompose = 2,
    }

    public enum ITEM_ABANDON
    {
        /// <summary>
        /// CAN_USE is 1, the same number as ITEM_ABANDON_TYPE.Sell, but the two types are unrelated
        /// to the compiler, so comparing them needs a cast.
        /// </summary>
        CAN_USE = 1,
    }

    public enum ItemDisplaySituation
    {
        /// <summary>
        /// Normal 0 through Equip 3, by position.
        /// </summary>
        Normal,
        Use,
        Cost,
        Equip,
    }

    /// <summary>
    /// 貨幣編號 (伺服器 currency_type / reward_id), 小寫名稱同 Player_Me.user_data 欄位
    /// </summary>
    public enum Currency
    {
        /// <summary>
        /// Contiguous from 1 to 12 with no 0 member, so default(Currency) is an unnamed 0 that none
        /// of the CONST currency tables contain.
        /// </summary>
        gold = 1,
        honor_gold = 2,
        honor_silver = 3,
        ordeal_gold = 4,
        guild_gold = 5,
        equip_frag_gold = 6,
        quartz = 7,
        friend_point = 8,
        wood_point = 9,
        stone_point = 10,
        exp_point = 11,
        room_exp_point = 12,

        /// <summary>
        /// GOLD is 1, EXP is 11 and CharFragment is 6, so lookups with them return the gold,
        /// exp_point and equip_frag_gold rows of the CONST tables.
        /// </summary>
        GOLD = gold,
        EXP = exp_point,
        CharFragment = equip_frag_gold,   // 碎片幣: Item_OneSlot 的貨幣表只認得上列貨幣
    }

    public enum Game_Resource_Type
    {
        /// <summary>
        /// equip_box 0 and skill_sphere 1, by position.
        /// </summary>
        equip_box,
        skill_sphere,
    }

    public enum RoomReward
    {
        House,
    }

    public enum REWARD_STATUS
    {
        /// <summary>
        /// RECEIVABLE 1 and RECEIVED 3. The value 2 has no name, though a cast from 2 still
        /// succeeds.
        /// </summary>
        RECEIVABLE = 1,
        RECEIVED = 3,
    }
    #endregion

    #region Character
    /// <summary>
    /// 屬性編號 (伺服器 value_type / prop_N); 小寫名稱同 power_table_data 與企劃表欄位, 0 為無
    /// </summary>
    public enum StatType
    {
        /// <summary>
        /// Explicit 0 to 35 without gaps, with names matching data columns as the summary says, so
        /// Enum.Parse of the column name p_atk gives 2.
        /// </summary>
        empty = 0,
        hp = 1,
        p_atk = 2,
        m_atk = 3,
        pm_atk = 4,
        p_def = 5,
        m_def = 6,
        pm_def = 7,
        penetration = 8,
        hit_rate = 9,
        dodge_rate = 10,
        crit_rate = 11,
        crit_resist_rate = 12,
        crit_dmg_rate = 13,
        crit_dmg_reduction_rate = 14,
        p_dmg_rate = 15,
        m_dmg_rate = 16,
        all_dmg_rate = 17,
        p_dmg_reduction_rate = 18,
        m_dmg_reduction_rate = 19,
        all_dmg_reduction_rate = 20,
        reflect_dmg_reduction_rate = 21,
        heal_rate = 22,
        healed_rate = 23,
        max_hp_regen_rate = 24,
        energy_regen_rate = 25,
        cd_reduction_rate = 26,
        shield_rate = 27,
        hp_rate = 28,
        p_atk_rate = 29,
        m_atk_rate = 30,
        pm_atk_rate = 31,
        p_def_rate = 32,
        m_def_rate = 33,
        pm_def_rate = 34,
        penetration_rate = 35,

        /// <summary>
        /// none, None and NONE alias empty (0), so Enum.GetName(typeof(StatType), 0) returns one of
        /// the four names, not necessarily empty.
        /// </summary>
        none = empty,
        None = empty,
        NONE = empty,

        // 顯示為整數 (不加%) 的屬性
        HP = 101,
        /// <summary>
        /// The integer-display stats occupy 101 to 108, clear of 0 to 35. HP above is 101 while hp
        /// is 1; those names differ only in case.
        /// </summary>
        Attack = 102,
        P_Attack = 103,
        M_Attack = 104,
        BP = 105,
        Burst_Critical_Rate = 106,
        Critical_Point = 107,
        Critical_Resistance = 108,
    }

    public enum CharacterStatType
    {
        /// <summary>
        /// Attack 0, P_Attack 1 and M_Attack 2, by position. These don't match StatType.Attack
        /// (102) and its neighbours, so a cast between the two enums does not keep the name.
        /// </summary>
        Attack,
        P_Attack,
        M_Attack,
    }

    /// <summary>
    /// 職業 (character_data.career 大於 CONST.MAGIC_CAREER_END_INDEX 為法系)
    /// </summary>
    public enum CharCareerType
    {
        /// <summary>
        /// The summary compares career against CONST.MAGIC_CAREER_END_INDEX (4): career 4 counts as
        /// physical and 5 as magical. Warrior and Magician alias Physical 0 and Magical 1.
        /// </summary>
        Physical = 0,
        Magical = 1,

        Warrior = Physical,
        Magician = Magical,
    }

    public static class CareerType
    {
        /// <summary>
        /// CareerType.Physical and Career.Physical are const copies of CharCareerType.Physical (0),
        /// so they equal it and each other.
        /// </summary>
        public const CharCareerType Physical = CharCareerType.Physical;
    }

    public static class Career
    {
        public const CharCareerType Physical = CharCareerType.Physical;
    }

    /// <summary>
    /// 品質外框 (quality_disp_data.equip_frame)
    /// </summary>
    public enum CharacterQuality
    {
        /// <summary>
        /// Explicit 1 to 7 from White to Gold, with no 0. CONST.characterQualityDic and
        /// characterQualityGradientDic each have a row for every member.
        /// </summary>
        White = 1,
        Green = 2,
        Blue = 3,
        Purple = 4,
        Orange = 5,
        Red = 6,
        Gold = 7,
    }

    /// <summary>
    /// 稀有度 (character_data.talent)
    /// </summary>
    public enum CharacterTalent
    {
        /// <summary>
        /// Explicit 11 to 14, one per CONST rarity sprite from CHARACTERLEVELR to CHARACTERLEVELUR.
        /// </summary>
        R = 11,
        SR = 12,
        SSR = 13,
        UR = 14,
    }

    public enum CharacterTagType
    {
        Job,
        Weapon,
    }

    /// <summary>
    /// 技能欄位 (skill_info): Exp 覺醒技, 其等級同技能 2 (SkillManager.AwakenSkill 的 "6")
    /// </summary>
    public enum CharacterSkill
    {
        Exp = 6,
    }

    public enum CharDisplayType
    {
        narrow,
        wide,
    }

    /// <summary>
    /// 裝備欄位 (0~3 一般, 4 勳章, 5 印章)
    /// </summary>
    public enum EquipType
    {
        /// <summary>
        /// The real slots are 0 to 5, and Count (6) is their number, so an array of length
        /// (int)EquipType.Count has one cell per slot. Enum.GetValues also returns Count and the
        /// aliases tool, Acc_1 and Acc_2, so looping over it visits 0, 2 and 3 twice and 6 once
        /// past the slots.
        /// </summary>
        Weapon = 0,
        Cloth = 1,
        Artifact_A = 2,
        Artifact_B = 3,
        Medal = 4,
        Seal = 5,
        Count = 6,

        tool = Weapon,
        Acc_1 = Artifact_A,
        Acc_2 = Artifact_B,
    }

    public enum EquipTabType
    {
        Enchant,
        Upgrade,
    }

    /// <summary>
    /// 裝備升級方式 (Equip_Upgrade)
    /// </summary>
    public enum LevelUpType
    {
        /// <summary>
        /// Normal 0 through QualityUp 3, by position.
        /// </summary>
        Normal,
        OneKey,
        StarUp,
        QualityUp,
    }

    public enum PlayerType
    {
        /// <summary>
        /// Player 0, Enemy 1 and Arena 2, by position.
        /// </summary>
        Player,
        Enemy,
        Arena,
    }

    /// <summary>
    /// 技能目標陣營 (effect_data.target_faction)
    /// </summary>
    public enum TargetFaction
    {
        /// <summary>
        /// Explicit 1 to 4. 0 has no name, so an unset field matches no faction.
        /// </summary>
        Self = 1,
        Friendly = 2,
        Enemy = 3,
        Both = 4,
    }

    /// <summary>
    /// 技能目標選擇 (effect_data.target_type)
    /// </summary>
    public enum TargetType
    {
        /// <summary>
        /// Explicit 1 to 13, also with no 0 member.
        /// </summary>
        Self = 1,
        All = 2,
        Current = 3,
        Random = 4,
        Near = 5,
        Far = 6,
        Melee = 7,
        MidRange = 8,
        Range = 9,
        Last = 10,
        HP = 11,
        Value = 12,
        Status = 13,
    }

    // numbered as DataManager.SortUnitByType reads them (1 party order, 2 power, 3 talent, 4 level, 5 star, 6 quality)
    public enum SORT_TYPE
    {
        /// <summary>
        /// The implicit values follow the numbering in the comment above, from None 0 and Party 1
        /// up to Quality 6, so moving a member changes which sort it selects.
        /// </summary>
        None,
        Party,
        Power,
        Rarity,
        Level,
        Starlevel,
        Quality,
    }

    /// <summary>
    /// 選擇隊伍的用途 (Popup_SelectUnit)
    /// </summary>
    public enum SelectType
    {
        /// <summary>
        /// Unit 0 through GuildBattle 9, by position.
        /// </summary>
        Unit,
        Leader,
        SPParty,
        PvP,
        PvPDef,
        Cave,
        Explore,
        EventBoss,
        EventPvp,
        GuildBattle,
    }
    #endregion

    #region Stage
    /// <summary>
    /// 關卡類型 (stage_data.type)
    /// </summary>
    public enum StageType
    {
        /// <summary>
        /// Declared out of numeric order and with gaps: Prologue 7 follows Cave 5, and the elite
        /// type 2 has no member, so casting an elite stage type gives the unnamed value 2.
        /// </summary>
        None = 0,
        Main = 1,
        // 2 是精英關卡 (AreaType.Elite, DataManager.GetStageAreaType 以同一個 type 讀取), SP關卡另外編號
        Coin = 21,
        Exp = 22,
        Challenge = 23,
        Cave = 5,
        Arena = 9,
        Prologue = 7,
        GuildWar = 10,
        EventBoss = 11,
        EventPvp = 16,
        // 角色關卡: player/unit_stage 的 stage_data 以此為鍵 (CharStage_Main 以 type - 12 對應三個分頁)
        CharMain = 13,
        /// <summary>
        /// Following the comment above, type - 12 gives the tab: CharMain 13 gives 1, CharLove 14
        /// gives 2 and CharSecret 15 gives 3.
        /// </summary>
        CharLove = 14,
        CharSecret = 15,
    }

    /// <summary>
    /// 區域類型 (area_data.group)
    /// </summary>
    public enum AreaType
    {
        /// <summary>
        /// The daily areas run from Monday 31 to Sunday 37 in declaration order, so Daily_Monday +
        /// n, for n from 0 to 6, steps through the week.
        /// </summary>
        Normal = 1,
        Elite = 2,
        Daily_Monday = 31,
        Daily_Tuesday = 32,
        Daily_Wednesday = 33,
        Daily_Thursday = 34,
        Daily_Friday = 35,
        Daily_Saturday = 36,
        Daily_Sunday = 37,
    }

    public enum StageRank
    {
        /// <summary>
        /// c 0 up to sss 5 in ascending order, so comparing values, as in rank &gt;= StageRank.a,
        /// orders ranks from c to sss.
        /// </summary>
        c,
        b,
        a,
        s,
        ss,
        sss,
    }

    public enum BoxOpenType
    {
        /// <summary>
        /// CanNotOpen 0, CanOpen 1 and Opened 2, so an unset box state reads as CanNotOpen.
        /// </summary>
        CanNotOpen,
        CanOpen,
        Opened,
    }

    public enum TreasureBoxType
    {
        Area,
        Star,
    }

    public enum FIELD_EXPLORE_AREA_STATUS
    {
        /// <summary>
        /// LOCK 0 is the default, followed by IDLE, EXPLORING and EXPLORE_DONE in that order.
        /// </summary>
        LOCK,
        IDLE,
        EXPLORING,
        EXPLORE_DONE,
    }
    #endregion

    #region Shop / Gacha / IAP
    /// <summary>
    /// 商店編號 (Player_Shop_Info 的鍵值)
    /// </summary>
    public enum SHOP_STORE_TYPE
    {
        /// <summary>
        /// Explicit 1 to 6. CONST.shopStoreCurrencyMapDic has an entry for each, with Normal and
        /// Travel both priced in gold.
        /// </summary>
        Normal = 1,
        HonorGold = 2,
        HonorSilver = 3,
        Guild = 4,
        Equip = 5,
        Travel = 6,
    }

    public enum IAP_TYPE
    {
        /// <summary>
        /// Normal 1, Month 2 and Sales 3; 0 is unnamed.
        /// </summary>
        Normal = 1,
        Month = 2,
        Sales = 3,
    }

    public enum RewardType
    {
        Quartz = 1,
        IAP = 2,
    }

    public enum GACHA_STATE
    {
        /// <summary>
        /// Normal 0 is the default state, followed by Free 1 through Stop 4.
        /// </summary>
        Normal = 0,
        Free = 1,
        Discount = 2,
        UseItem = 3,
        Stop = 4,
    }

    public enum GACHA_TAB_TYPE
    {
        All = 0,
        Character = 1,
    }

    public enum GACHA_REWARD_TYPE
    {
        /// <summary>
        /// Unit 1 and Item 2, mirrored by CONST.GACHA_REWARD_TYPE, so a cast between the two
        /// through int keeps the name.
        /// </summary>
        Unit = 1,
        Item = 2,
    }

    public enum GACHA_TIMELINE_TYPE
    {
        /// <summary>
        /// Character 1, Item 2 and Universal 3. Its 1 and 2 share numbers with GACHA_REWARD_TYPE,
        /// but the types are separate and need a cast.
        /// </summary>
        Character = 1,
        Item = 2,
        Universal = 3,
    }
    #endregion

    #region Event / Mission
    /// <summary>
    /// 活動類型 (Event_Get_Activity_List 的 activity_type), 名稱同活動面板物件名稱
    /// </summary>
    public enum EVENT_TYPE
    {
        /// <summary>
        /// Explicit 1 to 18 without gaps. As the summary notes, the member name also names the
        /// event panel object, so renaming a member breaks that lookup even though its number
        /// stays.
        /// </summary>
        TimeLimitShop = 1,
        BonusShop = 2,
        ConsumptionPoints = 3,
        AccumulationPurchase = 4,
        AccumulationConsumption = 5,
        OneTimesPurchase = 6,
        ContinuousPurchase = 7,
        GrowFunds = 8,
        LevelIAP = 9,
        FirstPurchase = 10,
        TimeLimitLogin = 11,
        TimeLimitMission = 12,
        ReceiveAP = 13,
        ItemExchange = 14,
        NewServerCompetition = 15,
        Turntable = 16,
        FlowerCard = 17,
        DrawLots = 18,
    }

    public enum ActivityRankingListRardType
    {
        /// <summary>
        /// ActivityRankingListRardType, ActivityRankingListButtonStatus and
        /// SingleCostRewardButtonStatus each name only the value 1.
        /// </summary>
        MISSION = 1,
    }

    public enum ActivityRankingListButtonStatus
    {
        WAIT_FOR_RECEIVE = 1,
    }

    public enum SingleCostRewardButtonStatus
    {
        WAIT_FOR_RECEIVE = 1,
    }

    /// <summary>
    /// 任務前往按鈕 (mission_data.movetype)
    /// </summary>
    public enum BUTTON_GOTO_TYPE
    {
        /// <summary>
        /// Explicit 1 to 4; 0 is unnamed.
        /// </summary>
        BUY_AP = 1,
        BUY_GOLD = 2,
        MEMBER = 3,
        EVENT_STAGE = 4,
    }

    /// <summary>
    /// 取得途徑
    /// </summary>
    public enum GetWayType
    {
        /// <summary>
        /// GetWayType (1 to 5), GetWayChallengeType (1 to 4) and GetWayEventType (1 to 3) all start
        /// at 1, so 0 is unnamed in all three.
        /// </summary>
        Stage = 1,
        Shop = 2,
        Gacha = 3,
        Challenge = 4,
        Event = 5,
    }

    public enum GetWayChallengeType
    {
        Arena = 1,
        Cave = 2,
        Explore = 3,
        Tower = 4,
    }

    public enum GetWayEventType
    {
        Event = 1,
        FirstPurchase = 2,
        Vip = 3,
    }

    /// <summary>
    /// 功能開放編號 (ui_activate_data 的鍵值)
    /// </summary>
    public enum UI_ACTIVE_TYPE
    {
        /// <summary>
        /// Explicit 1 to 13. UIActivateFuncType below continues at 14 and 15, so the two sets of
        /// numbers never overlap.
        /// </summary>
        LobbyPractice = 1,
        Practice = 2,
        Soul = 3,
        Soul_Weapon = 4,
        Myth_Monster = 5,
        Gold_Challenge = 6,
        Exp_Challenge = 7,
        Frag_Challenge = 8,
        Explore = 9,
        Arena = 10,
        Cave = 11,
        Endless_Abyss = 12,
        CharStage = 13,
    }

    public enum UIActivateFuncType
    {
        UI_EQUIP_MEDAL = 14,
        UI_EQUIP_SEAL = 15,
    }
    #endregion

    #region Mail / Friend / Guild
    /// <summary>
    /// 信件狀態 (Mail_List state)
    /// </summary>
    public enum MailState
    {
        /// <summary>
        /// IsNotRead 0 is the default, so an unset state reads as unread; IsRead is 1 and
        /// IsReceived is 2.
        /// </summary>
        IsNotRead = 0,
        IsRead = 1,
        IsReceived = 2,
    }

    public enum OfficialMailType
    {
        Battle = 1,
    }

    public enum FRIEND_ONESLOT_TYPE
    {
        /// <summary>
        /// None 0 is the default slot type.
        /// </summary>
        None,
        FriendList,
        AddFriend,
        VerifyFriend,
    }

    public enum ChangeNameType
    {
        Player,
        Guild,
    }

    /// <summary>
    /// 公會加入方式 (corps_type)
    /// </summary>
    public enum GuildSetting
    {
        /// <summary>
        /// Explicit 1 to 3; 0 is unnamed.
        /// </summary>
        Free = 1,
        CanJoin = 2,
        CanNotJoin = 3,
    }

    /// <summary>
    /// 公會申請狀態 (application_type)
    /// </summary>
    public enum GuildState
    {
        /// <summary>
        /// Null 0 through Leave 4, so an unset state equals Null.
        /// </summary>
        Null = 0,
        Waiting = 1,
        Joined = 2,
        Refuse = 3,
        Leave = 4,
    }

    public enum PageType
    {
        /// <summary>
        /// GuildList 0 through GuildBattle 7, by position.
        /// </summary>
        GuildList,
        Search,
        Create,
        Waiting,
        Guild,
        MessageBoard,
        GuildSetting,
        GuildBattle,
    }

    public enum SearchType
    {
        /// <summary>
        /// ALL 0, NAME 1, APPLICATION 2 and SELF 3, by position.
        /// </summary>
        ALL,
        NAME,
        APPLICATION,
        SELF,
    }
    #endregion

    public enum Weather
    {
        /// <summary>
        /// EarlyMorning 0 through Night 3, by position, so the values follow the order listed.
        /// </summary>
        EarlyMorning,
        DayTime,
        Duck,
        Night,
    }
}
