/*
 * Shows one support player in a friend selection list and starts a stage with that player. SetInfo
 * stores the friend key and stage id, then RefreshUI fills the labels, images and quality-based
 * colours from the cached support data for that key. Tapping an entry not used today enters the
 * stage with the current party and this friend, and success moves on to battle. Reset clears
 * textures and sprites so a reused slot does not show the previous friend.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MasterClass;
using ElneRo;
using ENUM;
using APIClass;
using CLASS;

public class SelectedFriend_OneSlot : MonoBehaviour, IReset {
	public Text nameText;

	public Image friendStatusImage;

	public Text lvText;

	public Image rarityImage;

	public GameObject charBgImageObj;

	public RawImage charRawImage;

	public RawImage charNameRawImage;

	public Text charNameText;

	public Text powerText;

	public GameObject outOfTimesObj;


	private string friendKey;
	private string stageId;

	public StarControl mStarControl;
	private Vector2 defaultPosi = new Vector2(-60f,-105f);

	/// <summary>
	/// Read fresh from GameAPI on each access, so friendKey must be set and present in support_data
	/// before RefreshUI runs.
	/// </summary>
	private Player_Stage_Support.Support_Data supportData
	{
		get { return GameAPI.Instance.GetPlayer_Stage_Support().support_data[friendKey]; }
	}

	#region Button Event
	public void OnClickFunction(GameObject obj)
	{
		if(obj == gameObject)
		{
			AudioManager.Instance.PlayEffect(CONST.SE_Common);

			// The player's current use_party is sent as the party, together with this slot's
			// friend key.
			GameAPI.Instance.Player_Enter_Stage(stageId, GameAPI.Instance.GetPlayer_Party().use_party, friendKey, OnPlayer_Enter_Stage, true);

		}
	}
	#endregion

	#region Data
	public void SetInfo(string _friendKey, string _stageId)
	{
		friendKey = _friendKey;
		stageId = _stageId;

		RefreshUI();

	}

	public void Reset()
	{
		charRawImage.texture = null;
		charNameRawImage.texture = null;
		friendStatusImage.sprite = null;
		rarityImage.sprite = null;
	}
		
	private void RefreshUI()
	{
		nameText.text = DataManager.Instance.GetNickName(supportData.nickname);
		friendStatusImage.sprite = supportData.is_friend ? SpriteManager.Instance.LoadSprite("story_icon_friends") : SpriteManager.Instance.LoadSprite("story_icon_notfriends");
		friendStatusImage.SetNativeSize ();
		lvText.text = "Lv." + supportData.lv;
		rarityImage.sprite = SpriteManager.Instance.GetTalentImage(supportData.leader_unit);

		mStarControl.SetAmount (supportData.unit_star_lv);

		Dictionary<string, Quality_Disp_Data>  qualityDispDataDic = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Quality_Disp_Data>>(MasterData.quality_disp_data);

		// unit_quality_lv, as a string key, selects a quality display row. Its equip_frame, cast
		// to CharacterQuality, picks a colour pair: index 0 for top, 1 for bottom. The same lookup
		// sets the name colour further down.
		charBgImageObj.GetComponent<TextGradient>().topColor = (Color32)CONST.characterQualityGradientDic[(CharacterQuality)qualityDispDataDic[supportData.unit_quality_lv.ToString()].equip_frame][0];
		charBgImageObj.GetComponent<TextGradient>().bottomColor = (Color32)CONST.characterQualityGradientDic[(CharacterQuality)qualityDispDataDic[supportData.unit_quality_lv.ToString()].equip_frame][1];

		AssetBundleManager.Instance.LoadCharacter(supportData.leader_unit, charRawImage, null);

		#region Fix Scroll Layout
		// Resets the position before SetCharTexture, so repeated refreshes always start from the
		// same offset.
		charRawImage.GetComponent<RectTransform>().anchoredPosition = defaultPosi;
		GameManager.Instance.SetCharTexture(CharDisplayType.narrow, supportData.leader_unit, charRawImage);
		#endregion

		AssetBundleManager.Instance.LoadCharacterName(supportData.leader_unit, charNameRawImage, ()=>{
			// Native size is applied inside the load callback, after the name texture is
			// available.
			charNameRawImage.SetNativeSize();
		});

		Dictionary<string, Character_Data> charDataDic = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Character_Data>>(MasterData.character_data);

		charNameText.text = ElneRo.Localization.GetString(charDataDic[supportData.leader_unit].name.ToString());
		charNameText.color = CONST.characterQualityDic[(CharacterQuality)qualityDispDataDic[supportData.unit_quality_lv.ToString()].equip_frame];

		powerText.text = ElneRo.Localization.GetString("010000062") + supportData.unit_power.ToString();

		outOfTimesObj.SetActive(supportData.is_today_used);

		// A friend already used today gets no click handler; otherwise the handler is reattached,
		// so a refilled slot matches its current state.
		if(supportData.is_today_used)
			EventListenerScroll.Get(gameObject).onClick = null;
		else
			EventListenerScroll.Get(gameObject).onClick = OnClickFunction;

	}
	#endregion

	private void OnPlayer_Enter_Stage(bool isSuccess, int errorCode, object userData)
	{
		// A failed enter call does nothing here.
		if (isSuccess)
		{
			GameManager.Instance.SetLastEnterStageInfoAndGotoBattle(stageId);
		}
	}

}
