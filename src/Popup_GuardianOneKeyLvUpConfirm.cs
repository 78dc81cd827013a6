/*
 * Confirms a one-key guardian level-up by showing the current and target level, the item cost and
 * the summed stat gains. SetInfo loads master data, takes the guardian id, target level and cost
 * array, and precomputes the stat gains. In() builds the rows, which are spawned from pools. The
 * confirm button sends the request, and on success it updates the cached guardian level, deducts
 * items, refreshes power and the Guardian main panel, and closes. OnOut returns the pooled rows
 * and Out releases the master data loaded in SetInfo.
 */
using ElneRo;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Popup_GuardianOneKeyLvUpConfirm : GamePanel {

    #region Inspector Variables

    public Text titleText;

    public Text itemCostTitleText;
    public GameObject costItemObj;

    public Text additionTitleText;

    public Text beforeLvText;
    public Text afterLvText;

    public GameObject additionObj;

    public GameObject closeBtnObj;
    public Text closeBtnText;

    public GameObject confirmBtnObj;
    public Text confirmBtnText;

    #endregion

    #region Const
    /// <summary>
    /// Cost slot 0 is currency and slots 1 to 3 are "glv_improver_1" to "glv_improver_3".
    /// </summary>
    private const int MAX_COST_ITEM_COUNT = 4;
    private const string COST_ITEM_OBJECT_TAG = "COST_ITEM_OBJECT_TAG";
    private const string ADDITION_OBJECT_TAG = "ADDITION_OBJECT_TAG";
    #endregion

    #region Member Variables
    private string guardianId;
    private int finalLv;

    private List<GameObject> m_CostItemObjList = new List<GameObject>();
    private List<GameObject> m_AdditionObjList = new List<GameObject>();

    /// <summary>
    /// SetInfo replaces this with the caller's array, which needs at least MAX_COST_ITEM_COUNT
    /// entries or the loops that index it throw.
    /// </summary>
    private int[] totalCostArray = new int[MAX_COST_ITEM_COUNT];
    /// <summary>
    /// Maps each stat type to its summed gain over all levels from the current level up to finalLv.
    /// </summary>
    private Dictionary<int, float> stateAdditionDic = new Dictionary<int, float>();

    #region MasterData
    private Dictionary<string, MasterClass.Guardian_Data> m_GuardianData;
    private Dictionary<string, MasterClass.Guardian_Lv_Data> m_GuardianLVData;

    /// <summary>
    /// Holds the master data entries that SetInfo requested; Out hands it back so they are
    /// released.
    /// </summary>
    private List<ENUM.MasterData> m_ResetList = new List<ENUM.MasterData>();
    #endregion
    #endregion

    #region Override GamePanel Function

    /// <summary>
    /// The expected _data order is guardian id, target level and then the int[] of costs; the cast
    /// of _data[2] throws for any other type.
    /// </summary>
    public override void SetInfo(params object[] _data) {

        #region Get MasterData
        m_GuardianData = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Guardian_Data>>(ENUM.MasterData.guardian_data, m_ResetList);
        m_GuardianLVData = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Guardian_Lv_Data>>(ENUM.MasterData.guardian_lv_data, m_ResetList);
        #endregion

        guardianId = Utility.LoadString(_data[0], string.Empty);
        finalLv = Utility.LoadInt(_data[1], 0);
        totalCostArray = (int[])_data[2];

        // This reads the guardian's level from player data, so it must run before the success
        // callback overwrites that level.
        CalculateAddition();
    }

    public override void In() {
        // The rows are built before base.In so they are in place when the panel appears.
        RefreshUI();
        base.In();
    }

    protected override void OnOut() {
        // Sprites are cleared before the rows go back to the pool so that reused rows don't show
        // stale icons.
        foreach(GameObject childObj in m_AdditionObjList) {
            Utility.GetComponent<Image>(childObj, "Image").sprite = null;
        }
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(ADDITION_OBJECT_TAG, m_AdditionObjList);
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(COST_ITEM_OBJECT_TAG, m_CostItemObjList);
    }

    public override void Out(UnityEngine.Events.UnityAction action) {
        MonoBehaviourSingleton<MasterDataManager>.Instance.ResetMasterData(m_ResetList);

        base.Out(action);
    }
    #endregion

    #region Override MonoBehaviour Function
    private void Awake() {
        RegisterBtnsEvent();
        SetUILocalizationLabel();
    }
    #endregion

    #region Member Function

    #region Register And Setting UI
    private void RegisterBtnsEvent() {
        EventListener.Get(closeBtnObj).onClick = OnClickFunction;
        EventListener.Get(confirmBtnObj).onClick = OnClickFunction;
    }

    private void SetUILocalizationLabel() {
        titleText.text = Localization.GetString("038000047");
        itemCostTitleText.text = Localization.GetString("038000048");
        additionTitleText.text = Localization.GetString("038000049");

        confirmBtnText.text = Localization.GetString("016000005");
        closeBtnText.text = Localization.GetString("005000037");
    }
    #endregion

    #region OnClick Events
    public void OnClickFunction(GameObject clickedObj) {
        string SE = clickedObj == closeBtnObj ? CONST.SE_Close : CONST.SE_Common;
        AudioManager.Instance.PlayEffect(SE);

        if (clickedObj == closeBtnObj) {
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.GuardianOneKeyLvUpConfirm);
        } else if (clickedObj == confirmBtnObj) {
            // On failure nothing changes and the popup stays open.
            GameAPI.OnCallback callBack = (bool isSuccess, int errorCode, object userData) => {
                if (isSuccess) {

                    // This must come before the flag is set on the next line, because
                    // SetPowerShowPower reads the flag's earlier value.
                    SetPowerShowPower();
                    DataManager.Instance.ShouldRecheckCharacterPower = true;

                    int myFinalLv = finalLv;
                    // The server's final level wins when it differs from the requested finalLv.
                    if (GameAPI.Instance.GetPlayer_Guardian_One_Key_Lv_Up().final_guardian_lv != finalLv) {
                        myFinalLv = GameAPI.Instance.GetPlayer_Guardian_One_Key_Lv_Up().final_guardian_lv;
                    }

                    GameAPI.Instance.GetPlayer_Guardian().guardian_data[guardianId].guardian_lv = myFinalLv;
                    // Starting at 1 skips the currency slot 0, so only the three improver items
                    // are deducted locally.
                    for (int i = 1; i < MAX_COST_ITEM_COUNT; ++i) {
                        DataManager.Instance.DeductPlayerItem("glv_improver_" + i, totalCostArray[i]);
                    }

                    // Stats are recalculated before the Guardian main panel refreshes, so the
                    // panel reads the new values.
                    DataManager.Instance.SetGuardianStat();
                    MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Guardian_Main>(ENUM.GamePanelType.Guardian, ENUM.PanelType.Main).RefreshStat();
                    MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Guardian_Main>(ENUM.GamePanelType.Guardian, ENUM.PanelType.Main).RefreshOneSlot();
                    MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Guardian_Main>(ENUM.GamePanelType.Guardian, ENUM.PanelType.Main).ShowPowerUpShow();

                    MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.GuardianOneKeyLvUpConfirm);
                }
            };
            GameAPI.Instance.Player_Guardian_One_Key_Lv_Up(guardianId, callBack);
        }
    }
    #endregion

    private void CalculateAddition() {
        int oriLv = GameAPI.Instance.GetPlayer_Guardian().guardian_data[guardianId].guardian_lv;
        stateAdditionDic.Clear();
        // Walks each level gained; for example, level 5 to 8 visits 6, 7 and 8.
        for(int i = oriLv;i < finalLv;i++) {
            int nowLevel = i + 1;
            // Levels cycle through prop slots 1 to 4: level 6 maps to 2, 7 to 3, 8 to 4 (8 % 4 is
            // 0) and 9 to 1.
            int nowGuardianSateId = ((nowLevel % 4 == 0) ? 4 : nowLevel % 4);
            int stateType = Utility.GetValue<int>(m_GuardianData[guardianId], "prop_" + nowGuardianSateId);
            // The gain comes from that level's row in the level table, using the column whose name
            // is the stat type's enum name.
            float stateValue = 100 * Utility.GetValue<float>(m_GuardianLVData[nowLevel.ToString()], ((ENUM.StatType)stateType).ToString()) / 100;
            // Several levels can hit the same stat type, so their values add up under one key.
            if (stateAdditionDic.ContainsKey(stateType)) {
                stateAdditionDic[stateType] += stateValue;
            } else {
                stateAdditionDic.Add(stateType, stateValue);
            }
        }
    }

    #region Refresh UI

    private void RefreshUI() {
        SetLv();

        CreateCostItemAndSetInfo();
        CreateAdditionAndSetInfo();
    }

    private void SetLv() {
        int ori = GameAPI.Instance.GetPlayer_Guardian().guardian_data[guardianId].guardian_lv;
        beforeLvText.text = "Lv." + ori.ToString();
        afterLvText.text = "Lv." + finalLv.ToString();
    }

    private void CreateCostItemAndSetInfo() {
        for(int i = 0;i < MAX_COST_ITEM_COUNT;i++) {
            // Zero costs get no row, so the popup shows only the slots that are actually spent.
            if (totalCostArray[i] != 0) {
                GameObject childObj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(COST_ITEM_OBJECT_TAG, costItemObj, m_CostItemObjList);
                if (i == 0) {
                    // Slot 0 is shown as currency id "1" with no long-press detail, unlike the
                    // item slots.
                    childObj.GetComponent<Item_OneSlot>().SetInfo(1.ToString(), totalCostArray[i], ENUM.ItemOneSlotType.Currency, null);
                } else {
                    childObj.GetComponent<Item_OneSlot>().SetInfo("glv_improver_" + i, totalCostArray[i], ENUM.ItemOneSlotType.Item, null).EnableLongPressShowItemDetail();
                }
                childObj.SetActive(true);
            }
        }
    }

    private void CreateAdditionAndSetInfo() {
        // One row per stat type, in the dictionary's enumeration order.
        foreach (int index in stateAdditionDic.Keys) {
            GameObject childObj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(ADDITION_OBJECT_TAG, additionObj, m_AdditionObjList);
            Utility.GetComponent<Image>(childObj, "Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.FIGHTING_ICON_DEFAULT_NAME + index);
            Utility.GetComponent<Text>(childObj, "Title_Text").text = MonoBehaviourSingleton<DataManager>.Instance.GetValueTypeString(index) + "：";
            Utility.GetComponent<Text>(childObj, "Value_Text").text =  " +" + MonoBehaviourSingleton<DataManager>.Instance.GetValueString(index, stateAdditionDic[index], true);
            MonoBehaviourSingleton<DataManager>.Instance.GetValueString(index, stateAdditionDic[index], false);
            childObj.SetActive(true);
        }     
    }
    #endregion

    /// <summary>
    /// 設定戰力圖戰力參數
    /// </summary>
    private void SetPowerShowPower() {
        // When a recheck is already pending, the previous "after" value becomes the new "before";
        // otherwise the current party power is computed fresh.
        MonoBehaviourSingleton<DataManager>.Instance.TmpPowerBeforeLvUp = MonoBehaviourSingleton<DataManager>.Instance.ShouldRecheckCharacterPower ? MonoBehaviourSingleton<DataManager>.Instance.TmpPowerAfterLvUp : MonoBehaviourSingleton<DataManager>.Instance.GetTotalPowerOfUsingParty();
        // The "after" value is taken straight from the server response.
        MonoBehaviourSingleton<DataManager>.Instance.TmpPowerAfterLvUp = GameAPI.Instance.GetPlayer_Guardian_One_Key_Lv_Up().power_after;
    }
    #endregion
}
