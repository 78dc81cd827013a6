/*
 * Holds the game's shared constants in one static class: panel part lists keyed by
 * ENUM.GamePanelType, server status icons, PlayerPrefs key prefixes, timer keys, sound and sprite
 * names, colour tables per currency and per quality, gameplay limits, and a few enums that borrow
 * their numbers from ENUM types. The const and static readonly members are fixed when the class is
 * first touched. The readonly dictionaries cannot be reassigned, but callers can still change
 * their contents. A duplicate key in any collection initializer would throw during type
 * initialization, so that error would surface on first use of CONST. Only Player_Uid and
 * CDN_DOWNLOAD_PATH compute a value. They read the GameAPI and GameSettings singletons on every
 * access, so their results follow whatever those singletons hold at that moment.
 */
using System.Collections.Generic;
using UnityEngine;
using ElneRo;

/// <summary>
/// 遊戲常數: 面板部件, 圖片名稱, 音效, 存檔鍵值, 計時器鍵值...
/// </summary>
public static class CONST
{
    #region Panel
    /// <summary>
    /// 每個全畫面面板的部件預製物 (Resources/Panels/), 共用的部件 (Member_Top, Member_Bot...) 只載入一次
    /// </summary>
    public static readonly Dictionary<ENUM.GamePanelType, string[]> PanelInfoDict = new Dictionary<ENUM.GamePanelType, string[]>
    {
        { ENUM.GamePanelType.GameLogo, new string[] { "GameLogo_Main" } },
        { ENUM.GamePanelType.Title, new string[] { "Title_Main" } },
        { ENUM.GamePanelType.GameLobby, new string[] { "GameLobby_Top", "GameLobby_Main", "GameLobby_Bottom" } },
        { ENUM.GamePanelType.Arena, new string[] { "Member_Top", "Arena_Main" } },
        { ENUM.GamePanelType.Bag, new string[] { "Member_Top", "Bag_Main" } },
        { ENUM.GamePanelType.Cave, new string[] { "Member_Top", "Cave_Main" } },
        { ENUM.GamePanelType.CharStage, new string[] { "Member_Top", "CharStage_Main" } },
        { ENUM.GamePanelType.Collection, new string[] { "Collection_Main" } },
        { ENUM.GamePanelType.DailyStage, new string[] { "Member_Top", "DailyStage_Main", "Stage_Bottom" } },
        { ENUM.GamePanelType.Equip, new string[] { "Member_Top", "Equip_Main", "Member_Bot" } },
        { ENUM.GamePanelType.Event, new string[] { "Member_Top", "Event_Main" } },
        { ENUM.GamePanelType.EventBoss, new string[] { "Member_Top", "EventBoss_Main" } },
        { ENUM.GamePanelType.EventIAP, new string[] { "Member_Top", "EventIAP_Main" } },
        { ENUM.GamePanelType.EventPvp, new string[] { "Member_Top", "EventPvp_Main" } },
        { ENUM.GamePanelType.EventSevenDays, new string[] { "SevenDays_Main" } },
        { ENUM.GamePanelType.EventSevenDaysExtended, new string[] { "SevenDaysExtended_Main" } },
        { ENUM.GamePanelType.EventStage, new string[] { "Member_Top", "EventStage_Main" } },
        { ENUM.GamePanelType.ExploreChoiceDifficulty, new string[] { "Member_Top", "ExploreChoiceDifficulty_Main", "SPStage_Bottom" } },
        { ENUM.GamePanelType.FieldExploration, new string[] { "Member_Top", "FieldExploration_Main", "SPStage_Bottom" } },
        { ENUM.GamePanelType.FirstPurchase, new string[] { "Member_Top", "FirstPurchase_Main" } },
        { ENUM.GamePanelType.Forging, new string[] { "Member_Top", "Forging_Main", "Member_Bot" } },
        { ENUM.GamePanelType.GachaInfo, new string[] { "Member_Top", "GachaInfo_Main" } },
        { ENUM.GamePanelType.GachaShow, new string[] { "GachaShow_Main" } },
        { ENUM.GamePanelType.Gameplay, new string[] { "Gameplay_Main" } },
        { ENUM.GamePanelType.Guardian, new string[] { "Member_Top", "Guardian_Main" } },
        { ENUM.GamePanelType.Guild, new string[] { "Member_Top", "Guild_Main" } },
        { ENUM.GamePanelType.GuildIsland, new string[] { "GuildIsland_Main" } },
        { ENUM.GamePanelType.GuildWar, new string[] { "GuildWar_Main" } },
        { ENUM.GamePanelType.IAP, new string[] { "Member_Top", "IAP_Main" } },
        { ENUM.GamePanelType.Improve, new string[] { "Member_Top", "ImproveMenu" } },
        { ENUM.GamePanelType.Leaderboard, new string[] { "Member_Top", "Leaderboard_Main" } },
        { ENUM.GamePanelType.Mail, new string[] { "Member_Top", "Mail_Main" } },
        { ENUM.GamePanelType.Mission, new string[] { "Member_Top", "Mission_Main" } },
        { ENUM.GamePanelType.MythEquip, new string[] { "MythEquip_Main" } },
        { ENUM.GamePanelType.MythMonster, new string[] { "Member_Top", "MythMonster_Main" } },
        { ENUM.GamePanelType.NewBag, new string[] { "Member_Top", "NewBag_Main" } },
        { ENUM.GamePanelType.Novel, new string[] { "Novel_Main" } },
        { ENUM.GamePanelType.Party, new string[] { "Member_Top", "Party_Main", "Party_Bot" } },
        { ENUM.GamePanelType.PartyUnitInfo, new string[] { "Member_Top", "PartyUnitInfo_Main" } },
        { ENUM.GamePanelType.PartyUnitSelect, new string[] { "Member_Top", "PartyUnitSelect_Main" } },
        { ENUM.GamePanelType.Practice, new string[] { "Member_Top", "Practice_Main", "Member_Bot" } },
        { ENUM.GamePanelType.PracticeMenu, new string[] { "Member_Top", "PracticeMenu_Main" } },
        { ENUM.GamePanelType.Room, new string[] { "Room_Main" } },
        { ENUM.GamePanelType.RoomFriend, new string[] { "RoomFriend_Main" } },
        { ENUM.GamePanelType.Shop, new string[] { "Member_Top", "Shop_Main" } },
        { ENUM.GamePanelType.SignIn, new string[] { "Member_Top", "SignIn_Main" } },
        { ENUM.GamePanelType.Soul, new string[] { "Member_Top", "Soul_Main", "Member_Bot" } },
        { ENUM.GamePanelType.SoulWeapon, new string[] { "Member_Top", "SoulWeapon_Main", "Member_Bot" } },
        { ENUM.GamePanelType.SPStage, new string[] { "Member_Top", "SPStage_Main", "SPStage_Bottom" } },
        { ENUM.GamePanelType.Stage, new string[] { "Member_Top", "Stage_Main", "Stage_Bottom" } },
        { ENUM.GamePanelType.TravelShop, new string[] { "Member_Top", "TravelShop_Main" } },
        { ENUM.GamePanelType.UserReturn, new string[] { "UserReturn_Main" } },
    };
    #endregion

