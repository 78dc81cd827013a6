/*
 * Turns the loot list from the current stage's start data into animated chest and coin icons that
 * drop out of defeated enemies and fly to the chest and coin counters on the main gameplay panel.
 * SetLoot must run first: it groups the rewards by slot type and caches the panel script that Move
 * reads. CheckLoot then spends the remaining quantities, per kill or all at once on the last kill.
 * SpawnLoot plays a jump tween and then hands the icon to Move, which homes it to the counter and
 * raises onChest or onCoin. Every live tween is kept in a list so OnSpeed can retime them.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using ElneRo;
using System.Linq;
using APIClass;

public class LootManager : MonoBehaviourSingleton<LootManager>
{
    /// <summary>
    /// One reward entry; quantity is mutable, and CheckLoot zeroes or reduces it as icons are
    /// spawned, so the dictionary holds what is still left to drop.
    /// </summary>
    public class Loot
    {
        public ENUM.ItemOneSlotType type;
        public string id;
        public int quantity;

        public Loot(ENUM.ItemOneSlotType _type, string _id, int _quantity)
        {
            type = _type;
            id = _id;
            quantity = _quantity;
        }

        /// <summary>
        /// Each constructor casts reward_type directly to the slot enum, so the numeric codes in
        /// the data must match that enum's values.
        /// </summary>
        public Loot(Player_Enter_Stage.Stage_Loot loot)
        {
            type = (ENUM.ItemOneSlotType)loot.reward_type;
            id = loot.reward_id;
            quantity = loot.quantity;
        }

        public Loot(Cave_Fight_Start.Reward_Data loot)
        {
            type = (ENUM.ItemOneSlotType)loot.reward_type;
            id = loot.reward_id;
            quantity = loot.quantity;
        }

        public Loot(Dungeon_Fight_Start.Reward_Data loot)
        {
            type = (ENUM.ItemOneSlotType)loot.reward_type;
            id = loot.reward_id;
            quantity = loot.quantity;
        }

        public Loot(Cave_Special_Fight_Start.Reward_Data loot)
        {
            type = (ENUM.ItemOneSlotType)loot.reward_type;
            id = loot.reward_id;
            quantity = loot.quantity;
        }
    }

    public delegate void ChestDelegate(float count);
    public delegate void CoinDelegate(float count);

    /// <summary>
    /// Raised from Move when an icon reaches its counter, with the amount that icon carries; coin
    /// amounts are float shares of a split total.
    /// </summary>
    public ChestDelegate onChest;
    public CoinDelegate onCoin;

    /// <summary>
    /// Pool key shared by spawn and despawn so icons are recycled.
    /// </summary>
    private readonly string OBJ_NAME = "LootManager_Obj";

    /// <summary>
    /// Homing speed per second, in the local units of the Loot node, scaled by
    /// GameplayManager.DeltaTime.
    /// </summary>
    private readonly float SPEED = 2500f;

    private Gameplay_Main m_MainScript;

    /// <summary>
    /// Remaining rewards grouped by slot type; only Item and Currency are ever spawned.
    /// </summary>
    private Dictionary<ENUM.ItemOneSlotType, List<Loot>> m_LootDict = new Dictionary<ENUM.ItemOneSlotType, List<Loot>>();

    private List<GameObject> m_LootObjList = new List<GameObject>();

    /// <summary>
    /// Tweens still running, so OnSpeed can reach them; each is removed when it finishes its phase.
    /// </summary>
    private List<Sequence> m_SequenceList = new List<Sequence>();

    /// <summary>
    /// Percent threshold a 0–99 roll must exceed for a drop; lowered after each miss, reset after a
    /// hit.
    /// </summary>
    private int m_Chance;

    /// <summary>
    /// Icons currently in flight; Move removes an entry when its icon arrives.
    /// </summary>
    public int LootCount { get { return m_LootObjList.Count; } }

    protected override void OnAwake()
    {
        // Keeps loot tweens in step with gameplay speed changes.
        GameplayManager.Instance.onSpeed += OnSpeed;
    }

    /// <summary>
    /// Only tweens already in the list are retimed; new ones copy the current TimeScale when they
    /// are created.
    /// </summary>
    private void OnSpeed(float speed)
    {
        foreach (Sequence tempSeq in m_SequenceList)
        {
            if (tempSeq != null)
            {
                tempSeq.timeScale = speed;
            }
        }
    }

    /// <summary>
    /// Resets the per-stage state and fills m_LootDict from whichever start data matches the stage
    /// type; stage types not listed leave the dictionary empty.
    /// </summary>
    public void SetLoot()
    {
        m_MainScript = PanelManager.Instance.GetPanelScript<Gameplay_Main>(ENUM.GamePanelType.Gameplay, ENUM.PanelType.Main);

        m_LootDict.Clear();
        m_SequenceList.Clear();

        // Start each stage at a 69% drop chance (rolls 31–99 of 0–99).
        m_Chance = 30;

        switch ((ENUM.StageType)GameplayManager.Instance.StageData.type)
        {
            case ENUM.StageType.Main:
                if (GameAPI.Instance.GetPlayer_Enter_Stage() != null)
                {
                    Player_Enter_Stage.Stage_Loot[] stage_Loots = GameAPI.Instance.GetPlayer_Enter_Stage().stage_loot;
                    if (stage_Loots != null && stage_Loots.Length > 0)
                    {
                        for (int i = 0; i < stage_Loots.Length; i++)
                        {
                            ENUM.ItemOneSlotType type = (ENUM.ItemOneSlotType)stage_Loots[i].reward_type;
                            if (!m_LootDict.ContainsKey(type))
                            {
                                m_LootDict.Add(type, new List<Loot>());
                            }

                            m_LootDict[type].Add(new Loot(stage_Loots[i]));
                        }
                    }
                }
                break;
            case ENUM.StageType.Coin:
            case ENUM.StageType.Exp:
            case ENUM.StageType.Challenge:
                if (GameAPI.Instance.GetDungeon_Fight_Start() != null)
                {
                    Dungeon_Fight_Start.Reward_Data[] stage_Loots = GameAPI.Instance.GetDungeon_Fight_Start().dungeon_loot;
                    if (stage_Loots != null && stage_Loots.Length > 0)
                    {
                        for (int i = 0; i < stage_Loots.Length; i++)
                        {
                            ENUM.ItemOneSlotType type = (ENUM.ItemOneSlotType)stage_Loots[i].reward_type;
                            if (!m_LootDict.ContainsKey(type))
                            {
                                m_LootDict.Add(type, new List<Loot>());
                            }

                            m_LootDict[type].Add(new Loot(stage_Loots[i]));
                        }
                    }
                }
                break;
            case ENUM.StageType.Cave:
                if (GameAPI.Instance.GetCave_Special_Fight_Start() != null || GameAPI.Instance.GetCave_Fight_Start() != null)
                {
                    string tempStageId = DataManager.Instance.GetLastEnteredStageInfo().stageId;
                    // The "cave_" prefix is stripped before parsing; e.g. "cave_1005" gives 1005
                    // and uses the special-fight rewards, "cave_12" gives 12 and uses the normal
                    // ones, and a string that doesn't parse gives 0.
                    int tempMainStageId = Utility.LoadInt(tempStageId.Replace("cave_", string.Empty), 0);

                    if (tempMainStageId > 1000)
                    {
                        Cave_Special_Fight_Start.Reward_Data[] stage_Loots = GameAPI.Instance.GetCave_Special_Fight_Start() != null ? GameAPI.Instance.GetCave_Special_Fight_Start().cave_loot : null;
                        if (stage_Loots != null && stage_Loots.Length > 0)
                        {
                            for (int i = 0; i < stage_Loots.Length; i++)
                            {
                                ENUM.ItemOneSlotType type = (ENUM.ItemOneSlotType)stage_Loots[i].reward_type;
                                if (!m_LootDict.ContainsKey(type))
                                {
                                    m_LootDict.Add(type, new List<Loot>());
                                }

                                m_LootDict[type].Add(new Loot(stage_Loots[i]));
                            }
                        }
                    }
                    else
                    {
                        Cave_Fight_Start.Reward_Data[] battle_List = GameAPI.Instance.GetCave_Fight_Start() != null ? GameAPI.Instance.GetCave_Fight_Start().cave_loot : null;
                        if (battle_List != null && battle_List.Length > 0)
                        {
                            for (int i = 0; i < battle_List.Length; i++)
                            {
                                ENUM.ItemOneSlotType type = (ENUM.ItemOneSlotType)battle_List[i].reward_type;
                                if (!m_LootDict.ContainsKey(type))
                                {
                                    m_LootDict.Add(type, new List<Loot>());
                                }

                                m_LootDict[type].Add(new Loot(battle_List[i]));
                            }
                        }
                    }
                }
                break;
            default: break;
        }

        // The panel's coin maximum is the full currency total, set before any coin is dropped.
        if (m_LootDict.ContainsKey(ENUM.ItemOneSlotType.Currency))
        {
            m_MainScript.SetMaxCoinCount(m_LootDict[ENUM.ItemOneSlotType.Currency].Sum(loot => loot.quantity));
        }
    }

    /// <summary>
    /// On a normal kill, a chest and a coin drop are each rolled separately; on the last kill,
    /// everything still left is spawned.
    /// </summary>
    public void CheckLoot(Vector2 targetPos, bool isLast = false)
    {
        if (isLast)
        {
            foreach (ENUM.ItemOneSlotType type in m_LootDict.Keys)
            {
                switch (type)
                {
                    // One chest icon per remaining entry, each carrying 1; entries already removed
                    // by earlier drops are not in the list.
                    case ENUM.ItemOneSlotType.Item:
                        foreach (Loot tempLoot in m_LootDict[type])
                        {
                            SpawnLoot(targetPos, type, 1);
                            tempLoot.quantity = 0;
                        }
                        AudioManager.Instance.PlayEffect("bat_ph_co");
                        break;
                    case ENUM.ItemOneSlotType.Currency:
                        // Currency quantities are summed here but not reduced.
                        float tempCoin = m_LootDict[type].Sum(loot => loot.quantity);
                        SpawnCurrency(tempCoin, targetPos);
                        break;
                    default: break;
                }
            }
        }
        else
        {
            if (m_LootDict.ContainsKey(ENUM.ItemOneSlotType.Item))
            {
                // ShouldDrop is only rolled when something is left, because && stops early, so an
                // empty pool doesn't change the chance.
                if (m_LootDict[ENUM.ItemOneSlotType.Item].Sum(loot => loot.quantity) > 0 && ShouldDrop())
                {
                    for (int i = 0; i < m_LootDict[ENUM.ItemOneSlotType.Item].Count; i++)
                    {
                        if (m_LootDict[ENUM.ItemOneSlotType.Item][i].quantity > 0)
                        {
                            SpawnLoot(targetPos, ENUM.ItemOneSlotType.Item, 1);
                            m_LootDict[ENUM.ItemOneSlotType.Item][i].quantity = 0;

                            if (m_LootDict[ENUM.ItemOneSlotType.Item][i].quantity <= 0)
                            {
                                // Removing inside the loop is fine only because the break follows
                                // at once.
                                m_LootDict[ENUM.ItemOneSlotType.Item].Remove(m_LootDict[ENUM.ItemOneSlotType.Item][i]);
                            }

                            break;
                        }
                    }

                    AudioManager.Instance.PlayEffect("bat_ph_co");
                }
            }

            if (m_LootDict.ContainsKey(ENUM.ItemOneSlotType.Currency))
            {
                if (m_LootDict[ENUM.ItemOneSlotType.Currency].Sum(loot => loot.quantity) > 0 && ShouldDrop())
                {
                    // The amount is 1 to sum−1, since the integer maximum is excluded; a sum of 1
                    // gives 1.
                    int tempCurSum = Random.Range(1, m_LootDict[ENUM.ItemOneSlotType.Currency].Sum(loot => loot.quantity));
                    int tempRemain = tempCurSum;

                    // The drawn amount is taken from the entries in order; e.g. entries [300, 500]
                    // and 400 drawn: the first becomes 0 with 100 carried over, and the second
                    // becomes 400.
                    for (int i = 0; i < m_LootDict[ENUM.ItemOneSlotType.Currency].Count; i++)
                    {
                        int tempLeft = m_LootDict[ENUM.ItemOneSlotType.Currency][i].quantity - tempRemain;
                        tempRemain = tempLeft < 0 ? Mathf.Abs(tempLeft) : 0;
                        m_LootDict[ENUM.ItemOneSlotType.Currency][i].quantity = tempLeft < 0 ? 0 : tempLeft;
                    }

                    SpawnCurrency(tempCurSum, targetPos);
                }
            }
        }
    }

    public Transform GetLootTransform()
    {
        return GameObject.Find("MainCamera/Gameplay_Canvas/Loot").GetComponent<Transform>();
    }

    /// <summary>
    /// With the reset value of 30, misses step the threshold 30→20→10→0. At 0, only a roll of 0
    /// fails.
    /// </summary>
    private bool ShouldDrop()
    {
        bool result = Random.Range(0, 100) > m_Chance;
        m_Chance = result ? 30 : m_Chance - 10;
        m_Chance = Mathf.Clamp(m_Chance, 0, 100);

        return result;
    }

    private void SpawnCurrency(float targetSum, Vector2 targetPos)
    {
        float divideSum = targetSum / 1000f;
        // One icon per thousand, rounded and kept between 1 and 10; e.g. 2600 gives round(2.6)=3
        // icons of 866.67 each, and anything of 10000 or more gives 10.
        int divideCount = divideSum <= 1 ? 1 : divideSum >= 10 ? 10 : Mathf.RoundToInt(divideSum);
        AudioManager.Instance.PlayEffect("bat_ph_co");

        for (int i = 0; i < divideCount; i++)
        {
            // The float share keeps the icons' total equal to targetSum, with no rounding loss.
            SpawnLoot(targetPos, ENUM.ItemOneSlotType.Currency, targetSum / divideCount);
        }
    }

    private void SpawnLoot(Vector2 targetPos, ENUM.ItemOneSlotType type, float count)
    {
        // SpawnObj
        GameObject tempObj = PoolManager.Instance.SpawnInList(OBJ_NAME, "Prefabs/Loot", m_LootObjList);
        RectTransform tempRect = tempObj.GetComponent<RectTransform>();
        // targetPos is taken as a local position under the Loot node, so callers must give
        // coordinates in that space.
        tempRect.SetParent(GetLootTransform());
        tempRect.localPosition = new Vector3(targetPos.x, targetPos.y, 0);
        tempRect.localRotation = Quaternion.Euler(Vector3.zero);
        tempRect.localScale = new Vector3(1, 1, 1);

        // SetImage
        Image tempImg = tempObj.GetComponent<Image>();
        tempImg.sprite = type == ENUM.ItemOneSlotType.Item ? SpriteManager.Instance.LoadSprite("battle_button_treasurechest1") : SpriteManager.Instance.LoadSprite("common_icon_coin");

        // SetCanvas
        Canvas tempCanvas = tempObj.GetComponent<Canvas>();
        // Overriding sorting lets the OnUpdate below order each icon by its own height.
        tempCanvas.overrideSorting = true;
        tempObj.SetActive(true);

        // GetField
        float tempTargetX = Random.Range(0, 2) == 0 ? Random.Range(targetPos.x + 50, targetPos.x + 150) : Random.Range(targetPos.x - 150, targetPos.x - 50);
        float tempTargetY = Random.Range(0, 2) == 0 ? Random.Range(targetPos.y + 50, targetPos.y + 100) : Random.Range(targetPos.y - 50, targetPos.y - 10);
        // Chests don't spin; coins spin up to a full turn in the direction they travel.
        float tempRotateAngle = type == ENUM.ItemOneSlotType.Item ? 0 : tempTargetX < targetPos.x ? Random.Range(-360f, 0f) : Random.Range(0f, 360f);

        // SetSequence
        Sequence tempSequence = DOTween.Sequence();
        // Takes the current speed because OnSpeed only reaches tweens that are already listed.
        tempSequence.timeScale = GameplayManager.Instance.TimeScale;
        if (!m_SequenceList.Contains(tempSequence)) { m_SequenceList.Add(tempSequence); }
        float tempDuration = Random.Range(0.25f, 0.5f);
        // Rotation and jump run together over the same 0.25–0.5 s; the jump height is 150–299
        // (integer range) with one bounce.
        tempSequence.Append(tempRect.DORotate(new Vector3(0f, 0f, tempRotateAngle), tempDuration, RotateMode.FastBeyond360)).Join(tempRect.DOJumpAnchorPos(new Vector2(tempTargetX, tempTargetY), Random.Range(150, 300), 1, tempDuration, false).SetEase(Ease.Linear))
            .OnUpdate(() => { 
                // Higher icons get a higher sorting order; the absolute value maps negative
                // heights to positive orders too.
                int tempSortOrder = Mathf.RoundToInt(tempRect.anchoredPosition.y);
                tempCanvas.sortingOrder = Mathf.Abs(tempSortOrder);
            })
            .AppendCallback(() => { 
                // The jump tween is done, so it leaves the list before the homing tween is
                // created.
                if (m_SequenceList.Contains(tempSequence)) { m_SequenceList.Remove(tempSequence); }
                Move(tempRect, count, type);
            });
    }

    /// <summary>
    /// Homes an icon to the coin or chest counter after a one-second rest, then despawns it and
    /// raises the callback.
    /// </summary>
    private void Move(RectTransform targetRect, float count, ENUM.ItemOneSlotType type)
    {
        Sequence tempSequence = DOTween.Sequence();
        tempSequence.timeScale = GameplayManager.Instance.TimeScale;
        if (!m_SequenceList.Contains(tempSequence)) { m_SequenceList.Add(tempSequence); }

        // SetCamera
        Transform cameraTransform = GameplayManager.Instance.GetCameraRect();

        float timer = 0f;
        // The 10-second interval only keeps OnUpdate running; the work is done in the callback,
        // and the sequence is killed as soon as the icon arrives.
        tempSequence.AppendInterval(10f).OnUpdate(() => {
            if (timer >= 1f)
            {
                // The counter's world position goes to viewport space through Camera.main, back to
                // world through the gameplay camera, then into the Loot node's local space. It is
                // worked out again each frame, so it follows camera movement.
                Vector2 endPos = type == ENUM.ItemOneSlotType.Currency ? Camera.main.WorldToViewportPoint(m_MainScript.CoinPosition) : Camera.main.WorldToViewportPoint(m_MainScript.ChestPosition);
                endPos = cameraTransform.GetComponent<Camera>().ViewportToWorldPoint(endPos);
                endPos = GetLootTransform().InverseTransformPoint(endPos);
                // MoveTowards never overshoots, so the exact-equality check below is reached.
                targetRect.anchoredPosition = Vector2.MoveTowards(targetRect.anchoredPosition, endPos, SPEED * GameplayManager.Instance.DeltaTime);
                if (targetRect.anchoredPosition == endPos)
                {
                    // Despawn
                    PoolManager.Instance.Despawn(OBJ_NAME, targetRect.gameObject, true);
                    if (m_LootObjList.Contains(targetRect.gameObject)) { m_LootObjList.Remove(targetRect.gameObject); }

                    // Callback
                    switch (type)
                    {
                        case ENUM.ItemOneSlotType.Currency:
                            if (onCoin != null) { onCoin(count); }
                            break;
                        case ENUM.ItemOneSlotType.Item:
                            if (onChest != null) { onChest(count); }
                            break;
                    }

                    // Kill
                    if (m_SequenceList.Contains(tempSequence)) { m_SequenceList.Remove(tempSequence); }
                    tempSequence.Kill();
                }
            }
            else
            {
                timer += GameplayManager.Instance.DeltaTime;
            }
        });
    }
}
