/*
 * Shows the rarity icon and soul marker, then the base star and quality display.
 */
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

public class CharacterFrameSR : CharacterFrameSQ, ISoulRarity
{
	public Image rarity_Image;

	public GameObject soul_Obj;

	public void SetAdditionalInfo()
	{
		rarity_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.GetRarityImage(ID);
		soul_Obj.SetActive(true);
		base.SetAdditionalInfo();
	}
}