    #region Player / Server
    /// <summary>
    /// 目前登入玩家的uid, 接在存檔鍵值後面區分玩家
    /// </summary>
    public static string Player_Uid
    {
        // Not cached: GameAPI.GetLogin is queried on each read, so the uid always reflects the
        // login object held at the moment of the call.
        get
        {
            APIClass.Login login = MonoBehaviourSingleton<GameAPI>.Instance.GetLogin();
            // A null login gives string.Empty instead of throwing. A key built as a prefix below
            // plus Player_Uid is then just the bare prefix; after login, Stage_Show_Ids_ with uid
            // 1001 becomes Stage_Show_Ids_1001.
            return login != null ? login.uid : string.Empty;
        }
    }

    /// <summary>
    /// 資源下載位置, 與伺服器同一位址 (GameSettings.URL)
    /// </summary>
    public static string CDN_DOWNLOAD_PATH
    {
        // Rebuilt on every read. TrimEnd('/') strips every trailing slash before /cdn/ is
        // appended, so a URL ending in game, game/ or game// yields game/cdn/ in each case, and
        // the result always ends with a slash. A null URL throws NullReferenceException here.
        get { return MonoBehaviourSingleton<GameSettings>.Instance.URL.TrimEnd('/') + "/cdn/"; }
    }

