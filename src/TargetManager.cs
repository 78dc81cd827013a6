/*
 * Chooses which characters an effect acts on. GetTarget first handles the caster's status "106",
 * then turns effect.target_faction into a candidate list from AIManager, then dispatches on
 * effect.target_type to one of the private pickers. Every picker skips dead characters, some also
 * skip IsRepel ones, and most cap the result at effect.target_count. Nothing is kept between
 * calls: positions, stats, ranges and statuses are read from the other managers each time.
 * GetMiddlePos and the sorting-order helpers then summarise an already picked array.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ElneRo;

/// <summary>
/// Holds no fields of its own, so the result of each call depends only on its arguments and on the
/// current state of AIManager, DataManager, StatusManager and CharacterStatManager.
/// </summary>
public class TargetManager : MonoBehaviourSingleton<TargetManager>
{
    /// <summary>
    /// Returns an array of zero or more characters and never null from its own branches. Self and
    /// Current return whatever the candidate list or fromAI holds without filtering, and Last
    /// returns fromAI.LastAttackerAI as it is.
    /// </summary>
    public BasicAI[] GetTarget(BasicAI fromAI, MasterClass.Effect_Data effect)
    {
        List<BasicAI> targetList = new List<BasicAI>();

        // 嘲諷狀態不會對我方下攻擊指令
        if (StatusManager.Instance.HasStatus("106", fromAI))
        {
            // 轉換目標陣營
            switch (effect.target_faction)
            {
                // The faction code is changed on effect before the faction switch below reads it:
                // 1 becomes 2, and 2 or 3 become 1. Any other value is left unchanged.
                case 1:
                    effect.target_faction = 2;
                    break;
                case 2:
                case 3:
                    effect.target_faction = 1;
                    break;
            }

            // 這一個攻擊指令之後移除嘲諷狀態
            List<StatusManager.EffectData> removeList = StatusManager.Instance.StatusEffect("106", fromAI);
            for (int i = 0; i < removeList.Count; i++)
            {
                StatusManager.Instance.RemoveStatus(removeList[i], fromAI);
            }
        }

        // 找出目標陣營
        switch ((ENUM.TargetFaction)effect.target_faction)
        {
            case ENUM.TargetFaction.Friendly:
                // Friendly and Enemy use the AIManager list that matches the caster's side. Self
                // and Both build a new list instead. The pickers only read targetList and never
                // modify it.
                targetList = fromAI.IsPlayer ? AIManager.Instance.PlayerAI_List : AIManager.Instance.EnemyAI_List;
                break;
            case ENUM.TargetFaction.Enemy:
                targetList = fromAI.IsPlayer ? AIManager.Instance.EnemyAI_List : AIManager.Instance.PlayerAI_List;
                break;
            case ENUM.TargetFaction.Self:
                targetList.Add(fromAI);
                break;
            case ENUM.TargetFaction.Both:
                targetList.AddRange(AIManager.Instance.PlayerAI_List);
                targetList.AddRange(AIManager.Instance.EnemyAI_List);
                break;
        }

        // 從陣營中的角色找出目標
        int count = effect.target_count;
        switch ((ENUM.TargetType)effect.target_type)
        {
            case ENUM.TargetType.Self:
                // With faction Self the list holds only fromAI. With another faction every
                // candidate is returned, including dead ones.
                return targetList.ToArray(); // 效果目標是Self時，已經由獲得陣營取得Self

            case ENUM.TargetType.Near:
                {
                    return GetTargetByMinDistance(fromAI, count, targetList);
                }
            case ENUM.TargetType.Far:
                {
                    // A caster whose DataManager range is 1 or less falls back to the nearest
                    // targets, so Far and Random only apply to longer-range casters.
                    if (DataManager.Instance.GetCharacterRange(fromAI.ID) <= 1)
                    {
                        return GetTargetByMinDistance(fromAI, count, targetList);
                    }
                    else
                    { 
                        return GetTargetByMaxDistance(fromAI, count, targetList);
                    }
                }
            case ENUM.TargetType.Random:
                {
                    if (DataManager.Instance.GetCharacterRange(fromAI.ID) <= 1)
                    {
                        return GetTargetByMinDistance(fromAI, count, targetList);
                    }
                    else
                    { 
                        return GetTargetByRandom(count, targetList);
                    }
                }
            case ENUM.TargetType.Value:
                {
                    // The same effect field holds a stat type here and a status key for Status
                    // further down, so how it is read depends on target_type.
                    ENUM.StatType type = (ENUM.StatType)effect.target_value_type;
                    int order = effect.value_sorting;

                    return GetTargetByValue(count, targetList, type, order);
                }
            case ENUM.TargetType.Last:
                return new BasicAI[] { fromAI.LastAttackerAI };

            case ENUM.TargetType.Melee:
                // Range types are tried in the order 1, 2, 3. The first type that has any living
                // candidate wins, and the winning call runs a second time to produce the result.
                // MidRange tries 2, 1, 3 and Range tries 3, 2, 1.
                if (GetTargetByRangeType(1, count, targetList).Length > 0)
                {
                    return GetTargetByRangeType(1, count, targetList);
                }
                else if (GetTargetByRangeType(2, count, targetList).Length > 0)
                {
                    return GetTargetByRangeType(2, count, targetList);
                }
                else if (GetTargetByRangeType(3, count, targetList).Length > 0)
                {
                    return GetTargetByRangeType(3, count, targetList);
                }
                else
                {
                    return new BasicAI[0];
                }

            case ENUM.TargetType.MidRange:
                if (GetTargetByRangeType(2, count, targetList).Length > 0)
                {
                    return GetTargetByRangeType(2, count, targetList);
                }
                else if (GetTargetByRangeType(1, count, targetList).Length > 0)
                {
                    return GetTargetByRangeType(1, count, targetList);
                }
                else if (GetTargetByRangeType(3, count, targetList).Length > 0)
                {
                    return GetTargetByRangeType(3, count, targetList);
                }
                else
                {
                    return new BasicAI[0];
                }

            case ENUM.TargetType.Range:
                if (GetTargetByRangeType(3, count, targetList).Length > 0)
                {
                    return GetTargetByRangeType(3, count, targetList);
                }
                else if (GetTargetByRangeType(2, count, targetList).Length > 0)
                {
                    return GetTargetByRangeType(2, count, targetList);
                }
                else if (GetTargetByRangeType(1, count, targetList).Length > 0)
                {
                    return GetTargetByRangeType(1, count, targetList);
                }
                else
                {
                    return new BasicAI[0];
                }

            case ENUM.TargetType.Current:
                return fromAI.CurrentTargetAIs;

            case ENUM.TargetType.Status:
                {
                    string type = Utility.LoadString(effect.target_value_type);
                    return GetTargetByStatus(type, count, targetList);
                }
            case ENUM.TargetType.All:
                return GetAllTarget(targetList);

            case ENUM.TargetType.HP:
                {
                    int order = effect.value_sorting;

                    return GetTargetByHP(count, targetList, order);
                }
        }

        // Reached for any target_type not handled by the switch.
        return new BasicAI[0];
    }

    /// <summary>
    /// Returns the centre of the bounding box around all positions. Example: (0,0), (4,2) and (2,6)
    /// give left 0, right 4, down 0, up 6, so the result is (2,3). A single target returns its own
    /// position directly.
    /// </summary>
    public Vector2 GetMiddlePos(BasicAI[] targetAIs) 
    {
        if (targetAIs.Length == 1) 
        {
            return targetAIs[0].Position;
        }

        float left = float.MaxValue;
        float right = float.MinValue;
        float down = float.MaxValue;
        float up = float.MinValue;

        foreach (var item in targetAIs)
        {
            if (item.Position.x > right) 
            {
                right = item.Position.x;
            }

            if (item.Position.x < left) 
            {
                left = item.Position.x;
            }

            if (item.Position.y > up) 
            {
                up = item.Position.y;
            }

            if (item.Position.y < down) 
            {
                down = item.Position.y;
            }
        }

        float posX = (right - left) / 2 + left;
        float posY = (up - down) / 2 + down;

        return new Vector2(posX, posY);
    }

    /// <summary>
    /// Returns int.MinValue for an empty array. GetMinSortingOrder returns int.MaxValue in the same
    /// case.
    /// </summary>
    public int GetMaxSortingOrder(BasicAI[] targetAIs) 
    {
        int max = int.MinValue;

        foreach (var item in targetAIs)
        {
            if (item.SortingOrder > max) 
            {
                max = item.SortingOrder;
            }
        }

        return max;
    }

    public int GetMinSortingOrder(BasicAI[] targetAIs) 
    {
        int min = int.MaxValue;

        foreach (var item in targetAIs)
        {
            if (item.SortingOrder < min) 
            {
                min = item.SortingOrder;
            }
        }

        return min;
    }

    /// <summary>
    /// Selects up to count targets by repeated passes. Each pass picks the closest candidate not
    /// yet chosen, then resets minDistance for the next pass. Example: caster at x=0, candidates at
    /// x=3, -1 and 5, count 2: the first pass picks -1 (distance 1) and the second picks 3. If
    /// fewer candidates qualify than count, the later passes find nothing and the array is shorter.
    /// </summary>
    private BasicAI[] GetTargetByMinDistance(BasicAI fromAI, int count, List<BasicAI> targetList)
    {
        if (targetList.Count <= 0)
        {
            return new BasicAI[0];
        }

        var minDistance = float.MaxValue;
        // Passes are capped at the list size, because no pass can pick more than one new target.
        int targetCount = Mathf.Clamp(count, 0, targetList.Count);
        List<BasicAI> aiList = new List<BasicAI>();
        for (int i = 0; i < targetCount; i++)
        {
            BasicAI targetAI = null;

            foreach (var item in targetList)
            {
                if (!aiList.Contains(item))
                {
                    var fromRectTransform = fromAI.gameObject.GetComponent<RectTransform>();
                    var toRectTrandform = item.gameObject.GetComponent<RectTransform>();
                    var fromPos = fromRectTransform.anchoredPosition;
                    var toPos = toRectTrandform.anchoredPosition;

                    // 雙方y座標設定為相同計算距離，避免上方比較遠的角色較不會被打到
                    fromPos.y = toPos.y;

                    var distance = Vector2.Distance(fromPos, toPos);

                    // Dead or IsRepel characters are never picked, even when no other candidate is
                    // left.
                    if (!item.IsDead && !item.IsRepel && distance < minDistance)
                    {
                        minDistance = distance;
                        targetAI = item;
                    }
                }
            }
            if (targetAI != null)
            {
                aiList.Add(targetAI);
                minDistance = float.MaxValue;
            }
        }

        return aiList.ToArray();
    }

    /// <summary>
    /// Mirrors GetTargetByMinDistance but picks the farthest candidate on each pass, measuring the
    /// straight-line distance between anchoredPosition values.
    /// </summary>
    private BasicAI[] GetTargetByMaxDistance(BasicAI fromAI, int count, List<BasicAI> targetList)
    {
        if (targetList.Count <= 0)
        {
            return new BasicAI[0];
        }

        var maxDistance = float.MinValue;
        int targetCount = Mathf.Clamp(count, 0, targetList.Count);
        List<BasicAI> aiList = new List<BasicAI>();
        for (int i = 0; i < targetCount; i++)
        {
            BasicAI targetAI = null;

            foreach (var item in targetList)
            {
                if (!aiList.Contains(item))
                {
                    var fromRectTransform = fromAI.gameObject.GetComponent<RectTransform>();
                    var toRectTrandform = item.gameObject.GetComponent<RectTransform>();
                    var distance = Vector2.Distance(fromRectTransform.anchoredPosition, toRectTrandform.anchoredPosition);

                    if (!item.IsDead && !item.IsRepel && distance > maxDistance)
                    {
                        maxDistance = distance;
                        targetAI = item;
                    }
                }
            }
            if (targetAI != null)
            {
                aiList.Add(targetAI);
                maxDistance = float.MinValue;
            }
        }

        return aiList.ToArray();
    }

    private BasicAI[] GetTargetByRandom(int count, List<BasicAI> targetList)
    {
        if (targetList.Count <= 0)
        {
            return new BasicAI[0];
        }

        List<BasicAI> random = new List<BasicAI>();
        // Only dead characters are filtered here. IsRepel characters can still be drawn.
        random.AddRange(ActiveList(targetList));

        // With 5 living candidates and count 3, three draws are made. With 2 living candidates and
        // count 3, only two are made.
        int activeCount = random.Count > count ? count : random.Count;
        int targetCount = Mathf.Clamp(count, 0, activeCount);
        List<BasicAI> aiList = new List<BasicAI>();
        for (int i = 0; i < targetCount; i++)
        {
            // Unity's integer Random.Range excludes the upper bound, so rand is always a valid
            // index into the shrinking list.
            int rand = Random.Range(0, random.Count);

            aiList.Add(random[rand]);
            // Removing each drawn character prevents the same one being returned twice.
            random.Remove(random[rand]);
        }

        return aiList.ToArray();
    }

    /// <summary>
    /// Scores each living, non-IsRepel candidate with CharacterStatManager's value for the given
    /// stat, sorts by that score, and returns the first count entries. Example: scores 30, 80 and
    /// 50 with order 1 and count 2 give the characters scoring 80 and 50.
    /// </summary>
    private BasicAI[] GetTargetByValue(int count, List<BasicAI> targetList, ENUM.StatType type, int order)
    {
        if (targetList.Count <= 0)
        {
            return new BasicAI[0];
        }

        List<BasicAI> aiList = new List<BasicAI>();
        Dictionary<BasicAI, float> valueDic = new Dictionary<BasicAI, float>();

        foreach (var item in targetList)
        {
            if (!item.IsDead && !item.IsRepel)
            {
                CharacterStatManager.Data data = CharacterStatManager.Instance.ConvertToData(item);
                float value = CharacterStatManager.Instance.StatValue(data, type);
                // Each candidate becomes a dictionary key, so each character can appear only once.
                valueDic.Add(item, value);
            }
        }

        int targetCount = Mathf.Clamp(count, 0, valueDic.Count);

        if (valueDic.Count > 0)
        {
            // order 為 1 時由高到低排序，否則由低到高
            var sortDic = order == 1 ? valueDic.OrderByDescending(x => x.Value) : valueDic.OrderBy(x => x.Value);

            valueDic = sortDic.ToDictionary(x => x.Key, x => x.Value);
            for (int i = 0; i < targetCount; i++)
            {
                aiList.Add(valueDic.ElementAt(i).Key);
            }

            return aiList.ToArray();
        }
        else
        {
            return new BasicAI[0];
        }
    }

    /// <summary>
    /// Works the same way as GetTargetByValue, but ranks by item.HPPct instead of a looked-up stat.
    /// </summary>
    private BasicAI[] GetTargetByHP(int count, List<BasicAI> targetList, int order)
    {
        if (targetList.Count <= 0)
        {
            return new BasicAI[0];
        }

        List<BasicAI> aiList = new List<BasicAI>();
        Dictionary<BasicAI, float> valueDic = new Dictionary<BasicAI, float>();

        foreach (var item in targetList)
        {
            if (!item.IsDead && !item.IsRepel)
            {
                valueDic.Add(item, item.HPPct);
            }
        }

        int targetCount = Mathf.Clamp(count, 0, valueDic.Count);

        if (valueDic.Count > 0)
        {
            // order 為 1 時由高到低排序，否則由低到高
            var sortDic = order == 1 ? valueDic.OrderByDescending(x => x.Value) : valueDic.OrderBy(x => x.Value);

            valueDic = sortDic.ToDictionary(x => x.Key, x => x.Value);
            for (int i = 0; i < targetCount; i++)
            {
                aiList.Add(valueDic.ElementAt(i).Key);
            }

            return aiList.ToArray();
        }
        else
        {
            return new BasicAI[0];
        }
    }

    /// <summary>
    /// Ignores target_count and returns every living candidate in list order. IsRepel characters
    /// are included.
    /// </summary>
    private BasicAI[] GetAllTarget(List<BasicAI> targetList)
    {
        List<BasicAI> aiList = new List<BasicAI>();
        foreach (var item in targetList)
        {
            if (!item.IsDead)
            {
                aiList.Add(item);
            }
        }

        return aiList.ToArray();
    }

    /// <summary>
    /// Keeps list order and takes the first count living characters whose DataManager range equals
    /// type exactly. A count of zero or less returns an empty array.
    /// </summary>
    private BasicAI[] GetTargetByRangeType(int type, int count, List<BasicAI> targetList)
    {
        List<BasicAI> aiList = new List<BasicAI>();
        int targetCount = 0;

        foreach (var item in targetList)
        {
            if (!item.IsDead && DataManager.Instance.GetCharacterRange(item.ID) == type && targetCount < count)
            {
                aiList.Add(item);
                targetCount++;
            }
        }

        return aiList.ToArray();
    }

    /// <summary>
    /// Keeps list order and takes the first count living characters on which StatusManager reports
    /// the given status.
    /// </summary>
    private BasicAI[] GetTargetByStatus(string status, int count, List<BasicAI> targetList)
    {
        List<BasicAI> aiList = new List<BasicAI>();
        int targetCount = 0;

        foreach (var item in targetList)
        {
            if (!item.IsDead && StatusManager.Instance.HasStatus(status, item) && targetCount < count)
            {
                aiList.Add(item);
                targetCount++;
            }
        }

        return aiList.ToArray();
    }

    private int ActiveCount(List<BasicAI> targetList)
    {
        int count = 0;
        foreach (var item in targetList)
        {
            if (!item.IsDead) count++;
        }

        return count;
    }

    /// <summary>
    /// Returns a new list holding only the characters that are not dead, so callers can change it
    /// without touching targetList. GetTargetByRandom relies on this when it removes drawn entries.
    /// </summary>
    public List<BasicAI> ActiveList(List<BasicAI> targetList)
    {
        List<BasicAI> ActiveList = new List<BasicAI>();
        foreach (var item in targetList)
        {
            if (!item.IsDead) ActiveList.Add(item);
        }

        return ActiveList;
    }

}
