/*
 * Shows one guardian's level, skill description, four stat rows, next-level stat gain and material
 * costs in a popup, and handles single and one-key level-up requests. SetInfo must run first to
 * store the guardian id and record. In then loads the master tables, which UpdateInfo reads to
 * fill the panel, and OnIn loads the name image and Spine skeleton. A successful level-up callback
 * deducts materials locally, raises the stored level and redraws. One-key level-up only works out
 * how far the player can afford to go and hands that result to a confirm popup; Out releases the
 * master tables.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Popup panel for a single guardian, driven through the GamePanel In/OnIn/Out lifecycle.
/// </summary>
public class Popup_Guardian : GamePanel
{
	public Text level_Text;
	public Text skillName_Text;
	public Image skill_Image;
	public Text descrption_Text;
	public Text total_Text;
	public Text next_Text;
	public Text levelUp_Text;
	public Text nextStat_Text;
	public Image nextStat_Image;
	public Text materialTitle_Text;
	public Text[] max_Texts;
	public GameObject stat_Obj;
	public GameObject levelUp_Obj;
	public GameObject close_Obj;
	public GameObject nextNormal_Obj;
	public GameObject nextMax_Obj;
	public GameObject costNormal_Obj;
	public GameObject costMax_Obj;
	public Text name_Text;
	public RawImage name_RawImage;
	public Spine.Unity.SkeletonGraphic guardian_Skeleton;
	public Item_OneSlot[] item_OneSlots;

	/// <summary>
	/// Pool key under which stat rows are spawned and despawned; UpdateInfo and Reset must use the
	/// same key.
	/// </summary>
	private const string OBJ_NAME = "Popup_Guardian_Stat_Obj";

	/// <summary>
	/// Stat rows currently taken from the pool. They are despawned before each redraw, so repeated
	/// UpdateInfo calls do not keep adding four more rows.
	/// </summary>
	private List<GameObject> m_StatObjList = new List<GameObject>();
	/// <summary>
	/// Overwritten from guardian_level_max on every UpdateInfo, so 95 only stands until the first
	/// redraw.
	/// </summary>
	private int MAXLV = 95;
	/// <summary>
	/// Local copy of the guardian record. Its guardian_lv is incremented after a successful
	/// level-up and is read by UpdateInfo, SwitchValue and DeductMaterial.
	/// </summary>
	private APIClass.Player_Guardian.Guardian_Data m_Data;
	private string m_ID;
	public ParticleSystem mParticle;

	/// <summary>
	/// Passed to every GetMaster_Data call in SetMasterData and later handed to ResetMasterData in
	/// Out.
	/// </summary>
	private List<ENUM.MasterData> m_ResetList = new List<ENUM.MasterData>();
	private Dictionary<string, MasterClass.Guardian_Data> m_GuardianData = null;
	private Dictionary<string, MasterClass.Guardian_Lv_Data> m_GuardianLVData = null;
	private Dictionary<string, MasterClass.Skill_Data> m_SkillData = null;
	private Dictionary<string, MasterClass.Effect_Data> m_EffectData = null;
	private MasterClass.Game_Settings_Table_Data m_GameSettingsTableData = null;
	private Dictionary<string, MasterClass.Item_Data> m_ItemData = null;

	/// <summary>
	/// Holds the pending blink timer from SpineAnimation so it can be killed before a new one
	/// replaces it.
	/// </summary>
	protected Sequence m_Sequence = null;

    public GameObject oneKeyLvUpBtnObj;
    public Text oneKeyLvUpBtnText;

	public GameObject showPower_Obj;
	/// <summary>
	/// Cost slot count: index 0 is gold and indexes 1 to 3 are the glv_improver items.
	/// </summary>
	private const int MAX_COST_ITEM_COUNT = 4;

	public override void SetInfo(params object[] data)
	{
		// data[0] is the guardian id and data[1] the player's guardian record; UpdateInfo
		// dereferences both.
		m_ID = ElneRo.Utility.LoadString(data[0], string.Empty);
		m_Data = (APIClass.Player_Guardian.Guardian_Data)data[1];
	}

	private void SetMasterData()
	{
		// Each table lookup registers itself in m_ResetList so Out can release it.
		m_GuardianData = ElneRo.MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string , MasterClass.Guardian_Data>>(ENUM.MasterData.guardian_data , m_ResetList);
		m_GuardianLVData = ElneRo.MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string , MasterClass.Guardian_Lv_Data>>(ENUM.MasterData.guardian_lv_data , m_ResetList);
		m_SkillData = ElneRo.MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string , MasterClass.Skill_Data>>(ENUM.MasterData.skill_data , m_ResetList);
		m_EffectData = ElneRo.MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string , MasterClass.Effect_Data>>(ENUM.MasterData.effect_data , m_ResetList);
		m_GameSettingsTableData = ElneRo.MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<MasterClass.Game_Settings_Table_Data>(ENUM.MasterData.game_settings_table_data , m_ResetList);
		m_ItemData = ElneRo.MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string , MasterClass.Item_Data>>(ENUM.MasterData.item_data , m_ResetList);
	}

	public override void In()
	{
		// Master data has to load before UpdateInfo, which indexes these dictionaries. Name and
		// skeleton start at zero alpha until ShowSpine fades them in.
		SetMasterData();
		UpdateInfo();
		name_Text.color = new Color(1,1,1,0);
		name_RawImage.color = new Color(1,1,1,0);
		guardian_Skeleton.color = new Color(0,0,0,0);
		base.In();
	}

	protected override void OnIn()
	{
		// Asset loading starts once the panel has finished coming in.
		SetSpine();
	}

	protected override void OnOut()
	{
		// Returns the stat rows to the pool when the panel leaves.
		Reset();
	}

	private void Awake()
	{
		// Buttons are wired once per instance, and all three route to OnClick.
		RegisterBtnsEvent();
		SetUILocalizationLabel();
	}

	private void RegisterBtnsEvent()
	{
		EventListener.Get(close_Obj).onClick = OnClick;
		EventListener.Get(levelUp_Obj).onClick = OnClick;
        EventListener.Get( oneKeyLvUpBtnObj ).onClick = OnClick;
	}

	private void SetUILocalizationLabel()
    {
        total_Text.text = ElneRo.Localization.GetString ("038000007");
        next_Text.text = ElneRo.Localization.GetString ("038000008");
        levelUp_Text.text = ElneRo.Localization.GetString ("038000001");
        materialTitle_Text.text = ElneRo.Localization.GetString ("038000009");
		oneKeyLvUpBtnText.text = ElneRo.Localization.GetString( "038000047" );
        foreach (Text max_Text in max_Texts)
        {
            max_Text.text = ElneRo.Localization.GetString("038000011");
        }
    }

	public override void Out(UnityEngine.Events.UnityAction action)
	{
		// Releases the tables loaded in SetMasterData. It also clears the name texture and
		// skeleton so the next guardian opened does not briefly show this one.
		ElneRo.MonoBehaviourSingleton<MasterDataManager>.Instance.ResetMasterData( m_ResetList );
		name_RawImage.color = new Color(1,1,1,0);
		name_RawImage.texture = null;
		guardian_Skeleton.color = new Color(0,0,0,0);
		guardian_Skeleton.Clear();
		base.Out(action);
	}

	private void UpdateInfo()
	{
		int Lv = m_Data.guardian_lv;
		int nextLV = Lv + 1;
		// The max level comes from game settings on every redraw.
		MAXLV = m_GameSettingsTableData.guardian_level_max;
		// Despawns the previous rows before the four new ones are spawned below.
		ElneRo.MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(OBJ_NAME , m_StatObjList);
		//更新防守英雄等級顯示
		MasterClass.Guardian_Data data = m_GuardianData[m_ID];
		level_Text.text = ElneRo.Localization.GetString("038000006") + Lv;

		//技能描述
		string key = ElneRo.Utility.LoadString(m_SkillData[data.guardian_skill_id].name , string.Empty);
		// Icon and name both come from the skill record referenced by the guardian's
		// guardian_skill_id.
		skill_Image.sprite = ElneRo.MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(m_SkillData[data.guardian_skill_id].skill_icon);
		skillName_Text.text = ElneRo.Localization.GetString(key);
		MasterClass.Skill_Data temp = m_SkillData[data.guardian_skill_id];
		string[] parameter_1 = new string[temp.skill_desc_type_1.Length];

		// Each placeholder value is computed by SwitchValue from a pair of description type and
		// effect id at the same index.
		for (int i = 0; i < temp.skill_desc_effectid_1.Length; ++i)
		{
			parameter_1[i] = SwitchValue(temp.skill_desc_type_1[i] , temp.skill_desc_effectid_1[i]);
			
		}
		
		// The first description is formatted with its parameters and ends with a newline, which
		// separates it from the optional second description.
		string desc = ElneRo.Localization.GetString(temp.description_1.ToString(), parameter_1 ) + "\n";
		// The second description line is added only when the skill defines skill_desc_type_2.
		if(temp.skill_desc_type_2 != null)
		{
			string[] parameter_2 = new string[temp.skill_desc_type_2.Length];
			for (int i = 0; i < temp.skill_desc_effectid_2.Length; ++i)
			{
				parameter_2[i] = SwitchValue(temp.skill_desc_type_2[i] , temp.skill_desc_effectid_2[i]);
				
			}
			desc += ElneRo.Localization.GetString(temp.description_2.ToString() , parameter_2);
		}

		descrption_Text.text = desc;

		//屬性數值
		for (int i = 1; i <= 4; ++i)
		{
			GameObject temp_obj = ElneRo.MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(OBJ_NAME , stat_Obj , m_StatObjList);
			Text text = ElneRo.Utility.GetComponent<Text>(temp_obj,"Stat_Text");
			Image icon = ElneRo.Utility.GetComponent<Image>(temp_obj , "Icon/Icon_Image");
			ENUM.StatType type = (ENUM.StatType)ElneRo.Utility.GetValue<int>(data , "prop_" + i);
			text.text = ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetValueTypeString((int)type) + " +" + ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetValueString((int)type , 
			                                                                                                                               ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetGuardianStat(m_ID , type) , false);
			icon.sprite = ElneRo.MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.FIGHTING_ICON_DEFAULT_NAME + ((int)type).ToString());
			temp_obj.SetActive(true);
		}

		// When the next level would exceed the max, the "max" panels replace both the cost and the
		// next-stat panels.
		costNormal_Obj.SetActive(nextLV <= MAXLV);
		ElneRo.Utility.GetComponent<Text>(costMax_Obj , "Max_Text").text = ElneRo.Localization.GetString("038000059");
		costMax_Obj.SetActive(nextLV > MAXLV);

		nextNormal_Obj.SetActive(nextLV <= MAXLV);
		ElneRo.Utility.GetComponent<Text>(nextMax_Obj , "Max_Text").text = ElneRo.Localization.GetString("038000059");
		nextMax_Obj.SetActive(nextLV > MAXLV);

		if(nextLV <= MAXLV)
		{
			// Maps the level cyclically onto prop 1 to 4, so the stat gained rotates: nextLV 5
			// gives 1, nextLV 8 gives 4, nextLV 10 gives 2. The gain is read from the next level's
			// Guardian_Lv_Data field named after that stat type.
			int cost_Index = nextLV % 4 == 0 ? 4 : nextLV % 4;
			//所需材料
			ENUM.StatType type = (ENUM.StatType)ElneRo.Utility.GetValue<int>(data , "prop_" + cost_Index);
			nextStat_Text.text = ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetValueTypeString((int)type) + " +" + ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetValueString((int)type ,
			                                                                                                                               ElneRo.Utility.GetValue<float>(ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetGuardian_Lv_Data(nextLV) , type.ToString()) , false);
			nextStat_Image.sprite = ElneRo.MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.FIGHTING_ICON_DEFAULT_NAME + ((int)type).ToString());

			// Hides every slot first, so item slots whose requirement is zero stay hidden.
			for (int i = 0; i < item_OneSlots.Length; i++)
            {
                item_OneSlots[i].gameObject.SetActive(false);
            }
            for (int i = 0; i < item_OneSlots.Length ; ++i)
            {
                // Slot 0 always shows the gold cost of the next level.
                if(i == 0)
                {
                    int gold_value = ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetGuardian_Lv_Data(nextLV).cost_gold;
					item_OneSlots[i].SetInfo(1.ToString( ), gold_value, ENUM.ItemOneSlotType.Currency, null);
                    item_OneSlots[i].gameObject.SetActive(true);
                }else 
                {
                    // Slot i maps to item "glv_improver_i" and to the level field "material_i".
                    // Such a slot is shown only when that level needs a nonzero count.
                    string item_Index = "glv_improver_" + i;
                    int need_Count = ElneRo.Utility.GetValue<int>(ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetGuardian_Lv_Data(nextLV), "material_" + i);
                    int own_Count = ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(item_Index);
                    if(need_Count != 0)
                    {
                        item_OneSlots[i].gameObject.SetActive(true);
						item_OneSlots[i].SetInfo(item_Index , own_Count , need_Count , null).EnableLongPressShowItemDetail();
                    }
                }
            }
            
		}

		// The level-up button is only tinted grey when GuardianCanLevel is false. It stays
		// clickable, and OnClick checks again.
		Color image_color = ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GuardianCanLevel(m_ID) ? Color.white : Color.grey ;
		ElneRo.Utility.SetColor(levelUp_Obj.transform , image_color);
	}

	/// <summary>
	/// Turns an effect into a display number. Types 0 to 2 grow linearly with level from a base
	/// parameter: for type 0 with parameter_a 10, parameter_b 2 and level 5, the result is 10 + 4 *
	/// 2 = 18, and level 1 gives just the base. Type 3 is the skill cooldown; any other type yields
	/// "0". A missing effect key throws.
	/// </summary>
	private string SwitchValue(int type , int effectKey)
	{
		MasterClass.Effect_Data temp = m_EffectData[effectKey.ToString()];
		float result = 0f;
		switch (type) 
		{
			case 0:
				result = temp.parameter_a + ((ElneRo.Utility.LoadInt(m_Data.guardian_lv, 0) - 1) * temp.parameter_b) ;
				break;
			case 1:
				result = temp.parameter_f + ((ElneRo.Utility.LoadInt(m_Data.guardian_lv, 0)  - 1) * temp.parameter_g) ;
				break;
			case 2:
				result = temp.parameter_c + ((ElneRo.Utility.LoadInt(m_Data.guardian_lv, 0)  - 1) * temp.parameter_e);
				break;
			case 3:
				result = temp.skill_cd;
                break;
		}
		return result.ToString();
	}

    private void Reset()
    {
        ElneRo.MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(OBJ_NAME , m_StatObjList);
    }

    /// <summary>
    /// Applies the level-up costs to the locally held gold and items. It must run before
    /// guardian_lv is incremented, because it looks up the costs of guardian_lv + 1, the level just
    /// gained.
    /// </summary>
    private void DeductMaterial()
    {
        for (int i = 0; i < item_OneSlots.Length; i++)
        {
            if (i == 0)
            {
                int gold_value = ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetGuardian_Lv_Data(m_Data.guardian_lv + 1).cost_gold;
                ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.gold -= gold_value;
            }
            else
            {
                string item_Index = "glv_improver_" + i;
                int need_Count = ElneRo.Utility.GetValue<int>(ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetGuardian_Lv_Data(m_Data.guardian_lv + 1), "material_" + i);
                ElneRo.MonoBehaviourSingleton<DataManager>.Instance.DeductPlayerItem(item_Index, need_Count);
            }
        }
    }

    /// <summary>
    /// Hides name and skeleton again and clears the name text before loading. ShowSpine runs as the
    /// callback once the skeleton has loaded.
    /// </summary>
    private void SetSpine()
	{
		name_Text.color = new Color(1,1,1,0);
		name_RawImage.color = new Color(1,1,1,0);
		guardian_Skeleton.color = new Color(0,0,0,0);
		name_Text.text = string.Empty;
		ElneRo.MonoBehaviourSingleton<ElneRo.AssetBundleManager>.Instance.LoadGuardianName(m_ID , name_RawImage , null);
		ElneRo.MonoBehaviourSingleton<ElneRo.AssetBundleManager>.Instance.LoadGuardianSpine(m_ID , guardian_Skeleton , ShowSpine);
	}

	private void ShowSpine()
	{
		// The starting animation is set before Initialize(true). Track 0 then loops idle and track
		// 2 loops fx_A.
		guardian_Skeleton.startingAnimation = "fx_A";
		guardian_Skeleton.Initialize(true);
		guardian_Skeleton.AnimationState.SetAnimation(0 , "idle" , true);
		guardian_Skeleton.AnimationState.SetAnimation(2 , "fx_A" , true);

		// Tweens alpha from 0 to 1 over 0.25 seconds, applying it each update to the name image
		// and skeleton; name_Text is not faded here.
		float alpha = 0f;
		Sequence sequence = DOTween.Sequence();
		sequence.Append(DOTween.To(() => alpha , x => alpha = x , 1 , 0.25f).OnUpdate( () => {
					name_RawImage.color = new Color(1,1,1, alpha);
					guardian_Skeleton.color = new Color(1,1,1, alpha);
				}));
	}

	/// <summary>
	/// Plays "eye" once on track 1 after a random 2 to 5 second wait, then schedules itself again.
	/// Killing the previous sequence keeps a single chain running.
	/// </summary>
	private void SpineAnimation()
	{
		if(m_Sequence != null) m_Sequence.Kill();
		m_Sequence = DOTween.Sequence();
		float nextTime = Random.Range(2f , 5f);
		m_Sequence.AppendInterval(nextTime).AppendCallback(() => {
			guardian_Skeleton.AnimationState.SetAnimation(1 , "eye" , false);
			SpineAnimation();
		});
	}

	 /// <summary>
	 /// A failed request changes nothing. On success the order matters: power is preset before
	 /// ShouldRecheckCharacterPower is set, costs are deducted before the level rises, and stats
	 /// are recomputed before the redraw.
	 /// </summary>
	 private void OnPlayer_Guardian_Lv_Up ( bool isSuccess, int errorCode, object userData )
    {
        if ( isSuccess )
        {
			// Reads ShouldRecheckCharacterPower before the next line sets it, so the first
			// level-up in a chain takes its before-power from the party total.
			PresetPowerUpShowPower();
			ElneRo.MonoBehaviourSingleton<DataManager>.Instance.ShouldRecheckCharacterPower = true;
			DeductMaterial();
			m_Data.guardian_lv++;
			ElneRo.MonoBehaviourSingleton<DataManager>.Instance.SetGuardianStat();
			// The main guardian panel is refreshed too, so its stats and slots match the new
			// level.
			ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Guardian_Main>(ENUM.GamePanelType.Guardian , ENUM.PanelType.Main).RefreshStat();
			ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Guardian_Main>(ENUM.GamePanelType.Guardian , ENUM.PanelType.Main).RefreshOneSlot();
			UpdateInfo();

			mParticle.Play();

			showPower_Obj.GetComponent<PowerUpShow>().ShowPower(true, null);
        }
    }

    private void OnClick(GameObject obj)
    {
        // The close button plays the close sound and the other buttons play the common one.
        string SE = obj == close_Obj ? CONST.SE_Close : CONST.SE_Common;
        ElneRo.MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(SE);
        if (obj == levelUp_Obj)
        {
			// The next level is taken from GameAPI's guardian data, not from m_Data.
			int nextLv = ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Guardian().guardian_data[m_ID].guardian_lv + 1;
			if(nextLv > m_GameSettingsTableData.guardian_level_max){
				ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(ElneRo.Localization.GetString("038000059"), 1.0f);
			}else{
				if (ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GuardianCanLevel(m_ID))
				{
					ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.Player_Guardian_Lv_Up(ElneRo.Utility.LoadInt(m_ID,0), OnPlayer_Guardian_Lv_Up );
				}
				else
				{
					ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage( ElneRo.Localization.GetString( "015000062" ) , 1.0f );
				}
			}
        }
        else if(obj == close_Obj)
        {
            ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.Guardian);
        }
        else if(obj == oneKeyLvUpBtnObj)
        {
            OneKeyLvUp();
        }
    }

    /// <summary>
    /// Simulates repeated level-ups against a copy of the owned gold and items without changing
    /// anything. For example, with 100 gold and enough items, where the next two levels cost 40 and
    /// 50 gold and the third costs 40, it advances two levels with 10 gold left and a total gold
    /// cost of 90. The target level and the totals go to the confirm popup.
    /// </summary>
    private void OneKeyLvUp() 
    {
        int currentGuardianLevel = ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Guardian().guardian_data[m_ID].guardian_lv;
		int maxGuardianLevel = m_GameSettingsTableData.guardian_level_max;
        int[] playerOwnMaterials = new int[MAX_COST_ITEM_COUNT]; // 0 = gold costs. 1~3 = item
        int[] totalCostMaterials = new int[MAX_COST_ITEM_COUNT];
        int[] singleLvCostMaterials = new int[MAX_COST_ITEM_COUNT];
        bool leftMaterialsEnough = true;
        if (currentGuardianLevel >= maxGuardianLevel)
        {
            //等級已達最大值
            ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(ElneRo.Localization.GetString("038000059"), 1.0f);
            return;
        }
        //獲取現有材料
        playerOwnMaterials[0] = ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.gold;
        for (int i = 1; i < MAX_COST_ITEM_COUNT; ++i)
        {
            playerOwnMaterials[i] = ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem("glv_improver_" + i);
        }
        //循環進階，計算最深可以進階幾次直到達到材料不足為止。
        while ((currentGuardianLevel < maxGuardianLevel) && leftMaterialsEnough)
        {
            // Keyed by the level number as a string; a level missing from the table throws.
            MasterClass.Guardian_Lv_Data nextLvGuardianData = m_GuardianLVData[(currentGuardianLevel+1).ToString()];
            singleLvCostMaterials[0] = nextLvGuardianData.cost_gold;
            for (int i = 1; i < MAX_COST_ITEM_COUNT; ++i)
            {
                singleLvCostMaterials[i] = ElneRo.Utility.GetValue<int>(nextLvGuardianData, "material_" + i);
            }

            // Reset each pass. The loop stops at the max level or at the first level whose cost
            // any one material cannot cover.
            leftMaterialsEnough = true;
            for (int i = 0; i < MAX_COST_ITEM_COUNT; ++i)
            {
                if(playerOwnMaterials[i] < singleLvCostMaterials[i])
                {
                    leftMaterialsEnough = false;
                    break;
                }
            }
            if(leftMaterialsEnough)
            {
                for (int i = 0; i < MAX_COST_ITEM_COUNT; ++i)
                {
                    playerOwnMaterials[i] -= singleLvCostMaterials[i];
                    totalCostMaterials[i] += singleLvCostMaterials[i];
                }
                currentGuardianLevel += 1;
            }
        }
        
        // True only if at least one level was affordable; otherwise a toast reports that materials
        // are lacking.
        if (currentGuardianLevel > ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Guardian().guardian_data[m_ID].guardian_lv)
        {
            // This popup is closed before the confirm popup gets its data and opens.
            ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.Guardian);
            ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.GuardianOneKeyLvUpConfirm, m_ID, currentGuardianLevel, totalCostMaterials);
            ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.GuardianOneKeyLvUpConfirm);
                
        }
        else
        {
            ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(ElneRo.Localization.GetString("015000062"), 1.0f);
        }
    }

	/// <summary>
	/// Feeds the power-up display. The before value is the previously stored TmpPowerBeforeLvUp
	/// when a recheck is pending, otherwise the current party power. The response's power_after is
	/// then stored as both temporary values, so a following level-up starts from it.
	/// </summary>
	private void PresetPowerUpShowPower()
	{
			int beforeLvUpPower = ElneRo.MonoBehaviourSingleton<DataManager>.Instance.ShouldRecheckCharacterPower 
											? ElneRo.MonoBehaviourSingleton<DataManager>.Instance.TmpPowerBeforeLvUp
											: ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetTotalPowerOfUsingParty();
			
			//守護者寫死1個,此時用guardian_lv_up的回傳資料，隨便一隻的回傳power_after都是整隊的總數了。
			ElneRo.MonoBehaviourSingleton<DataManager>.Instance.TmpPowerBeforeLvUp = ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Guardian_Lv_Up().power_after;
			ElneRo.MonoBehaviourSingleton<DataManager>.Instance.TmpPowerAfterLvUp = ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Guardian_Lv_Up().power_after;
			int afterLvUpPower = ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Guardian_Lv_Up().power_after;
			showPower_Obj.GetComponent<PowerUpShow>().PresetPower(beforeLvUpPower, afterLvUpPower);
	}
}