    /// <summary>
    /// A const, so its value is compiled into each place that uses it; any assembly that refers to
    /// it must be rebuilt after a change.
    /// </summary>
    public const string GAME_BID = "com.elnero.game";

    // 伺服器狀態 (Server_List_Data.server_status) 的圖示
    public static readonly Dictionary<int, string> statusImageDic = new Dictionary<int, string>
    {
        { 0, "server_status_normal" },
        { 11, "server_status_maintain" },
        { 12, "server_status_busy" },
        { 13, "server_status_new" },
        { 14, "server_status_recommend" },
    };
    /// <summary>
    /// Tag backgrounds, separate from statusImageDic above. That dictionary only has keys 0 and 11
    /// to 14, so indexing it with any other server_status throws KeyNotFoundException unless the
    /// caller uses TryGetValue.
    /// </summary>
    public const string GREEN_BG_SPRITE_NAME = "server_tag_green";
    public const string RED_BG_SPRITE_NAME = "server_tag_red";
    #endregion

    #region PlayerPrefs Key
    /// <summary>
    /// Every PlayerPrefs key here is a prefix ending in an underscore, with the uid appended as the
    /// Player_Uid note says. Two accounts on one device therefore keep separate values;
    /// Area_Box_Show_Ids_ with uid 42 becomes Area_Box_Show_Ids_42.
    /// </summary>
    public const string Player_Perfs_Key_Area_Box_Show_Ids = "Area_Box_Show_Ids_";
    public const string Player_Perfs_Key_BigBannerIds = "BigBannerIds_";
    public const string Player_Perfs_Key_Event_Flower_Card_Skip_Draw_Confirm = "Event_Flower_Card_Skip_Draw_Confirm_";
    public const string Player_Perfs_Key_Last_Building_State = "Last_Building_State_";
    public const string Player_Perfs_Key_Last_Entered_Elite_AreaId = "Last_Entered_Elite_AreaId_";
    public const string Player_Perfs_Key_Last_Entered_Normal_AreaId = "Last_Entered_Normal_AreaId_";
    public const string Player_Perfs_Key_Last_Entered_Stage_Type = "Last_Entered_Stage_Type_";
    public const string Player_Perfs_Key_New_First_Purchase_Fake_Time_Left = "New_First_Purchase_Fake_Time_Left_";
    public const string Player_Perfs_Key_Shop_Store_Type = "Shop_Store_Type_";
    public const string Player_Perfs_Key_Show_Stage_Bottom_Hint = "Show_Stage_Bottom_Hint_";
    public const string Player_Perfs_Key_Six_Star_Full_Particle = "Six_Star_Full_Particle_";
    public const string Player_Perfs_Key_SkipBigBanner = "SkipBigBanner_";
    /// <summary>
    /// PlayerPrefs finds entries by exact key, so changing any of these strings leaves values saved
    /// under the old text unreachable.
    /// </summary>
    public const string Player_Perfs_Key_Stage_Show_Ids = "Stage_Show_Ids_";
    public const string Player_Perfs_Key_Star_Box_Show_Ids = "Star_Box_Show_Ids_";
    public const string Player_Perfs_Key_friendListIds = "friendListIds_";
    public const string Player_Perfs_Key_friendListTabHasRedPoint = "friendListTabHasRedPoint_";
    public const string Player_Perfs_Key_friendVerifyIds = "friendVerifyIds_";
    public const string Player_Perfs_Key_friendVerifyTabHasRedPoint = "friendVerifyTabHasRedPoint_";
    /// <summary>
    /// These two use the Player_Perfs_Keys_ name prefix instead of Player_Perfs_Key_, but their
    /// values have the same underscore-terminated form.
    /// </summary>
    public const string Player_Perfs_Keys_Is_PvP_Defense_Team_Setted = "Is_PvP_Defense_Team_Setted_";
    public const string Player_Perfs_Keys_Open_New_System = "Open_New_System_";

