/*
 * Character frame that adds a "LV." label and a rarity icon to the star and quality display,
 * either from the unit's own data or from explicitly passed level, star and quality values.
 */
using ElneRo;
using UnityEngine.UI;

public class CharacterFrameLR : CharacterFrameSQ, ILevelRarity
{
	public Image rarity_Image;

	public Text level_Text;

	public void SetAdditionalInfo()
	{
		level_Text.text = "LV." + UnitData.lv;
		rarity_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.GetRarityImage(ID);
		base.SetAdditionalInfo();
	}

	public void SetAdditionalInfo(int level, int star_lv, int quality_lv)
	{
		level_Text.text = "LV." + level;
		rarity_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.GetRarityImage(ID);
		SetAdditionalInfo(star_lv, quality_lv);
	}
}
