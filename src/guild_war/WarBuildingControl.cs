/*
 * Shows one guild war building's name, HP bar, HP percentage and a looping Spine damage animation
 * chosen by remaining HP. SetBuildingInfo reads the building from the defence city info when camp
 * is 0, and from the attack city info otherwise. In the attack case, a building missing from that
 * info is shown at full HP.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using ElneRo;
using DG.Tweening;

public class WarBuildingControl : MonoBehaviour {
	public SkeletonGraphic[] building_Spine;
	public BuildingStatus mBuildStatus;
	public GameObject name_Obj;
	public Text name_Text;
	public GameObject broken_Obj;
	public Text broken_Text;
	public GameObject hp_Obj;
	public Image hpBar_Image;
	public GameObject hpPoint_Obj;
	public Text hp_Text;
	bool isDone=false;
	string  animationBase = "Damage_";

	void Start () {
	}
	void Update () {
	}

	public void SetBuildingInfo(string buildingKey, string buildingNameKey, int camp) {
		name_Text.text = Localization.GetString(buildingNameKey);
		if (camp == 0) {
			// fillAmount is hp over maxhp. For example, 350 of 500 gives 0.7 and the text "70%";
			// the percentage is not rounded, so other fractions show decimals. The marker then
			// sits at x = -150 + 295 × 0.7 = 56.5, on a range from -150 when empty to 145 when
			// full.
			hpBar_Image.fillAmount = (float)GameAPI.Instance.GetSystem_Corps_War_Def_City_Info ().city_info [buildingKey].hp / (float)GameAPI.Instance.GetSystem_Corps_War_Def_City_Info ().city_info [buildingKey].maxhp;
		
			hp_Text.text = (hpBar_Image.fillAmount * 100) + "%";
			hpPoint_Obj.transform.localPosition = new Vector3 (-150 + 295 * hpBar_Image.fillAmount, 0, 0);
		} else {
			if (GameAPI.Instance.GetSystem_Corps_War_Atk_City_Info ().city_info.ContainsKey (buildingKey)) {
				hpBar_Image.fillAmount = (float)GameAPI.Instance.GetSystem_Corps_War_Atk_City_Info ().city_info [buildingKey].hp / (float)GameAPI.Instance.GetSystem_Corps_War_Atk_City_Info ().city_info [buildingKey].maxhp;
				hp_Text.text = (hpBar_Image.fillAmount * 100) + "%";
				hpPoint_Obj.transform.localPosition = new Vector3 (-150 + 295 * hpBar_Image.fillAmount, 0, 0);
			} else {
				hp_Text.text = "100%";
				hpBar_Image.fillAmount = 1f;
				hpPoint_Obj.transform.localPosition = new Vector3 (-150 + 295 * hpBar_Image.fillAmount, 0, 0);
			}
		}
		int animationModifier = 0;
		// The tiers are: 0.7 and up gives Damage_0, 0.4 to below 0.7 gives Damage_30, 0.1 to below
		// 0.4 gives Damage_60, above 0 to below 0.1 gives Damage_90, and exactly 0 gives
		// Damage_100. For example, 0.55 plays "Damage_30".
		if (hpBar_Image.fillAmount <=  1f && hpBar_Image.fillAmount >= 0.7f) {
			animationModifier = 0;
		} else if (hpBar_Image.fillAmount < 0.7f && hpBar_Image.fillAmount >= 0.4f) {
			animationModifier = 30;
		} else if (hpBar_Image.fillAmount < 0.4f && hpBar_Image.fillAmount >= 0.1f) {
			animationModifier = 60;
		} else if (hpBar_Image.fillAmount < 0.1f && hpBar_Image.fillAmount > 0f) {
			animationModifier = 90;
		} else if (hpBar_Image.fillAmount == 0f) {
			animationModifier = 100;
		}
		SetSpineAnimation (animationModifier);
	}
	/// <summary>
	/// Plays the animation named animationBase plus the status number, looping on track 0, on every
	/// skeleton in building_Spine.
	/// </summary>
	void SetSpineAnimation(int status){
		for(int i = 0; i < building_Spine.Length; ++i)
			building_Spine[i].AnimationState.SetAnimation(0, animationBase+status, true);
	}

}