    /// <summary>
    /// Has only New = 1. The default value 0 has no name, so a freshly created or unset value never
    /// equals New.
    /// </summary>
    public enum FRIEND_VERIFY_NEW_STATUS
    {
        New = 1,
    }
    #endregion

    #region Timer Key (Utility.ScheduleTimer)
    /// <summary>
    /// The AP and SP timer values are AP_TIME and SP_TIME, which differ from the constant names.
    /// Code that matches timers by string must use these values.
    /// </summary>
    public const string APTIMEKEY = "AP_TIME";
    public const string SPTIMEKEY = "SP_TIME";
    public const string GUILD_MSG_AUTO_REFRESH_TIME = "GUILD_MSG_AUTO_REFRESH_TIME";
    public const string GUILD_MSG_REFRESH_TIME = "GUILD_MSG_REFRESH_TIME";
    public const string GUILD_REFRESHLIST_TIME = "GUILD_REFRESHLIST_TIME";
    #endregion

    #region Sound
    /// <summary>
    /// Names passed to AudioManager.PlayEffect; ChatManager plays SE_Common when its chat button is
    /// clicked.
    /// </summary>
    public const string SE_Common = "SE_Common";
    public const string SE_Close = "SE_Close";
    public const string SE_Confirm = "SE_Confirm";
    public const string SE_Tab = "SE_Tab";
    #endregion

    #region Sprite Name
    /// <summary>
    /// Button sprites come in pairs, a _1 and a _2 variant for each of blue, green, red and yellow.
    /// </summary>
    public const string COMMON_BUTTON_BLUE_TYPE_ONE = "common_btn_blue_1";
    public const string COMMON_BUTTON_BLUE_TYPE_TWO = "common_btn_blue_2";
    public const string COMMON_BUTTON_GREEN_TYPE_ONE = "common_btn_green_1";
    public const string COMMON_BUTTON_GREEN_TYPE_TWO = "common_btn_green_2";
    public const string COMMON_BUTTON_RED_TYPE_ONE = "common_btn_red_1";
    public const string COMMON_BUTTON_RED_TYPE_TWO = "common_btn_red_2";
    public const string COMMON_BUTTON_YELLOW_TYPE_ONE = "common_btn_yellow_1";
    public const string COMMON_BUTTON_YELLOW_TYPE_TWO = "common_btn_yellow_2";

    /// <summary>
    /// Horizontal and vertical tab sprites in on and off states; TAB_HB_OFF_SPRITE_NAME has no
    /// matching on sprite here.
    /// </summary>
    public const string TAB_H_ON_SPRITE_NAME = "common_tab_h_on";
    public const string TAB_H_OFF_SPRITE_NAME = "common_tab_h_off";
    public const string TAB_HB_OFF_SPRITE_NAME = "common_tab_hb_off";
    public const string TAB_V_ON_SPRITE_NAME = "common_tab_v_on";
    public const string TAB_V_OFF_SPRITE_NAME = "common_tab_v_off";
    /// <summary>
    /// Eight hex digits each. Read as RRGGBBAA, FFFFFFFF is opaque white and 8C8C8CFF is opaque
    /// grey with every channel at 140 of 255.
    /// </summary>
    public const string TAB_ON_TEXT_COLOR = "FFFFFFFF";
    public const string TAB_OFF_TEXT_COLOR = "8C8C8CFF";

    // 後面接品質/稀有度/屬性編號
    public const string CHARACTER_FRAME_BASE_SPRITE_NAME = "common_frame_char_";
    /// <summary>
    /// These are prefixes like CHARACTER_FRAME_BASE_SPRITE_NAME above and take a number at the end,
    /// so appending 3 to EQUIP_FRAME_BASE_SPRITE_NAME gives common_frame_equip_3.
    /// </summary>
    public const string EQUIP_FRAME_BASE_SPRITE_NAME = "common_frame_equip_";
    public const string ITEM_FRAME_BASE_SPRITE_NAME = "common_frame_item_";
    public const string RANK_TAG_SPRITE_NAME = "common_rank_tag_";
    public const string STAGE_RANK_BASE_SPRITE_NAME = "stage_rank_";
    public const string FIGHTING_ICON_DEFAULT_NAME = "common_icon_stat_";

