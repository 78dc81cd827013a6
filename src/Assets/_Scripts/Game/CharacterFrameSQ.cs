/*
 * Shows the star count and a quality tag, using the unit's own data or explicitly passed levels.
 * When the tag fails StringCheck, the text is cleared and the gradient is left as it was.
 */
using ElneRo;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class CharacterFrameSQ : CharacterFrame, IStarQuality
{
	public StarControl star_Control;

	public Text quality_Text;

	public void SetAdditionalInfo()
	{
		star_Control.SetAmount(base.UnitData.star_lv);
		string quality_tag = MonoBehaviourSingleton<DataManager>.Instance.GetQualityDispData(base.UnitData.quality_lv).quality_tag;
		star_Control.SetAmount(base.UnitData.star_lv);
		if (Utility.StringCheck(quality_tag))
		{
			Gradient component = quality_Text.GetComponent<Gradient>();
			int equip_frame = MonoBehaviourSingleton<DataManager>.Instance.GetQualityDispData(base.UnitData.quality_lv).equip_frame;
			// equip_frame, cast to CharacterQuality, selects a color pair; the first color goes to
			// vertex2 and the second to vertex1.
			component.vertex2 = CONST.equipQualityColor[(ENUM.CharacterQuality)equip_frame][0];
			component.vertex1 = CONST.equipQualityColor[(ENUM.CharacterQuality)equip_frame][1];
		}
		quality_Text.text = (Utility.StringCheck(quality_tag) ? quality_tag : string.Empty);
	}

	public void SetAdditionalInfo(int star_lv, int quality_lv)
	{
		star_Control.SetAmount(star_lv);
		string quality_tag = MonoBehaviourSingleton<DataManager>.Instance.GetQualityDispData(quality_lv).quality_tag;
		star_Control.SetAmount(star_lv);
		if (Utility.StringCheck(quality_tag))
		{
			Gradient component = quality_Text.GetComponent<Gradient>();
			int equip_frame = MonoBehaviourSingleton<DataManager>.Instance.GetQualityDispData(quality_lv).equip_frame;
			component.vertex2 = CONST.equipQualityColor[(ENUM.CharacterQuality)equip_frame][0];
			component.vertex1 = CONST.equipQualityColor[(ENUM.CharacterQuality)equip_frame][1];
		}
		quality_Text.text = (Utility.StringCheck(quality_tag) ? quality_tag : string.Empty);
	}
}
