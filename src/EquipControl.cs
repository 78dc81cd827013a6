/*
 * Shows one equipment item as a UI cell: SetEquip fills the frame, icon, quality tag, level,
 * stars, lock state and highlight from an EquipInfo. The frame sprite, tag text and tag colours
 * all come from the quality_disp_data master row whose key is the item's quality level as a
 * string. The icon loads asynchronously and becomes visible only in the load callback, while Reset
 * hides it so a reused cell shows nothing stale.
 */
using cObject = UnityEngine.Object;
using ElneRo;
using CLASS;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;

public class EquipControl : MonoBehaviour, IReset
{
	public Image Bg_Image; // 背景
	public RawImage EquipIcon_RawImage; // 道具圖案
	public Text Plus_Text; // 品質的+標籤
	public Text Level_Text; // 等級
	public GameObject Light_obj; // 選中時的亮光
	public GameObject Lock_obj; // 鎖
	public StarControl Star_Control; // 星星
	public EquipInfo mEquipInfo; // info
    public void Reset()
    {
        Bg_Image.sprite = null;
        // Alpha 0 keeps the icon invisible until SetEquip's load callback sets it back to 1.
        ElneRo.Utility.SetAlpha(EquipIcon_RawImage.transform, 0.0f);
        EquipIcon_RawImage.texture = null;
    }
	public void SetEquip(EquipInfo mEquip)
	{
		mEquipInfo = mEquip;

		// If the row for key "3" has equip_frame 2, the sprite name is
		// EQUIP_FRAME_BASE_SPRITE_NAME followed by 2; a missing key throws from the dictionary.
		Bg_Image.sprite = SpriteManager.Instance.LoadSprite(CONST.EQUIP_FRAME_BASE_SPRITE_NAME + GetQualityFrameSpriteIndex(mEquip.quality_level));
        AssetBundleManager.Instance.LoadUI(mEquip.pic_name, EquipIcon_RawImage, () => { Utility.SetAlpha(EquipIcon_RawImage.transform, 1.0f); });


		Plus_Text.text = GetQualityTag(mEquip.quality_level);
		Plus_Text.gameObject.SetActive(false);
		// equip_frame, cast to CharacterQuality, picks a colour pair: element 0 is the gradient
		// top, element 1 the bottom.
		Plus_Text.gameObject.GetComponent<TextGradient>().topColor = CONST.equipQualityColor[(ENUM.CharacterQuality)MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Quality_Disp_Data>>(ENUM.MasterData.quality_disp_data)[mEquip.quality_level.ToString()].equip_frame][0];
		Plus_Text.gameObject.GetComponent<TextGradient>().bottomColor = CONST.equipQualityColor[(ENUM.CharacterQuality)MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Quality_Disp_Data>>(ENUM.MasterData.quality_disp_data)[mEquip.quality_level.ToString()].equip_frame][1];
		Plus_Text.gameObject.SetActive(true);

		Level_Text.text = "LV." + mEquip.level;

		Star_Control.SetAmount(mEquip.star_level);

		SetLock(mEquip.isLock);

		// Clears any highlight left from an item this cell showed before.
		SetSelect(false);
	}

	/// <summary>
	/// 設置鎖
	/// </summary>
	public void SetLock(bool isLock)
	{
		if (Lock_obj != null)
		{
			Lock_obj.SetActive(isLock);
		}


		if (isLock)
		{
			// Locked items are greyed on both frame and icon; setting null restores the default
			// material.
			this.Bg_Image.material = Resources.Load("Materials/Gray") as Material;
			this.EquipIcon_RawImage.material = Resources.Load("Materials/Gray") as Material;
		}
		else
		{
			this.Bg_Image.material = null;
			this.EquipIcon_RawImage.material = null;
		}
	}

	public void SetSelect(bool isSelect)
	{
		if (Light_obj != null)
		{
			Light_obj.SetActive(isSelect);
		}
	}

	private int GetQualityFrameSpriteIndex(int qualityLevel)
	{
		return MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Quality_Disp_Data>>(ENUM.MasterData.quality_disp_data)[qualityLevel.ToString()].equip_frame;
	}
	private string GetQualityTag(int qualityLevel)
	{
		// Falls back to an empty tag when StringCheck rejects the row's quality_tag.
		return MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Quality_Disp_Data>>(ENUM.MasterData.quality_disp_data)[qualityLevel.ToString()].quality_tag.StringCheck() ?MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Quality_Disp_Data>>(ENUM.MasterData.quality_disp_data)[qualityLevel.ToString()].quality_tag : string.Empty;
	}
}
