/*
 * Drives one entry in a list of choosable event stages. SetInfo stores the stage-type key, looks
 * up the player's event stage data and starts the countdown. It then downloads the banner, spawns
 * pooled star-box slots for every area in that group, and shows the completion mark when all boxes
 * are opened. Each frame Update spins the loading icon and rewrites the time left; on expiry it
 * asks the ChoiceEventStage popup to remove this slot. Banner and help clicks open the event stage
 * or its rules, and Reset returns pooled boxes and dims the banner so the slot can be reused.
 */
using UnityEngine;
using System.Collections.Generic;
using ElneRo;
using UnityEngine.UI;
using UnityEngine.Events;

public class ChoiceEventStage_OneSlot : MonoBehaviour, IReset
{
    public Text timeLeftText;

    public Image bannerImage;
    public GameObject bannerObj;
    public GameObject helpBtnObj;
    public Text starHintText;
    public Text totalStarText;
    public Image progressBarImgae;
    public GameObject starBoxObj;
    public GameObject missionCompleteObj;
    public GameObject loadingImageObj;

    /// <summary>
    /// Stays null until SetInfo runs; CheckTimeLeft tests for null, so Update does nothing before
    /// then.
    /// </summary>
    private APIClass.Player_Event_Stage.Stage_Data eventStageData;

    private const string STAR_BOX_SPRITE_BASE_NAME = "story_button_starpoint10_";
    private const string CHOICE_EVENT_STAGE_STAR_BOX_ONESLOT_OBJECT_TAG = "CHOICE_EVENT_STAGE_STAR_BOX_ONESLOT_OBJECT_TAG";

    /// <summary>
    /// Holds every star-box object spawned under the tag below, so Reset can hand them all back to
    /// the pool at once.
    /// </summary>
    private List<GameObject> m_ChoiceEventStageStarBoxOneSlotObjList = new List<GameObject>();

    /// <summary>
    /// Set by SetInfo and cleared on timeout, so the removal request in CheckTimeLeft fires only
    /// once per SetInfo.
    /// </summary>
    private bool startCheckTime;
    private string eventStageTypeKey;

    /// <summary>
    /// The banner is tinted black at half alpha here and stays that way until the download callback
    /// in SetBanner restores white at full alpha.
    /// </summary>
    public void Reset()
    {
        startCheckTime = false;

        missionCompleteObj.SetActive(false);
        loadingImageObj.SetActive(false);

        bannerImage.sprite = null;
        Utility.SetColor(bannerImage.transform, Color.black);
        Utility.SetAlpha(bannerImage.transform, 0.5f);

        PoolManager.Instance.DespawnList(CHOICE_EVENT_STAGE_STAR_BOX_ONESLOT_OBJECT_TAG, m_ChoiceEventStageStarBoxOneSlotObjList);
    }

    void Awake()
    {
        RegisterBtnsEvent();
        SetUILocalizationLabel();
    }

    void Update()
    {
        CheckLoading();
        CheckTimeLeft();
    }

    void RegisterBtnsEvent()
    {
        EventListenerScroll.Get(bannerObj).onClick = OnClickFunction;
        EventListenerScroll.Get(helpBtnObj).onClick = OnClickFunction;
    }

    void SetUILocalizationLabel()
    {
        starHintText.text = Localization.GetString("041000122");
    }

