/*
 * Shows the result screen after a cave stage: player level and experience bar, clear time, stage
 * drops laid out in pages of five, any bonus loot, the clear condition text, the lead character's
 * Spine and the guardian in use. SetInfo supplies the clear time, In() loads the cave master
 * table, starts the character and guardian loads, routes back to OnBack and fades the frame in,
 * and OnIn fills the rest through RefreshUI. Leaving by skip or back releases master data, closes
 * the panel and loads the Menu scene, while Out fades the frame and OnOut clears the images.
 */
using ElneRo;
using System;
using System.Collections.Generic;
using DG.Tweening;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Popup_CaveFinish : GamePanel
{
    #region Variables
    public Image frameImage;
    public RawImage guardRawImage;
    public SkeletonGraphic charSpine;
    public Text continueText;
    public Text goldText;
    public Text clearStageTimeText;
    public Text playerLvText;
    public UnityEngine.UI.Extensions.ScrollSnap itemSnap;
    public GameObject itemObj;
    public GameObject itemLayoutObj;
    public GameObject conditionObj;
    public GameObject leftArrowObj;
    public GameObject rightArrowObj;
    public GameObject skipObj;
    public GameObject bonusReward_Obj;
    public GameObject playerExp_Obj;

    /// <summary>
    /// Set by SetInfo from its first argument and shown by SetClearStageTime, so SetInfo has to run
    /// before OnIn calls RefreshUI.
    /// </summary>
    private int clearStageTime;
    //object pool tag
    private readonly string ITEM_LAYOUT_OBJ_TAG = "ITEM_LAYOUT_OBJ_TAGTAG";
    private readonly string ITEM_OBJ_TAG = "ITEM_OBJ_TAG";

    /// <summary>
    /// Drops per page: indices 0-4 go in the first layout object, 5-9 in a second, and so on.
    /// </summary>
    private readonly int MAX_ITEM_AMOUNT_IN_ONE_GROUP = 5;
    private List<GameObject> m_ItemLayoutObjList = new List<GameObject>();
    private List<GameObject> m_ItemObjList = new List<GameObject>();

    private Dictionary<string, MasterClass.Cave_Data> master_Cave;

    private bool canClickBack;

    private List<ENUM.MasterData> resetList = new List<ENUM.MasterData>();
    #endregion Variables

    #region Unity Functions
    /// <summary>
    /// Listeners and the static continue label are set once per instance here rather than on each
    /// In().
    /// </summary>
    private void Awake()
    {
        RegisterBtnsEvent();
        SetUILocalizationLabel();
    }

    /// <summary>
    /// Drops the guardian texture and the Spine data once the panel has gone out, so the next In()
    /// starts from an empty view.
    /// </summary>
    protected override void OnOut()
    {
        guardRawImage.texture = null;
        charSpine.Clear();
    }

    public override void Out(UnityAction action)
    {
        //Release MasterData

        MasterDataManager.Instance.ResetMasterData(resetList);

        // Fades the frame from the 0.5 alpha set in In() back to 0 over a quarter second while the
        // base close runs.
        frameImage.DOFade(0, 0.25f);
        base.Out(action);
    }

    #endregion Unity Functions

    #region Button Declaration

    private void RegisterBtnsEvent()
    {
        EventListener.Get(skipObj).onClick = OnClickFunction;

        itemSnap.onPageChange += OnPageChange;

    }
    #endregion Button Declaration

    #region Else
    public override void SetInfo(params object[] _data)
    {
        clearStageTime = Utility.LoadInt(_data[0], 0);
    }

    /// <summary>
    /// Page 0 hides the left arrow and page MaxPage - 1 hides the right arrow; with a single page
    /// both are hidden.
    /// </summary>
    private void OnPageChange(int page)
    {
        leftArrowObj.SetActive(page != 0);
        rightArrowObj.SetActive(page != itemSnap.MaxPage - 1);
    }
    #endregion Else

    #region Setter

    private void SetUILocalizationLabel()
    {
        continueText.text = Localization.GetString("009000028");
    }

    public void OnClickFunction(GameObject clickedObj)
    {
        // LoadScene runs as a coroutine on this MonoBehaviour, so it relies on this object staying
        // active while the Menu scene loads.
        if (clickedObj == this.skipObj)
        {
            AudioManager.Instance.PlayEffect(CONST.SE_Confirm);
            MasterDataManager.Instance.ResetMasterData(resetList);
            StartCoroutine(GameManager.Instance.LoadScene("Menu"));
            PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.CaveFinish);
        }
    }

    protected override void OnIn()
    {
        RefreshUI();
    }

    public override void In()
    {
        // Loaded through resetList so the cave table is released by Out, the skip button or
        // OnBack.
        master_Cave = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Cave_Data>>(ENUM.MasterData.cave_data, resetList);

        // Hidden first; the LoadGuardian callback in SetGuardRawImage turns it on only after the
        // guardian has loaded.
        guardRawImage.gameObject.SetActive(false);
        SetCharSpine();
        SetGuardRawImage();

        // Back input goes to OnBack while this panel is showing.
        GameManager.Instance.onBack = OnBack;
        frameImage.DOFade(0.5f, 0.25f);
        base.In();
    }

    private void RefreshUI()
    {
        SetExpAndLv();
        SetClearStageTime();
        SetGold();
        CreateAttachmentAndSetInfo();
        SetBonus();
        // Removes any cave_ prefix and parses the rest with a default of 0, e.g. cave_1003 gives
        // 1003.
        string stageid = DataManager.Instance.GetLastEnteredStageInfo().stageId;
        int stageid_ = Utility.LoadInt(stageid.Replace("cave_", string.Empty),0);
        
        int s_stageID = 0;
        // Ids above 1000 key the cave table directly, e.g. 1003 reads master_Cave["1003"]; any
        // other id, including an unparsed 0, falls back to today_floor, e.g. 12 reads
        // master_Cave["12"].
        if (stageid_ > 1000)
        {
            s_stageID = stageid_;
        }
        else
        {
            s_stageID = GameAPI.Instance.GetCave_Current().today_floor;
        }
       
        string condition_info = master_Cave[s_stageID.ToString()].condition_info;
        string condition = string.Empty;
        // Type 1 shows the localized text alone and types 2 and 3 pass condition_value as a format
        // argument; any other type leaves condition empty and so blanks the label.
        switch (master_Cave[s_stageID.ToString()].condition_type)
        {
            case 1:
                condition = Localization.GetString(condition_info);
                break;
            case 2:
                condition = Localization.GetString(condition_info, master_Cave[s_stageID.ToString()].condition_value);
                break;
            case 3:
                condition = Localization.GetString(condition_info, master_Cave[s_stageID.ToString()].condition_value);
                break;
        }

        Utility.GetComponent<Text>(conditionObj, "Text").text = condition;
    }

    private void SetBonus()
    {
        // Same id split as RefreshUI: above 1000 the loot comes from the special-fight start data,
        // otherwise from the normal fight start data.
        string stageid = DataManager.Instance.GetLastEnteredStageInfo().stageId;
        int stageid_ = Utility.LoadInt(stageid.Replace("cave_", string.Empty), 0);

        if (stageid_ > 1000)
        {
            // Only the first cave_special_loot entry is shown, and an empty array hides the whole
            // bonus block.
            if (GameAPI.Instance.GetCave_Special_Fight_Start().cave_special_loot.Length != 0)
            {
                bonusReward_Obj.SetActive(true);
                Utility.GetComponent<Text>(bonusReward_Obj, "Title_Text").text = Localization.GetString("010000042");
                // The loot is written into itemObj itself, the same object
                // CreateAttachmentAndSetInfo passes to SpawnInList; RefreshUI calls SetBonus after
                // the drop slots have been spawned.
                if (GameAPI.Instance.GetCave_Special_Fight_Start().cave_special_loot[0].reward_type == (int)ENUM.ItemOneSlotType.Item)
                {
                    if (DataManager.Instance.GetItemType(GameAPI.Instance.GetCave_Special_Fight_Start().cave_special_loot[0].reward_id) == (int)ENUM.Game_Resource_Type.skill_sphere ||
                       DataManager.Instance.GetItemType(GameAPI.Instance.GetCave_Special_Fight_Start().cave_special_loot[0].reward_id) == (int)ENUM.Game_Resource_Type.equip_box)
                        itemObj.GetComponent<Item_OneSlot>().SetInfo(
                        GameAPI.Instance.GetCave_Special_Fight_Start().cave_special_loot[0].reward_id,
                        GameAPI.Instance.GetCave_Special_Fight_Start().cave_special_loot[0].quantity,
                        GameAPI.Instance.GetCave_Special_Fight_Start().cave_special_loot[0].reward_lv,
                        ENUM.ItemOneSlotType.Item);
                    else
                        itemObj.GetComponent<Item_OneSlot>().SetInfo(
                        GameAPI.Instance.GetCave_Special_Fight_Start().cave_special_loot[0].reward_id,
                        GameAPI.Instance.GetCave_Special_Fight_Start().cave_special_loot[0].quantity,
                        ENUM.ItemOneSlotType.Item);

                }
                else if (GameAPI.Instance.GetCave_Special_Fight_Start().cave_special_loot[0].reward_type == (int)ENUM.ItemOneSlotType.Currency)
                {
                    itemObj.GetComponent<Item_OneSlot>().SetInfo(
                        GameAPI.Instance.GetCave_Special_Fight_Start().cave_special_loot[0].reward_id,
                        GameAPI.Instance.GetCave_Special_Fight_Start().cave_special_loot[0].quantity,
                        ENUM.ItemOneSlotType.Currency);

                }
            }
            else
            {
                bonusReward_Obj.SetActive(false);
            }
        }
        else 
        {
            if (GameAPI.Instance.GetCave_Fight_Start().cave_special_loot.Length != 0)
            {
                bonusReward_Obj.SetActive(true);
                Utility.GetComponent<Text>(bonusReward_Obj, "Title_Text").text = Localization.GetString("010000042");
                if (GameAPI.Instance.GetCave_Fight_Start().cave_special_loot[0].reward_type == (int)ENUM.ItemOneSlotType.Item)
                {
                    if (DataManager.Instance.GetItemType(GameAPI.Instance.GetCave_Fight_Start().cave_special_loot[0].reward_id) == (int)ENUM.Game_Resource_Type.skill_sphere ||
                       DataManager.Instance.GetItemType(GameAPI.Instance.GetCave_Fight_Start().cave_special_loot[0].reward_id) == (int)ENUM.Game_Resource_Type.equip_box)
                        itemObj.GetComponent<Item_OneSlot>().SetInfo(
                        GameAPI.Instance.GetCave_Fight_Start().cave_special_loot[0].reward_id,
                        GameAPI.Instance.GetCave_Fight_Start().cave_special_loot[0].quantity,
                        GameAPI.Instance.GetCave_Fight_Start().cave_special_loot[0].reward_lv,
                        ENUM.ItemOneSlotType.Item);
                    else
                        itemObj.GetComponent<Item_OneSlot>().SetInfo(
                        GameAPI.Instance.GetCave_Fight_Start().cave_special_loot[0].reward_id,
                        GameAPI.Instance.GetCave_Fight_Start().cave_special_loot[0].quantity,
                        ENUM.ItemOneSlotType.Item);

                }
                else if (GameAPI.Instance.GetCave_Fight_Start().cave_special_loot[0].reward_type == (int)ENUM.ItemOneSlotType.Currency)
                {
                    itemObj.GetComponent<Item_OneSlot>().SetInfo(
                        GameAPI.Instance.GetCave_Fight_Start().cave_special_loot[0].reward_id,
                        GameAPI.Instance.GetCave_Fight_Start().cave_special_loot[0].quantity,
                        ENUM.ItemOneSlotType.Currency);

                }
            }
            else
            {
                bonusReward_Obj.SetActive(false);
            }
        }
    }

    private void SetClearStageTime()
    {
        // clearStageTime fills the first format slot of the localized string.
        clearStageTimeText.text = string.Format(Localization.GetString("009000025"), clearStageTime);
    }

    private void SetCharSpine()
    {
        string mainCharID = string.Empty;
        UnityAction loadCompleteCallback;

        // Takes the first nonzero id in the active party's slot list, skipping zeros, e.g. slots
        // [0, 105, 0] give 105; if every slot is 0, mainCharID stays empty and is still passed to
        // LoadCharacterSpine.
        int use_party = GameAPI.Instance.GetPlayer_Party().use_party;
        foreach (int index in GameAPI.Instance.GetPlayer_Party().party_data[use_party.ToString()])
        {
            if (index != 0)
            {
                mainCharID = index.ToString();
                break;
            }
        }

        // Runs after the Spine asset has loaded: the graphic is re-initialized with the loaded
        // data before idle is looped on track 0.
        loadCompleteCallback = () =>
        {
            charSpine.Initialize(true);
            charSpine.AnimationState.SetAnimation(0, "idle", true);
        };

        AssetBundleManager.Instance.LoadCharacterSpine(mainCharID, charSpine, loadCompleteCallback);
    }

    private void SetExpAndLv()
    {
        Dictionary<string, MasterClass.User_Level_Data> master_User_Level;
        master_User_Level = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.User_Level_Data>>(ENUM.MasterData.user_level_data, resetList);

        // Reads the exp of the next level's record, e.g. level 9 with 300 exp and a level 10 exp
        // of 1200 gives fillAmount 0.25 and text 300/1200; with no record for level + 1 the lookup
        // throws.
        int next_level_exp = master_User_Level[(GameAPI.Instance.GetPlayer_Me().user_data.level + 1).ToString()].exp;

        playerLvText.text = "Lv." + GameAPI.Instance.GetPlayer_Me().user_data.level;
        Utility.GetComponent<Image>(playerExp_Obj, "Image").fillAmount = (float)(GameAPI.Instance.GetPlayer_Me().user_data.exp) / (float)(next_level_exp);
        Utility.GetComponent<Text>(playerExp_Obj, "Text").text = GameAPI.Instance.GetPlayer_Me().user_data.exp + "/" + next_level_exp;

    }

    private void CreateAttachmentAndSetInfo()
    {
        GameObject tempItemLayoutObj = null;
        var stageInfo = DataManager.Instance.GetLastEnteredStageInfo();
        // Items are returned before layouts, and every rebuild respawns both from scratch.
        PoolManager.Instance.DespawnList(ITEM_OBJ_TAG, m_ItemObjList);
        PoolManager.Instance.DespawnList(ITEM_LAYOUT_OBJ_TAG, m_ItemLayoutObjList);
        for (int i = 0; i < stageInfo.dropArray.Length; i++)
        {
            // Indices 0, 5, 10 and so on open a new layout under the template's parent, e.g. 12
            // drops make 3 layouts holding 5, 5 and 2.
            if (i % MAX_ITEM_AMOUNT_IN_ONE_GROUP == 0)
            {
                tempItemLayoutObj = PoolManager.Instance.SpawnInList(ITEM_LAYOUT_OBJ_TAG, itemLayoutObj, m_ItemLayoutObjList);
                tempItemLayoutObj.transform.SetParent(itemLayoutObj.transform.parent);
                tempItemLayoutObj.SetActive(true);
            }

            GameObject eachItemObj = PoolManager.Instance.SpawnInList(ITEM_OBJ_TAG, itemObj, m_ItemObjList);
            // Each item goes under the most recently opened layout and is shrunk to 0.7 scale on X
            // and Y.
            eachItemObj.transform.SetParent(tempItemLayoutObj.transform);
            eachItemObj.transform.localScale = new Vector3(0.7f, 0.7f, 1);
            eachItemObj.GetComponent<Item_OneSlot>().SetInfo(stageInfo.dropArray[i].id, stageInfo.dropArray[i].count, stageInfo.dropArray[i].type).EnableLongPressShowItemDetail();
            eachItemObj.SetActive(true);
        }
    }
    #endregion Setter

    #region Network Relative
    private void SetGuardRawImage()
    {
        // Picks the first guardian with guardian_using equal to 1 in dictionary enumeration order;
        // with none, the image stays hidden.
        var guardData = GameAPI.Instance.GetPlayer_Guardian().guardian_data;
        string guardId = string.Empty;
        bool isHaveUsingGuard = false;

        foreach (var guard in guardData.Keys)
        {
            if (guardData[guard].guardian_using == 1)
            {
                guardId = guard;
                isHaveUsingGuard = true;
                break;
            }
        }

        if (isHaveUsingGuard)
        {
            AssetBundleManager.Instance.LoadGuardian(guardId, guardRawImage,
                () => { guardRawImage.gameObject.SetActive(true); });
        }
        else
        {
            guardRawImage.gameObject.SetActive(false);
        }

    }

    private void SetGold()
    {
        // The amount is written with a leading plus sign, but the text is then left inactive.
        goldText.text = "+" + DataManager.Instance.GetLastEnteredStageInfo().gold;
        goldText.gameObject.SetActive(false);
    }

    #endregion Network Relative

    #region Private Function
    private void OnBack()
    {
        // Back input does nothing while canClickBack is false.
        if (!canClickBack)
            return;

        // Same exit as the skip button, except the panel is closed before the Menu load starts and
        // no sound plays.
        MasterDataManager.Instance.ResetMasterData(resetList);
        PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.CaveFinish);
        StartCoroutine(GameManager.Instance.LoadScene("Menu"));
    }
    #endregion Private Function
}
