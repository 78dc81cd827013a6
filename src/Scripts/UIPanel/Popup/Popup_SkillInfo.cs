/*
 * Fills a popup with one skill's details and closes it from its close button. In() loads the
 * effect master data, passing resetList, and Out() hands that same list to ResetMasterData before
 * the base close runs. SetInfo takes a level, a Skill_Data and an optional id, then writes the
 * icon, name, level, cost, type, target, range and description texts. Start wires the close
 * button, which plays a sound and asks the panel manager to close this popup.
 */
using System.Collections.Generic;
using MasterClass;
using UnityEngine.UI;
using UnityEngine;
using DG.Tweening;
using ElneRo;



#region 技能情報
/// <summary>
/// スキル一覧情報ポップアップ
/// </summary>
public class Popup_SkillInfo : GamePanel
{
	public Text  		name_text;
	public GameObject 	type_obj;
	public GameObject 	target_obj;
	public GameObject 	range_obj;
	public GameObject 	lv_obj;
	public GameObject 	useCost_obj;
	public Text  		description_text;
	public Image		icon_image;
	public GameObject 	close_btn;

	/// <summary>エフェクトデータ</summary>
	Dictionary<string, Effect_Data> effect_data;
	/// <summary>
	/// The same list goes to GetMaster_Data in In and to ResetMasterData in Out, pairing the load
	/// with its release.
	/// </summary>
	private List<ENUM.MasterData> resetList = new List<ENUM.MasterData>();
	/// <summary>スキルレベル</summary>
	string lv;

	/// <summary>ID</summary>
	string id;
	
	void Start()
	{
		// Start runs once per component, so the click handler is registered only once.
		EventListener.Get(close_btn).onClick += OnClickFunction;
	}
	
	/// <summary>
	/// パネル開いているとき
	/// </summary>
	public override void In()
	{
		effect_data = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Effect_Data>> (ENUM.MasterData.effect_data, resetList); 		
		base.In();
	}
	
	/// <summary>
	/// パネル閉じている時
	/// </summary>
	public override void Out(UnityEngine.Events.UnityAction action)
	{	
		MonoBehaviourSingleton<MasterDataManager>.Instance.ResetMasterData(resetList);
		base.Out(action);
	}
	