    /// <summary>
    /// One sprite per ENUM.CharacterTalent member (R 11, SR 12, SSR 13, UR 14). The talent numbers
    /// are not in the names, so a talent can't be turned into its sprite name by appending the
    /// number.
    /// </summary>
    public const string CHARACTERLEVELR = "common_rarity_r";
    public const string CHARACTERLEVELSR = "common_rarity_sr";
    public const string CHARACTERLEVELSSR = "common_rarity_ssr";
    public const string CHARACTERLEVELUR = "common_rarity_ur";

    public const string CHARACTER_STAR_SPRITE_NAME = "common_star";
    public const string CHARACTER_STAR_SPECIAL_SPRITE_NAME = "common_star_special";
    public const string LIGHT_STAR_SPRITE_NAME = "common_star_light";
    public const string DARK_STAR_SPRITE_NAME = "common_star_dark";

    public const string FRAGMENT = "common_icon_fragment";
    public const string SOULFRAGMENT = "common_icon_soul_fragment";
    public const string SOULWEAPON = "common_icon_soul_weapon";

    /// <summary>
    /// Has one entry for each of the twelve distinct Currency values 1 to 12. The aliases GOLD, EXP
    /// and CharFragment share values with gold, exp_point and equip_frag_gold, so they hit the same
    /// rows; [Currency.CharFragment] returns common_icon_equip_frag_gold. Currency 0 or any other
    /// undefined number throws KeyNotFoundException on the indexer.
    /// </summary>
    public static readonly Dictionary<ENUM.Currency, string> currencySpriteMapDic = new Dictionary<ENUM.Currency, string>
    {
        { ENUM.Currency.gold, "common_icon_gold" },
        { ENUM.Currency.quartz, "common_icon_quartz" },
        { ENUM.Currency.honor_gold, "common_icon_honor_gold" },
        { ENUM.Currency.honor_silver, "common_icon_honor_silver" },
        { ENUM.Currency.guild_gold, "common_icon_guild_gold" },
        { ENUM.Currency.equip_frag_gold, "common_icon_equip_frag_gold" },
        { ENUM.Currency.friend_point, "common_icon_friend_point" },
        { ENUM.Currency.ordeal_gold, "common_icon_ordeal_gold" },
        { ENUM.Currency.exp_point, "common_icon_exp" },
        { ENUM.Currency.room_exp_point, "common_icon_room_exp" },
        { ENUM.Currency.wood_point, "common_icon_wood" },
        { ENUM.Currency.stone_point, "common_icon_stone" },
    };
    #endregion

    #region Color
    /// <summary>
    /// Has the same twelve keys as currencySpriteMapDic. Each Color32 converts implicitly to a
    /// float Color by dividing every channel by 255, so gold (255, 255, 94) becomes about (1, 1,
    /// 0.369, 1). ordeal_gold, wood_point and stone_point share white, and exp_point and
    /// room_exp_point share one green.
    /// </summary>
    public static readonly Dictionary<ENUM.Currency, Color> currencyGradientColorMapDic = new Dictionary<ENUM.Currency, Color>
    {
        { ENUM.Currency.gold, new Color32(255, 255, 94, 255) },
        { ENUM.Currency.quartz, new Color32(96, 253, 251, 255) },
        { ENUM.Currency.honor_gold, new Color32(255, 200, 79, 255) },
        { ENUM.Currency.honor_silver, new Color32(177, 169, 143, 255) },
        { ENUM.Currency.guild_gold, new Color32(255, 106, 81, 255) },
        { ENUM.Currency.equip_frag_gold, new Color32(44, 173, 240, 255) },
        { ENUM.Currency.friend_point, new Color32(255, 128, 147, 255) },
        { ENUM.Currency.ordeal_gold, new Color32(255, 255, 255, 255) },
        { ENUM.Currency.exp_point, new Color32(162, 255, 117, 255) },
        { ENUM.Currency.room_exp_point, new Color32(162, 255, 117, 255) },
        { ENUM.Currency.wood_point, new Color32(255, 255, 255, 255) },
        { ENUM.Currency.stone_point, new Color32(255, 255, 255, 255) },
    };

