/*
 * Builds and runs the battle units. It creates a BasicAI for each player, enemy, arena, support,
 * guardian or stage unit and loads each Spine model asynchronously. It attaches HP bars and status
 * displays and lays units out in formation slots. Each Generate method counts finished loads in
 * its callback and calls the caller's action only after the last one, with players and arena also
 * sorted by SortPartyPos. Update drives per-frame behaviour through AIFunction, EnemyAIFuction and
 * EventBossAIFunction. Callbacks wired in PopulateAI send animation ends, spine events and deaths
 * back here, where death checks advance waves or end the game through GameplayManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;
using Spine.Unity;
using ElneRo;
using APIClass;
using MasterClass;
using ENUM;

/// <summary>
/// Scene singleton; other systems reach it through AIManager.Instance, as PassiveCheck does for its
/// own lists.
/// </summary>
public class AIManager : MonoBehaviourSingleton<AIManager>
{
    /* ================================================== */
    // VARIABLES
    /* ================================================== */

	private BasicAI m_SupportAI;
	/// <summary>
	/// Guardian and stage units are built without a Spine model and parked off screen; they are
	/// exposed through properties and never added to the player or enemy lists.
	/// </summary>
	private BasicAI m_GuardianAI;
	private BasicAI m_StageAI;
	/// <summary>
	/// Current event boss; ChangeEventBoss replaces it with the next wave's first unit at each boss
	/// swap.
	/// </summary>
	private BasicAI m_EventBoss;

	public Dictionary<string, SkeletonDataAsset> AssetDict = new Dictionary<string, SkeletonDataAsset>();
    /// <summary>
    /// Player units keyed by character id, added in Spine-load callbacks, so only units whose model
    /// finished loading are present; a duplicate id in the party makes Add throw.
    /// </summary>
    private Dictionary<string, BasicAI> m_PlayerAIDict = new Dictionary<string, BasicAI>();
	/// <summary>
	/// Player units in formation order, filled by SortPartyPos from m_PlayerAIDict with melee
	/// first, each group by descending toughness.
	/// </summary>
	private List<BasicAI> m_PlayerAIList = new List<BasicAI>();

	/// <summary>
	/// Arena opponents keyed by character id; SortPartyPos copies them into m_EnemyAIList when
	/// laying them out.
	/// </summary>
	private Dictionary<string, BasicAI> m_ArenaAIDict = new Dictionary<string, BasicAI>();

	/// <summary>
	/// Enemy units per wave number, each keyed by character id plus "_" and its array index, so
	/// repeats of one character stay distinct. For example, id X at indices 0 and 2 gives X_0 and
	/// X_2. A wave is added only when all its models have loaded, and EnemyCheck removes it when
	/// the wave is wiped out.
	/// </summary>
	private Dictionary<int, Dictionary<string, BasicAI>> m_EnemyAIDict = new Dictionary<int, Dictionary<string, BasicAI>>();
	private List<BasicAI> m_EnemyAIList = new List<BasicAI>();
	/// <summary>
	/// Starts at -1 and is raised by ChangeEventBossPhase; EventBossAIFunction stops changing
	/// phases once it reaches 3.
	/// </summary>
	private int m_EventBossPhase = -1;

	private const float STARTING_POS_Y = 50f;
	/// <summary>
	/// Horizontal distance between formation slots in SortPartyPos.
	/// </summary>
	private const float GROUP_GAP = 150f;
	private const float CLAMP_Y_TOP = 50f;
	private const float CLAMP_Y_BOT = -290f;

	private float m_StartingX;
	/// <summary>
	/// Gates player and arena logic in Update; set through SetReady or SetPlayerReady.
	/// </summary>
	private bool m_IsPlayerReady;
	/// <summary>
	/// Cleared when an enemy wave starts spawning and set again when every spawn effect of that
	/// wave has finished; while false, player units keep walking forward.
	/// </summary>
	private bool m_IsEnemyReady;

	/// <summary>
	/// Set only in GenerateParty, so the party must be generated before the stage-dependent
	/// branches below act on the right stage type.
	/// </summary>
	private StageType m_StageType;

	/// <summary>
	/// Sum of enemy power for a wave, computed by SetFinalWavePower and shown with the boss warning
	/// in SortPartyPos.
	/// </summary>
	private int m_FinalWavePower;

	/// <summary>
	/// Gate for death voices: one plays only if no sequence exists or the last one stopped. This
	/// allows at most one death voice per five seconds.
	/// </summary>
	private Sequence m_DeathVocieSequence;

    /// <summary>
    /// Master tables loaded once in OnAwake. OnStateChange uses them to pick a unit's targeting
    /// effect and ChangeEventBossPhase for boss scaling.
    /// </summary>
    private Dictionary<string, MasterClass.Effect_Data> m_EffectData;
    private Dictionary<string, MasterClass.Char_Skill_Data> m_CharSkillData;
    private Dictionary<string, MasterClass.Skill_Data> m_SkillData;
    private Dictionary<string, MasterClass.Event_Boss_Data> m_EventBossData;

    /// <summary>
    /// Skeleton assets by id; AddAsset keeps the first asset stored for each id.
    /// </summary>
    private Dictionary<string, SkeletonDataAsset> m_AssetDict = new Dictionary<string, SkeletonDataAsset>();

    /* ================================================== */
    // PROPERTIES
    /* ================================================== */

	public List<BasicAI> PlayerAI_List{
		get{return m_PlayerAIList;}
	}

	public List<BasicAI> EnemyAI_List{
		get{return m_EnemyAIList;}
	}

	public BasicAI Support_AI{
		get{return m_SupportAI;}
	}

	public BasicAI Guardian_AI{
		get{return m_GuardianAI;}
	}

	public BasicAI Stage_AI{
		get{return m_StageAI;}
	}

	public BasicAI EventBoss_AI{
		get{return m_EventBoss;}
	}

	public int EventBossPhase{
		get{return m_EventBossPhase;}
	}

	public long AllPlayerHP{
		get{return GetAllAIHP(m_PlayerAIList);}
	}

	public long AllPlayerMaxHP{
		get{return GetAllAIMaxHP(m_PlayerAIList);}
	}

	/// <summary>
	/// Covers only m_EnemyAIList, so units of waves not yet spawned are not counted.
	/// </summary>
	public long AllEnemyHP{
		get{return GetAllAIHP(m_EnemyAIList);}
	}

	public long AllEnemyMaxHP{
		get{return GetAllAIMaxHP(m_EnemyAIList);}
	}

	public bool IsPlayerReady{
		get{return m_IsPlayerReady;}
	}

	public bool IsEnemyReady{
		get{return m_IsEnemyReady;}
	}

    /* ================================================== */
    // METHODS
    /* ================================================== */

	protected override void OnAwake()
	{
        // Indexing these tables elsewhere assumes the ids exist; a missing key throws
        // KeyNotFoundException.
        m_CharSkillData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Char_Skill_Data>>(MasterData.char_skill_data);
        m_EffectData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Effect_Data>>(MasterData.effect_data);
        m_SkillData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Skill_Data>>(MasterData.skill_data);
        m_EventBossData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Event_Boss_Data>>(MasterData.event_boss_data);
	}

	/// <summary>
	/// True only in an event-boss stage while the boss is in its stop phase; AIFunction and
	/// OnStateChange use the same test to hold units still.
	/// </summary>
	public bool IsInStopPhase()
	{
		return m_StageType == StageType.EventBoss && m_EventBoss != null && m_EventBoss.IsStopPhase;
	}

	/// <summary>
	/// Touches only the two current lists; the support, guardian and stage units keep their active
	/// state.
	/// </summary>
	public void SetCharacterActive(bool isActive)
	{
		foreach(BasicAI enemyAI in m_EnemyAIList)
		{
			enemyAI.gameObject.SetActive(isActive);
		}

		foreach(BasicAI playerAI in m_PlayerAIList)
		{
			playerAI.gameObject.SetActive(isActive);	
		}
	}

	/// <summary>
	/// Adds each unit's HP after an int cast; an empty list gives 0.
	/// </summary>
	public long GetAllAIHP(List<BasicAI> targetList)
	{
		long value = 0;
		foreach(BasicAI ai in targetList)
		{
			value += (int)ai.HP;
		}
		return value;
	}

	public long GetAllAIMaxHP(List<BasicAI> targetList)
	{
		long value = 0;
		foreach(BasicAI ai in targetList)
		{
			value += (int)ai.MaxHP;
		}
		return value;
	}

	/// <summary>
	/// Besides collecting GameObjects, calls ResetDelegate on every player unit.
	/// </summary>
	public List<GameObject> GetPlayerAI()
	{
		List<GameObject> tempList = new List<GameObject>();
		for(int i=0;i<m_PlayerAIList.Count;i++)
		{
			m_PlayerAIList[i].ResetDelegate();
			tempList.Add(m_PlayerAIList[i].gameObject);
		}
		return tempList;
	}

	/// <summary>
	/// Creates one player unit per entry and writes it back into partyData[i].ai. HP and max HP
	/// come from MaxHP rounded by Mathf.RoundToInt, so 1234.6 becomes 1235. Models load
	/// asynchronously. Each callback registers its unit and counts it, and only when count equals
	/// partyData.Length does the formation coroutine start and action run. An empty array never
	/// reaches that point, and neither does a load that never calls back.
	/// </summary>
	public void GenerateParty(CharacterStatManager.Data[] partyData, Transform parent, float startingX, UnityAction action = null)
	{
        m_StageType = (StageType)GameplayManager.Instance.StageData.type;

		int count = 0;
		for(int i=0;i<partyData.Length;i++)
		{
            string id = partyData[i].id;

            string modelId = DataManager.Instance.GetCharacterData(id).model_id;

			BasicAI tempAI = PopulateAI(partyData[i], parent);
			partyData[i].ai = tempAI;
			tempAI.SetIsPlayer(true);
			tempAI.SetIsArena(false);
			tempAI.SetFavoriteLevel((int)partyData[i].favoriteLV);

			// In the prologue SetOther is skipped, so the unit carries no OtherBonus values.
			if(m_StageType != StageType.Prologue)
			{
                tempAI.SetOther(DataManager.Instance.OtherBonus(id, (int)partyData[i].favoriteLV));
			}

            // Computed from the unit as configured so far, so it must come after the setters
            // above.
            float hp = CharacterStatManager.Instance.MaxHP(CharacterStatManager.Instance.ConvertToData(tempAI));

            tempAI.SetHP(Mathf.RoundToInt(hp));
            tempAI.SetMaxHP(Mathf.RoundToInt(hp));

            tempAI.LoadSpine(modelId, () =>
            {
				m_PlayerAIDict.Add(id, tempAI);
				tempAI.gameObject.SetActive(true);
				tempAI.Idle();
				tempAI.ChangeState(BasicAI.State.None);

                HPBar hpbar = HPBar.Add(tempAI);
                // The bar follows HP changes through onHP and starts full at max HP.
                tempAI.onHP += hpbar.OnHP;
                hpbar.SetHP((int)tempAI.MaxHP, false);

				Status status = Status.Add(tempAI);
				status.Init(tempAI);

				// count is shared by all callbacks, so whichever load finishes last triggers the
				// layout, in any completion order.
				count++;
				if(count == partyData.Length)
				{
					StartCoroutine(SortPartyPos(PlayerType.Player, startingX));
					if(action != null)
					{
						action();
					}
				}
            });
		}
	}

	/// <summary>
	/// Builds the event-boss units for one wave. Unlike GenerateEnemy it sets no HP and adds no HP
	/// bar here. It marks each unit as event boss and stop phase and places it at y -150. For wave
	/// 1 each unit is assigned to m_EventBoss and listed immediately, so with several entries the
	/// last one built remains m_EventBoss. Later waves wait in m_EnemyAIDict until ChangeEventBoss
	/// swaps them in.
	/// </summary>
	public void GenerateWorldBoss(MasterClass.Enemy_Group_Data.Enemy_List[] phase, int wave, Transform parent, float startingX, UnityAction action = null)
	{

		int count = 0;
        Dictionary<string, BasicAI> tempDict = new Dictionary<string, BasicAI>();
		for(int i=0;i<phase.Length;i++)
		{
			CharacterStatManager.Data data = CharacterStatManager.Instance.ConvertToData(phase[i]);

            // The array index suffix keeps keys unique when a character appears more than once in
            // the group.
            string id = data.id + "_" + i;

			string model_id = DataManager.Instance.GetCharacterData(data.id).model_id;
			BasicAI tempAI = PopulateAI(data, parent);
			tempAI.SetIsPlayer(false);
			tempAI.SetOrder(phase[i].position);
			tempAI.SetType(phase[i].type);
			tempAI.SetFavoriteLevel((int)data.favoriteLV);	
			tempAI.SetAdjustment(data.adjustment);
			tempAI.SetOther(data.other);
            tempAI.SetIsEventBoss(true);
            tempAI.SetIsStopPhase(true);

            if(wave == 1)
            {
                m_EventBoss = tempAI;
                m_EnemyAIList.Add(m_EventBoss);
            }
            
            tempAI.LoadSpine(model_id, () => 
            {
                tempDict.Add(id, tempAI);
                tempAI.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(startingX, -150f);

				Status status = Status.Add(tempAI);
				status.Init(tempAI);
                // Marked spawn-ready at once; EventBossAIFunction does nothing while any listed
                // unit lacks this flag.
                tempAI.SetIsSpanwReady();

				count++;
				// The wave dictionary is published only after all units load, so later lookups
				// never see a partial wave.
				if(count >= phase.Length)
				{
					m_EnemyAIDict.Add(wave, tempDict);
					if(action != null)
					{
						action();
					}
				}
            });
		}
	}

	/// <summary>
	/// Builds one ordinary enemy wave. Each entry is converted to stat data, keyed by id_index,
	/// given its position order and type, and sized by MaxHP like players. The load callback
	/// stores, places and decorates each unit. When the whole wave has loaded it goes into
	/// m_EnemyAIDict and action runs. SortPartyPos later activates, places and fades in the units.
	/// </summary>
	public void GenerateEnemy(MasterClass.Enemy_Group_Data.Enemy_List[] party, int wave, Transform parent, float startingX, UnityAction action = null)
	{

		int count = 0;
        Dictionary<string, BasicAI> tempDict = new Dictionary<string, BasicAI>();
		for(int i=0;i<party.Length;i++)
		{
			CharacterStatManager.Data data = CharacterStatManager.Instance.ConvertToData(party[i]);

            string id = data.id + "_" + i;

			string model_id = DataManager.Instance.GetCharacterData(data.id).model_id;
			BasicAI tempAI = PopulateAI(data, parent);
			tempAI.SetIsPlayer(false);
			tempAI.SetOrder(party[i].position);
			tempAI.SetType(party[i].type);
			tempAI.SetFavoriteLevel((int)data.favoriteLV);	
			tempAI.SetAdjustment(data.adjustment);
			tempAI.SetOther(data.other);
			tempAI.SetIsArena(false);

            float hp = CharacterStatManager.Instance.MaxHP(CharacterStatManager.Instance.ConvertToData(tempAI));

            tempAI.SetHP(Mathf.RoundToInt(hp));
            tempAI.SetMaxHP(Mathf.RoundToInt(hp));

            // Type 23 selects the boss style of HP bar here and also triggers the boss warning in
            // SortPartyPos.
            bool isBoss = party[i].type == 23;

            tempAI.LoadSpine(model_id, () => 
            {
                tempDict.Add(id, tempAI);
                tempAI.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(startingX, startingX);

                HPBar hpbar = HPBar.Add(tempAI);
                tempAI.onHP += hpbar.OnHP;
                hpbar.SetHP((int)tempAI.MaxHP, isBoss);

				Status status = Status.Add(tempAI);
				status.Init(tempAI);
				
				count++;
				if(count >= party.Length)
				{
					m_EnemyAIDict.Add(wave, tempDict);
					if(action != null)
					{
						action();
					}
				}
            });
		}
	}

	/// <summary>
	/// Same flow as GenerateParty for the opposing arena team. Units are not player-side, are
	/// stored in m_ArenaAIDict, and once all have loaded SortPartyPos lays them out as Arena, which
	/// also fills m_EnemyAIList.
	/// </summary>
	public void GenerateArena(CharacterStatManager.Data[] arenaData, Transform parent, float startingX, UnityAction action = null)
	{

		int count = 0;
		for(int i=0;i<arenaData.Length;i++)
		{
            string id = arenaData[i].id;

            string modelId = DataManager.Instance.GetCharacterData(id).model_id;

			BasicAI tempAI = PopulateAI(arenaData[i], parent);
			arenaData[i].ai = tempAI;
			tempAI.SetIsPlayer(false);
			tempAI.SetFavoriteLevel((int)arenaData[i].favoriteLV);
			tempAI.SetOther(arenaData[i].other);
			tempAI.SetIsArena(true);

            float hp = CharacterStatManager.Instance.MaxHP(CharacterStatManager.Instance.ConvertToData(tempAI));

            tempAI.SetHP(Mathf.RoundToInt(hp));
            tempAI.SetMaxHP(Mathf.RoundToInt(hp));

            tempAI.LoadSpine(modelId, () =>
            {
                m_ArenaAIDict.Add(id, tempAI);
                tempAI.gameObject.SetActive(true);
                tempAI.Idle();

                HPBar hpbar = HPBar.Add(tempAI);
                tempAI.onHP += hpbar.OnHP;
                hpbar.SetHP((int)tempAI.MaxHP, false);

				Status status = Status.Add(tempAI);
				status.Init(tempAI);

				count++;
				if(count >= arenaData.Length)
				{
					StartCoroutine(SortPartyPos(PlayerType.Arena, startingX));
					if(action != null)
					{
						action();
					}
				}
            });
		}
	}

	/// <summary>
	/// Creates the support unit invisible at alpha 0 and parks it at (-5000, -5000) once its model
	/// loads. CastSupport later brings it on screen and casts its skill. It joins no list, so Pause
	/// reaches it only through the explicit null check there.
	/// </summary>
	public void GenerateSupport(Support_Unit_Data data, Transform parent, UnityAction action = null)
	{
		CharacterStatManager.Data aiData = CharacterStatManager.Instance.ConvertToData(data);
        string id = aiData.id;

		BasicAI tempAI = PopulateAI(aiData, parent);

		m_SupportAI = tempAI;
		m_SupportAI.SetIsPlayer(true);
		m_SupportAI.SetAlpha(0f);
		m_SupportAI.SetFavoriteLevel((int)aiData.favoriteLV);
		m_SupportAI.SetOther(data.addition_ability_info);

        float hp = CharacterStatManager.Instance.MaxHP(CharacterStatManager.Instance.ConvertToData(tempAI));

        tempAI.SetHP(Mathf.RoundToInt(hp));
        tempAI.SetMaxHP(Mathf.RoundToInt(hp));

        tempAI.LoadSpine(DataManager.Instance.GetCharacterData(id).model_id, () =>
        {
            tempAI.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(-5000, -5000);
            tempAI.gameObject.SetActive(true);
            tempAI.Idle();

            if(action != null)
            {
                action();
            }
        });
	}

	/// <summary>
	/// Builds a unit without a Spine model or PopulateAI wiring: no id, no skill registration and
	/// no callbacks. It is just stats on a GameObject placed off screen on the Battle layer, and
	/// action runs synchronously.
	/// </summary>
	public void GenerateGuardianFakeAI(APIClass.Player_Guardian.Guardian_Data guardian, Transform parent, UnityAction action = null)
	{
        CharacterStatManager.Data data = CharacterStatManager.Instance.ConvertToData(guardian);

		GameObject guardianObj = new GameObject("FakeGuardian");
		guardianObj.transform.SetParent(parent);
		guardianObj.transform.localPosition = new Vector2(-5000, -5000);
		guardianObj.transform.localScale = new Vector3(1f, 1f, 1f);
		guardianObj.layer = LayerMask.NameToLayer("Battle");

		BasicAI tempAI = BasicAI.Add(guardianObj);
		tempAI.SetIsPlayer(true);
		tempAI.SetLevel((int)data.level);
		tempAI.SetStarLevel((int)data.starLV);
		tempAI.SetQualityLevel((int)data.qualityLV);
		tempAI.SetSkillLevel(data.skillLevel);
		tempAI.SetEquipInfo(data.equipInfo);
		tempAI.SetFavoriteLevel((int)data.favoriteLV);	
		tempAI.SetExceedSkillLevel(data.exceedSkillLevel);	
		tempAI.SetType(999);

		m_GuardianAI = tempAI;

		if(action != null)
		{
			action();
		}
	}

	/// <summary>
	/// Same construction as the guardian unit, with stats taken from
	/// CharacterStatManager.StageData, kept as m_StageAI.
	/// </summary>
	public void GenerateStageAI(Transform parent, UnityAction action = null)
	{
        CharacterStatManager.Data data = CharacterStatManager.Instance.StageData();

		GameObject aiObj = new GameObject("StageAI");
		aiObj.transform.SetParent(parent);
		aiObj.transform.localPosition = new Vector2(-5000, -5000);
		aiObj.transform.localScale = new Vector3(1f, 1f, 1f);
		aiObj.layer = LayerMask.NameToLayer("Battle");

		BasicAI tempAI = BasicAI.Add(aiObj);
		tempAI.SetIsPlayer(true);
		tempAI.SetLevel((int)data.level);
		tempAI.SetStarLevel((int)data.starLV);
		tempAI.SetQualityLevel((int)data.qualityLV);
		tempAI.SetSkillLevel(data.skillLevel);
		tempAI.SetEquipInfo(data.equipInfo);
		tempAI.SetFavoriteLevel((int)data.favoriteLV);	
		tempAI.SetExceedSkillLevel(data.exceedSkillLevel);	
		tempAI.SetType(999);

		m_StageAI = tempAI;

		if(action != null)
		{
			action();
		}
	}

    public bool HasAsset(string id)
    {
        return m_AssetDict.ContainsKey(id);
    }

    /// <summary>
    /// Later calls with an id already present are ignored.
    /// </summary>
    public void AddAsset(string id, SkeletonDataAsset asset)
    {
        if(!m_AssetDict.ContainsKey(id))
        {
            m_AssetDict.Add(id, asset);
        }
    }

    /// <summary>
    /// Returns null for an id never added, so callers must check the result.
    /// </summary>
    public SkeletonDataAsset GetAsset(string id)
    {
        if(m_AssetDict.ContainsKey(id))
        {
            return m_AssetDict[id];
        }
        else
        {
            return null;
        }
    }

	/// <summary>
	/// Players get both their own cooldown and skill cooldowns. Enemies get skill cooldowns here
	/// only in Arena and EventPvp. Ordinary enemies start theirs when their spawn effect ends in
	/// SortPartyPos, and the event boss in ChangeEventBoss.
	/// </summary>
	public void StartCD()
	{
		foreach(BasicAI ai in PlayerAI_List)
		{
			ai.StartCD();
            SkillManager.Instance.StartSkillCD(ai);
		}
        
        if(m_StageType == StageType.Arena || m_StageType == StageType.EventPvp)
        {
            foreach(BasicAI ai in EnemyAI_List)
            {
                SkillManager.Instance.StartSkillCD(ai);
            }
        }
	}

	public void Pause(bool isPause)
	{
		foreach(BasicAI ai in PlayerAI_List)
		{
			ai.Pause(isPause);
		}

		foreach(BasicAI ai in EnemyAI_List)
		{
			ai.Pause(isPause);
		}

		if(m_SupportAI != null)
		{
			m_SupportAI.Pause(isPause);
		}
	}

	/// <summary>
	/// Counts dead units in the current player list; an empty party gives 0.
	/// </summary>
	public int PlayerDeathCount()
	{
		int count = 0;
		foreach(BasicAI ai in PlayerAI_List)
		{
			if(ai.IsDead)
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// Sums Power over every unit of the given wave, so units of power 1200 and 800 give 2000. The
	/// wave must already be stored in m_EnemyAIDict, or the lookup throws.
	/// </summary>
	public void SetFinalWavePower(int wave)
	{
		int powerValue = 0;

		foreach(string id in m_EnemyAIDict[wave].Keys)
		{
            CharacterStatManager.Data data = CharacterStatManager.Instance.ConvertToData(m_EnemyAIDict[wave][id]);

            powerValue += CharacterStatManager.Instance.Power(data, true);
		}

		m_FinalWavePower = powerValue;
	}

    /// <summary>
    /// Shared construction for every Spine-backed unit. It makes a GameObject named after the id
    /// under parent on the Battle layer and adds a BasicAI with level, stars, quality, skills and
    /// equipment. It then sets the skill cost, registers active and passive skills, wires the four
    /// callbacks and subscribes to speed changes. The cost is read after skill levels are set
    /// because GetSkill2Cost takes the unit itself.
    /// </summary>
    private BasicAI PopulateAI(CharacterStatManager.Data data, Transform parent)
    {
        GameObject aiObj = new GameObject(data.id);
        aiObj.name = data.id;
        aiObj.transform.SetParent(parent);
        aiObj.transform.localPosition = Vector3.zero;
        aiObj.transform.localScale = new Vector3(1f, 1f, 1f);
        aiObj.layer = LayerMask.NameToLayer("Battle");

        BasicAI tempAI = BasicAI.Add(aiObj);

        tempAI.SetID(data.id);
        tempAI.SetLevel((int)data.level);
        tempAI.SetStarLevel((int)data.starLV);
        tempAI.SetQualityLevel((int)data.qualityLV);
        tempAI.SetSkillLevel(data.skillLevel);
        tempAI.SetExceedSkillLevel(data.exceedSkillLevel);
        tempAI.SetEquipInfo(data.equipInfo);
        tempAI.SetCost(SkillManager.Instance.GetSkill2Cost(tempAI));

        SkillManager.Instance.RegisterSkill(tempAI);
        SkillManager.Instance.RegisterPassiveSkill(tempAI);

        // Plain assignments replace any earlier handler, so every unit reports its events to this
        // manager.
        tempAI.onStateChange = OnStateChange;
        tempAI.onAnimationComplete = OnAnimationComplete;
        tempAI.onDeath = OnDeath;
        tempAI.onEvent = OnEvent;

        GameplayManager.Instance.onSpeed += tempAI.OnSpeed;
        // Applies the current time scale now; later changes arrive through the onSpeed
        // subscription above.
        tempAI.SetSpeed(GameplayManager.Instance.TimeScale);

        return tempAI;
    }

	public void SetReady()
	{
		m_IsPlayerReady = true;
		// Lets player and arena logic run in Update; SetPlayerReady below leaves the enemy flag
		// untouched.
		m_IsEnemyReady = true;
	}

	public void SetPlayerReady()
	{
		m_IsPlayerReady = true;
	}

	/// <summary>
	/// Picks the living player with the largest x, keeping the earlier unit on ties because the
	/// comparison is strict. It returns null when no player is alive or the list is empty.
	/// </summary>
	public BasicAI GetFrontAI()
	{
		BasicAI frontAI = null;
		float posX = float.MinValue;

		foreach(BasicAI ai in m_PlayerAIList)
		{
			if(ai.Position.x > posX && !ai.IsDead)
			{
				posX = ai.Position.x;
				frontAI = ai;
			}
		}

		return frontAI;
	}

	/// <summary>
	/// Also true for an empty party.
	/// </summary>
	public bool IsAllAlive()
	{
		foreach(BasicAI ai in m_PlayerAIList)
		{
			if(ai.IsDead)
			{
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Scans every stored wave, not just the current one, so units of waves not yet spawned count
	/// as alive; waves removed by EnemyCheck no longer count.
	/// </summary>
	public bool IsAllEnemyDead()
	{
		foreach(int wave in m_EnemyAIDict.Keys)
		{
			foreach(var key in m_EnemyAIDict[wave].Keys)
			{
				if(!m_EnemyAIDict[wave][key].IsDead)
				{
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Needs GenerateSupport to have finished. It moves the support to the camera's anchored
	/// position and one sorting order above the highest player. It then plays a spawn effect whose
	/// callback makes it visible and starts its cast. The skill_2 end in OnAnimationComplete later
	/// despawns it.
	/// </summary>
	public void CastSupport()
	{
		m_SupportAI.Self_Rect.anchoredPosition = GameplayManager.Instance.GetCameraRect().anchoredPosition;
		m_SupportAI.SetSortingOrder(TargetManager.Instance.GetMaxSortingOrder(m_PlayerAIList.ToArray()) + 1);

		EffectManager.Instance.CastSpineEffect("battle_spawn_0", null, m_SupportAI, "start", string.Empty, 0, string.Empty, () => 
        {
			m_SupportAI.SetAlpha(1f);
			GameplayManager.Instance.Casting(m_SupportAI);
			SkillManager.Instance.PreCastSkill2(m_SupportAI);
		});
	}

	/// <summary>
	/// Maps each player id to whether it is alive; a repeated id would make Add throw.
	/// </summary>
	public Dictionary<string, bool> GetPlayerState()
	{
		Dictionary<string, bool> temp = new Dictionary<string, bool>();
		foreach(BasicAI ai in m_PlayerAIList)
		{
			temp.Add(ai.ID, !ai.IsDead);
		}	
		return temp;	
	}

	/// <summary>
	/// Swaps the event boss for the next wave's unit, in a fixed order. The list is cleared and the
	/// wave advanced first, so the lookup takes the first unit of the new wave. The new unit takes
	/// the old one's position, the old one dies, and the new one is activated and listed, and gets
	/// entry passives, stage effects and skill cooldowns. A DOTween sequence then moves it to local
	/// y -100 over 0.5 s. Only after that move does the stop phase clear and every unit reset.
	/// </summary>
	public void ChangeEventBoss(string[] loopEffects)
	{
		m_EnemyAIList.Clear();
		GameplayManager.Instance.NextWave();
		BasicAI tmpAI = m_EnemyAIDict[GameplayManager.Instance.Wave].ElementAt(0).Value;
		tmpAI.transform.position = m_EventBoss.transform.position;

		// Read before Death so the old boss's values carry over to the new one after the power-up
		// effect.
		Dictionary<string, float> lastBossOther = m_EventBoss.Other;

		m_EventBoss.Death();
		m_EventBoss = tmpAI;
		m_EventBoss.gameObject.SetActive(true);
        m_EnemyAIList.Add(m_EventBoss);

        SkillManager.Instance.CheckEntryPassiveSkill(m_EventBoss);

        if(!string.IsNullOrEmpty(GameplayManager.Instance.StageData.stage_buff))
        {
            SkillManager.Instance.CheckStageEntryEffect(m_EventBoss);
        }

        SkillManager.Instance.StartSkillCD(m_EventBoss);

		m_EventBoss.CastPowerupEffect(m_EventBossPhase, loopEffects);
		m_EventBoss.SetOther(lastBossOther);

		Sequence sequence = DOTween.Sequence();
		sequence.Append(tmpAI.transform.DOLocalMoveY(-100f, 0.5f));
		sequence.AppendCallback(() => 
        {
			tmpAI.SetIsStopPhase(false);
			ResetAllAIState();
		});
	}

	/// <summary>
	/// Resumes units, raises the phase and reads the difficulty row for the current event-boss
	/// group. Three loop particle names come from fields boss_power_loop_particle_1 to _3. Each
	/// power_up_value entry is multiplied by the new phase and keyed by its StatType name. The
	/// first call raises -1 to 0, giving all zeros, and a value of 10 on the third call gives 20.
	/// The values are recomputed from the phase each time, not accumulated here.
	/// </summary>
	public void ChangeEventBossPhase()
	{
		Pause(false);
        
		m_EventBossPhase++;

        Event_Boss_Info info = GameAPI.Instance.GetEvent_Boss_Info();
        string group_id = info.boss_data.group_id;
        int difficulty = DataManager.Instance.EventBossDifficulty;

        // Difficulty becomes a string key; a difficulty missing from the table throws.
        MasterClass.Event_Boss_Data.Difficult_Info data = m_EventBossData[group_id].difficult_info[difficulty.ToString()];

		string[] loopParticle = new string[3]; 
		for(int i=0;i<loopParticle.Length;i++)
		{
			loopParticle[i] = Utility.GetValue<string>(data, "boss_power_loop_particle_" + (i + 1));
		}

		Dictionary<string, float> otherDict = new Dictionary<string, float>();
		foreach(string key in data.power_up_value.Keys)
		{
            float value = data.power_up_value[key] * m_EventBossPhase;
            StatType type = (StatType)Utility.LoadInt(key);
            otherDict.Add(type.ToString(), value);
		}

		m_EventBoss.PowerUp(m_EventBossPhase, data.boss_power_up, loopParticle);
		m_EventBoss.SetOther(otherDict);
	}

    /// <summary>
    /// Lays one side out in formation slots. Player and Arena units are ranked by MaxHP plus
    /// physical and magical defence, melee (range &lt;= 1) before ranged, each group descending,
    /// and placed at once. Enemy units come from the current wave with their own Order as slot,
    /// fading in through spawn effects 0.25 s apart. m_IsEnemyReady is set when the last effect
    /// ends. Afterwards entry passives go to the side laid out and debuff checks to the opposing
    /// side.
    /// </summary>
    public IEnumerator SortPartyPos(PlayerType type, float startingX, UnityAction action = null)
	{
		if(type == PlayerType.Enemy)
		{
			m_IsEnemyReady = false;
		}

		Dictionary<string, float> meleeDict = new Dictionary<string, float>();
		Dictionary<string, float> rangeDict = new Dictionary<string, float>();
		
        int count = 0;
        
        Dictionary<string, BasicAI> tempDict = (type == PlayerType.Player ? m_PlayerAIDict : m_ArenaAIDict);

		if(type == PlayerType.Arena || type == PlayerType.Player)
		{
			foreach(string key in tempDict.Keys)
			{
				string charID = key;
				CharacterStatManager.Data tempData = CharacterStatManager.Instance.ConvertToData(tempDict[key]);
                // For example MaxHP 5000, p_def 300 and m_def 200 rank with 5500.
                float totalPower = CharacterStatManager.Instance.MaxHP(tempData) + CharacterStatManager.Instance.StatValue(tempData, StatType.p_def) + CharacterStatManager.Instance.StatValue(tempData, StatType.m_def);
				if(DataManager.Instance.GetCharacterRange(charID) <= 1)
				{
					meleeDict.Add(charID, totalPower);
				}
				else
				{
					rangeDict.Add(charID, totalPower);
				}
			}
			
			// Rebuilt in sorted order so that ElementAt(0) in the loop below takes from the front
			// of the ranking.
			meleeDict = meleeDict.OrderByDescending(pair => pair.Value).ToDictionary(pair => pair.Key, pair => pair.Value);
			rangeDict = rangeDict.OrderByDescending(pair => pair.Value).ToDictionary(pair => pair.Key, pair => pair.Value);
            count = meleeDict.Count + rangeDict.Count;
		}

		// MARK: Determainate Count Of Enemy
		if(type == PlayerType.Enemy)
		{
            m_EnemyAIList.Clear();
			count = m_EnemyAIDict[GameplayManager.Instance.Wave].Count;
		}

		int targetCount = 0;

		// Player fills m_PlayerAIList, while Arena and Enemy both fill m_EnemyAIList; the other
		// list is treated as the opposing side for debuff checks.
		List<BasicAI> targetList = type == PlayerType.Player ? m_PlayerAIList : m_EnemyAIList;
		List<BasicAI> enemyList = type == PlayerType.Player ? m_EnemyAIList : m_PlayerAIList;

		for(int i=0;i<count;i++)
        {
            string id = string.Empty;

			if(type == PlayerType.Arena || type == PlayerType.Player)
			{
                // Melee Priority
				if(meleeDict.Count > 0)
				{
					id = meleeDict.ElementAt(0).Key;
					targetList.Add(tempDict[id]);
					meleeDict.Remove(id);
				}
				else if(rangeDict.Count > 0)
				{
					id = rangeDict.ElementAt(0).Key;
					targetList.Add(tempDict[id]);
					rangeDict.Remove(id);
				}
			}

			if(type == PlayerType.Enemy)
			{
                // Sorting By Dictionary Order
				id = m_EnemyAIDict[GameplayManager.Instance.Wave].ElementAt(i).Key;
                m_EnemyAIList.Add(m_EnemyAIDict[GameplayManager.Instance.Wave].ElementAt(i).Value);
			}            

			RectTransform aiRect = type == PlayerType.Player || type == PlayerType.Arena ? tempDict[id].gameObject.GetComponent<RectTransform>() : m_EnemyAIDict[GameplayManager.Instance.Wave][id].gameObject.GetComponent<RectTransform>();
			// Players extend left of startingX, others right: slot 2 with startingX 100 lands at x
			// -200 for players and 400 otherwise.
			int direction = type == PlayerType.Player ? -1 : 1;
			// Player and Arena slots follow the sorted index, while enemies use the Order from
			// their group data, so enemy layout does not depend on dictionary order.
			int index = type == PlayerType.Player || type == PlayerType.Arena ? i : m_EnemyAIDict[GameplayManager.Instance.Wave][id].Order;
			Vector2 targetPos = new Vector2(startingX + GROUP_GAP * index * direction, 0);

			float tempY = 0;
			// A fixed y per slot staggers the line; an index outside 0-4 keeps y 0 and offset 0.
			switch(index)
			{
				case 0:
				tempY = 0;
				break;

				case 1:
				tempY = -250;
				break;

				case 2:
				tempY = -125f;
				break;

				case 3:
				tempY = -62.5f;
				break;

				case 4:
				tempY = -187.5f;
				break;
			}

			targetPos.y = tempY;

			float offset = 0;

			switch(index)
			{
				case 1:
				offset = 150f;
				break;

				case 2:
				offset = 75f;
				break;

				case 3:
				offset = 225f;
				break;

				case 4:
				offset = 300f;
				break;
			}

			if(type == PlayerType.Player || type == PlayerType.Arena)
			{
				tempDict[id].SetOffsetX(offset);
				tempDict[id].SetOffsetY(targetPos);
				// Order is one-based here, so slot 0 gets 1, matching what CheckPos expects.
				tempDict[id].SetOrder(index + 1);

				aiRect.anchoredPosition = targetPos;
			}
			else
			{
				m_EnemyAIDict[GameplayManager.Instance.Wave][id].gameObject.SetActive(true);
                m_EnemyAIDict[GameplayManager.Instance.Wave][id].SetOffsetX(offset);
                m_EnemyAIDict[GameplayManager.Instance.Wave][id].SetOffsetY(targetPos);

                // Enemies start invisible and become visible only when their spawn effect calls
                // back.
                m_EnemyAIDict[GameplayManager.Instance.Wave][id].SetAlpha(0f);
				aiRect.anchoredPosition = targetPos;
				m_EnemyAIDict[GameplayManager.Instance.Wave][id].SetSortingOrder();

				EffectManager.Instance.CastSpineEffect("battle_spawn_0", null, m_EnemyAIDict[GameplayManager.Instance.Wave][id], "start", string.Empty, 0, string.Empty, () => 
                {
					m_EnemyAIDict[GameplayManager.Instance.Wave][id].SetAlpha(1f);
                    m_EnemyAIDict[GameplayManager.Instance.Wave][id].SetIsSpanwReady();
                    SkillManager.Instance.StartSkillCD(m_EnemyAIDict[GameplayManager.Instance.Wave][id]);

					// The caller's action runs on the first finished spawn only and is then
					// cleared.
					if(action != null)
					{
						action();
						action = null;
					}

					targetCount++;
					// When the last effect finishes, every type 23 unit in the wave shows the
					// warning with m_FinalWavePower and marks a boss wave, and enemies become
					// ready.
					if(targetCount >= count)
					{
                        foreach(string key in m_EnemyAIDict[GameplayManager.Instance.Wave].Keys)
                        {
                            if(m_EnemyAIDict[GameplayManager.Instance.Wave][key].Type == 23)
                            {
                                var script = PanelManager.Instance.GetPanelScript<Gameplay_Main>(GamePanelType.Gameplay, PanelType.Main);
                                script.Warning(m_EnemyAIDict[GameplayManager.Instance.Wave][key].ID, m_FinalWavePower);
                                GameplayManager.Instance.SetIsBossWave(true);
                            }
                        }

						m_IsEnemyReady = true;
					}
				});

				// Only enemies wait between spawns; Player and Arena layouts complete within one
				// frame.
				yield return new WaitForSeconds(0.25f);
			}
		}
        
        // Runs after the loop; for enemies that is after the last 0.25 s wait, which can be before
        // the final spawn effects end.
        bool hasStageBuff = !string.IsNullOrEmpty(GameplayManager.Instance.StageData.stage_buff);

        foreach(BasicAI ai in targetList)
        {
            SkillManager.Instance.CheckEntryPassiveSkill(ai);

            if(hasStageBuff)
            {
                SkillManager.Instance.CheckStageEntryEffect(ai);
            }
        }

        foreach(BasicAI ai in enemyList)
        {
            SkillManager.Instance.CheckBattleDebuffSkill(ai);

            if(hasStageBuff)
            {
                SkillManager.Instance.CheckStageEntryEffect(ai);
            }
        }
	}

	Vector2 GetOffsetY(int index)
	{
		switch(index)
		{
			case 0:
			return new Vector2(50f, -190f);

			case 1:
            return new Vector2(-50f, CLAMP_Y_BOT);

			case 2:
			return new Vector2(0f, -240f);

			case 3:
			return new Vector2(25f, -215f);

			case 4:
			return new Vector2(-25f, -265f);
		}
		return Vector2.zero;
	}

	/// <summary>
	/// Walks the list with one-based orders and lets SetAIOrder fill each slot whose holder has
	/// died.
	/// </summary>
	void CheckPos(BasicAI fromAI, List<BasicAI> targetList)
	{
		for(int i=0;i<targetList.Count;i++)
		{
			SetAIOrder(i + 1, targetList[i], targetList);
		}
	}

	/// <summary>
	/// If the unit holding this order is dead, it is moved to order 10 and the first living unit in
	/// list order with a higher order takes the slot. For example, with orders 1, 2, 3 and the
	/// first unit dead, it becomes 10 and the unit at 2 takes 1.
	/// </summary>
	void SetAIOrder(int order, BasicAI ai, List<BasicAI> targetList)
	{
		if(ai.Order == order && ai.IsDead)
		{
			ai.SetOrder(10);

			BasicAI nextAI = GetAIAliveOrder(targetList, order);
			if(nextAI != null)
			{
				nextAI.SetOrder(order);
			}
		}
	}

	BasicAI GetAIAliveOrder(List<BasicAI> targetList, int order)
	{
		foreach(BasicAI ai in targetList)
		{
			if(!ai.IsDead && ai.Order > order)
			{
				return ai;
			}
		}

		return null;
	}

	/// <summary>
	/// Runs every frame: ready units refresh their sorting order, and each ready player also
	/// re-runs CheckPos over the whole player list.
	/// </summary>
	void CheckSortingOrder()
	{
		foreach(BasicAI ai in m_PlayerAIList)
		{
			if(ai.IsReady)
			{
				ai.SetSortingOrder();
				CheckPos(ai, m_PlayerAIList);
			}
		}

		foreach(BasicAI ai in m_EnemyAIList)
		{
			if(ai.IsReady)
			{
				ai.SetSortingOrder();
			}
		}
	}

	BasicAI GetAIFromOrder(int order, List<BasicAI> targetList)
	{
		foreach(BasicAI ai in targetList)
		{
			if(ai.Order == order)
			{
				return ai;
			}
		}

		return null;
	}

	/// <summary>
	/// Reacts only to Idle. During an event-boss stop phase in a running game it does nothing.
	/// Otherwise, unless the game has ended, a unit with no targets or a dead first target starts
	/// searching and asks TargetManager for targets. A unit with a live target, or with an empty
	/// non-null target array, attacks.
	/// </summary>
	void OnStateChange(BasicAI ai, BasicAI.State state)
	{
		switch (state)
		{
			case BasicAI.State.Idle:
            if(GameplayManager.Instance.GameState == GameplayManager.State.Start && m_StageType == StageType.EventBoss && m_EventBoss.IsStopPhase)
			{
				return;
			}
			
            if(GameplayManager.Instance.GameState != GameplayManager.State.End)
			{
				if(ai.TargetAIs == null || ai.TargetAIs.Length > 0 && ai.TargetAIs[0].IsDead)
				{
					ai.SetIsSearching(true);
					// Targeting uses the unit's skill_list entry "0" and the first effect of that
					// skill; an id missing from char_skill_data throws.
					Char_Skill_Data.Skill_List skill = m_CharSkillData[ai.ID].skill_list["0"];
					Skill_Data skillInfo = m_SkillData[skill.skill_id];
					if(skillInfo.skill_effect_id != null && skillInfo.skill_effect_id.Length > 0)
					{
						Effect_Data effectInfo = m_EffectData[skillInfo.skill_effect_id[0]];
                        BasicAI[] targets = TargetManager.Instance.GetTarget(ai, effectInfo);
						if(targets != null && targets.Length > 0 && !targets[0].IsDead)
						{
							ai.SetTargetAI(targets);		
						}
					}
				}
				else
				{
					ai.StartAttack();
				}
			}
			break;
		}
	}

	/// <summary>
	/// Most animations return the unit to idle. skill_2 and skill_6 end a cast: FinishCasting runs
	/// for players and for every unit in Arena, Prologue, EventPvp and EventBoss stages. The
	/// support unit is then despawned, while others record skill_2, clear casting and go idle.
	/// </summary>
	void OnAnimationComplete(BasicAI ai, string animationName)
	{
		switch (animationName)
		{
			case "attack":
			ResetAIState(ai);
			break;

			case "skill_1":
			ResetAIState(ai);
			break;

			case "skill_6":
			case "skill_2":
			if(ai.IsPlayer || m_StageType == StageType.Arena || m_StageType == StageType.Prologue || m_StageType == StageType.EventPvp || m_StageType == StageType.EventBoss)
			{
				GameplayManager.Instance.FinishCasting(ai);
			}

			if(ai == m_SupportAI)
			{
				StartCoroutine(DespawnSupport());
			}
			else
			{
				ai.SetSkill_2();
				ai.SetIsCasting(false);
				ResetAIState(ai);
			}
			break;

			case "skill_3":
			ResetAIState(ai);
			break;

			case "hurt":
			ResetAIState(ai);
			break;
		}
	}

	/// <summary>
	/// Waits one frame, then plays the death effect, destroys the support and clears the field,
	/// after which Pause skips it.
	/// </summary>
	IEnumerator DespawnSupport()
	{
		yield return null;
		EffectManager.Instance.CastSpineEffect("battle_death_0", null, m_SupportAI, "start", string.Empty, 0, string.Empty, () => 
        {
			m_SupportAI.Death();
			m_SupportAI = null;
		});
	}

	/// <summary>
	/// Unpauses the game, then idles every unit except an event boss in stop phase or a unit still
	/// in skill_2.
	/// </summary>
	public void ResetAllAIState()
	{
        GameplayManager.Instance.Pause(false);

		foreach(BasicAI ai in m_PlayerAIList)
		{
			ResetAIState(ai);
		}

		foreach(BasicAI ai in m_EnemyAIList)
		{
			ResetAIState(ai);
		}
	}

	void ResetAIState(BasicAI ai)
	{
		if(ai.IsEventBoss && ai.IsStopPhase)
		{
			return;
		}

		if(!ai.IsSkill_2)
		{
			ai.Idle();
		}
	}

	/// <summary>
	/// "hit" triggers on-hit effects. "finish_casting" plays the caster's battle_voice_2 and
	/// removes the mask unless slow motion is active. It does so for players, for all units in
	/// Arena and EventPvp, and in the prologue for all but the support. Every other event name goes
	/// to SkillManager.CheckEffect.
	/// </summary>
	void OnEvent(BasicAI ai, string eventName)
	{
		switch (eventName)
		{	
			case "hit":
            SkillManager.Instance.CheckOnHitEffect(ai);
			break;

			case "finish_casting":
			if(ai.IsPlayer || m_StageType == StageType.Arena || m_StageType == StageType.EventPvp || (m_StageType == StageType.Prologue && ai != m_SupportAI))
			{
                string voiceName = DataManager.Instance.GetCharacterData(ai.ID).battle_voice_2;
				if(Utility.StringCheck(voiceName))
				{
					AudioManager.Instance.PlayVoice(voiceName);
				}

                // 스킬시전시 줌일때 다시 원래대로
                if(GameplayManager.Instance.IsSlowMo)
                {
                    return;
                }

				GameplayManager.Instance.SetMask(false);
			}
			break;

            default:
            SkillManager.Instance.CheckEffect(ai, eventName);
            break;
		}
	}

	/// <summary>
	/// Ends an ongoing cast for units whose casts GameplayManager tracks, and removes the unit from
	/// ConditionManager. It then plays the death effect, whose callback may drop loot, kills the
	/// unit and plays its voice. The callback also re-checks its side's passives and runs the win
	/// or loss check. A five-second recheck is scheduled last.
	/// </summary>
	void OnDeath(BasicAI ai)
	{
		if(ai.IsPlayer || m_StageType == StageType.Arena || m_StageType == StageType.Prologue || m_StageType == StageType.EventPvp)
		{
			if(ai.IsCasting)
			{
				GameplayManager.Instance.FinishCasting(ai);
				ai.SetSkill_2();
				ai.SetIsCasting(false);
			}
		}

        ConditionManager.Instance.RemoveAI(ai);

		EffectManager.Instance.CastSpineEffect("battle_death_0", null, ai, "start", string.Empty, 0, string.Empty, () => 
        {
			// By the time the effect ends the unit may be destroyed; Unity's overloaded null test
			// catches that before Position is read.
			if(m_StageType != StageType.Arena && !ai.IsPlayer && m_StageType != StageType.Prologue && m_StageType != StageType.EventPvp && ai != null && ai.GetComponent<RectTransform>() != null)
			{
				LootCheck(ai.Position);
			}

            if(ai != null)
            {
                ai.Death();

                if(m_StageType != StageType.Prologue)
                {
                    PlayDeathVoice(ai.ID);
                }

                PassiveCheck(ai);

                if(!ai.IsPlayer)
                {
                    EnemyCheck();
                }
                else
                {
                    PlayerCheck();
                }
            }
            else
            {
                // In the prologue a destroyed unit still triggers the loss check.
                if(m_StageType == StageType.Prologue)
                {
                    PlayerCheck();
                }
            }
		});

		try
		{
			StopCoroutine(EndCheckForce());
			// Started on every death, so each death schedules its own recheck five seconds later.
			StartCoroutine(EndCheckForce());
		}
		catch
		{
			Utility.DebugLog("End Game Check Error : AIManager OnDeath");
		}
	}

	/// <summary>
	/// After 5 s, if the battle is still running, it repeats the loss check, and the win check on
	/// the final wave only. This covers deaths whose effect callback did not run the checks.
	/// </summary>
	IEnumerator EndCheckForce()
	{
		yield return new WaitForSeconds(5f);
		try
		{
			if(GameplayManager.Instance.GameState == GameplayManager.State.Start)
			{
				if(GameplayManager.Instance.IsFinalWave)
				{
					EnemyCheck();
				}
				PlayerCheck();
			}
		}
		catch
		{
			Utility.DebugLog("End Game Check Error");
		}
	}

	/// <summary>
	/// Plays battle_voice_3 when it passes Utility.StringCheck and no earlier death-voice sequence
	/// is still playing. A new 5 s sequence then blocks further death voices until it kills itself,
	/// so two deaths 2 s apart give one voice.
	/// </summary>
	void PlayDeathVoice(string id)
	{
		string voiceName = DataManager.Instance.GetCharacterData(id).battle_voice_3;
		if(Utility.StringCheck(voiceName))
		{
			bool isPlaying = m_DeathVocieSequence == null || (m_DeathVocieSequence != null && !m_DeathVocieSequence.IsPlaying());

			if(isPlaying)
			{
				AudioManager.Instance.PlayVoice(voiceName);
				m_DeathVocieSequence = DOTween.Sequence();
				m_DeathVocieSequence.AppendInterval(5f).AppendCallback(() => 
                {
					m_DeathVocieSequence.Kill(false);
				});
			}
		}
	}

	/// <summary>
	/// On waves before the last every enemy death rolls loot. On the last wave loot is rolled only
	/// once AliveCount finds no living unit of that wave, and then with the extra true argument.
	/// Arena, Prologue and EventPvp never drop loot.
	/// </summary>
	void LootCheck(Vector2 targetPos)
	{
		int currentWave = GameplayManager.Instance.Wave;
		int maxWave = GameplayManager.Instance.MaxWave;

        switch(m_StageType)
		{
			default:
			if(currentWave < maxWave)
			{
				LootManager.Instance.CheckLoot(targetPos);
			}
			else if(AliveCount() <= 0)
			{
				LootManager.Instance.CheckLoot(targetPos, true);
			}
			break;

			case StageType.Arena:
			case StageType.Prologue:
            case StageType.EventPvp:
			break;
		}
	}

	/// <summary>
	/// Re-runs the four Contains passive checks for every unit on the dead unit's side.
	/// </summary>
	void PassiveCheck(BasicAI targetAI)
	{
        List<BasicAI> targetList = (targetAI.IsPlayer ? AIManager.Instance.PlayerAI_List : AIManager.Instance.EnemyAI_List);

        foreach(BasicAI ai in targetList)
        {
            SkillManager.Instance.CheckPassiveSkill(ai, SkillManager.SkillCastType.Contains_1);
            SkillManager.Instance.CheckPassiveSkill(ai, SkillManager.SkillCastType.Contains_2);
            SkillManager.Instance.CheckPassiveSkill(ai, SkillManager.SkillCastType.Contains_3);
            SkillManager.Instance.CheckPassiveSkill(ai, SkillManager.SkillCastType.Contains_4);
        }
    }

	/// <summary>
	/// Counts living units of the wave numbered MaxWave; 0 if that wave is not stored, whether not
	/// yet generated or already removed.
	/// </summary>
	int AliveCount()
	{
		int count = 0;
		int maxWave = GameplayManager.Instance.MaxWave;	
		if(m_EnemyAIDict.ContainsKey(maxWave))
		{
			foreach(string key in m_EnemyAIDict[maxWave].Keys)
			{
				if(!m_EnemyAIDict[maxWave][key].IsDead)
				{
					count++;
				}
			}
		}

		return count;
	}

	/// <summary>
	/// Arena and EventPvp are won as soon as every listed enemy is dead. Other stages wait until
	/// the current wave is fully dead. They then destroy its units, drop the wave, clear the list
	/// and ask GameplayManager for the next wave. On the final wave with an empty list the game is
	/// won.
	/// </summary>
	void EnemyCheck()
	{
		switch(m_StageType)
		{
            case StageType.EventPvp:
            case StageType.Arena:
            foreach(BasicAI ai in EnemyAI_List)
            {
                if(!ai.IsDead)
                {
                    return;
                }
            }
            
            GameplayManager.Instance.EndGame(true);
            break;

            default:
			if(m_EnemyAIDict.ContainsKey(GameplayManager.Instance.Wave))
			{
				foreach(string id in m_EnemyAIDict[GameplayManager.Instance.Wave].Keys)
				{
					if(!m_EnemyAIDict[GameplayManager.Instance.Wave][id].IsDead)
					{
						return;
					}
				}

				foreach(var item in m_EnemyAIDict[GameplayManager.Instance.Wave].Keys)
				{
					m_EnemyAIDict[GameplayManager.Instance.Wave][item].Destroy();
				}

				m_EnemyAIDict.Remove(GameplayManager.Instance.Wave);
				m_EnemyAIList.Clear();
				GameplayManager.Instance.SetNextWave();
			}

			if(GameplayManager.Instance.IsFinalWave && m_EnemyAIList.Count <= 0)
			{
				GameplayManager.Instance.EndGame(true);
			}
			break;
		}
	}

	/// <summary>
	/// Loss once no player is alive; an empty player list also counts as a loss.
	/// </summary>
	void PlayerCheck()
	{
		foreach(BasicAI ai in PlayerAI_List)
		{
			if(!ai.IsDead)
			{
				return;
			}
		}

		GameplayManager.Instance.EndGame(false);
	}

	/// <summary>
	/// Per-frame logic for the player or arena dictionary. For each living unit, with no cast in
	/// progress and not in skill_2, units with HP at or below 0 are stopped and checked for death.
	/// Before battle, with no enemies, or while enemies spawn, units walk forward, except in
	/// event-boss stages. Otherwise a unit without a live target goes idle to search, a searching
	/// unit moves toward its target, and a unit with a target checks range.
	/// </summary>
	void AIFunction(Dictionary<string, BasicAI> targetDict)
	{
		List<BasicAI> enemyList = (targetDict == m_PlayerAIDict ? m_EnemyAIList : m_PlayerAIList);
		foreach(string key in targetDict.Keys)
		{
			if(targetDict[key] != null && !targetDict[key].IsDead && !GameplayManager.Instance.IsCasting && !targetDict[key].IsSkill_2)
			{
                if(targetDict[key].IsRepel)
                {
                    // Return, not continue: one repelled unit stops the whole pass for this frame,
                    // skipping the units after it.
                    return;
                }

                if(m_StageType == StageType.EventBoss && m_EventBoss != null && m_EventBoss.IsStopPhase)
				{
					return;
				}

				if((int)targetDict[key].HP <= 0)
				{
					if(!targetDict[key].IsDead || (targetDict[key].IsDead && targetDict[key].gameObject.activeSelf))
					{
						targetDict[key].Stop();
						targetDict[key].CheckDeath();
						continue;
					}
				}

                // && binds tighter than ||, so this means: Ready state, or no enemies while the
                // game has not ended, or enemies not yet ready.
                if(GameplayManager.Instance.GameState == GameplayManager.State.Ready || (enemyList.Count <= 0 && GameplayManager.Instance.GameState != GameplayManager.State.End || !m_IsEnemyReady))
                {
                    if(m_StageType != StageType.EventBoss)
                    {
                        targetDict[key].MoveForward();
                        continue;
                    }
                }

                if(targetDict[key].TargetAIs == null || (targetDict[key].TargetAIs != null && targetDict[key].TargetAIs.Length > 0 && targetDict[key].TargetAIs[0].IsDead && !targetDict[key].IsCasting))
				{
					if(targetDict[key].TargetAIs == null)
					{
						targetDict[key].ChangeState(BasicAI.State.Idle);
					}
					else
					{
						targetDict[key].SetTargetAI(null);
						targetDict[key].Idle();
					}
				}
				else if(targetDict[key].IsSearching && !StatusManager.Instance.HasDisableStatus(targetDict[key]) && !targetDict[key].IsCasting)
				{
					if(targetDict[key].TargetAIs != null && targetDict[key].TargetAIs.Length > 0 && !targetDict[key].TargetAIs[0].IsDead)
					{
						targetDict[key].MoveToward(targetDict[key].TargetAIs[0].Position);
					}
				}
				else if(targetDict[key].TargetAIs != null && targetDict[key].TargetAIs.Length > 0 && !targetDict[key].TargetAIs[0].IsDead && !StatusManager.Instance.HasDisableStatus(targetDict[key]) && !targetDict[key].IsCasting)
				{
					targetDict[key].CheckTargetDistance();
				}
			}
		}
	}

	/// <summary>
	/// Runs only in a started event-boss stage, and any unit not yet spawn-ready ends the pass.
	/// While the boss is in stop phase below phase 3, a pending phase change waits until nothing is
	/// casting and the game is not paused. It then pauses the game, clears the flag, strips
	/// negative statuses and DOTs, and runs ChangeEventBossPhase. Without a pending change the pass
	/// waits. Otherwise units target and move like other enemies.
	/// </summary>
	void EventBossAIFunction()
	{
		if(GameplayManager.Instance.GameState == GameplayManager.State.Start && m_StageType == StageType.EventBoss)
		{
			foreach(BasicAI ai in m_EnemyAIList)
			{
				if(!ai.IsSpawnReady)
				{
					return;
				}

                if(ai.IsStopPhase && m_EventBossPhase < 3 && GameplayManager.Instance.ShouldChangePhase)
                {
                    if(!GameplayManager.Instance.IsCasting && !GameplayManager.Instance.IsPause)
                    {
                        GameplayManager.Instance.Pause(true);
                        GameplayManager.Instance.ResetShouldChangePhase();

                        // remove negative status
                        StatusManager.Instance.RemoveNegativeStatus(ai);
                        StatusManager.Instance.RemoveNegativeDOT(ai);
                        ChangeEventBossPhase();
                        return;
                    }
                }
                else if(m_EventBoss.IsStopPhase && m_EventBossPhase < 3 && !GameplayManager.Instance.ShouldChangePhase)
                {
                    return;    
                }

				if(ai != null && !GameplayManager.Instance.IsCasting && !ai.IsStopPhase)
				{
					if(ai.TargetAIs == null || (ai.TargetAIs != null && ai.TargetAIs.Length > 0 && ai.TargetAIs[0].IsDead))
					{
						if(ai.TargetAIs == null)
						{
							ai.ChangeState(BasicAI.State.Idle);
						}
						else
						{
							ai.SetTargetAI(null);
							ai.Idle();
						}
					}
					else if(ai.IsSearching && !StatusManager.Instance.HasDisableStatus(ai))
					{
						if(ai.TargetAIs != null && ai.TargetAIs.Length > 0 && !ai.TargetAIs[0].IsDead)
						{
							Vector3 targetPos = ai.TargetAIs[0].Position;
							// Keeps the boss on its line at y -150, where GenerateWorldBoss placed
							// it.
							targetPos.y = -150f;
							ai.MoveToward(targetPos);
						}
					}
					else if(ai.TargetAIs != null && ai.TargetAIs.Length > 0 && !ai.TargetAIs[0].IsDead && !StatusManager.Instance.HasDisableStatus(ai))
					{
						ai.CheckTargetDistance();
					}
				}
			}
		}
	}

	/// <summary>
	/// Ordinary enemies only; arena opponents run through AIFunction on m_ArenaAIDict and the event
	/// boss through EventBossAIFunction. A unit not spawn-ready or repelled ends the pass for this
	/// frame.
	/// </summary>
	void EnemyAIFuction()
	{
		if(GameplayManager.Instance.GameState == GameplayManager.State.Start && m_StageType != StageType.Arena && m_StageType != StageType.EventPvp && m_StageType != StageType.EventBoss)
		{
			foreach(BasicAI ai in m_EnemyAIList)
			{
                if(!ai.IsSpawnReady || ai.IsRepel)
                {
                    return;
                }

				if((int)ai.HP <= 0 && !ai.IsDead)
				{
					ai.Stop();
					ai.CheckDeath();
				}
				else if(ai != null && !ai.IsDead && !GameplayManager.Instance.IsCasting)
				{
					if(ai.TargetAIs == null || (ai.TargetAIs != null && ai.TargetAIs.Length > 0 && ai.TargetAIs[0].IsDead))
					{
						if(ai.TargetAIs == null)
						{
							ai.ChangeState(BasicAI.State.Idle);
						}
						else
						{
							ai.SetTargetAI(null);
							ai.Idle();
						}
					}
					else if(ai.IsSearching && !StatusManager.Instance.HasDisableStatus(ai))
					{
						if(ai.TargetAIs != null && ai.TargetAIs.Length > 0 && !ai.TargetAIs[0].IsDead)
						{
							ai.MoveToward(ai.TargetAIs[0].Position);
						}
					}
					else if(ai.TargetAIs != null && ai.TargetAIs.Length > 0 && !ai.TargetAIs[0].IsDead && !StatusManager.Instance.HasDisableStatus(ai))					{
						ai.CheckTargetDistance();
					}
				}
			}
		}
	}

	/// <summary>
	/// Each frame: sorting and slot refresh unless the game has ended, player and arena logic once
	/// ready, then ordinary enemies and the event boss, each gated by its own stage checks.
	/// </summary>
	void Update()
	{
		if(GameplayManager.Instance.GameState != GameplayManager.State.End)
		{
			CheckSortingOrder();
		}

		if(m_IsPlayerReady)
		{
			AIFunction(m_PlayerAIDict);
			AIFunction(m_ArenaAIDict);
		}

		EnemyAIFuction();
        EventBossAIFunction();
	}
}
