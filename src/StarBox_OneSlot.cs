/*
 * Displays one star-cost treasure box. SetInfo stores the area, box key, sprite base name and an
 * optional event-stage slot, then RefreshStarBoxUI reads the box's open state from DataManager to
 * pick the sprite, red dot, cost label and waiting particle. A click opens the TreasureBoxConfirm
 * pop panel with this slot's data. CheckPlayAnimation plays a one-time star particle once a box
 * can be opened.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using ElneRo;

public class StarBox_OneSlot : MonoBehaviourExtend, IReset {

    public Image boxImage;
    public Image redPointImage;
    public Text conditionsStarText;
    /// <summary>
    /// Open state cached by the last SetStarBoxSprite, or by CheckPlayAnimation when asked to
    /// recheck.
    /// </summary>
    ENUM.BoxOpenType boxOpenType;
    ENUM.AreaType areaType;
    public ParticleSystem star_particle;
    public GameObject waitForReceiveParticleObj;
    string starBoxKey;
    string boxBaseSpriteName;
    /// <summary>
    /// Optional. When set, CanOpen gets its own "on" sprite, and the slot is told to check all its
    /// boxes after each refresh.
    /// </summary>
    ChoiceEventStage_OneSlot eventStageOneSlotScript;

    public void Reset() {
        eventStageOneSlotScript = null;
        boxImage.sprite = null;
        if (waitForReceiveParticleObj != null) {
            waitForReceiveParticleObj.SetActive(false);
        }
    }

    void Awake() {
        // The current sprite's name goes to the pop panel, so boxImage.sprite must be set by
        // SetInfo before any click; Reset makes it null.
        EventListener.Get(gameObject).onClick = delegate (GameObject go) {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Common);
            MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.TreasureBoxConfirm, starBoxKey, areaType, boxImage.sprite.name, null, gameObject.GetComponent<StarBox_OneSlot>());
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.TreasureBoxConfirm);
        };
    }

    public void SetInfo(ENUM.AreaType _areaType, string _starBoxKey, string _boxBaseSpriteName, ChoiceEventStage_OneSlot _eventStageOneSlotScript = null) {
        areaType = _areaType;
        starBoxKey = _starBoxKey;
        gameObject.name = _starBoxKey;
        boxBaseSpriteName = _boxBaseSpriteName;
        eventStageOneSlotScript = _eventStageOneSlotScript;
        RefreshStarBoxUI();
    }

    /// <summary>
    /// SetStarBoxSprite must run first because it refreshes boxOpenType, which the particle check
    /// reads. The waiting particle ends up shown when the box can be opened and hidden otherwise.
    /// </summary>
    public void RefreshStarBoxUI() {
        SetStarBoxSprite();
        SetConditionStarLabel();
        if (boxOpenType != ENUM.BoxOpenType.CanOpen && waitForReceiveParticleObj != null && waitForReceiveParticleObj.activeSelf) {
            waitForReceiveParticleObj.SetActive(false);
        } else if (waitForReceiveParticleObj != null && boxOpenType == ENUM.BoxOpenType.CanOpen) {
            waitForReceiveParticleObj.SetActive(true);
        }
        if (eventStageOneSlotScript != null) {
            eventStageOneSlotScript.CheckAllStarBoxReceived();
        }
    }

    void SetConditionStarLabel() {
        // Reads star_cost from the master entry. This is a Dictionary lookup, so an unknown key
        // throws KeyNotFoundException.
        int starCount = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Star_Box_Data>>(ENUM.MasterData.star_box_data)[starBoxKey].star_cost;
        conditionsStarText.text = starCount.ToString();
    }

    void SetStarBoxSprite() {
        boxOpenType = MonoBehaviourSingleton<DataManager>.Instance.GetBoxOpenType(starBoxKey); 
        if (redPointImage != null) {
            redPointImage.gameObject.SetActive(boxOpenType == ENUM.BoxOpenType.CanOpen);
        }
        // Without an event slot there are only two looks: "over" when Opened and "off" otherwise,
        // CanOpen included.
        if (eventStageOneSlotScript == null) {
            boxImage.sprite = (boxOpenType == ENUM.BoxOpenType.Opened ? SpriteManager.Instance.LoadSprite(boxBaseSpriteName + "over") : SpriteManager.Instance.LoadSprite(boxBaseSpriteName + "off"));
        } else {
            switch (boxOpenType) {
                case ENUM.BoxOpenType.CanNotOpen:
                    boxImage.sprite = SpriteManager.Instance.LoadSprite(boxBaseSpriteName + "off");
                    break;
                case ENUM.BoxOpenType.CanOpen:
                    boxImage.sprite = SpriteManager.Instance.LoadSprite(boxBaseSpriteName + "on");
                    break;
                case ENUM.BoxOpenType.Opened:
                    boxImage.sprite = SpriteManager.Instance.LoadSprite(boxBaseSpriteName + "over");
                    break;
            }
        }
    }

    /// <summary>
    /// Without reCheckBoxOpenType, the state cached by the last refresh is used. The star particle
    /// plays only the first time a key is seen as CanOpen, because the key is written to the
    /// preferences record before playing.
    /// </summary>
    public void CheckPlayAnimation(bool reCheckBoxOpenType = false) {
        if (reCheckBoxOpenType) {
            boxOpenType = MonoBehaviourSingleton<DataManager>.Instance.GetBoxOpenType(starBoxKey);
        }
        if (boxOpenType == ENUM.BoxOpenType.CanOpen && !MonoBehaviourSingleton<GameManager>.Instance.PlayerPerfsContainKey(CONST.Player_Perfs_Key_Star_Box_Show_Ids + CONST.Player_Uid, starBoxKey)) {
            MonoBehaviourSingleton<GameManager>.Instance.SetPlayerPerfsValue(CONST.Player_Perfs_Key_Star_Box_Show_Ids + CONST.Player_Uid, starBoxKey);
            star_particle.Play();
        }
        if (waitForReceiveParticleObj != null) {
            waitForReceiveParticleObj.SetActive(boxOpenType == ENUM.BoxOpenType.CanOpen);
        }
    }

}