    public void OnClickFunction(GameObject clickedObj)
    {
        AudioManager.Instance.PlayEffect(CONST.SE_Common);

        if (clickedObj == helpBtnObj)
        {
            PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.Information, eventStageData.rule_trans_key);
            PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.Information);
        }
        else if (clickedObj == bannerObj)
        {
            // Expiry is checked again at click time, and the stage is opened only if the end time
            // has not passed.
            CLASS.TimeLeftInfo timeLeftInfo = GameManager.Instance.CheckTimeLeft(eventStageData.end_at, true);

            if (timeLeftInfo.timeOut)
            {
                PanelManager.Instance.ShowToastMessage(Localization.GetString("3107"), 1);
            }
            else
            {
                PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.ChoiceEventStage);

                // If the event stage panel is already current it switches stages in place;
                // otherwise the key is set as panel info before the panel is shown.
                if (GamePanelManager.Instance.CurrentPanel.type == ENUM.GamePanelType.EventStage)
                {
                    PanelManager.Instance.GetPanelScript<EventStage_Main>(ENUM.GamePanelType.EventStage, ENUM.PanelType.Main).GoToDifferentEventStage(eventStageTypeKey);
                } 
                else
                {
                    PanelManager.Instance.SetPanelInfo(ENUM.GamePanelType.EventStage, ENUM.PanelType.Main, eventStageTypeKey);
                    PanelManager.Instance.ShowPanel(ENUM.GamePanelType.EventStage);
                }
            }
        }
    }

    //for other scripts to set info
    public void SetInfo(string _eventStageTypeKey)
    {
        eventStageTypeKey = _eventStageTypeKey;

        eventStageData = GameAPI.Instance.GetPlayer_Event_Stage().stage_data[eventStageTypeKey];

        startCheckTime = true;

        // Needs eventStageTypeKey and eventStageData set above, since all three refresh steps read
        // them.
        RefreshUI();
    }

    void RefreshUI()
    {
        SetBanner();
        CreateStarObjAndSetTotalStar();
        CheckAllStarBoxReceived();
    }

    /// <summary>
    /// Scans every area whose group matches the key and stops at the first star box not Opened. If
    /// no area matches, allReceived stays true and the completion mark is shown.
    /// </summary>
    public void CheckAllStarBoxReceived()
    {
        bool allReceived = true;

        MasterClass.Area_Data areaData = MasterDataManager.Instance.GetMaster_Data<MasterClass.Area_Data>(ENUM.MasterData.area_data);

        foreach (string iKey in areaData.area.Keys)
        {
            MasterClass.Area areaInfo = areaData.area[iKey];

            if (Utility.LoadString(areaInfo.group) == eventStageTypeKey)
            {
                for (int i = 0; i < areaInfo.star_box.Length; i++)
                {
                    string starBoxKey = areaInfo.star_box[i];
                    
                    if (DataManager.Instance.GetBoxOpenType(starBoxKey) != ENUM.BoxOpenType.Opened)
                    {
                        allReceived = false;
                        // Leaves only the inner loop; the check below stops the outer loop.
                        break;
                    }
                    
                }
            }
            
            if (!allReceived)
            {
                break;
            }
        }

        missionCompleteObj.SetActive(allReceived);
    }

    void CreateStarObjAndSetTotalStar()
    {
        int totalNeedStar = 0;
        int totalCurrentStar = 0;

        MasterClass.Area_Data areaData = MasterDataManager.Instance.GetMaster_Data<MasterClass.Area_Data>(ENUM.MasterData.area_data);
        Dictionary<string, MasterClass.Star_Box_Data> starBoxData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Star_Box_Data>>(ENUM.MasterData.star_box_data);

        foreach (string iKey in areaData.area.Keys)
        {
            MasterClass.Area areaInfo = areaData.area[iKey];
            if (Utility.LoadString(areaInfo.group) == eventStageTypeKey)
            {
                GameObject starBoxOneSlotObj;

                for (int i = 0; i < areaInfo.star_box.Length; i++)
                {
                    string starBoxKey = areaInfo.star_box[i];

                    starBoxOneSlotObj = PoolManager.Instance.SpawnInList(CHOICE_EVENT_STAGE_STAR_BOX_ONESLOT_OBJECT_TAG, starBoxObj, m_ChoiceEventStageStarBoxOneSlotObjList);
                    // Each star box gets this component as a back reference.
                    starBoxOneSlotObj.GetComponent<StarBox_OneSlot>().SetInfo(ENUM.AreaType.Normal, starBoxKey, STAR_BOX_SPRITE_BASE_NAME, this.gameObject.GetComponent<ChoiceEventStage_OneSlot>());

                    // Assigned rather than added, so the value ends up as the cost of the last box
                    // visited: with costs 10, 20 and 30 it ends at 30.
                    totalNeedStar = starBoxData[starBoxKey].star_cost;

                    starBoxOneSlotObj.SetActive(true);
                }

                foreach (string stageIDStr in areaInfo.stages.Keys)
                {
                    // Adds up the stars earned on every stage of each matching area.
                    totalCurrentStar += DataManager.Instance.GetStageStarCount(stageIDStr);
                }
            }
        }

        totalStarText.text = totalCurrentStar + " / " + totalNeedStar;
        // The star fraction drives the bar: for example 15 of 30 gives a fill of 0.5.
        progressBarImgae.fillAmount = (float)totalCurrentStar / (float)totalNeedStar;
    }

    void SetBanner()
    {
        // The loading icon stays visible, and is spun by CheckLoading, until the download callback
        // hides it.
        loadingImageObj.SetActive(true);

        DownloadManager.Instance.DownloadPictureAsSpriteFromUrl(eventStageData.banner_img_url, bannerImage, true, () =>
        {
            Utility.SetColor(bannerImage.transform, Color.white);
            Utility.SetAlpha(bannerImage.transform, 1f);
            loadingImageObj.SetActive(false);
        });
    }

    void CheckTimeLeft()
    {
        // An end_at of 0 turns off the countdown for this stage.
        if (eventStageData != null && startCheckTime && eventStageData.end_at != 0)
        {
            CLASS.TimeLeftInfo timeLeftInfo = GameManager.Instance.CheckTimeLeft(eventStageData.end_at, true);

            if (timeLeftInfo.timeOut)
            {
                startCheckTime = false;

                timeLeftText.text = "<color=red>" + Localization.GetString("3107") + "</color>";

                // Once expired, the slot asks the owning popup to take it out of the list.
                PanelManager.Instance.GetPopPanelScript<Popup_ChoiceEventStage>(ENUM.PopPanelType.ChoiceEventStage).RemoveOneSlotObj(gameObject);
            }
            else
            {
                timeLeftText.text = Localization.GetString("041000001", timeLeftInfo.displayString);
            }
        }
    }

    void CheckLoading()
    {
        if (loadingImageObj.activeSelf)
        {
            // Turns 5 degrees about the negative z axis each frame, so the spin speed follows the
            // frame rate.
            loadingImageObj.transform.Rotate(new Vector3(0f, 0f, -1), 5f);
        }
    }
}
