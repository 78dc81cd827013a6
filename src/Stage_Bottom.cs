/*
 * Drives the bottom strip of a stage screen: two buttons that switch between normal and elite area
 * types, a star progress bar, and a row of star box slots spread along that bar. SetInfo loads the
 * area and star box master data, reads the area id from its first argument and calls
 * ResetBottomAreaByAreaId. That method spawns pooled slots, takes totalNeedStar from the last box,
 * and then fills in the text and the bar. CheckStarAnimation later counts the shown stars up from
 * a stored old value. The elite button stays locked until the player's stage data has the key "2".
 * A per-player ObscuredPrefs flag decides whether the open tip is shown.
 */
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

public class Stage_Bottom : GamePanel
{
    public GameObject humanAreaBtnObj;
    public GameObject heavenAreaBtnObj;
    public GameObject starBoxOneSlotObj;
    public Image progressBarImgae;
    public Text conditionStarText;
    public GameObject openTipObj;
    public GameObject rightBtnNodeObj;

    /// <summary>
    /// Horizontal span, in local units, over which the star box slots are spaced. With 3 boxes they
    /// sit 212 units apart.
    /// </summary>
    private const float ProgressBarTotalLength = 636;
    private const string STAR_BOX_SPRITE_BASE_NAME = "story_button_starpoint";
    public ENUM.AreaType areaTypeSelected = ENUM.AreaType.Normal;

    private string nowAreaId;
    /// <summary>
    /// Denominator for the text and the fill amount. It is set from the star_cost of the area's
    /// last star box.
    /// </summary>
    private int totalNeedStar;

    private MasterClass.Area_Data m_AreaData;
    private Dictionary<string, MasterClass.Star_Box_Data> m_StarBoxData;

    readonly string STAR_BOX_OBJ_TAG = "STAR_BOX_OBJ_TAG";
    /// <summary>
    /// Pooled slot instances. They are despawned before every respawn and again in Out.
    /// </summary>
    List<GameObject> m_StarBoxOneSlotObjList = new List<GameObject>();
    /// <summary>
    /// Collects the master data types requested through GetMaster_Data, so that Out can hand them
    /// back to ResetMasterData.
    /// </summary>
    List<ENUM.MasterData> m_ResetList = new List<ENUM.MasterData>();

    private void Awake()
    {
        RegisterBtnsEvent();
        SetUILocalizationLabel();
    }

    private void RegisterBtnsEvent()
    {
        EventListener.Get(humanAreaBtnObj).onClick = OnClickFunction;
        EventListener.Get(heavenAreaBtnObj).onClick = OnClickFunction;
    }

    /// <summary>
    /// Hides the right node, returns the slots to the pool and releases the loaded master data
    /// before the base panel exit runs.
    /// </summary>
    public override void Out(UnityEngine.Events.UnityAction action)
    {
        rightBtnNodeObj.SetActive(false);
        PM.DespawnList(STAR_BOX_OBJ_TAG, m_StarBoxOneSlotObjList);
        MasterDataM.ResetMasterData(m_ResetList);
        base.Out(action);
    }

    /// <summary>
    /// First calls CheckPlayAnimation(false) on each slot. If an old count is stored and is below
    /// the current one, the tween writes directly into DM.oldAreaStarDic over 0.5s. Each frame it
    /// updates the text and bar and calls CheckPlayAnimation(true) on every slot. Once the tween
    /// finishes, the old value equals the current one, so a later call does not replay it.
    /// </summary>
    public void CheckStarAnimation()
    {
        foreach (GameObject starBoxObj in m_StarBoxOneSlotObjList)
        {
            StarBox_OneSlot firstStarBoxSlotScript = starBoxObj.GetComponent<StarBox_OneSlot>();
            firstStarBoxSlotScript.CheckPlayAnimation(false);
        }

        if (DM.oldAreaStarDic.ContainsKey(nowAreaId))
        {
            if (DM.GetAreaStarCount(nowAreaId) > DM.oldAreaStarDic[nowAreaId])
            {
                DOTween.Sequence()
                    .Append(DOTween.To(
                            () => { return DM.oldAreaStarDic[nowAreaId]; },
                            x => DM.oldAreaStarDic[nowAreaId] = x, DM.GetAreaStarCount(nowAreaId), 0.5f)
                        .SetEase(Ease.InOutCubic)
                        .OnUpdate(() =>
                        {
                            conditionStarText.text = DM.oldAreaStarDic[nowAreaId].ToString() + "/" + totalNeedStar;
                            progressBarImgae.fillAmount = (float) DM.oldAreaStarDic[nowAreaId] / totalNeedStar;

                            foreach (GameObject starBoxObj in m_StarBoxOneSlotObjList)
                            {
                                StarBox_OneSlot firstStarBoxSlotScript = starBoxObj.GetComponent<StarBox_OneSlot>();
                                firstStarBoxSlotScript.CheckPlayAnimation(true);
                            }
                        }));
            }
        }
    }

    private void SetUILocalizationLabel()
    {
        Utility.GetComponent<Text>(humanAreaBtnObj, "Text").text = Localization.GetString("010000047");
        Utility.GetComponent<Text>(heavenAreaBtnObj, "Text").text = Localization.GetString("010000048");
    }

