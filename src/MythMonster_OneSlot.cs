/*
 * Shows one creature slot. SetInfo stores a key and calls RefreshUI, which uses the creature
 * master entry, the player's beast entry and the quality display entry for that key to fill the
 * frame, head texture, rarity icon, lock state, quality tag and level. Update then re-reads the
 * same beast entry every frame to toggle meatObj. Each getter repeats its lookup on every access,
 * so monsterKey must be set before RefreshUI or Update read them.
 */
using System.Collections.Generic;

using MasterClass;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

public class MythMonster_OneSlot : MonoBehaviour, IReset
{
	#region Public Variables

	public Image frameImage;
    public RawImage monsterRawImage;
    public Image rarityImage;
    public GameObject noHaveObj;
    public GameObject ropeObj;
    public Image characterImage;
    public GameObject haveObj;
    public Text qualityText;
    public GameObject meatObj;
    public Text lvText;
    public GameObject redPointObj;

    #endregion

    #region Private Variables

    private string                      monsterKey;

    /// <summary>
    /// Compared with the beast's quality_lv, not its lv: quality 11 loads the child head, and
    /// quality 12 or above loads the adult head.
    /// </summary>
    private const int ADULT_LV = 12;

    #endregion

    #region Getters

    /// <summary>
    /// Uses the Dictionary indexer, so a key missing from the master data throws instead of
    /// returning null.
    /// </summary>
    private M_Creature_Data creatureData {
		get {
			return MasterDataManager.Instance.GetMaster_Data<Dictionary<string, M_Creature_Data>>(ENUM.MasterData.m_creature_data)[monsterKey];
		}
	}

	private Quality_Disp_Data quality_disp_data {
		get {
	        // Keyed by the quality level as text; for example, quality_lv 3 looks up "3".
	        return MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Quality_Disp_Data>>(ENUM.MasterData.quality_disp_data)[beastData.quality_lv.ToString()];
		}
	}

	private APIClass.Player_Beast_List.Beast_Data beastData {
		get {
			return GameAPI.Instance.GetPlayer_Beast_List().beast_data[monsterKey];
		}
	}

	#endregion

	#region Public Functions

	public void SetInfo(string _monsterKey)
	{
        this.monsterKey = _monsterKey;
        RefreshUI();
    }

	#endregion

	#region Private Functions

	/// <summary>
	/// Clears only sprites and the texture. Texts and toggled objects keep their last state until
	/// the next RefreshUI.
	/// </summary>
	public void Reset()
	{
		frameImage.sprite = null;
        monsterRawImage.texture = null;
        rarityImage.sprite = null;
        characterImage.sprite = null;
    }

    public void RefreshUI()
    {
        frameImage.sprite = SpriteManager.Instance.LoadSprite(CONST.CHARACTER_FRAME_BASE_SPRITE_NAME + this.quality_disp_data.equip_frame);

        bool isChild = beastData.quality_lv < ADULT_LV;
        AssetBundleManager.Instance.LoadMythMonsterHead(monsterKey, isChild, monsterRawImage);
        rarityImage.sprite = SpriteManager.Instance.GetRarityImage(creatureData.rarity);

        noHaveObj.SetActive(!beastData.is_unlock);
        string characterSpriteName = (beastData.can_unlock) ? "member_chr_unlock" : "equipment_icon_lock";
        characterImage.sprite = SpriteManager.Instance.LoadSprite(characterSpriteName);

        haveObj.SetActive(beastData.is_unlock);
        string qualityTxt = this.quality_disp_data.quality_tag;
        qualityTxt = Utility.StringCheck(qualityTxt) ? qualityTxt : string.Empty;
        
        qualityText.text = qualityTxt;
        qualityText.gameObject.SetActive(false);
        lvText.text = "Lv." + beastData.lv;
        redPointObj.SetActive(false);
    }

    void Update()
    {
        // For locked beasts the check is skipped, so meatObj keeps whatever state it already had.
        if (beastData.is_unlock)
        {
            // meatObj is shown once the remaining difference is 43200 (12 * 3600) or less, which
            // includes an end time already passed. The activeSelf checks keep SetActive from being
            // called every frame.
            if (beastData.saturation_end_timestamp - Utility.GetUtcTimestamp() <= 12 * 3600)
            {
                if (!meatObj.activeSelf)
                {
                    meatObj.SetActive(true);
                }
            }
            else
            {
                if (meatObj.activeSelf)
                {
                    meatObj.SetActive(false);
                }
            }
        }
    }
    #endregion
}
