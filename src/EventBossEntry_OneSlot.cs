/*
 * Fills one side of the boss-entry matchup card. Text fields and the class icon are set
 * immediately, while the character portrait loads asynchronously into the RawImage.
 */
using UnityEngine;
using UnityEngine.UI;
using ElneRo;
using MasterClass;
using APIClass;
using ENUM;

public class EventBossEntry_OneSlot : MonoBehaviour 
{    
    public Transform infoTransform;
    public RawImage charRawImage;
    public Transform charTransform;
    public Transform backgrounTransform;
    public Image seasonRankImage;
    public Image backgroundImage;
    public Text seasonRankText;
    public Text nameText;
    public Text scoreTitleText;
    public Text scoreText;

    public void SetInfo(string name, string rank, string rankClass, string score, string unitID)
    {
        // The portrait starts fully transparent, so nothing shows while the character is still
        // loading.
        charRawImage.color = new Color(1, 1, 1, 0);

        nameText.text = name;
        seasonRankText.text = rankClass;
        scoreTitleText.text = string.Empty;
        scoreText.text = score;
        // The icon sprite name is built from the rank string; for example, rank "3" loads
        // "event_boss_class_icon_3".
        seasonRankImage.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("event_boss_class_icon_" + rank);

        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacter(unitID, charRawImage, () =>
        {
            charRawImage.SetNativeSize();
        });
    }
}