    // 品質顏色 (文字)
    public static readonly Dictionary<ENUM.CharacterQuality, Color> characterQualityDic = new Dictionary<ENUM.CharacterQuality, Color>
    {
        { ENUM.CharacterQuality.White, new Color32(255, 255, 255, 255) },
        { ENUM.CharacterQuality.Green, new Color32(145, 255, 93, 255) },
        { ENUM.CharacterQuality.Blue, new Color32(102, 224, 255, 255) },
        { ENUM.CharacterQuality.Purple, new Color32(245, 142, 255, 255) },
        { ENUM.CharacterQuality.Orange, new Color32(255, 181, 93, 255) },
        { ENUM.CharacterQuality.Red, new Color32(255, 106, 106, 255) },
        { ENUM.CharacterQuality.Gold, new Color32(255, 232, 84, 255) },
    };

    // 品質漸層 (上, 下)
    public static readonly Dictionary<ENUM.CharacterQuality, Color[]> characterQualityGradientDic = new Dictionary<ENUM.CharacterQuality, Color[]>
    {
        { ENUM.CharacterQuality.White, new Color[] { new Color32(255, 255, 255, 255), new Color32(170, 170, 170, 255) } },
        { ENUM.CharacterQuality.Green, new Color[] { new Color32(145, 255, 93, 255), new Color32(60, 160, 40, 255) } },
        { ENUM.CharacterQuality.Blue, new Color[] { new Color32(102, 224, 255, 255), new Color32(40, 110, 200, 255) } },
        { ENUM.CharacterQuality.Purple, new Color[] { new Color32(245, 142, 255, 255), new Color32(140, 60, 200, 255) } },
        { ENUM.CharacterQuality.Orange, new Color[] { new Color32(255, 181, 93, 255), new Color32(210, 100, 30, 255) } },
        { ENUM.CharacterQuality.Red, new Color[] { new Color32(255, 106, 106, 255), new Color32(190, 30, 30, 255) } },
        { ENUM.CharacterQuality.Gold, new Color[] { new Color32(255, 232, 84, 255), new Color32(210, 150, 20, 255) } },
    };
    /// <summary>
    /// This is not a copy: it refers to the same Dictionary instance as
    /// characterQualityGradientDic, so changing an entry through either name changes both. Static
    /// initializers run in textual order, so it must stay below that field or it would be set to
    /// null. In each gradient, index 0 is the top colour and equals that quality's text colour in
    /// characterQualityDic; Blue starts at (102, 224, 255).
    /// </summary>
    public static readonly Dictionary<ENUM.CharacterQuality, Color[]> equipQualityColor = characterQualityGradientDic;
    #endregion

    #region Game Value
    // character_data.career 0~4 為物理職業
    public const int MAGIC_CAREER_END_INDEX = 4;
    // 星等超過此值使用覺醒後的裝備
    public const int EQUIP_AWAKE_INDEX = 5;

    public const string EQUIP_FRAGMENT_KEY = "equip_fragment";
    public const string EXPLORE_LV_UP_ITEM_ID = "explore_lv_up";
    public const string SOUL_MINE_ITME_KEY = "soul_mine";

    /// <summary>
    /// Upper bounds for one sweep: up to 99 for normal and event stages, but only 3 for elite
    /// stages.
    /// </summary>
    public const int MAX_NORMAL_STAGE_SWEEP_COUNT = 99;
    public const int MAX_ELITE_STAGE_SWEEP_COUNT = 3;
    public const int MAX_EVENT_STAGE_SWEEP_COUNT = 99;
    /// <summary>
    /// With 3 stars per stage and 1 point per star, a fully starred stage is worth 3 × 1 = 3, and
    /// ten such stages total 30.
    /// </summary>
    public const int MAX_STAGE_STAR_COUNT = 3;
    public const int STAGE_EACH_STAR_WORTH_SCORE = 1;
    /// <summary>
    /// Area numbers begin at 1, so adding this value to a zero-based index turns index 0 into area
    /// 1.
    /// </summary>
    public const int areaStartIndex = 1;
    /// <summary>
    /// Holds one localization key per star condition, at indexes 0 to 2, so its length matches
    /// MAX_STAGE_STAR_COUNT. Reading index 3 throws IndexOutOfRangeException. Only the array
    /// reference is readonly, so its elements can still be overwritten.
    /// </summary>
    public static readonly string[] stageThreeStarConditionLocalizationKey = { "010000091", "010000092", "010000093" };