	/// <summary>
	/// データ設定
	/// </summary>
	public override void SetInfo(params object[] _data)
	{
		// A level of "0" is shown and used as "1", so an input of 0 displays level 1. _data needs
		// at least two entries: the level and the Skill_Data.
		lv = Utility.LoadString (_data [0], string.Empty) == "0" ? "1" : Utility.LoadString (_data [0], string.Empty);
		Skill_Data skill_data = (Skill_Data)_data [1];

		if (_data.Length > 2)
		{
			// With only two arguments, id is not touched and keeps its value from an earlier call.
			id = Utility.LoadString(_data[2], string.Empty);
		}
		//name
        icon_image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(skill_data.skill_icon);
		name_text.text = GetInfoString (skill_data.name.ToString());
		//レベル
		Utility.GetComponent<Text> (lv_obj, "SkillLevelTitle_Text").text = Localization.GetString ("033000004");
		Utility.GetComponent<Text> (lv_obj, "SkillLevel_Text").text = lv.ToString();
		
		//使用対価
		Utility.GetComponent<Text> (useCost_obj, "SkillUseCostTitle_Text").text = Localization.GetString ("036000066");
		var type = string.Empty;
		var cost_type = 0;
		// Only the first effect id decides the cost. With no effect ids, cost_type stays 0 and the
		// cost row is hidden. A first id that is missing from the effect data makes the dictionary
		// indexer throw.
		if (skill_data.skill_effect_id != null && skill_data.skill_effect_id.Length > 0) {
			type = skill_data.skill_effect_id [0];
			cost_type = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string,Effect_Data>>(ENUM.MasterData.effect_data, null)[type].cost_type;
		}
		useCost_obj.SetActive(cost_type != 0);
		// Types 1 and 2 format skill_cost with different localized strings. Any other nonzero type
		// leaves the row visible with its earlier text.
		switch (cost_type) {
		case 0:
			useCost_obj.SetActive(false);
			break;
		case 1:
		//テキスト部分
			Utility.GetComponent<Text> (useCost_obj, "SkillUseCost_Text").text = Localization.GetString ("036000068",
				MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string,Effect_Data>>(ENUM.MasterData.effect_data, null)[type].skill_cost);
			break;
		case 2:
			Utility.GetComponent<Text> (useCost_obj, "SkillUseCost_Text").text = Localization.GetString ("036000067",
				MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string,Effect_Data>>(ENUM.MasterData.effect_data, null)[type].skill_cost);
			break;
		}
		//スキルのタイプ表示
		Utility.GetComponent<Text> (type_obj, "Title_Text").text = Localization.GetString ("036000060");
		// Skill types 0 to 3 each map to one localized label. Other values leave Value_Text as it
		// was.
		switch (skill_data.skill_type) {
		case 0:
			Utility.GetComponent<Text> (type_obj, "Value_Text").text=Localization.GetString("036000065");
			break;
		case 1 :
			Utility.GetComponent<Text> (type_obj, "Value_Text").text=Localization.GetString("036000145");
			break;
		case 2 :
			Utility.GetComponent<Text> (type_obj, "Value_Text").text=Localization.GetString("036000064");
			break;
		case 3 :
			Utility.GetComponent<Text> (type_obj, "Value_Text").text=Localization.GetString("036000063");
			break;
		}
		//対象
		Utility.GetComponent<Text> (target_obj, "Title_Text").text = Localization.GetString ("036000061");
		Utility.GetComponent<Text> (target_obj, "Value_Text").text = Localization.GetString(skill_data.target_type_text);
		//範囲
		Utility.GetComponent<Text> (range_obj, "Title_Text").text = Localization.GetString ("036000062");
		Utility.GetComponent<Text> (range_obj, "Value_Text").text = Localization.GetString(skill_data.target_count_text);

		// The array is sized by the type list, but the loop runs over the effect-id list, so both
		// lists must have the same length. Each value is computed from the type, the effect id,
		// the level as an int (0 if it does not parse) and id.
		string[] desc_param = new string[skill_data.skill_desc_type_1.Length];
		for(int i = 0; i < skill_data.skill_desc_effectid_1.Length; i++)
		{
			desc_param[i] = MonoBehaviourSingleton<GameManager>.Instance.SwitchSkillContentValue(skill_data.skill_desc_type_1[i], skill_data.skill_desc_effectid_1[i], Utility.LoadInt(lv, 0), id);
		}
		
		//説明文
		string desc = Localization.GetString(skill_data.description_1.ToString(), desc_param) + "\n";
		
		// The second paragraph is added only when its type list exists. The first part always ends
		// with a newline.
		if(skill_data.skill_desc_type_2 != null)
		{
			string[] desc_param2 = new string[skill_data.skill_desc_type_2.Length];
			for(int i = 0; i < skill_data.skill_desc_effectid_2.Length; i++)
			{
				desc_param2[i] = MonoBehaviourSingleton<GameManager>.Instance.SwitchSkillContentValue(skill_data.skill_desc_type_2[i], skill_data.skill_desc_effectid_2[i], Utility.LoadInt(lv, 0), id);
			}	
			desc += Localization.GetString(skill_data.description_2.ToString(), desc_param2);	
		}
		description_text.text = desc;
	}
	
	/// <summary>
	/// 言語取得
	/// </summary>
	string GetInfoString(string key)
	{
		return Localization.GetString(key);
	}
	
	/// <summary>
	/// 閉じるボタンでスキル情報の閉じる処理
	/// </summary>
	void OnClickFunction (GameObject btn)
	{
		// Plays the close sound, then asks the manager to close the SkillInfo popup, which leads
		// to Out.
		MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect (CONST.SE_Close);
		MonoBehaviourSingleton<GamePanelManager>.Instance.ClosePopup (ENUM.PopPanelType.SkillInfo);
	}
}
#endregion
