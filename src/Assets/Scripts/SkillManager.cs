/*
 * Runs skill casting for battle AIs. RegisterSkill and RegisterPassiveSkill build per-AI lists
 * from the master skill tables loaded in OnAwake. CheckAttack picks the first active skill whose
 * condition passes, or falls back to slot "0", and CastSkill records the chosen slot in
 * ai.SkillID, sets targets and starts the animation. CheckEffect then spawns spine or particle
 * visuals for an event name, and particle callbacks schedule delayed hits that end in CheckOnHit
 * and CastEffect, which applies damage, heals, statuses or energy. Most methods read ai.SkillID,
 * so it must be set before they run; CheckPassiveSkill swaps it out temporarily and restores it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using ElneRo;
using MasterClass;
using DG.Tweening;
using APIClass;
using ENUM;
using Spine;
using Spine.Unity;
using UnityEngine.UI;

public class SkillManager : MonoBehaviourSingleton<SkillManager>
{
    /// <summary>
    /// Exposes the same dictionary instances as the private fields, so callers see every later
    /// registration.
    /// </summary>
    public Dictionary<BasicAI, List<Skill_Data>> SkillList { get { return m_SkillList; } }
    public Dictionary<BasicAI, List<Skill_Data>> PassiveList { get { return m_PassiveList; } }
    /// <summary>
    /// Active skills per AI, filled by RegisterSkill and sorted ascending by run_index; CheckAttack
    /// walks each list in this order and casts the first skill whose condition passes.
    /// </summary>
    private Dictionary<BasicAI, List<Skill_Data>> m_SkillList = new Dictionary<BasicAI, List<Skill_Data>>();
    /// <summary>
    /// Skills per AI whose passive_condition is not None, in slot enumeration order;
    /// CheckPassiveSkill scans this list for every trigger type.
    /// </summary>
    private Dictionary<BasicAI, List<Skill_Data>> m_PassiveList = new Dictionary<BasicAI, List<Skill_Data>>();
    /// <summary>
    /// Keyed by character ID (ai.ID); each skill_list maps a slot key such as "0", "2" or "6" to
    /// that slot's skill ID and its presentation data (action, spine, particle, sound).
    /// </summary>
    private Dictionary<string, Char_Skill_Data> m_CharSkillData;
    private Dictionary<string, Skill_Data> m_SkillData;
    private Dictionary<string, Effect_Data> m_EffectData;
    private Dictionary<string, Exceed_Skill_Data> m_ExceedSkillData;
    /// <summary>
    /// Handed to MasterDataManager.ResetMasterData when this manager is destroyed outside of
    /// quitting.
    /// </summary>
    private List<MasterData> m_ResetList = new List<MasterData>();

    #region Enum
    /// <summary>
    /// Integer values must match the condition numbers in the data, because skill_condition,
    /// passive_condition, effect_condition and exceed skill_type are cast straight to this enum.
    /// The hit and crit members are also set as conditions on the attacker and defender by
    /// CheckHitCount and CheckCritCount.
    /// </summary>
    public enum SkillCastType
    {
        Passive = 0,
        Attack,
        AttackChance,
        Special,
        GotPHit,
        GotMHit,
        GotHit,
        SelfLowHP,
        TargetLowHP,
        SelfHighHP,
        TargetHighHP,
        FriendlyDebuff,
        EnemyDebuff,
        FriendlyBuff,
        EnemyBuff,
        Contains_1,
        Contains_2,
        Contains_3,
        Contains_4,
        StarAbove,
        StarBelow,
        Crit,
        PCrit,
        MCrit,
        GotCrit,
        GotPCrit,
        GotMCrit,
        CharacterType,
        SkillUnlock,
        Hit,
        PHit,
        MHit,
        Entry,
        BattleDebuff,
        None
    }

    /// <summary>
    /// Cast from Effect_Data.skill_type and switched on in CastEffect. Passive and Variable have no
    /// case there, so they apply nothing, and CheckOnHit skips Variable effects entirely.
    /// </summary>
    public enum SkillType
    {
        Passive = 0,
        Attack,
        Heal,
        Buff,
        Debuff,
        Variable,
        Removal,
        DOTDmg,
        DOTHeal,
        DOTRemoveNStatus,
        Reflect,
        Repel,
        Energy,
        DOTRemovePStatus,
        Entry,
    }

    /// <summary>
    /// Tells ConditionManager.CheckCondition which data set is being checked: Main from
    /// CheckAttack, Additional from timed additional and exceed effects, Passive from
    /// CheckPassiveSkill.
    /// </summary>
    public enum Type
    {
        Main = 0,
        Additional,
        Passive
    }
    #endregion

    #region Skill2
    /// <summary>
    /// Raised by PreCastSkill2 after ai.Skill2() runs, and only for a living AI.
    /// </summary>
    public delegate void Skill2Delegate(BasicAI ai);
    public Skill2Delegate onSkill2;
    #endregion
    
    /// <summary>
    /// Loads the four master tables once. Every later lookup indexes these dictionaries directly,
    /// so a missing ID throws KeyNotFoundException instead of being skipped.
    /// </summary>
    protected override void OnAwake()
    {
        m_CharSkillData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Char_Skill_Data>>(MasterData.char_skill_data);
        m_SkillData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Skill_Data>>(MasterData.skill_data);
        m_EffectData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Effect_Data>>(MasterData.effect_data);
        m_ExceedSkillData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Exceed_Skill_Data>>(MasterData.exceed_skill_data);
    }

    /// <summary>
    /// Master data is reset only when the game is not quitting; base.OnDestroy runs either way.
    /// </summary>
    protected override void OnDestroy()
    {
        if (!GameManager.IsQuitting)
        {
            MasterDataManager.Instance.ResetMasterData(m_ResetList);
        }

        base.OnDestroy();
    }

    #region Skill
    /// <summary>
    /// The AI stays locked while its slot, targets and cast checks are resolved. The slot is found
    /// by matching targetSkill.skill_id, but during Skill_2 it is forced to the awakened slot, so
    /// the data cast can differ from targetSkill. SetSkillID must come before CheckEffect,
    /// CheckOnHit and CastEffect run, since they all read it.
    /// </summary>
    public void CastSkill(BasicAI ai, Skill_Data targetSkill)
    {
        ai.SetLock(true);
        ai.ClearSkillAIList();

        Dictionary<string, Char_Skill_Data.Skill_List> skillList = m_CharSkillData[ai.ID].skill_list;
        // When no slot holds this skill ID, GetSkillKey returns an empty key, and the lookup below
        // throws unless the Skill_2 remap replaces it.
        string __skillKey = GetSkillKey(skillList, targetSkill.skill_id);

        // Example: an awakened player gets "6"; an enemy outside Arena and EventPvp always gets
        // "2"; any other case gets "2".
        if (ai.IsSkill_2 && __skillKey != AwakenSkill(ai))
            __skillKey = AwakenSkill(ai);

        Char_Skill_Data.Skill_List skillListData = skillList[__skillKey];
        Skill_Data skillData = m_SkillData[skillListData.skill_id];

        ai.SetSkillID(__skillKey);

        // Targets come only from the skill's first effect; later effects choose their own targets
        // when they are cast.
        if (skillData.skill_effect_id.Length > 0)
        {
            Effect_Data effectData = m_EffectData[skillData.skill_effect_id[0]];
            BasicAI[] targetAIs = TargetManager.Instance.GetTarget(ai, effectData);
            ai.SetCurrentTargetAI(targetAIs);
        }

        // Checked after SkillID and targets are stored, so a dead caster or an ended game still
        // leaves those values set.
        if (!CanCast(ai))
            return;

        // Timing 1 applies additional effects at cast time; timing 2 effects are applied from
        // CheckOnHit after a successful hit.
        CastAdditionalEffect(ai, targetSkill, 1);
        CheckPassiveSkill(ai, SkillCastType.EnemyBuff);
        CheckPassiveSkill(ai, SkillCastType.EnemyDebuff);
        CheckPassiveSkill(ai, SkillCastType.SelfHighHP);
        CheckPassiveSkill(ai, SkillCastType.TargetHighHP);
        CheckPassiveSkill(ai, SkillCastType.TargetLowHP);

        // Without an action name, no state change or animation happens and the cast ends after the
        // passive checks.
        if (Utility.StringCheck(skillListData.action))
        {
            ai.ChangeState(BasicAI.State.Attack);
            // Track 0, not looping; the awaken cast also adds the pre-special spine effect and its
            // sound.
            ai.PlayAnimation(0, skillListData.action, false);

            if (ai.IsSkill_2)
            {
                EffectManager.Instance.CastSpineEffect("pre_special", ai, ai, "start");
                AudioManager.Instance.PlayEffect("bat_ma_ef12");
            }
        }

        ai.SetLock(false);
    }

    /// <summary>
    /// Runs only when the skill's effect_timing equals timing. Each effect ID picks its own
    /// targets, and each target is checked against effect_value at the same index, so effect_value
    /// must be at least as long as effect_id. CanCast tests the caster, so if the caster dies
    /// mid-loop the remaining targets are skipped.
    /// </summary>
    private void CastAdditionalEffect(BasicAI ai, Skill_Data targetSkill, int timing)
    {
        if (targetSkill.effect_timing == timing && targetSkill.effect_id != null && targetSkill.effect_id.Length > 0)
        {
            for (int i = 0; i < targetSkill.effect_id.Length; i++)
            {
                Effect_Data effectData = m_EffectData[targetSkill.effect_id[i]];

                BasicAI[] targetAIs = TargetManager.Instance.GetTarget(ai, effectData);

                foreach (BasicAI target in targetAIs)
                {
                    if (!CanCast(ai))
                        continue;

                    // The additional effect is cast as non-passive, so it can in turn trigger
                    // FriendlyBuff, FriendlyDebuff and AttackChance passives in CastEffect.
                    if (ConditionManager.Instance.CheckCondition(ai, targetSkill.effect_id[i], targetSkill.effect_condition, targetSkill.effect_status_id, targetSkill.effect_value[i], Type.Additional, target))
                    {
                        CastEffect(ai, target, targetSkill.effect_id[i], false, (SkillCastType)targetSkill.effect_condition);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Linear scan in dictionary enumeration order; the first slot whose skill_id matches wins, and
    /// the result is empty when none match.
    /// </summary>
    private string GetSkillKey(Dictionary<string, Char_Skill_Data.Skill_List> skillList, string targetID)
    {
        foreach (string key in skillList.Keys)
        {
            if (skillList[key].skill_id == targetID)
                return key;
        }

        return string.Empty;
    }

    /// <summary>
    /// Resolves the visuals for one event name of the current skill (ai.SkillID), aiming at the
    /// targets of the skill's first effect. A spine entry for the event takes priority over a
    /// particle entry. If the skill has no effect IDs, nothing happens at all, including the sound.
    /// </summary>
    public void CheckEffect(BasicAI ai, string eventName)
    {
        Dictionary<string, Char_Skill_Data.Skill_List> skillList = m_CharSkillData[ai.ID].skill_list;

        Char_Skill_Data.Skill_List skillListData = skillList[ai.SkillID];
        Skill_Data skillData = m_SkillData[skillListData.skill_id];

        if (skillData.skill_effect_id != null && skillData.skill_effect_id.Length > 0)
        {
            Effect_Data effectData = m_EffectData[skillData.skill_effect_id[0].ToString()];

            BasicAI[] targetAIs = TargetManager.Instance.GetTarget(ai, effectData);

            if (skillListData.spine_name != null && skillListData.spine_name.ContainsKey(eventName))
            {
                Dictionary<string, Char_Skill_Data.Spine_Name> spine_name = skillListData.spine_name;
                // Empty when the skill has no bone entry for this event, in which case the effect
                // is cast with an empty bone name.
                string bone_name = skillListData.bone_name != null && skillListData.bone_name.ContainsKey(eventName) ? skillListData.bone_name[eventName].filename : string.Empty;

                // When the skill also has attack particles, one spine effect is placed at the
                // targets' middle point, one sorting order above the highest target; otherwise
                // each target gets its own spine effect.
                if (skillListData.attack_particle != null && skillListData.attack_particle.Count > 0)
                {
                    Vector2 middlePos = TargetManager.Instance.GetMiddlePos(targetAIs);
                    EffectManager.Instance.CastSpineEffectWithPos(spine_name[eventName].filename, ai, middlePos, TargetManager.Instance.GetMaxSortingOrder(targetAIs) + 1,
                                                                "start", bone_name, spine_name[eventName].projectile_type, skillID: ai.SkillID);
                }
                else
                {
                    for (int i = 0; i < targetAIs.Length; i++)
                    {
                        EffectManager.Instance.CastSpineEffect(spine_name[eventName].filename, ai, targetAIs[i],
                                                                "start", bone_name, spine_name[eventName].projectile_type, skillID: ai.SkillID);
                    }
                }
            }
            else if (skillListData.attack_particle != null && skillListData.attack_particle.ContainsKey(eventName))
            {
                CheckParticleAttack(skillListData, ai, targetAIs, eventName);
            }

            // The sound is independent of which visual branch ran and plays whenever the event has
            // a sound entry.
            if (skillListData.attack_sound != null && skillListData.attack_sound.ContainsKey(eventName))
            {
                AudioManager.Instance.PlayEffect(skillListData.attack_sound[eventName].filename);
            }
        }
    }

    /// <summary>
    /// Picks the hit timers for a particle event, with hit taking priority over sequence. Example:
    /// hit {0.1, 0.3} schedules two hits, each landing on every target; sequence {0.1, 0.3} makes
    /// hit 0 land on target 0 after 0.1 and hit 1 land on target 1 after 0.3. If both are empty,
    /// the callback gets an empty array and only logs.
    /// </summary>
    private void CheckParticleAttack(Char_Skill_Data.Skill_List skillData, BasicAI fromAI, BasicAI[] targetAIs, string eventName)
    {
        string bone_name = skillData.bone_name != null && skillData.bone_name.ContainsKey(eventName) ? skillData.bone_name[eventName].filename : string.Empty;

        float[] hit_4 = skillData.attack_particle[eventName].hit;
        float[] sequence_4 = skillData.attack_particle[eventName].sequence;

        float[] targetArray = new float[0];
        bool isSequence = false;

        if (hit_4 != null && hit_4.Length > 0)
        {
            targetArray = hit_4;
        }
        else if (sequence_4 != null && sequence_4.Length > 0)
        {
            targetArray = sequence_4;
            isSequence = true;
        }

        // With several targets and no bone, a single particle is placed at their middle point.
        // Otherwise only the first target receives the particle, and none is cast when there are
        // no targets.
        if (targetAIs != null && targetAIs.Length > 1 && !Utility.StringCheck(bone_name))
        {
            Vector2 middlePos = TargetManager.Instance.GetMiddlePos(targetAIs);
            EffectManager.Instance.CastParticleEffectWithPos(skillData.attack_particle[eventName].filename, fromAI, middlePos, TargetManager.Instance.GetMaxSortingOrder(targetAIs) + 1, false,
                                                            () => CheckParticleHit(fromAI, targetArray, isSequence));
            // The mask is turned off in both branches unless slow motion is active.
            if (!GameplayManager.Instance.IsSlowMo)
                GameplayManager.Instance.SetMask(false);
        }
        else
        {
            if (targetAIs.Length > 0)
            {
                EffectManager.Instance.CastParticleEffect(skillData.attack_particle[eventName].filename, fromAI, targetAIs[0], bone_name, false, () => CheckParticleHit(fromAI, targetArray, isSequence));
            }

            if (!GameplayManager.Instance.IsSlowMo)
                GameplayManager.Instance.SetMask(false);
        }
    }

    private float[] ConvertToFloatArray(float[] target)
    {
        float[] __array = new float[target.Length];

        for (int i = 0; i < target.Length; i++)
        {
            __array[i] = target[i];
        }

        return __array;
    }

    /// <summary>
    /// The skill ID is captured now so that hits landing later still resolve the same slot, even if
    /// ai.SkillID changes in between. One coroutine starts per timer, and its array index i becomes
    /// the hit index.
    /// </summary>
    private void CheckParticleHit(BasicAI fromAI, float[] timers, bool isSequence)
    {
        if (timers != null && timers.Length > 0)
        {
            string skillID = fromAI.SkillID;

            for (int i = 0; i < timers.Length; i++)
            {
                StartCoroutine(Delay(timers[i], fromAI, skillID, i, isSequence));
            }
        }
        else
        {
            Debug.Log("Timer is null");
        }
    }

    /// <summary>
    /// Counts up using the caster's DeltaTime, yielding one frame per step. Example: a timer of 0.3
    /// with a DeltaTime of 0.1 fires on the third resumed frame. A timer of 0 or less skips the
    /// loop and resolves the hit at once, inside StartCoroutine.
    /// </summary>
    IEnumerator Delay(float timer, BasicAI fromAI, string skillID, int index, bool isSequence)
    {
        float tempTime = 0f;
        while (tempTime < timer)
        {
            tempTime += fromAI.DeltaTime;
            yield return null;
        }

        CheckOnHitEffectWithIndex(fromAI, skillID, index, isSequence);
    }

    /// <summary>
    /// Called when the AI should act. Three statuses force the Debuff state and stop the attack,
    /// and two others block the skill list so that only the basic attack is used. Otherwise the
    /// first skill in run_index order whose main condition passes is cast. Each listed skill needs
    /// at least one effect ID, because the condition check reads skill_effect_id[0].
    /// </summary>
    public void CheckAttack(BasicAI ai)
    {
        if (AIManager.Instance.IsInStopPhase())
            return;

        StageType stageType = (StageType)GameplayManager.Instance.StageData.type;

        if (StatusManager.Instance.HasStatus("101", ai) || StatusManager.Instance.HasStatus("104", ai) ||
            StatusManager.Instance.HasStatus("114", ai))     // Stun
        {
            ai.ChangeState(BasicAI.State.Debuff);
            return;
        }
        else if (!StatusManager.Instance.HasStatus("107", ai) && m_SkillList.ContainsKey(ai) && !StatusManager.Instance.HasStatus("105", ai))    // Unable to cast skill / Fear
        {
            for (int i = 0; i < m_SkillList[ai].Count; i++)
            {
                Skill_Data skillData = m_SkillList[ai][i];

                if (ConditionManager.Instance.CheckCondition(ai, m_SkillList[ai][i].skill_effect_id[0], skillData.skill_condition, skillData.skill_status_id, skillData.skill_value, Type.Main))
                {
                    // Enemies in Arena, Prologue, EventPvp and EventBoss stages route a Special
                    // skill through PreCastSkill2 instead of casting it directly.
                    if (!ai.IsPlayer)
                    {
                        if (stageType == StageType.Arena || stageType == StageType.Prologue ||
                            stageType == StageType.EventPvp || stageType == StageType.EventBoss)
                        {
                            if (skillData.skill_condition == (int)SkillCastType.Special)
                            {
                                PreCastSkill2(ai);
                                return;
                            }
                        }
                    }

                    CastSkill(ai, m_SkillList[ai][i]);
                    return;
                }
            }
        }

        // Fallback basic attack: reached when the AI is not stunned and no listed skill passed its
        // condition or the list was blocked. It always uses slot "0".
        if (!CanCast(ai))
            return;

        Dictionary<string, Char_Skill_Data.Skill_List> skillList = m_CharSkillData[ai.ID].skill_list;

        Char_Skill_Data.Skill_List skillListData = skillList["0"];
        Skill_Data skillData_2 = m_SkillData[skillListData.skill_id];
        CastSkill(ai, skillData_2);
    }

    /// <summary>
    /// Collects the AI's castable active skills. A run_index of 0 or less becomes -99, which
    /// excludes the skill, except that enemy Special skills are put back to 0 so they stay in the
    /// list. Example: a player skill with run_index 0 ends at -99 and is dropped, while an enemy
    /// Special with run_index 0 is kept at 0. Calling this twice for the same AI appends the skills
    /// again.
    /// </summary>
    public void RegisterSkill(BasicAI ai)
    {
        Dictionary<string, Char_Skill_Data.Skill_List> skillList = m_CharSkillData[ai.ID].skill_list;

        foreach (string skillKey in skillList.Keys)
        {
            string testID = skillList[skillKey].skill_id;
            Skill_Data skillData = m_SkillData[testID];

            SkillCastType skillCastType = (SkillCastType)skillData.skill_condition;

            // Re-arrange skill order for casting in auto battle [initial]
            if (skillData.run_index <= 0)
                skillData.run_index = -99;

            if (!ai.IsPlayer)
            {
                if (skillCastType == SkillCastType.Special)
                {
                    if (skillData.run_index <= 0)
                        skillData.run_index = 0;
                }
            }
            // Re-arrange skill order for casting in auto battle [finish]

            if (skillCastType != SkillCastType.Passive && skillCastType != SkillCastType.None && skillData.run_index >= 0)
            {
                // The slot's position in enumeration order indexes ai.SkillLevel, and only slots
                // with a level above 0 are registered.
                int index = -99;

                for (int i = 0; i < skillList.Count; i++)
                {
                    if (skillList.ElementAt(i).Key.Equals(skillKey))
                    {
                        index = i;
                    }
                }

                if (ai.SkillLevel[index] > 0)
                {
                    if (!m_SkillList.ContainsKey(ai))
                    {
                        m_SkillList.Add(ai, new List<Skill_Data>());
                    }

                    m_SkillList[ai].Add(skillData);
                }
            }
        }

        if (m_SkillList.ContainsKey(ai))
        {
            List<Skill_Data> tempSkillList = new List<Skill_Data>();
            // OrderBy is stable, so skills with equal run_index keep their slot order.
            tempSkillList = m_SkillList[ai].OrderBy(o => o.run_index).ToList();
            m_SkillList[ai] = tempSkillList;
        }
    }
    #endregion

    #region Passive Skill
    /// <summary>
    /// Collects every leveled slot whose skill has a passive condition, regardless of run_index. A
    /// skill can therefore appear both here and in the active list. The list is not sorted, and
    /// registering the same AI again appends duplicates.
    /// </summary>
    public void RegisterPassiveSkill(BasicAI ai)
    {
        Dictionary<string, Char_Skill_Data.Skill_List> skillList = m_CharSkillData[ai.ID].skill_list;

        foreach (string skillKey in skillList.Keys)
        {
            string testID = skillList[skillKey].skill_id;
            Skill_Data skillData = m_SkillData[testID];

            SkillCastType passiveCastType = (SkillCastType)skillData.passive_condition;

            if (passiveCastType != SkillCastType.None)
            {
                int index = -99;

                for (int i = 0; i < skillList.Count; i++)
                {
                    if (skillList.ElementAt(i).Key.Equals(skillKey))
                    {
                        index = i;
                    }
                }

                if (ai.SkillLevel[index] > 0)
                {
                    if (!m_PassiveList.ContainsKey(ai))
                    {
                        m_PassiveList.Add(ai, new List<Skill_Data>());
                    }

                    m_PassiveList[ai].Add(skillData);
                }
            }
        }
    }

    /// <summary>
    /// Fires the entry-time triggers in a fixed order: the Contains and Star passives, Entry and
    /// BattleDebuff passives, then the Entry and BattleDebuff exceed skills.
    /// </summary>
    public void CheckEntryPassiveSkill(BasicAI ai)
    {
        CheckPassiveSkill(ai, SkillCastType.Contains_1);
        CheckPassiveSkill(ai, SkillCastType.Contains_2);
        CheckPassiveSkill(ai, SkillCastType.Contains_3);
        CheckPassiveSkill(ai, SkillCastType.Contains_4);
        CheckPassiveSkill(ai, SkillCastType.StarAbove);
        CheckPassiveSkill(ai, SkillCastType.StarBelow);
        CheckPassiveSkill(ai, SkillCastType.Entry);

        CheckPassiveSkill(ai, SkillCastType.BattleDebuff);

        CheckExceedSkill(ai, SkillCastType.Entry);

        CheckExceedSkill(ai, SkillCastType.BattleDebuff);       // Battle debuff
    }

    public void CheckBattleDebuffSkill(BasicAI ai)
    {
        CheckPassiveSkill(ai, SkillCastType.BattleDebuff);
        CheckExceedSkill(ai, SkillCastType.BattleDebuff);       // Battle debuff
    }

    /// <summary>
    /// The stage buff effect is cast from the stage AI onto this AI as a passive cast with the
    /// Entry cast type.
    /// </summary>
    public void CheckStageEntryEffect(BasicAI ai)
    {
        string effectID = GameplayManager.Instance.StageData.stage_buff;

        CastEffect(AIManager.Instance.Stage_AI, ai, effectID, true, SkillCastType.Entry);
    }
    #endregion

    #region Char Skill Data
    /// <summary>
    /// Slot "0" is the basic attack slot that CheckAttack falls back to.
    /// </summary>
    public Char_Skill_Data.Skill_List GetCharAttackSkill(string charID)
    {
        return m_CharSkillData[charID].skill_list[0.ToString()];
    }

    public Dictionary<string, Master_Data_Char.Char_Skill_Data.Skill_List> GetCharSkill(string charID)
    {
        return null;
    }
    #endregion

    #region Skill 2
    /// <summary>
    /// Returns the slot key used for Skill_2: enemies outside Arena and EventPvp always get "2";
    /// everyone else gets "6" when CharacterStatManager reports the skill as awakened, and "2"
    /// otherwise.
    /// </summary>
    public string AwakenSkill(BasicAI ai)
    {
        StageType stageType = (StageType)GameplayManager.Instance.StageData.type;
        if (!ai.IsPlayer && stageType != StageType.Arena && stageType != StageType.EventPvp)
        {
            return 2.ToString();
        }

        if (CharacterStatManager.Instance.IsSkillAwaken(CharacterStatManager.Instance.ConvertToData(ai)))
        {
            return 6.ToString();
        }

        return 2.ToString();
    }

    /// <summary>
    /// A cost is reported only when the first effect has a cost_type of 1; all other cases return
    /// 0. Mathf.RoundToInt rounds halves to even, so a skill_cost of 2.5 gives 2 and 3.5 gives 4.
    /// </summary>
    public int GetSkill2Cost(BasicAI ai)
    {
        string skillID = m_CharSkillData[ai.ID].skill_list[AwakenSkill(ai)].skill_id;
        Skill_Data skillData = m_SkillData[skillID];

        if (skillData.skill_effect_id != null && skillData.skill_effect_id.Length > 0)
        {
            string effectID = skillData.skill_effect_id[0];
            Effect_Data effectData = m_EffectData[effectID];

            if (effectData.cost_type == 1)
            {
                return Mathf.RoundToInt(effectData.skill_cost);
            }
        }

        return 0;
    }

    /// <summary>
    /// The cooldown comes from CharacterStatManager for the first effect of the awakened slot, with
    /// reductions applied there; it is 0 when the skill has no effects.
    /// </summary>
    public float GetSkill2CD(BasicAI ai)
    {
        string skillID = m_CharSkillData[ai.ID].skill_list[AwakenSkill(ai)].skill_id;
        Skill_Data skillData = m_SkillData[skillID];

        if (skillData.skill_effect_id != null && skillData.skill_effect_id.Length > 0)
        {
            string effectID = skillData.skill_effect_id[0];
            CharacterStatManager.Data characterData = CharacterStatManager.Instance.ConvertToData(ai);
            float cd = CharacterStatManager.Instance.CDReductionTime(characterData, effectID);

            return cd;
        }

        return 0;
    }

    public string GetSkill2Name(BasicAI ai)
    {
        string skillID = m_CharSkillData[ai.ID].skill_list[AwakenSkill(ai)].skill_id;
        Skill_Data skillData = m_SkillData[skillID];

        return Localization.GetString(skillData.name);
    }

    /// <summary>
    /// Returns an empty array for a null AI or a skill without effects, so callers can always
    /// iterate the result.
    /// </summary>
    public BasicAI[] GetSkill2Target(BasicAI ai)
    {
        if (ai == null)
            return new BasicAI[0];

        string skillID = m_CharSkillData[ai.ID].skill_list[AwakenSkill(ai)].skill_id;
        Skill_Data skillData = m_SkillData[skillID];

        if (skillData.skill_effect_id != null && skillData.skill_effect_id.Length > 0)
        {
            string effectID = skillData.skill_effect_id[0];
            Effect_Data effectData = m_EffectData[effectID];

            return TargetManager.Instance.GetTarget(ai, effectData);
        }

        return new BasicAI[0];
    }

    /// <summary>
    /// For a dead AI, nothing is cast. A cast that is still in progress is finished only for
    /// players or in Arena, EventPvp and EventBoss stages. For a living AI, ai.Skill2() runs first
    /// and onSkill2 listeners are told afterwards.
    /// </summary>
    public void PreCastSkill2(BasicAI ai)
    {
        StageType stageType = (StageType)GameplayManager.Instance.StageData.type;
        if (ai.IsDead)
        {
            if (ai.IsPlayer || stageType == StageType.Arena || stageType == StageType.EventPvp || stageType == StageType.EventBoss)
            {
                if (ai.IsCasting)
                    GameplayManager.Instance.FinishCasting(ai);
            }

            return;
        }

        ai.Skill2();

        if (onSkill2 != null)
        {
            onSkill2(ai);
        }
    }

    /// <summary>
    /// Goes through CastSkill, which remaps to the awakened slot again when ai.IsSkill_2 is set.
    /// </summary>
    public void CastSkill2(BasicAI ai)
    {
        string skillID = m_CharSkillData[ai.ID].skill_list[AwakenSkill(ai)].skill_id;
        Skill_Data skillData = m_SkillData[skillID];

        CastSkill(ai, skillData);
    }
    #endregion

    #region Skill Data
    /// <summary>
    /// Reads from GameAPI's character master data rather than the dictionaries cached in OnAwake,
    /// and throws when the ID is missing. GetAttackEffect returns null for a missing ID instead.
    /// </summary>
    public Master_Data_Char.Skill_Data GetSkillData(string skillID)
    {
        return GameAPI.Instance.GetMaster_Data_Char().skill_data[skillID];
    }

    public Master_Data_Char.Effect_Data GetAttackEffect(string effectID)
    {
        if (GameAPI.Instance.GetMaster_Data_Char().effect_data.ContainsKey(effectID))
        {
            return GameAPI.Instance.GetMaster_Data_Char().effect_data[effectID];
        }

        return null;
    }
    #endregion

    #region Cast Skill
    /// <summary>
    /// Starts the cooldown of the first effect in each slot that has effects. For players, the
    /// awakened slot is left out. For enemies, only the basic slot "0" is left out.
    /// </summary>
    public void StartSkillCD(BasicAI targetAI)
    {
        Dictionary<string, Char_Skill_Data.Skill_List> skillList = m_CharSkillData[targetAI.ID].skill_list;

        foreach (string key in skillList.Keys)
        {
            string skillID = m_CharSkillData[targetAI.ID].skill_list[key].skill_id;
            Skill_Data skillData = m_SkillData[skillID];

            if (skillData.skill_effect_id != null && skillData.skill_effect_id.Length > 0)
            {
                string effectID = skillData.skill_effect_id[0];
                Effect_Data effectData = m_EffectData[effectID];

                if (targetAI.IsPlayer && (key != AwakenSkill(targetAI) && key != AwakenSkill(targetAI))) // Avoid CD rollback
                {
                    ConditionManager.Instance.StartEffectCD(targetAI, effectData, effectID);
                }
                else if (!targetAI.IsPlayer)
                {
                    if (key != 0.ToString())
                        ConditionManager.Instance.StartEffectCD(targetAI, effectData, effectID);
                }
            }
        }
    }

    /// <summary>
    /// Applies one effect from ai to targetAI and returns whether it took hold. It returns false
    /// when the target is dead or the game has ended, and also on a missed Attack. For a caster
    /// whose Type isn't 999, the cooldown starts here and the current slot's position becomes the
    /// formula index. Special skills skip the hit roll, and for players they also skip the cooldown
    /// start. With an exceed ID, the cooldown always starts and the index stays 0.
    /// </summary>
    public bool CastEffect(BasicAI ai, BasicAI targetAI, string effectID, bool isPassive = false, SkillCastType castType = SkillCastType.None, string exceedID = "")
    {
        if (!CanCast(targetAI))
            return false;

        Effect_Data effectData = m_EffectData[effectID];

        int index = 0;
        bool isNoRateSkill = false;

        if (ai.Type != 999 && string.IsNullOrEmpty(exceedID))      // Monster and Exceed Skill
        {
            Dictionary<string, Char_Skill_Data.Skill_List> skillList = m_CharSkillData[ai.ID].skill_list;
            Char_Skill_Data.Skill_List skillListData = skillList[ai.SkillID];
            Skill_Data skillData = m_SkillData[skillListData.skill_id];

            index = -99;
            for (int i = 0; i < skillList.Count; i++)
            {
                if (skillList.ElementAt(i).Key.Equals(ai.SkillID))
                {
                    index = i;
                }
            }

            // When Type is 999, this stays false, so Attack effects always roll to hit.
            isNoRateSkill = skillData.skill_condition == (int)SkillCastType.Special;
            if (ai.IsPlayer && skillData.skill_condition != (int)SkillCastType.Special)
            {
                ConditionManager.Instance.StartEffectCD(ai, effectData, effectID);
            }
            else if (!ai.IsPlayer)
            {
                ConditionManager.Instance.StartEffectCD(ai, effectData, effectID);
            }
        }
        else if (ai.Type != 999 && !string.IsNullOrEmpty(exceedID))
        {
            ConditionManager.Instance.StartEffectCD(ai, effectData, effectID);
        }

        SkillType skillType = (SkillType)effectData.skill_type;

        CharacterStatManager.Data fromData = CharacterStatManager.Instance.ConvertToData(ai);
        CharacterStatManager.Data toData = CharacterStatManager.Instance.ConvertToData(targetAI);

        bool __success = true;

        switch (skillType)
        {
            // Heal accepts only the three listed formula resources and throws with the effect ID
            // for any other; the caster's status 105 forces the heal to 1.
            case SkillType.Heal:
                if (effectData.effect_resource != "formula_22_1" && effectData.effect_resource != "formula_32_1" &&
                    effectData.effect_resource != "formula_41_1")
                {
                    throw new System.Exception(string.Format("技能ID : {0} 欄位錯誤 這邊是補血", effectID));
                }

                int heal = CharacterStatManager.Instance.GetFormulaValue<int>(effectData.effect_resource, fromData, toData, effectID, index, exceedID);
                heal = StatusManager.Instance.HasStatus("105", ai) ? 1 : heal;

                HPManager.Instance.Heal(targetAI, heal);
                break;
            case SkillType.Attack:
                // A miss sets the result to false and shows "Miss" in red at a random offset; the
                // integer Random.Range excludes its maximum, giving x from 50 to 99 and y from 200
                // to 349.
                if (isNoRateSkill || CharacterStatManager.Instance.Hit(fromData, toData))
                {
                    float damage = 0;
                    bool isCritical = false;
                    Color effectColor = Color.white;

                    if (StatusManager.Instance.HasStatus("105", ai)) // Free attack
                    {
                        damage = 1;
                    }
                    else if (StatusManager.Instance.HasStatus("113", targetAI))     // Iron Maiden
                    {
                        damage = 0;
                    }
                    else
                    {
                        isCritical = CharacterStatManager.Instance.Critical(fromData, toData);
                        // Crit counters and the yellow crit colour apply only to non-passive
                        // casts; passive crits still pass isCritical on to the formula and the
                        // damage display.
                        if (isCritical && !isPassive)
                        {
                            CheckCritCount(ai, targetAI);
                            effectColor = new Color(1, 1, 0, 1); // Crit color
                        }

                        damage = CharacterStatManager.Instance.GetFormulaValue<int>(effectData.effect_resource, fromData, toData, effectID, index, exceedID, isCritical);

                        damage = StatusManager.Instance.HasStatus("105", ai) ? 1 : damage;  // Free attack
                        damage = StatusManager.Instance.HasStatus("113", targetAI) ? 0 : damage;    // Iron Maiden
                    }

                    targetAI.SetLastAttackerAI(ai);

                    if (!isPassive)
                    {
                        CheckHitCount(ai, targetAI);
                    }

                    // Damage is rounded once and used both for the caster's last attack and for
                    // the damage dealt, so the two always match.
                    ai.SetLastAtk(Mathf.RoundToInt(damage));
                    HPManager.Instance.Damage(targetAI, Mathf.RoundToInt(damage), effectColor, isCritical);

                    // Only a surviving target gets its SelfLowHP passive checked; the caster's
                    // exceed AttackChance skills run after every hit.
                    if (!targetAI.IsDead)
                        CheckPassiveSkill(targetAI, SkillCastType.SelfLowHP);

                    CheckExceedSkill(ai, SkillCastType.AttackChance);
                }
                else
                {
                    __success = false;

                    // Display miss
                    Vector3 pos = new Vector3(UnityEngine.Random.Range(50, 100), UnityEngine.Random.Range(200, 350), 0);
                    SCTManager.Instance.CombatText(targetAI.transform, "Miss", 60, pos, Color.red, targetAI.SortingOrder);
                }

                break;
            case SkillType.Entry:
                if (effectData.status != null && effectData.status.Length > 0)
                {
                    for (int i = 0; i < effectData.status.Length; i++)
                    {
                        // The formula is evaluated again for each status entry, so every status
                        // gets its own value array.
                        object[] statusValue = CharacterStatManager.Instance.GetFormulaValue<object[]>(effectData.effect_resource, fromData, toData, effectID, index, exceedID);
                        StatusManager.Instance.AddEntryStatus(effectData.status[i], effectData, ai, targetAI, statusValue, castType);
                    }
                }
                break;
            case SkillType.Buff:
                if (!StatusManager.Instance.HasStatus("108", targetAI) && // Mimic magic
                    effectData.status != null && effectData.status.Length > 0)
                {
                    for (int i = 0; i < effectData.status.Length; i++)
                    {
                        if (!StatusManager.Instance.HasAgainstStatus(effectData.status[i], targetAI))       // Counter attribute check
                        {
                            object[] statusValue = CharacterStatManager.Instance.GetFormulaValue<object[]>(effectData.effect_resource, fromData, toData, effectID, index, exceedID);
                            StatusManager.Instance.AddBuffStatus(effectData.status[i], effectData, ai, targetAI, statusValue, castType);
                        }
                    }
                }
                break;
            case SkillType.Debuff:
                if (!StatusManager.Instance.HasStatus("113", targetAI) &&       // Iron Maiden
                    effectData.status != null && effectData.status.Length > 0 &&
                    !StatusManager.Instance.HasAgainstStatus("1", targetAI)) // Dispel 1/2
                {
                    for (int i = 0; i < effectData.status.Length; i++)
                    {
                        if (!StatusManager.Instance.HasAgainstStatus(effectData.status[i], targetAI))   // Counter attribute check
                        {
                            object[] statusValue = CharacterStatManager.Instance.GetFormulaValue<object[]>(effectData.effect_resource, fromData, toData, effectID, index, exceedID);
                            StatusManager.Instance.AddDebuffStatus(effectData.status[i], effectData, ai, targetAI, statusValue, castType);
                        }
                    }
                }
                break;
            case SkillType.DOTDmg:
                if (!StatusManager.Instance.HasStatus("113", targetAI) &&       // Iron Maiden
                    effectData.status != null && effectData.status.Length > 0)
                {
                    for (int i = 0; i < effectData.status.Length; i++)
                    {
                        if (!StatusManager.Instance.HasAgainstStatus(effectData.status[i], targetAI))   // Counter attribute check
                        {
                            object[] statusValue = CharacterStatManager.Instance.GetFormulaValue<object[]>(effectData.effect_resource, fromData, toData, effectID, index, exceedID);
                            StatusManager.Instance.AddDOTDmg(effectData.status[i], effectData, ai, targetAI, statusValue, castType);
                        }
                    }
                }
                break;
            case SkillType.DOTHeal:
                if (effectData.status != null && effectData.status.Length > 0)
                {
                    for (int i = 0; i < effectData.status.Length; i++)
                    {
                        if (!StatusManager.Instance.HasAgainstStatus(effectData.status[i], targetAI))   // Counter attribute check
                        {
                            object[] statusValue = CharacterStatManager.Instance.GetFormulaValue<object[]>(effectData.effect_resource, fromData, toData, effectID, index, exceedID);
                            StatusManager.Instance.AddDOTHeal(effectData.status[i], effectData, ai, targetAI, statusValue, castType);
                        }
                    }
                }
                break;
            case SkillType.Removal:
                if (effectData.status != null && effectData.status.Length > 0)
                {
                    object[] statusValue = CharacterStatManager.Instance.GetFormulaValue<object[]>(effectData.effect_resource, fromData, toData, effectID, index, exceedID);
                    // statusValue[0] is used as the buff removal chance as a float, and
                    // statusValue[1] is rounded to an int debuff chance. Example: 50 and 30.6 give
                    // 50f and 31.
                    float buffChance = Utility.LoadFloat(statusValue[0], 0); // remove buff chance
                    float debuffChance = Utility.LoadFloat(statusValue[1], 0); // remove debuff chance

                    // Removal is applied once per entry in status_target, using the same two
                    // chances each time.
                    for (int i = 0; i < effectData.status_target.Length; i++)
                    {
                        StatusManager.Instance.StatusRemoval(targetAI, effectData.status_target[i], buffChance, Mathf.RoundToInt(debuffChance));
                    }
                }
                break;
            case SkillType.DOTRemoveNStatus:
            case SkillType.DOTRemovePStatus:
                if (effectData.status != null && effectData.status.Length > 0)
                {
                    for (int i = 0; i < effectData.status.Length; i++)
                    {
                        if (!StatusManager.Instance.HasAgainstStatus(effectData.status[i], targetAI))   // Counter attribute check
                        {
                            object[] statusValue = CharacterStatManager.Instance.GetFormulaValue<object[]>(effectData.effect_resource, fromData, toData, effectID, index, exceedID);
                            StatusManager.Instance.AddDOTRemoveStatus(effectData.status[i], effectData, ai, targetAI, statusValue, castType);
                        }
                    }
                }
                break;
            case SkillType.Reflect:
                // Reflect deals damage with no hit roll and no crit, using the white colour.
                int reflect = CharacterStatManager.Instance.GetFormulaValue<int>(effectData.effect_resource, fromData, toData, effectID, index, exceedID);
                HPManager.Instance.Damage(targetAI, Mathf.RoundToInt(reflect), Color.white);
                break;
            case SkillType.Repel:
                if (!StatusManager.Instance.HasStatus("117", targetAI))
                {
                    int repelValue = CharacterStatManager.Instance.GetFormulaValue<int>(effectData.effect_resource, fromData, toData, effectID, index, exceedID);
                    targetAI.Repel(repelValue);
                }
                break;
            case SkillType.Energy:
                // Player energy goes to the shared pool; enemy energy counts only in Arena and
                // EventPvp and is otherwise dropped.
                float energyValue = CharacterStatManager.Instance.GetFormulaValue<float>(effectData.effect_resource, fromData, toData, effectID, index, exceedID);

                StageType stageType = (StageType)GameplayManager.Instance.StageData.type;
                if (ai.IsPlayer)
                {
                    GameplayManager.Instance.AddEnergy(energyValue);
                }
                else if (stageType == StageType.Arena || stageType == StageType.EventPvp)
                {
                    GameplayManager.Instance.AddArenaEnergy(energyValue);
                }
                break;
        }

        // Passive casts skip these checks, which limits passive effects from chaining into more
        // Friendly or AttackChance passives. Every type except a missed Attack leaves the result
        // true.
        if (!isPassive)
        {
            CheckPassiveSkill(targetAI, SkillCastType.FriendlyBuff);
            CheckPassiveSkill(targetAI, SkillCastType.FriendlyDebuff);

            if (__success)
                CheckPassiveSkill(ai, SkillCastType.AttackChance);
        }

        return __success;
    }

    /// <summary>
    /// An index of -99 selects the AI's current SkillID; any other index selects the skillID
    /// argument. Each effect that is not Variable is cast on targetAI. Every cast that succeeds
    /// while CanCastEffectOnTarget holds runs the timing 2 additional effects, so a skill with two
    /// such effects can run them twice.
    /// </summary>
    public void CheckOnHit(BasicAI ai, BasicAI targetAI, int index = -99, string skillID = "")
    {
        Dictionary<string, Char_Skill_Data.Skill_List> skillList = m_CharSkillData[ai.ID].skill_list;
        Char_Skill_Data.Skill_List skillData = index == -99 ? skillList[ai.SkillID] : skillList[skillID];
        Skill_Data skillData_2 = m_SkillData[skillData.skill_id];

        if (skillData_2.skill_effect_id != null && skillData_2.skill_effect_id.Length > 0)
        {
            for (int i = 0; i < skillData_2.skill_effect_id.Length; i++)
            {
                string effectID = skillData_2.skill_effect_id[i];
                Effect_Data effectData = m_EffectData[effectID];

                if (effectData.skill_type != (int)SkillType.Variable)
                {
                    if (CastEffect(ai, targetAI, effectID, false, (SkillCastType)skillData_2.skill_condition) && ai.CanCastEffectOnTarget(targetAI))
                    {
                        CastAdditionalEffect(ai, skillData_2, 2);
                    }
                }
            }
        }

        // The hit sound plays once per call, whether or not any effect succeeded.
        if (Utility.StringCheck(skillData.hit_sound))
        {
            AudioManager.Instance.PlayEffect(skillData.hit_sound);
        }
    }

    /// <summary>
    /// Resolves a hit on every target of the first effect at once: each target gets the hit
    /// particle when one is set, then CheckOnHit runs with the current SkillID.
    /// </summary>
    public void CheckOnHitEffect(BasicAI ai)
    {
        Dictionary<string, Char_Skill_Data.Skill_List> skillList = m_CharSkillData[ai.ID].skill_list;

        Char_Skill_Data.Skill_List skillData = skillList[ai.SkillID];
        Skill_Data skillData_2 = m_SkillData[skillData.skill_id];

        if (skillData_2.skill_effect_id != null && skillData_2.skill_effect_id.Length > 0)
        {
            Effect_Data effectData = m_EffectData[skillData_2.skill_effect_id[0]];
            BasicAI[] targetAIs = TargetManager.Instance.GetTarget(ai, effectData);

            for (int i = 0; i < targetAIs.Length; i++)
            {
                if (!string.IsNullOrEmpty(skillData.hit_particle))
                {
                    EffectManager.Instance.CastParticleEffect(skillData.hit_particle, ai, targetAIs[i]);
                }

                CheckOnHit(ai, targetAIs[i]);
            }
        }
    }

    /// <summary>
    /// A skill with attack particles replays the particle attack for its first particle key only,
    /// since the loop breaks after one entry. Otherwise the hit particle and CheckOnHit apply to
    /// targetAI, and CheckOnHit's -99 index makes it read ai.SkillID.
    /// </summary>
    public void CheckOnHitEffectWithID(BasicAI ai, BasicAI targetAI, string skillID)
    {
        Dictionary<string, Char_Skill_Data.Skill_List> skillList = m_CharSkillData[ai.ID].skill_list;

        Char_Skill_Data.Skill_List skillData = skillList[skillID];
        Skill_Data skillData_2 = m_SkillData[skillData.skill_id];

        if (skillData.attack_particle != null && skillData.attack_particle.Count > 0)
        {
            if (skillData_2.skill_effect_id != null && skillData_2.skill_effect_id.Length > 0)
            {
                Effect_Data effectData = m_EffectData[skillData_2.skill_effect_id[0].ToString()];
                BasicAI[] targetAIs = TargetManager.Instance.GetTarget(ai, effectData);

                foreach (string key in skillData.attack_particle.Keys)
                {
                    CheckParticleAttack(skillData, ai, targetAIs, key);
                    break;
                }
            }
        }
        else
        {
            if (!string.IsNullOrEmpty(skillData.hit_particle))
            {
                EffectManager.Instance.CastParticleEffect(skillData.hit_particle, ai, targetAI);
            }

            CheckOnHit(ai, targetAI, -99, skillID);
        }
    }

    /// <summary>
    /// Targets are chosen again when the hit lands, so their count can differ from cast time. In
    /// sequence mode, the index-th target alone is hit, and an index beyond the current targets is
    /// dropped. Otherwise every current target is hit by each timer.
    /// </summary>
    public void CheckOnHitEffectWithIndex(BasicAI ai, string skillID, int index, bool isSequence)
    {
        Dictionary<string, Char_Skill_Data.Skill_List> skillList = m_CharSkillData[ai.ID].skill_list;

        Char_Skill_Data.Skill_List skillData = skillList[skillID];
        Skill_Data skillData_2 = m_SkillData[skillData.skill_id];

        if (skillData_2.skill_effect_id != null && skillData_2.skill_effect_id.Length > 0)
        {
            Effect_Data effectData = m_EffectData[skillData_2.skill_effect_id[0]];
            BasicAI[] targetAIs = TargetManager.Instance.GetTarget(ai, effectData);

            if (isSequence)
            {
                if (index > targetAIs.Length - 1)
                    return;

                if (!string.IsNullOrEmpty(skillData.hit_particle))
                {
                    EffectManager.Instance.CastParticleEffect(skillData.hit_particle, ai, targetAIs[index]);
                }

                CheckOnHit(ai, targetAIs[index], index, skillID);
            }
            else
            {
                foreach (BasicAI targetAI in targetAIs)
                {
                    if (!string.IsNullOrEmpty(skillData.hit_particle))
                    {
                        EffectManager.Instance.CastParticleEffect(skillData.hit_particle, ai, targetAI);
                    }

                    CheckOnHit(ai, targetAI, index, skillID);
                }
            }
        }
    }

    /// <summary>
    /// Career type 0 counts as physical and any other type as magic. The conditions are set on both
    /// sides before any passive runs, the attacker's passives are checked before the defender's,
    /// and the specific trigger is checked before the general one.
    /// </summary>
    private void CheckCritCount(BasicAI fromAI, BasicAI targetAI)       // Ignite / Trauma I
    {
        CharCareerType careerType = DataManager.Instance.GetCharCareerType(fromAI.ID);
        SkillCastType attacker = (int)careerType == 0 ? SkillCastType.PCrit : SkillCastType.MCrit;
        ConditionManager.Instance.SetCondition(fromAI, attacker);
        ConditionManager.Instance.SetCondition(fromAI, SkillCastType.Crit);

        SkillCastType defender = (int)careerType == 0 ? SkillCastType.GotPCrit : SkillCastType.GotMCrit;
        ConditionManager.Instance.SetCondition(targetAI, defender);
        ConditionManager.Instance.SetCondition(targetAI, SkillCastType.GotCrit);

        CheckPassiveSkill(fromAI, attacker);
        CheckPassiveSkill(fromAI, SkillCastType.Crit);

        CheckPassiveSkill(targetAI, defender);
        CheckPassiveSkill(targetAI, SkillCastType.GotCrit);
    }

    /// <summary>
    /// Same ordering as CheckCritCount, using the hit conditions; it runs for each non-passive
    /// Attack that lands, so it can run before the crit counters of the same hit.
    /// </summary>
    private void CheckHitCount(BasicAI fromAI, BasicAI targetAI)       // Pitter-patter / Pre-Emptive Strike
    {
        CharCareerType careerType = DataManager.Instance.GetCharCareerType(fromAI.ID);
        SkillCastType attacker = (int)careerType == 0 ? SkillCastType.PHit : SkillCastType.MHit;
        ConditionManager.Instance.SetCondition(fromAI, attacker);
        ConditionManager.Instance.SetCondition(fromAI, SkillCastType.Hit);

        SkillCastType defender = (int)careerType == 0 ? SkillCastType.GotPHit : SkillCastType.GotMHit;
        ConditionManager.Instance.SetCondition(targetAI, defender);
        ConditionManager.Instance.SetCondition(targetAI, SkillCastType.GotHit);

        CheckPassiveSkill(fromAI, attacker);
        CheckPassiveSkill(fromAI, SkillCastType.Hit);

        CheckPassiveSkill(targetAI, defender);
        CheckPassiveSkill(targetAI, SkillCastType.GotHit);
    }

    /// <summary>
    /// For each exceed skill the AI holds whose skill_type equals castType, every listed effect
    /// picks its targets. With one target, the condition is checked against that target. With
    /// several, it is checked once without a target and then cast on all of them. With no targets,
    /// nothing happens. Passing the exceed ID makes CastEffect start the effect's cooldown.
    /// </summary>
    private void CheckExceedSkill(BasicAI ai, SkillCastType castType)
    {
        foreach (string id in ai.ExceedSkillLevel.Keys)
        {
            int level = ai.ExceedSkillLevel[id];
            Exceed_Skill_Data skillData = m_ExceedSkillData[id];

            if (skillData.skill_type == (int)castType)
            {
                int[] effectIDs = skillData.effect_id;
                for (int j = 0; j < effectIDs.Length; j++)
                {
                    int specialValueForAttackChance = castType == SkillCastType.AttackChance ? skillData.rand_value[j] : 0;

                    string effectID = effectIDs[j].ToString();
                    Effect_Data effectData = m_EffectData[effectID];
                    BasicAI[] targetAIs = TargetManager.Instance.GetTarget(ai, effectData);

                    if (targetAIs.Length == 1)
                    {
                        if (ConditionManager.Instance.CheckCondition(ai, effectID, (int)castType, null, specialValueForAttackChance, Type.Additional, targetAIs[0]))
                        {
                            CastEffect(ai, targetAIs[0], effectID, true, castType, id);
                        }
                    }
                    else if (targetAIs.Length > 1)
                    {
                        bool isSelfEffect = ConditionManager.Instance.CheckCondition(ai, effectID, (int)castType, null, specialValueForAttackChance, Type.Additional, null);
                        if (!isSelfEffect)
                            continue;

                        foreach (BasicAI targetAI in targetAIs)
                        {
                            CastEffect(ai, targetAI, effectID, true, castType, id);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Fires the AI's passives whose main or add condition matches targetType, and both sets can
    /// fire in one call. Before each cast, SkillID is switched to the passive's own slot so that
    /// CastEffect resolves that slot's index. The previous ID is restored after every passive has
    /// been handled. Dead AIs are skipped. CastEffect can call back into this method, for example
    /// through SelfLowHP.
    /// </summary>
    public void CheckPassiveSkill(BasicAI ai, SkillCastType targetType)
    {
        if (ai.IsDead)
            return;

        string prevSkillID = ai.SkillID;

        if (m_PassiveList.ContainsKey(ai))
        {
            Dictionary<string, Char_Skill_Data.Skill_List> skillList = m_CharSkillData[ai.ID].skill_list;

            foreach (Skill_Data skillData in m_PassiveList[ai])
            {
                string skillKey = GetSkillKey(skillList, skillData.skill_id);

                if (skillData.passive_condition == (int)targetType)
                {
                    if (skillData.passive_effect_id != null && skillData.passive_effect_id.Length > 0)
                    {
                        int value = 0;
                        bool isTrigger = false;

                        for (int i = 0; i < skillData.passive_effect_id.Length; i++)
                        {
                            Effect_Data effectData = m_EffectData[skillData.passive_effect_id[i]];
                            BasicAI[] targetAIs = TargetManager.Instance.GetTarget(ai, effectData);

                            bool isNeglectValue = false;
                            // Value rules: with fewer values than effects, only the first effect
                            // uses value [0] and later ones depend on the first; with equal
                            // counts, each effect uses its own value; with a null or longer list,
                            // value stays 0. Example: effects {A, B} with values {4000}: A is
                            // checked with 4000. If A fires, B gets 10000 and is cast whenever it
                            // is off cooldown, without CheckCondition. If A does not fire, B is
                            // checked with 0.
                            if (skillData.passive_value != null && skillData.passive_value.Length < skillData.passive_effect_id.Length)
                            {
                                isNeglectValue = i > 0;
                                value = isNeglectValue ? (isTrigger ? 10000 : 0) : skillData.passive_value[0];   // Doesn't require value if similar effect is triggered and this is not the first effect
                            }
                            else if (skillData.passive_value != null && skillData.passive_value.Length == skillData.passive_effect_id.Length)
                            {
                                value = skillData.passive_value[i];
                            }

                            if (targetAIs.Length == 1)
                            {
                                if ((isNeglectValue && !ConditionManager.Instance.IsEffectInCD(ai, skillData.passive_effect_id[i]) &&
                                    value == 10000) || // Neglect value
                                    ConditionManager.Instance.CheckCondition(ai, skillData.passive_effect_id[i], skillData.passive_condition, skillData.passive_status_id, value, Type.Passive, targetAIs[0]))
                                {
                                    ai.SetSkillID(skillKey);
                                    CastEffect(ai, targetAIs[0], skillData.passive_effect_id[i], true, (SkillCastType)skillData.passive_condition);
                                    isTrigger = i == 0;
                                }
                            }
                            else if (targetAIs.Length > 1)
                            {
                                // With several targets, the condition is checked once without a
                                // target, then the effect is cast on each one.
                                bool checkResult = ConditionManager.Instance.CheckCondition(ai, skillData.passive_effect_id[i], skillData.passive_condition, skillData.passive_status_id, value, Type.Passive);
                                if ((isNeglectValue && !ConditionManager.Instance.IsEffectInCD(ai, skillData.passive_effect_id[i]) &&
                                    value == 10000) || checkResult) // Neglect value
                                {
                                    foreach (BasicAI targetAI in targetAIs)
                                    {
                                        ai.SetSkillID(skillKey);
                                        CastEffect(ai, targetAI, skillData.passive_effect_id[i], true, (SkillCastType)skillData.passive_condition);
                                        isTrigger = i == 0;
                                    }
                                }
                            }
                        }
                    }
                }

                // The add_passive fields follow the same value and target rules as the main
                // passive fields, checked against their own condition.
                if (skillData.add_passive_condition == (int)targetType)
                {
                    if (skillData.add_passive_effect_id != null && skillData.add_passive_effect_id.Length > 0)
                    {
                        int value = 0;
                        bool isTrigger = false;

                        for (int i = 0; i < skillData.add_passive_effect_id.Length; i++)
                        {
                            Effect_Data effectData = m_EffectData[skillData.add_passive_effect_id[i]];
                            BasicAI[] targetAIs = TargetManager.Instance.GetTarget(ai, effectData);

                            bool isNeglectValue = false;
                            if (skillData.add_passive_value != null && skillData.add_passive_value.Length < skillData.add_passive_effect_id.Length)
                            {
                                isNeglectValue = i > 0;
                                value = isNeglectValue ? (isTrigger ? 10000 : 0) : skillData.add_passive_value[0];   // Doesn't require value if similar effect is triggered and this is not the first effect

                            }
                            else if (skillData.add_passive_value != null && skillData.add_passive_value.Length == skillData.add_passive_effect_id.Length)
                            {
                                value = skillData.add_passive_value[i];
                            }

                            if (targetAIs.Length == 1)
                            {
                                if ((isNeglectValue && !ConditionManager.Instance.IsEffectInCD(ai, skillData.add_passive_effect_id[i]) &&
                                                                        value == 10000) ||// Neglect value
                                    ConditionManager.Instance.CheckCondition(ai, skillData.add_passive_effect_id[i], skillData.add_passive_condition, skillData.add_passive_status_id, value, Type.Passive, targetAIs[0]))
                                {
                                    ai.SetSkillID(skillKey);
                                    CastEffect(ai, targetAIs[0], skillData.add_passive_effect_id[i], true, (SkillCastType)skillData.add_passive_condition);
                                    isTrigger = i == 0;
                                }
                            }
                            else if (targetAIs.Length > 1)
                            {
                                if ((isNeglectValue && !ConditionManager.Instance.IsEffectInCD(ai, skillData.add_passive_effect_id[i]) &&
                                                                        value == 10000) ||// Neglect value
                                    ConditionManager.Instance.CheckCondition(ai, skillData.add_passive_effect_id[i], skillData.add_passive_condition, skillData.add_passive_status_id, value, Type.Passive))
                                {
                                    foreach (BasicAI targetAI in targetAIs)
                                    {
                                        ai.SetSkillID(skillKey);
                                        CastEffect(ai, targetAI, skillData.add_passive_effect_id[i], true, (SkillCastType)skillData.add_passive_condition);
                                        isTrigger = i == 0;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            ai.SetSkillID(prevSkillID);
        }
    }
    #endregion

    /// <summary>
    /// False when the AI is dead or the game has reached its End state; any exception thrown while
    /// reading these is also treated as unable to cast.
    /// </summary>
    private bool CanCast(BasicAI ai)
    {
        try
        {
            if (ai.IsDead || GameplayManager.Instance.GameState == GameplayManager.State.End)
                return false;

            return true;
        }
        catch
        {
            return false;
        }
    }
}