    /// <summary>
    /// Every click plays the sound first. Clicking the type that is already selected does nothing
    /// more.
    /// </summary>
    public void OnClickFunction(GameObject obj)
    {
        AM.PlayEffect(CONST.SE_Common);

        if (obj == humanAreaBtnObj)
        {
            if (areaTypeSelected == ENUM.AreaType.Normal)
            {
                return;
            }
            ResetStageMainByAreaType(ENUM.AreaType.Normal);
        }
        else if (obj == heavenAreaBtnObj)
        {
            if (areaTypeSelected == ENUM.AreaType.Elite)
            {
                return;
            }

            if (HeavenAreaLocked())
            {
                ShowCondictionHint();
                return;
            }

            // Clearing the hint flag here hides the open tip the next time
            // CheckHeavenAreaLockStatus runs.
            if (ObscuredPrefs.HasKey(CONST.Player_Perfs_Key_Show_Stage_Bottom_Hint + CONST.Player_Uid))
            {
                ObscuredPrefs.SetBool(CONST.Player_Perfs_Key_Show_Stage_Bottom_Hint + CONST.Player_Uid, false);
            }
            ResetStageMainByAreaType(ENUM.AreaType.Elite);
        }
    }

    /// <summary>
    /// Finds the first group 2 area whose chapter equals CONST.areaStartIndex. It then builds one
    /// line per entry in that area's "area_clear" conditions, using the group label and the
    /// localized area name, joined by newlines.
    /// </summary>
    private void ShowCondictionHint()
    {
        string areaName = string.Empty;
        string targetKey = string.Empty;
        foreach (var areaKey in  m_AreaData.area.Keys)
        {
            if (m_AreaData.area[areaKey].group == 2 && m_AreaData.area[areaKey].chapter == CONST.areaStartIndex)
            {
                targetKey = areaKey;
                break;
            }
        }
        
        MasterClass.Area heavenFirstAreaData = m_AreaData.area[targetKey];
        string totalHintString = string.Empty;
        string tempString = string.Empty;
        if (heavenFirstAreaData.conditions.ContainsKey("area_clear"))
        {
            foreach (string areaKey in heavenFirstAreaData.conditions["area_clear"])
            {
                MasterClass.Area areaData = m_AreaData.area[areaKey];
                if (areaData.group == 1)
                {
                    areaName = Localization.GetString("010000047");
                }
                else if (areaData.group == 2)
                {
                    areaName = Localization.GetString("010000048");
                }
                else
                {
                    areaName = string.Empty;
                }
                
                tempString = string.Format(Localization.GetString("010000070"), areaName, Localization.GetString(areaData.name));
                totalHintString = totalHintString == string.Empty ? tempString : totalHintString + "\n" + tempString;
            }
        }

        // The toast only appears when at least one condition line was built.
        if (totalHintString != string.Empty)
        {
            PanelM.ShowToastMessage(totalHintString, 1f);
        }
    }

    /// <summary>
    /// Remembers the chosen type for this player unless it is a daily stage, then reopens the stage
    /// main panel.
    /// </summary>
    private void ResetStageMainByAreaType(ENUM.AreaType areaType)
    {
        if (!GM.IsDailyStage(areaType))
        {
            ObscuredPrefs.SetInt(CONST.Player_Perfs_Key_Last_Entered_Stage_Type + CONST.Player_Uid, (int)areaType);
        }
        PanelM.SetPanelInfo(ENUM.GamePanelType.Stage, ENUM.PanelType.Main);
    }

    private void Reset()
    {
        areaTypeSelected = ENUM.AreaType.Normal;
        totalNeedStar = 0;
    }

    public override void SetInfo(params object[] _data)
    {
        m_AreaData = MasterDataM.GetMaster_Data<MasterClass.Area_Data>(ENUM.MasterData.area_data, m_ResetList);
        m_StarBoxData = MasterDataM.GetMaster_Data<Dictionary<string, MasterClass.Star_Box_Data>>(ENUM.MasterData.star_box_data, m_ResetList);
        nowAreaId = (string) _data[0];
        // The area's numeric group is cast straight to the area type enum.
        areaTypeSelected = (ENUM.AreaType)m_AreaData.area[nowAreaId].group;
        ResetBottomAreaByAreaId(nowAreaId);
    }

    /// <summary>
    /// Order matters: CreateStarBoxsAndSetInfo sets totalNeedStar, which
    /// SetConditionStarTextAndProgressBar divides by.
    /// </summary>
    public void ResetBottomAreaByAreaId(string areaId)
    {
        CreateStarBoxsAndSetInfo(areaId);
        SetConditionStarTextAndProgressBar();
        SetRightNodeActive();
        CheckHeavenAreaLockStatus();
    }

    private void SetRightNodeActive()
    { 
        // Daily stages hide the area switch buttons' node.
        rightBtnNodeObj.SetActive(!GM.IsDailyStage(areaTypeSelected));
    }

