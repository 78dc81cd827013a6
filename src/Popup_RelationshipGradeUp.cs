/*
 * Shows a relationship grade-up for one character: the character image, one stat row per grade
 * from the passed bonus names and values, the grade name and icon, and a dialogue line with its
 * voice. SetInfo must run before In; it supplies unit id, favorite level, icon sprite name and two
 * parallel string arrays. In loads the intimacy master tables into resetList, and Out releases
 * them before closing. Tapping the mask closes this popup and asks Popup_Relationship to show its
 * power-up step.
 */
using ElneRo;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine;
using ENUM;
using MasterClass;

/// <summary>
/// 關係等級提升 (未達最高等級): 新的等級名稱, 各等級的能力加成, 角色的台詞; 點擊關閉
/// 與 Popup_RelationshipHigherGradeUp 相同的 SetInfo (Popup_Relationship.ShowGradeUp)
/// </summary>
public class Popup_RelationshipGradeUp : GamePanel {

	#region Inspector

	public GameObject relationIcon_obj;
	public GameObject add_state_obj;
	public GameObject mask_image;
	public GameObject talk_obj;

	public RawImage unit_rawImage;

	public Text title_text;
	public Text button_text;

	#endregion

	private string unit_id;
	private int favorite_lv;
	/// <summary>
	/// Replaced wholesale by SetInfo; both arrays need at least as many entries as the level's
	/// grade.
	/// </summary>
	private string[] add_type = new string[4];
	private string[] add_type_value = new string[4];
	private string relation_bg;

	/// <summary>
	/// Keyed by unit id; holds the per-grade dialogue and voice fields.
	/// </summary>
	private Dictionary<string, Char_Intimacy_Data> char_intimacy_data;
	/// <summary>
	/// Keyed by favorite level written as a string.
	/// </summary>
	private Dictionary<string, Intimacy_Lv_Data> intimacy_lv_data;

	private List<GameObject> m_Add_State_Obj = new List<GameObject>();
	private readonly string ADD_STATE_OBJ = "Stat_OneSlot";

	/// <summary>
	/// Collects the master tables loaded in In so Out can reset them.
	/// </summary>
	List<MasterData> resetList = new List<MasterData>();

	public override void SetInfo( params object[] _data )
	{
		unit_id = Utility.LoadString(_data[0], string.Empty);
		favorite_lv = Utility.LoadInt(_data[1], 0);
		relation_bg = Utility.LoadString(_data[2], string.Empty);
		// These casts throw if the elements are not string arrays.
		add_type = (string[])_data[3];
		add_type_value = (string[])_data[4];
	}

	public override void In()
	{
		char_intimacy_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Char_Intimacy_Data>>(MasterData.char_intimacy_data, resetList);
		intimacy_lv_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Intimacy_Lv_Data>>(MasterData.intimacy_lv_data, resetList);

		AssetBundleManager.Instance.LoadCharacter(unit_id, unit_rawImage, null);

		SetAddValue();
		// Assigning onClick replaces any earlier handler, so repeated In calls do not stack
		// listeners.
		EventListener.Get(mask_image).onClick = OnClickFunction;
		base.In();
	}

	protected override void OnOut()
	{
		// Clears the character texture and returns the stat rows to the pool each time the panel
		// leaves.
		unit_rawImage.texture = null;
		PoolManager.Instance.DespawnList(ADD_STATE_OBJ, m_Add_State_Obj);
	}

	public override void Out(UnityAction action)
	{
		MasterDataManager.Instance.ResetMasterData(resetList);
		base.Out( action );
	}

	private void OnClickFunction( GameObject obj )
	{
		if( obj == mask_image )
		{
			PanelManager.Instance.ClosePopPanel(PopPanelType.RelationshipGradeUp);
			// This popup closes before the Relationship popup is asked to continue.
			PanelManager.Instance.GetPopPanelScript<Popup_Relationship>(PopPanelType.Relationship).ShowPowerUp();
		}
	}

	private void SetAddValue()
	{
		// The grade sets both the row count and the dialogue field suffix; for grade 3, rows use
		// array indices 0 to 2 and the fields quality_3 and quality_voice_3 are read.
		int upgradeNum = intimacy_lv_data[favorite_lv.ToString()].grade;

		// The loop counts from 1 while the arrays start at 0, hence i - 1.
		for (int i = 1; i <= upgradeNum; i++)
		{
			GameObject obj = PoolManager.Instance.SpawnInList( ADD_STATE_OBJ, add_state_obj, m_Add_State_Obj );
			Utility.GetComponent<Text>( obj, "Name_Text").text = add_type[i - 1];
			Utility.GetComponent<Text>( obj, "Number_Text").text = "+" + add_type_value[i - 1];
			obj.SetActive(true);
		}

		Utility.GetComponent<Image>(relationIcon_obj, "Image").sprite = SpriteManager.Instance.LoadSprite(relation_bg);
		Utility.GetComponent<Text>(relationIcon_obj, "Text").text = Localization.GetString( intimacy_lv_data[favorite_lv.ToString()].grade_name );
		Utility.GetComponent<Text>(relationIcon_obj, "GradeUp_Prompt_Text").text = Localization.GetString( "016000071" );

		title_text.text = Localization.GetString("016000067");
		button_text.text = Localization.GetString("009000028");

		// Reads the grade-specific field by name; only the first text and first voice entry are
		// used.
		string[] word_data = Utility.GetValue< string[] >(char_intimacy_data[unit_id], "quality_" + upgradeNum);
		AudioManager.Instance.PlayVoice(Utility.GetValue< string[] >(char_intimacy_data[unit_id], "quality_voice_" + upgradeNum)[0]);
		Utility.GetComponent<Text>( talk_obj, "Talk_Text").text = Localization.GetString( word_data[0] );
	}
}
