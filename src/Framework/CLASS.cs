/*
 * Data holders shared by panels and managers. EquipInfo, MissionInfo and StageInfo fill themselves
 * in their constructors from MasterDataManager's tables, GameAPI's cached player data or
 * DataManager, so those must be loaded before they are built. Their dictionary indexers throw on a
 * missing id, except in StageInfo, which checks its keys first. GamePanelInfo groups the parts of
 * one full-screen panel by name suffix, and QueueInfo pairs an action with an optional id for
 * queued execution.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using ElneRo;

namespace CLASS
{
    /// <summary>
    /// 排隊執行的動作 (PanelManager, GameAPI)
    /// </summary>
    public class QueueInfo
    {
        /// <summary>
        /// Stays null for actions queued through the one-argument constructor.
        /// </summary>
        public string id = null;
        public UnityAction action = null;

        public QueueInfo(UnityAction _action)
        {
            this.action = _action;
        }

        public QueueInfo(string _id, UnityAction _action)
        {
            this.id = _id;
            this.action = _action;
        }
    }

    /// <summary>
    /// 一個全畫面面板的部件, 依名稱後綴 (_Top/_Bottom/_Bot, 其餘為Main) 對應PanelType
    /// </summary>
    public class GamePanelInfo
    {
        public ENUM.GamePanelType type;
        /// <summary>
        /// One entry per PanelType; a second panel with the same suffix replaces the first.
        /// </summary>
        public Dictionary<ENUM.PanelType, GamePanel> panels = new Dictionary<ENUM.PanelType, GamePanel>();

        public GamePanelInfo(ENUM.GamePanelType _type, GamePanel[] _panels)
        {
            this.type = _type;
            foreach (GamePanel panel in _panels)
            {
                // Null array entries are skipped, so a panel may lack its Top or Bottom part.
                if (panel != null)
                {
                    panels[GetPanelType(panel.gameObject.name)] = panel;
                }
            }
        }

        public void SetInfo(ENUM.PanelType targetType, object[] data)
        {
            // Throws KeyNotFoundException when the panel has no part of that type.
            panels[targetType].SetInfo(data);
        }

        /// <summary>
        /// Concatenating the enum yields its name, so the tests are case-sensitive checks for the
        /// suffixes _Top, _Bottom or _Bot. For example, "Shop_Bot" maps to Bottom and "Shop_Frame"
        /// falls through to Main.
        /// </summary>
        private static ENUM.PanelType GetPanelType(string name)
        {
            if (name.EndsWith("_" + ENUM.PanelType.Top))
                return ENUM.PanelType.Top;
            if (name.EndsWith("_" + ENUM.PanelType.Bottom) || name.EndsWith("_Bot"))
                return ENUM.PanelType.Bottom;
            return ENUM.PanelType.Main;
        }
    }

    /// <summary>
    /// 獎勵/道具的顯示資訊 (Item_OneSlot, CommonObtain)
    /// </summary>
    public class ItemInfo
    {
        public string id;
        public ENUM.ItemOneSlotType type;
        public int count;
        /// <summary>
        /// Defaults to 0 when omitted; StageInfo's drops and SSS reward never set it.
        /// </summary>
        public int lv;

        public ItemInfo()
        {
        }

        public ItemInfo(string _id, ENUM.ItemOneSlotType _type, int _count, int _lv = 0)
        {
            this.id = _id;
            this.type = _type;
            this.count = _count;
            this.lv = _lv;
        }
    }

    /// <summary>
    /// 角色身上一件裝備 (Player_Unit.equip_info: [等級, 品質, 星等, 經驗])
    /// </summary>
    public class EquipInfo
    {
        public string charID;
        public ENUM.EquipType type;
        public string name;
        public int level;
        public int quality_level;
        public int star_level;
        public int exp;
        public string pic_name;
        public bool isLock;

        /// <summary>
        /// Reads every field from DataManager for that character and slot. name is set before
        /// pic_name because the picture is looked up from it.
        /// </summary>
        public EquipInfo(string _charID, ENUM.EquipType _type)
        {
            DataManager dataManager = MonoBehaviourSingleton<DataManager>.Instance;

            this.charID = _charID;
            this.type = _type;
            this.name = dataManager.GetEquipDataKey(_charID, _type);
            this.level = dataManager.GetEquipLevel(_charID, _type);
            this.quality_level = dataManager.GetEquipQualityLevel(_charID, _type);
            this.star_level = dataManager.GetEquipStarLevel(_charID, _type);
            this.exp = dataManager.GetEquipExp(_charID, _type);
            this.pic_name = dataManager.GetPicName(this.name);
            this.isLock = CheckLock(_type);
        }

        /// <summary>
        /// Takes the values as given; only the lock is still computed, so this path also needs
        /// master data and player data loaded.
        /// </summary>
        public EquipInfo(string _charID, ENUM.EquipType _type, string _name, int _level, int _quality_level, int _star_level, int _exp, string _pic_name)
        {
            this.charID = _charID;
            this.type = _type;
            this.name = _name;
            this.level = _level;
            this.quality_level = _quality_level;
            this.star_level = _star_level;
            this.exp = _exp;
            this.pic_name = _pic_name;
            this.isLock = CheckLock(_type);
        }

        /// <summary>
        /// 勳章與印章在玩家等級達到ui_activate_data的開放等級前上鎖
        /// </summary>
        private static bool CheckLock(ENUM.EquipType _type)
        {
            ENUM.UIActivateFuncType funcType;
            if (_type == ENUM.EquipType.Medal)
                funcType = ENUM.UIActivateFuncType.UI_EQUIP_MEDAL;
            else if (_type == ENUM.EquipType.Seal)
                funcType = ENUM.UIActivateFuncType.UI_EQUIP_SEAL;
            else
                return false;

            // ui_activate_data is keyed by the enum's integer value written as a string.
            Dictionary<string, MasterClass.UI_Activate_Data> master_UIActivate =
                MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.UI_Activate_Data>>(ENUM.MasterData.ui_activate_data);
            // Locked only while the player is below the unlock level: with act_lv 30, level 29 is
            // locked and 30 is not.
            return MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level < master_UIActivate[((int)funcType).ToString()].act_lv;
        }
    }

    /// <summary>
    /// 一個任務: 進度取自Mission_List, 名稱門檻獎勵取自mission_data
    /// </summary>
    public class MissionInfo
    {
        public string id;
        public string type;
        public string title;
        public int nowprogress;
        public int maxprogress;
        public int status;
        public ItemInfo[] itemarray;

        public MissionInfo(string _id, string _type)
        {
            // Each of these three lookups throws if the refresh type, mission id or reward id is
            // absent.
            APIClass.Mission_List.Refresh_Type.Mission_Data playerData = MonoBehaviourSingleton<GameAPI>.Instance.GetMission_List().refresh_type[_type].mission_data[_id];
            MasterClass.Mission_Data masterData = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Mission_Data>>(ENUM.MasterData.mission_data)[_id];
            MasterClass.Cmn_Reward_Data rewardData = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Cmn_Reward_Data>>(ENUM.MasterData.cmn_reward_data)[masterData.reward_id];

            this.id = _id;
            this.type = _type;
            this.title = Localization.GetString(masterData.name);
            // Progress is capped at the threshold so the bar never overshoots: mission_value 12
            // with threshold 10 stores 10.
            this.nowprogress = Math.Min(playerData.mission_value, masterData.threshold);
            this.maxprogress = masterData.threshold;
            this.status = playerData.status;
            this.itemarray = new ItemInfo[rewardData.reward_list.Length];
            for (int i = 0; i < rewardData.reward_list.Length; i++)
            {
                MasterClass.Cmn_Reward_Data.Reward_List_Data reward = rewardData.reward_list[i];
                // Reward type numbers map to ItemOneSlotType values by a direct cast.
                itemarray[i] = new ItemInfo(reward.item_id, (ENUM.ItemOneSlotType)reward.type, reward.count, reward.lv);
            }
        }
    }

    /// <summary>
    /// 最後進入的關卡: 過關獎勵 (金幣, 經驗, 掉落, SSS獎勵) 取自stage_data
    /// </summary>
    public class StageInfo
    {
        public string stageId;
        public ENUM.StageType stageType;
        public int gold;
        public int playerExp;
        /// <summary>
        /// Starts empty so callers get an empty array, not null, when the stage id is unknown.
        /// </summary>
        public ItemInfo[] dropArray = new ItemInfo[0];
        public ItemInfo sssReward;
        public bool sssRewardAlreadyGet;
        public bool isLastStageOfThisAreaType;

        public StageInfo(string _stageId, ENUM.StageType _stageType)
        {
            this.stageId = _stageId;
            this.stageType = _stageType;

            Dictionary<string, MasterClass.Stage_Data> stage_data = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Stage_Data>>(ENUM.MasterData.stage_data);
            // An unknown stage leaves gold and exp at 0, no drops, no SSS reward and both flags
            // false.
            if (!stage_data.ContainsKey(_stageId))
            {
                return;
            }
            MasterClass.Stage_Data data = stage_data[_stageId];
            this.gold = data.gold;
            this.playerExp = data.exp;

            List<ItemInfo> drops = new List<ItemInfo>();
            Dictionary<string, MasterClass.Stage_Drop_Data> stage_drop_data = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Stage_Drop_Data>>(ENUM.MasterData.stage_drop_data);
            // Drops from every listed table are flattened in key order, and keys missing from
            // stage_drop_data are skipped. Drop level stays 0.
            foreach (string dropKey in data.stage_drop_key_array)
            {
                if (stage_drop_data.ContainsKey(dropKey))
                {
                    foreach (MasterClass.Drop_List drop in stage_drop_data[dropKey].drop_list)
                    {
                        drops.Add(new ItemInfo(drop.item_id, (ENUM.ItemOneSlotType)drop.type, drop.count));
                    }
                }
            }
            this.dropArray = drops.ToArray();

            if (data.sss_reward != null)
            {
                this.sssReward = new ItemInfo(data.sss_reward.id, (ENUM.ItemOneSlotType)data.sss_reward.type, data.sss_reward.count);
            }

            // The claimed and last-stage flags are looked up only for main stages; other types
            // keep false.
            if (_stageType == ENUM.StageType.Main)
            {
                APIClass.Player_Stage player_Stage = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Stage();
                if (player_Stage != null && player_Stage.stage_data != null)
                {
                    foreach (APIClass.Player_Stage.Stage_Data areaType in player_Stage.stage_data.Values)
                    {
                        // If several areas contain the id, the last one scanned sets both flags.
                        if (areaType.stage.ContainsKey(_stageId))
                        {
                            this.sssRewardAlreadyGet = areaType.stage[_stageId].sss_reward;
                            // 該難度目前開放的最後一關
                            this.isLastStageOfThisAreaType = areaType.stage.Keys.Last() == _stageId;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// 距離結束時間的顯示 (GameManager.CheckTimeLeft)
    /// </summary>
    public class TimeLeftInfo
    {
        public bool timeOut;
        /// <summary>
        /// Both strings start empty rather than null, so an instance that is never filled displays
        /// nothing.
        /// </summary>
        public string displayString = string.Empty;
        public string displayStringColorStr = string.Empty;
        public DateTime dateTime;
    }

    /// <summary>
    /// 公會島建築提供的屬性加成: 數值 = building_state_value * 等級^3 / 1000
    /// </summary>
    public class GuildBuildingInfo
    {
        public string building_name;
        public int building_state_type;
        public float building_state_value;
        public int value_round;

        /// <summary>
        /// Each entry holds stat type, base value and rounding digits, in that order. The
        /// constructor unboxes them with exact casts, so the base must stay a float literal and the
        /// digits an int, or InvalidCastException is thrown.
        /// </summary>
        private static readonly Dictionary<string, object[]> BUILDING_STATE_DIC = new Dictionary<string, object[]>
        {
            { "Guild_Dining", new object[] { ENUM.StatType.hp, 50f, 0 } },
            { "Guild_Cloth", new object[] { ENUM.StatType.p_def, 10f, 0 } },
            { "Guild_Bath", new object[] { ENUM.StatType.m_def, 10f, 0 } },
            { "Guild_Play", new object[] { ENUM.StatType.p_atk, 10f, 0 } },
            { "Guild_Dorm", new object[] { ENUM.StatType.m_atk, 10f, 0 } },
            { "Guild_Dessert", new object[] { ENUM.StatType.crit_rate, 0.5f, 2 } },
        };

        public GuildBuildingInfo(string _building_name)
        {
            this.building_name = _building_name;
            // Unknown building names leave type, value and rounding at 0.
            if (BUILDING_STATE_DIC.ContainsKey(_building_name))
            {
                // The boxed stat type is unboxed to its enum first, then converted to int.
                this.building_state_type = (int)(ENUM.StatType)BUILDING_STATE_DIC[_building_name][0];
                this.building_state_value = (float)BUILDING_STATE_DIC[_building_name][1];
                this.value_round = (int)BUILDING_STATE_DIC[_building_name][2];
            }
        }
    }

    /// <summary>
    /// 排行榜上顯示的角色
    /// </summary>
    public class characterInfo
    {
        public string unit_id;
        public int unit_level;
        public int unit_quality;
        public int unit_star;

        /// <summary>
        /// Stores the values as given; unlike the other info classes it reads nothing from the
        /// managers.
        /// </summary>
        public characterInfo(string _unit_id, int _unit_level, int _unit_quality, int _unit_star)
        {
            this.unit_id = _unit_id;
            this.unit_level = _unit_level;
            this.unit_quality = _unit_quality;
            this.unit_star = _unit_star;
        }
    }
}