    private void CheckHeavenAreaLockStatus()
    {
        // For daily stages, the lock visuals and open tip are left as they are.
        if (!GM.IsDailyStage(areaTypeSelected))
        {
            bool lock2ndStage = HeavenAreaLocked();
            // The tip shows only when the elite area is unlocked and the stored flag exists and is
            // true.
            openTipObj.SetActive(!lock2ndStage && ObscuredPrefs.HasKey(
                                     CONST.Player_Perfs_Key_Show_Stage_Bottom_Hint +
                                     CONST.Player_Uid) && ObscuredPrefs.GetBool(
                                     CONST.Player_Perfs_Key_Show_Stage_Bottom_Hint +
                                     CONST.Player_Uid));
            heavenAreaBtnObj.transform.Find("Lock_Image").gameObject.SetActive(lock2ndStage);
            GrayOutHeavenBtn(lock2ndStage);
        }
    }

    private void GrayOutHeavenBtn(bool grayOut)
    {
        Utility.GetComponent<Image>(heavenAreaBtnObj, "Image").color = grayOut ? Color.gray : Color.white;
    }

    /// <summary>
    /// Treats the elite area as locked when the player stage data has no entry keyed "2". The first
    /// time it finds the area unlocked with no flag stored, it stores true so the open tip appears
    /// until the elite button is clicked.
    /// </summary>
    private bool HeavenAreaLocked()
    {
        bool lock2ndStage;
        APIClass.Player_Stage playerStage = GameAPI.Instance.GetPlayer_Stage();
        lock2ndStage = !playerStage.stage_data.ContainsKey((2).ToString());
        if (!lock2ndStage && !ObscuredPrefs.HasKey(CONST.Player_Perfs_Key_Show_Stage_Bottom_Hint + CONST.Player_Uid))
        {
            ObscuredPrefs.SetBool(CONST.Player_Perfs_Key_Show_Stage_Bottom_Hint + CONST.Player_Uid, true);
        }

        return lock2ndStage;
    }

    private void SetConditionStarTextAndProgressBar()
    {
        // The old count is preferred so the bar starts from the pre-animation value that
        // CheckStarAnimation later counts up from.
        int playerStarAmount = DM.oldAreaStarDic.ContainsKey(nowAreaId) ? DM.oldAreaStarDic[nowAreaId] : DM.GetAreaStarCount(nowAreaId);
        // Caps the display at the total. For example, 50 stars against 45 needed shows "45/45" and
        // a fill of 1.
        playerStarAmount = playerStarAmount >= totalNeedStar ? totalNeedStar : playerStarAmount;
        conditionStarText.text = playerStarAmount + "/" + totalNeedStar;
        progressBarImgae.fillAmount = (float) playerStarAmount / totalNeedStar;
    }

    private void CreateStarBoxsAndSetInfo(string areaId)
    {
        MasterClass.Area areaData = m_AreaData.area[areaId];
        // Clears the previous area's slots so that switching areas does not stack boxes.
        PM.DespawnList(STAR_BOX_OBJ_TAG, m_StarBoxOneSlotObjList);
        for (int i = 0; i < areaData.star_box.Length; i++)
        {
            string starBoxId = areaData.star_box[i];
            GameObject starBoxOneSlotObj = PM.SpawnInList(STAR_BOX_OBJ_TAG, this.starBoxOneSlotObj, m_StarBoxOneSlotObjList);
            //set info function
            starBoxOneSlotObj.GetComponent<StarBox_OneSlot>().SetInfo(areaTypeSelected, starBoxId, GetBoxSpriteBaseName(i, areaData.star_box.Length), null);
            // x equals the template's x plus 636 / count * (i + 1). With 3 boxes the offsets are
            // 212, 424 and 636, so the last box sits at the bar's end.
            starBoxOneSlotObj.transform.localPosition = new Vector3(this.starBoxOneSlotObj.transform.localPosition.x + ProgressBarTotalLength / areaData.star_box.Length * (i + 1), this.starBoxOneSlotObj.transform.localPosition.y, this.starBoxOneSlotObj.transform.localPosition.z);
            starBoxOneSlotObj.SetActive(true);
            // The last box's cost becomes the area total.
            if (i == areaData.star_box.Length - 1)
            {
                totalNeedStar = m_StarBoxData[starBoxId].star_cost;
            }
        }
    }

    /// <summary>
    /// Index 0 gets the suffix "10_". Index 1 gets "30_" when there are only two boxes, otherwise
    /// "20_". Any later index gets "30_". As a result, the final box of a two- or three-box area
    /// uses "30_".
    /// </summary>
    string GetBoxSpriteBaseName(int boxIndex, int boxTotalCounts)
    {
        string spriteName = string.Empty;
        if (boxIndex == 0)
        {
            spriteName = STAR_BOX_SPRITE_BASE_NAME + 10 + "_";
        }
        else if (boxIndex == 1)
        {
            spriteName = boxTotalCounts == 2 ? STAR_BOX_SPRITE_BASE_NAME + 30 + "_" : STAR_BOX_SPRITE_BASE_NAME + 20 + "_";
        }
        else
        {
            spriteName = STAR_BOX_SPRITE_BASE_NAME + 30 + "_";
        }
        return spriteName;
    }
}
