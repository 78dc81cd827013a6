/*
 * Sets up one character tile in the collection view. It places, scales and rotates a RawImage from
 * that character's master data, shows a mask when the character is not on, and keeps the tile
 * hidden until the asset bundle loader has filled the image.
 */
using DG.Tweening;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

public class CollectionCharControl : MonoBehaviour, IReset
{
    public RawImage character_RawImage;
    public Image mask_Image;

    // Start is called before the first frame update
    void Start()
    {

    }

    public void SetCharacter(int unit_id, bool isOn)
    {
        // The tile is hidden first so the old texture and transform aren't shown while the new
        // character loads; only the load callback below shows it again.
        gameObject.SetActive(false);
        MasterClass.Character_Data raw_Data = PanelManager.Instance.GetPanelScript<Collection_Main>(ENUM.GamePanelType.Collection, ENUM.PanelType.Main).master_Character[unit_id.ToString()];

        character_RawImage.gameObject.transform.localPosition = new Vector2(raw_Data.collect_x, raw_Data.collect_y);
        character_RawImage.gameObject.transform.localScale = new Vector2(raw_Data.collect_size_x, raw_Data.collect_size_y);
        character_RawImage.gameObject.transform.localRotation = Quaternion.Euler(0f, 0f, raw_Data.collect_rotaion);

        // The mask covers the character only when isOn is false.
        if (isOn)
        {
            mask_Image.gameObject.SetActive(false);
        }
        else
        {
            mask_Image.gameObject.SetActive(true);
        }

        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacter(unit_id.ToString(), character_RawImage, () => 
        {
            gameObject.SetActive(true);
        });
    }

    /// <summary>
    /// Hides the tile and clears its texture so it can be reused for another character.
    /// </summary>
    public void Reset()
    {
        gameObject.SetActive(false);
        character_RawImage.texture = null;

    }

}
