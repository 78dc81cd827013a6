/*
 * Tracks per-character skill trigger conditions for battle and decides whether an effect may fire.
 * SetCondition counts events for each character and cast type. CheckCondition reads those counts
 * to decide whether an effect fires, together with its cost, its cooldown, the battle lists, the
 * stage type and a random roll. Effects that pass can start a cooldown through StartEffectCD,
 * which holds the effect id in a per-character list until a DOTween sequence ends. OnSpeed keeps
 * those pending sequences in step with game speed. Master tables are loaded on awake and released
 * on destroy through the shared reset list.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using ElneRo;

using MasterClass;

using DG.Tweening;

using ENUM;

public class ConditionManager : MonoBehaviourSingleton<ConditionManager>
{
    /// <summary>
    /// Effect rows keyed by effect id; CheckCondition indexes this directly, so an unknown id
    /// throws KeyNotFoundException.
    /// </summary>
    private Dictionary<string, Effect_Data> m_EffectData;
    private Dictionary<string, Char_Skill_Data> m_CharSkillData;

    /// <summary>
    /// Per character, how many times each cast type has been reported since the last reset; hit and
    /// crit conditions compare this count with a threshold.
    /// </summary>
    private Dictionary<BasicAI, Dictionary<SkillManager.SkillCastType, int>> m_ConditionDict = new Dictionary<BasicAI, Dictionary<SkillManager.SkillCastType, int>>();        //角色收到的條件
    /// <summary>
    /// Effect ids currently cooling down, per character; an id is present from StartEffectCD until
    /// its sequence callback runs.
    /// </summary>
    private Dictionary<BasicAI, List<string>> m_CDList = new Dictionary<BasicAI, List<string>>();                               //角色CD
    /// <summary>
    /// Characters whose Contains_1 to Contains_4 condition has already fired; membership blocks a
    /// second trigger until the required allies are gone.
    /// </summary>
    private Dictionary<SkillManager.SkillCastType, List<BasicAI>> m_PassiveList = new Dictionary<SkillManager.SkillCastType, List<BasicAI>>();   //被動狀態列表

    /// <summary>
    /// Cooldown timers still running, kept so OnSpeed can change their timeScale; each removes
    /// itself when it completes.
    /// </summary>
    private List<Sequence> m_SequenceList = new List<Sequence>();
    /// <summary>
    /// Filled by GetMaster_Data with the tables loaded here, and handed back to ResetMasterData on
    /// destroy.
    /// </summary>
    private List<MasterData> m_ResetList = new List<MasterData>();

    // Use this for initialization
    protected override void OnAwake()
    {
        MonoBehaviourSingleton<GameplayManager>.Instance.onSpeed += OnSpeed;
        // Both loads register their table in m_ResetList, which OnDestroy later passes to
        // ResetMasterData.
        this.m_CharSkillData = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Char_Skill_Data>>(MasterData.char_skill_data, m_ResetList);
        this.m_EffectData = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Effect_Data>>(MasterData.effect_data, m_ResetList);
    }

    //清除資料
    protected override void OnDestroy()
    {
        // Skipped while the application is quitting, when the master data manager may already be
        // gone.
        if (!GameManager.IsQuitting)
        {
            MonoBehaviourSingleton<MasterDataManager>.Instance.ResetMasterData(m_ResetList);
        }
        base.OnDestroy();
    }


    private void OnSpeed(float speed)
    {
        // Only timers still in the list are affected, so finished cooldowns are untouched and new
        // ones start from GameplayManager.TimeScale.
        foreach (Sequence Sequence in m_SequenceList)
        {
            if (Sequence != null)
            {
                Sequence.timeScale = speed;
            }
        }
    }

    //設定條件 偵測(BasicAI類別，條件類別)
    public int SetCondition(BasicAI targetAI, SkillManager.SkillCastType type)
    {

        // The first report of a type stores 1, and each later one adds 1; the new count is
        // returned, so three reports of GotHit return 1, 2, 3.
        if (!m_ConditionDict.ContainsKey(targetAI))
        {
            m_ConditionDict.Add(targetAI, new Dictionary<SkillManager.SkillCastType, int>());
        }

        if (!m_ConditionDict[targetAI].ContainsKey(type))
        {
            m_ConditionDict[targetAI].Add(type, 1);
        }
        else
        {
            m_ConditionDict[targetAI][type]++;
        }

        return m_ConditionDict[targetAI][type];
    }

    //條件累加(BasicAI類別，條件類別)
    public int GetCountCondition(BasicAI targetAI, SkillManager.SkillCastType type)
    {
        if (m_ConditionDict.ContainsKey(targetAI) && m_ConditionDict[targetAI].ContainsKey(type))
        {
            return m_ConditionDict[targetAI][type];
        }
        else
        {
            // -99 marks "never reported or character removed", so a threshold check such as count
            // >= 3 fails.
            return -99;
        }
    }

    //檢查條件(條件類別，條件內容，觸發機率)
    public bool CheckCondition(BasicAI ai, string effect_id, int condition,string[] status_id, int effect_value, SkillManager.Type targetType, BasicAI targetAI = null)
    {
        // The raw condition number is read as a SkillCastType; a value outside the known cases
        // reaches the default branch and returns false.
        var type = (SkillManager.SkillCastType)condition;
        var effectData = m_EffectData[effect_id];

        // Costs are checked only for the main effect and are only checked here, never deducted,
        // except for the arena branch of Special further down.
        if(targetType == SkillManager.Type.Main)
        {
            switch (effectData.cost_type)
            {
                case 1:
                    // Players are checked against the shared energy pool; enemies are checked
                    // against the arena pool only on stage types 9 and 16, and elsewhere they are
                    // not limited by energy.
                    if (ai.IsPlayer && (MonoBehaviourSingleton<GameplayManager>.Instance.Energy < effectData.skill_cost))
                    {
                        //魔量不足        
                        return false;
                    }
                    if(!ai.IsPlayer)
                    {
                        if (MonoBehaviourSingleton<GameplayManager>.Instance.StageData.type == 9 || MonoBehaviourSingleton<GameplayManager>.Instance.StageData.type == 16)
                        {
                           if(MonoBehaviourSingleton<GameplayManager>.Instance.ArenaEnergy < effectData.skill_cost)
                            {
                                return false;
                            }
                        }
                    }
                    break;
                case 2:
                    // The cast applies to MaxHP before the multiply; with MaxHP 1000 and a
                    // skill_cost of 0.2 the cost is 200, so the effect is refused at 200 HP or
                    // below.
                    var costHP = (int)ai.MaxHP * effectData.skill_cost;
                    if ((int)ai.HP <= costHP)
                    {
                        //生命不足
                        return false;
                    }
                    break;
            }
        }

        //確認技能卡片是否在CD
        if (IsEffectInCD(ai, effect_id))
        {
            return false;
        }

        //依條件類別判定
        switch (type)
        {
            //被動狀態
            case SkillManager.SkillCastType.Passive:
                // Passive effects skip the chance roll entirely.
                return true;
            //機率發動
            case SkillManager.SkillCastType.AttackChance:
                return CheckSkillChance(effect_value);
            //特殊適性
            case SkillManager.SkillCastType.Special:
                //竟技場特別處理
                if (!ai.IsPlayer)
                {
                    // Only enemy AIs pass Special. On arena stages (9 and 16) the cost is deducted
                    // here and the cooldown started. On stage types 11 and 17 Casting is called
                    // instead. Players always get false.
                    if (MonoBehaviourSingleton<GameplayManager>.Instance.StageData.type == 9 || MonoBehaviourSingleton<GameplayManager>.Instance.StageData.type == 16)
                    {
                        MonoBehaviourSingleton<GameplayManager>.Instance.UseArenaEnergy(Mathf.RoundToInt(effectData.skill_cost), ai);
                        StartEffectCD(ai, effectData, effect_id);
                        return true;
                    }
                }
                //鑑定模式AI敵人放魂力石特別處理
                if (!ai.IsPlayer && MonoBehaviourSingleton<GameplayManager>.Instance.StageData.type == 11)
                {
                    MonoBehaviourSingleton<GameplayManager>.Instance.Casting(ai);
                    StartEffectCD(ai, effectData, effect_id);
                    return true;
                }
                //ClassUp AI敵人放魂力石特別處理
                if (!ai.IsPlayer && MonoBehaviourSingleton<GameplayManager>.Instance.StageData.type == 17)
                {
                    MonoBehaviourSingleton<GameplayManager>.Instance.Casting(ai);
                    StartEffectCD(ai, effectData, effect_id);
                    return true;
                }
                return false;
            //受到一般攻擊(回數條件)
            case SkillManager.SkillCastType.GotPHit:
            case SkillManager.SkillCastType.GotMHit:
            case SkillManager.SkillCastType.GotHit:
            case SkillManager.SkillCastType.Crit:
            case SkillManager.SkillCastType.PCrit:
            case SkillManager.SkillCastType.MCrit:
            case SkillManager.SkillCastType.GotCrit:
            case SkillManager.SkillCastType.GotPCrit:
            case SkillManager.SkillCastType.GotMCrit:
            case SkillManager.SkillCastType.Hit:
            case SkillManager.SkillCastType.PHit:
            case SkillManager.SkillCastType.MHit:
                // The threshold comes from status_id[0]. With a threshold of 3, the third reported
                // hit passes and the counter is set back to 0 before the roll, so a failed roll
                // still needs three new hits.
                var countHitType = GetCountCondition(ai, type);
                var hitType = Utility.LoadInt(status_id[0]);

                if (countHitType >= hitType)
                {
                    RemoveType(ai, type);
                    return CheckSkillChance(effect_value);
                }
                return false;
            //目標低生命
            case SkillManager.SkillCastType.TargetLowHP:
                // The target variants read targetAI, the self variants read ai; CheckHP rolls the
                // chance before comparing the HP percentage.
                return CheckHP(targetAI, status_id, effect_value, true);
            //目標高生命
            case SkillManager.SkillCastType.TargetHighHP:
                return CheckHP(targetAI, status_id, effect_value, false);
            //自己低生命
            case SkillManager.SkillCastType.SelfLowHP:
                return CheckHP(ai, status_id, effect_value, true);
            //自己高生命
            case SkillManager.SkillCastType.SelfHighHP:
                return CheckHP(ai, status_id, effect_value, false);
            //友方狀態持續
            case SkillManager.SkillCastType.FriendlyDebuff:
            case SkillManager.SkillCastType.FriendlyBuff:
                // Only the single targetAI is tested for status_id[0], whichever side it is on.
                if (MonoBehaviourSingleton<StatusManager>.Instance.HasStatus(status_id[0], targetAI))
                {
                    return CheckSkillChance(effect_value);
                }
                return false;
            //敵方狀態持續
            case SkillManager.SkillCastType.EnemyDebuff:
            case SkillManager.SkillCastType.EnemyBuff:
                if (MonoBehaviourSingleton<StatusManager>.Instance.HasStatus(status_id[0], targetAI))
                {
                    return CheckSkillChance(effect_value);
                }
                return false;
            //角色是否為遠距
            case SkillManager.SkillCastType.CharacterType:
                // Looks at the opposing side, dead characters included, and fires without any
                // chance roll if any of them has range 3 or more.
                var targetList = ai.IsPlayer ? MonoBehaviourSingleton<AIManager>.Instance.EnemyAI_List : MonoBehaviourSingleton<AIManager>.Instance.PlayerAI_List;
                return CheckCharacterType(targetList);
            //解鎖技能
            case SkillManager.SkillCastType.SkillUnlock:
                // Finds the skill-list key whose skill_id matches status_id[0], then uses that
                // key's position in the dictionary's enumeration order as the index into
                // ai.SkillLevel.
                var skillData = m_CharSkillData[ai.ID].skill_list;
                //取得技能ID
                string skillID = string.Empty;
                foreach (string value in skillData.Keys)
                {
                    if (skillData[value].skill_id == status_id[0])
                    {
                        skillID = value;
                        break;
                    }
                }
                //對應技能等級
                var index = -99;
                for (int i = 0; i < skillData.Count; i++)
                {
                    if (skillData.ElementAt(i).Key.Equals(skillID))
                    {
                        index = i;
                    }
                }

                if (ai.SkillLevel[index] > 0)
                {
                    return CheckSkillChance(effect_value);
                }
                return false;
            //有角色存在
            case SkillManager.SkillCastType.Contains_1:
            case SkillManager.SkillCastType.Contains_2:
            case SkillManager.SkillCastType.Contains_3:
            case SkillManager.SkillCastType.Contains_4:
                {
                    //取得我方列表
                    List<BasicAI> friendsList = ai.IsPlayer ? MonoBehaviourSingleton<AIManager>.Instance.PlayerAI_List : MonoBehaviourSingleton<AIManager>.Instance.EnemyAI_List;
                    // Only living allies count, and every id in status_id must be present among
                    // them.
                    if (CheckCharacterID(status_id, ActiveList(friendsList)))
                    {
                        // The roll comes before the membership check, so a character already in
                        // m_PassiveList for this type gets false whether or not the roll passes.
                        // The effect therefore returns true once per presence of the required
                        // allies.
                        if (!CheckSkillChance(effect_value))
                        {
                            return false;
                        }
                        if (m_PassiveList.ContainsKey(type) && m_PassiveList[type].Contains(ai))
                        {
                            return false;
                        }
                        if (!m_PassiveList.ContainsKey(type))
                        {
                            m_PassiveList.Add(type, new List<BasicAI>());
                        }
                        m_PassiveList[type].Add(ai);
                        return true;
                    }
                    else
                    {
                        // When the required allies are missing, the passive statuses this effect
                        // applied are stripped from its targets and the character is released so
                        // the effect can fire again later.
                        foreach (BasicAI m_target in MonoBehaviourSingleton<TargetManager>.Instance.GetTarget(ai, effectData))
                        {
                            for (int i = 0; i < effectData.status.Length; i++)
                            {
                                MonoBehaviourSingleton<StatusManager>.Instance.RemovePassiveStatus(effectData.status[i], m_target);
                            }
                        }
                        if (m_PassiveList.ContainsKey(type) && m_PassiveList[type].Contains(ai))
                        {
                            m_PassiveList[type].Remove(ai);
                        }
                        return false;
                    }
                }
            //星數總和多少以上
            case SkillManager.SkillCastType.StarAbove:
                {
                    // status_id[0] is the star threshold; StarLV is summed over the whole own-side
                    // list, dead characters included, and the bounds are inclusive.
                    int starAtk = Utility.LoadInt(status_id[0]);
                    List<BasicAI> friendsList = ai.IsPlayer ? MonoBehaviourSingleton<AIManager>.Instance.PlayerAI_List : MonoBehaviourSingleton<AIManager>.Instance.EnemyAI_List;
                    return CheckCharacterStar(starAtk, friendsList, true);
                }
            //星數總和多少以下
            case SkillManager.SkillCastType.StarBelow:
                {
                    int starAtk = Utility.LoadInt(status_id[0]);
                    List<BasicAI> friendsList = ai.IsPlayer ? MonoBehaviourSingleton<AIManager>.Instance.PlayerAI_List : MonoBehaviourSingleton<AIManager>.Instance.EnemyAI_List;
                    return CheckCharacterStar(starAtk, friendsList, false);
                }
            //登場
            case SkillManager.SkillCastType.Entry:
            //戰鬥中開始
            case SkillManager.SkillCastType.BattleDebuff:
                // Entry and BattleDebuff pass without a roll once cost and cooldown checks are
                // done.
                return true;
            //錯誤
            default:
                return false;
        }
    }

    public void StartEffectCD(BasicAI ai, Effect_Data effectData, string id)
    {
        //卡片id
        var targetID = id;

        // Nothing is tracked for a null character, for effects with no positive skill_cd, or for
        // an id already cooling down, so a running cooldown is never restarted or extended.
        if (ai == null)
        {
            return;
        }

        if (effectData.skill_cd <= 0)
        {
            return;
        }

        if (m_CDList.ContainsKey(ai) && m_CDList[ai].Contains(id))
        {
            return;
        }

        if (!m_CDList.ContainsKey(ai))
        {
            m_CDList.Add(ai, new List<string>());
        }

        m_CDList[ai].Add(targetID);

        //秒數套用冷卻時間，冷卻時間縮減度
        var tempSequence = DOTween.Sequence();
        // Starts at the current game speed; later speed changes reach it through OnSpeed while it
        // is in m_SequenceList.
        tempSequence.timeScale = MonoBehaviourSingleton<GameplayManager>.Instance.TimeScale;

        if (!m_SequenceList.Contains(tempSequence))
        {
            m_SequenceList.Add(tempSequence);
        }

        var data = MonoBehaviourSingleton<CharacterStatManager>.Instance.ConvertToData(ai);
        // The wait comes from CDReductionTime on the character's converted stats, not from
        // skill_cd itself, which only decides whether a cooldown exists.
        var effectCD = MonoBehaviourSingleton<CharacterStatManager>.Instance.CDReductionTime(data, targetID);

        tempSequence.AppendInterval(effectCD).AppendCallback(() =>
        {
            if (m_SequenceList.Contains(tempSequence))
            {
                m_SequenceList.Remove(tempSequence);
            }

            // If the character compares equal to null by the time the wait ends, its whole
            // cooldown list is dropped instead of the single id.
            if (ai == null)
            {
                //角色已死亡
                if (m_CDList.ContainsKey(ai))
                {
                    m_CDList.Remove(ai);
                }
                return;
            }

            if (m_CDList.ContainsKey(ai))
            {
                m_CDList[ai].Remove(targetID);
            }
        });
    }

    //機率判定
    private bool CheckSkillChance(int targetValue)
    {
        // Random.Range with int bounds excludes the upper value, giving 1 to 9999; a target of
        // 5000 passes on 5000 of 9999 rolls, 0 never passes and 10000 or more always passes.
        int value = Random.Range(1, 10000);
        return value <= targetValue;
    }

    //檢查HP比例
    private bool CheckHP(BasicAI targetAI, string[] status_id, int effect_value, bool isLow)
    {
        //機率確認
        if (!CheckSkillChance(effect_value))
        {
            return false;
        }

        // status_id[0] is a percentage threshold. The float cast avoids integer division: 300 HP
        // of 1000 gives 30, which passes a low check at 30 and fails a low check at 29.
        int hp = Utility.LoadInt(status_id[0]);
        var nowHP = (float)(int)targetAI.HP / (int)targetAI.MaxHP * 100;
        return isLow ? nowHP <= hp : nowHP >= hp;
    }

    //檢查狀態
    private bool CheckStatus(List<BasicAI> targetList, string statusID)
    {
        foreach (BasicAI value in targetList)
        {
            if (MonoBehaviourSingleton<StatusManager>.Instance.HasStatus(statusID, value))
            {
                return true;
            }
        }

        return false;
    }

    //檢查角色是否為遠距
    private bool CheckCharacterType(List<BasicAI> targetList)
    {
        foreach (BasicAI value in targetList)
        {
            // A range value of 3 or more is what counts as long range here.
            if (MonoBehaviourSingleton<DataManager>.Instance.GetCharacterRange(value.ID) >= 3)
            {
                return true;
            }
        }

        return false;
    }

    //檢查角色是否存在(死亡算不存在)
    private bool CheckCharacterID(string[] ids, List<BasicAI> targetList)
    {
        // Every id must match at least one character in the list; an empty ids array passes.
        for (int i = 0; i < ids.Length; i++)
        {
            List<BasicAI> list = targetList.Where(p => p.ID == ids[i]).ToList();
            if (list == null || list.Count <= 0)
            {
                return false;
            }
        }
        return true;
    }

    //檢查角色星數
    private bool CheckCharacterStar(int lv, List<BasicAI> targetList, bool isAbove)
    {
        int stars = 0;
        foreach (BasicAI value in targetList)
        {
            stars += value.StarLV;
        }

        return isAbove ? stars >= lv : stars <= lv;
    }

    //檢查是否在CD
    public bool IsEffectInCD(BasicAI ai, string id)
    {
        // Cooldown state exists only in m_CDList, so this is true exactly between StartEffectCD
        // and its timer callback.
        if (m_CDList.ContainsKey(ai) && m_CDList[ai].Contains(id))
        {
            return true;
        }

        return false;
    }

    //歸零類別(BasicAI類別，條件類別)
    private void RemoveType(BasicAI targetAI, SkillManager.SkillCastType type)
    {
        if (m_ConditionDict.ContainsKey(targetAI) && m_ConditionDict[targetAI].ContainsKey(type))
        {
            // The entry is kept at 0 rather than removed, so the next SetCondition for this type
            // returns 1.
            m_ConditionDict[targetAI][type] = 0;
        }
    }

    //刪除BasicAI存在(BasicAI類別)
    public void RemoveAI(BasicAI targetAI)
    {
        // Drops only the condition counts; cooldown entries and m_PassiveList membership for the
        // character are left as they are.
        if (m_ConditionDict.ContainsKey(targetAI))
        {
            m_ConditionDict.Remove(targetAI);
        }
    }

    //取得存活角色列表
    private List<BasicAI> ActiveList(List<BasicAI> targetList)
    {
        // Returns a new list, so the caller's list is never modified.
        List<BasicAI> tempList = new List<BasicAI>();
        foreach (BasicAI value in targetList)
        {
            if (!value.IsDead)
            {
                tempList.Add(value);
            }
        }
        return tempList;
    }
}