    // Mission_List.refresh_type 的鍵值
    public const string Mission_Daily = "1";
    /// <summary>
    /// Like Mission_Daily, this is the text "2" rather than an int, so it compares only with string
    /// refresh_type values.
    /// </summary>
    public const string Mission_Ache = "2";

    /// <summary>
    /// Every SHOP_STORE_TYPE member from 1 to 6 has an entry. Normal and Travel both map to gold,
    /// so the map cannot be inverted uniquely: a gold currency alone does not identify the shop.
    /// </summary>
    public static readonly Dictionary<ENUM.SHOP_STORE_TYPE, ENUM.Currency> shopStoreCurrencyMapDic = new Dictionary<ENUM.SHOP_STORE_TYPE, ENUM.Currency>
    {
        { ENUM.SHOP_STORE_TYPE.Normal, ENUM.Currency.gold },
        { ENUM.SHOP_STORE_TYPE.HonorGold, ENUM.Currency.honor_gold },
        { ENUM.SHOP_STORE_TYPE.HonorSilver, ENUM.Currency.honor_silver },
        { ENUM.SHOP_STORE_TYPE.Guild, ENUM.Currency.guild_gold },
        { ENUM.SHOP_STORE_TYPE.Equip, ENUM.Currency.equip_frag_gold },
        { ENUM.SHOP_STORE_TYPE.Travel, ENUM.Currency.gold },
    };

    // 屬性對應的狀態編號 (增益, 減益)
    public static readonly Dictionary<ENUM.StatType, string[]> StatStatusDict = new Dictionary<ENUM.StatType, string[]>
    {
        { ENUM.StatType.p_atk, new string[] { "201", "202" } },
        { ENUM.StatType.m_atk, new string[] { "203", "204" } },
        { ENUM.StatType.p_def, new string[] { "205", "206" } },
        { ENUM.StatType.m_def, new string[] { "207", "208" } },
        { ENUM.StatType.crit_rate, new string[] { "209", "210" } },
        { ENUM.StatType.crit_resist_rate, new string[] { "211", "212" } },
        { ENUM.StatType.hit_rate, new string[] { "213", "214" } },
        { ENUM.StatType.dodge_rate, new string[] { "216", "215" } },
    };

    // 道具類型 (item_data.type)
    public enum ITEM
    {
        /// <summary>
        /// FRAG and SOUL take CharacterType values 3 and 4, so (int)ITEM.FRAG equals
        /// (int)ENUM.CharacterType.chara_fragment. Comparing the two enum types directly needs a
        /// cast.
        /// </summary>
        FRAG = ENUM.CharacterType.chara_fragment,
        SOUL = ENUM.CharacterType.pet_fragment,
    }

    public enum REWARD_ITEM_TYPE
    {
        /// <summary>
        /// Charater is 6 and Pet is 4, borrowed from CharacterType.weapon and pet_fragment.
        /// </summary>
        Charater = ENUM.CharacterType.weapon,
        Pet = ENUM.CharacterType.pet_fragment,
    }

    public enum RARITY_TYPE
    {
        /// <summary>
        /// Gold is 6 and Emerald is 4, the same numbers REWARD_ITEM_TYPE uses, so a cast between
        /// these two enums maps Gold to Charater and Emerald to Pet by value alone.
        /// </summary>
        Gold = ENUM.CharacterType.weapon,
        Emerald = ENUM.CharacterType.pet_fragment,
    }

    public enum GACHA_REWARD_TYPE
    {
        /// <summary>
        /// Mirrors ENUM.GACHA_REWARD_TYPE (Unit 1, Item 2), so a cast through int between the two
        /// keeps the member name.
        /// </summary>
        Unit = ENUM.GACHA_REWARD_TYPE.Unit,
        Item = ENUM.GACHA_REWARD_TYPE.Item,
    }
    #endregion
}
