/*
 * Shows a preview of a one-key level-up and lets the player confirm it or back out. SetInfo stores
 * the unit, its level and exp before and after, the exp needed for the next level, the materials
 * used and the power before the change. In spawns a pooled slot for each material. Confirm sends
 * the strengthen request, and a successful reply refreshes the forging panel. Close writes the
 * earlier level and exp back and returns each material count to the player's items.
 */
using MasterClass;
using ElneRo;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Popup_OneKeyLevelUp:角色一鍵強化功能增強頁面
/// </summary>
public class Popup_OneKeyLevelUp : GamePanel
{
    #region 本頁物件
    public GameObject itemOneSlot_obj;
    public GameObject close_btn;
    public GameObject confirm_btn;
    public Image exp_image;
    public Text title_text;
    public Text msg_text;
    public Text beforeLv_text;
    public Text afterLv_text;
    public Text exp_text;
    #endregion

    #region 暫存用物件
    private string unitID;
    private int beforeLevel;
    private int afterLevel;
    private int beforeExp;
    private int afterExp;
    private int nextExp;
    private Dictionary<string, Item_Data> item_data;
    #endregion

    #region INIT
    /// <summary>
    /// Pool tag that ties spawned slots to the DespawnList call in OnOut.
    /// </summary>
    public readonly string MATERIAL_ITEM_TAG = "MATERIAL_ITEM_TAG";

    private List<GameObject> itemList = new List<GameObject>();
    /// <summary>
    /// Item ID mapped to count. SetInfo replaces it with the dictionary passed in by the caller.
    /// </summary>
    private Dictionary<string, int> materialList = new Dictionary<string, int>();
    private List<ENUM.MasterData> resetList = new List<ENUM.MasterData>();
    private int beforePower;
    #endregion

    // Use this for initialization
    void Start()
    {
        // Assigns with = rather than +=, replacing any handler already on these buttons.
        EventListener.Get(close_btn).onClick = OnClick;
        EventListener.Get(confirm_btn).onClick = OnClick;
    }

    public override void In()
    {
        // Relies on SetInfo having filled materialList before In runs.
        CreateMaterialItem();
        base.In();
    }

    protected override void OnOut()
    {
        // Returns every slot spawned in CreateMaterialItem to the pool.
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(MATERIAL_ITEM_TAG, itemList);
    }

    public override void Out(UnityEngine.Events.UnityAction action)
    {
        MonoBehaviourSingleton<MasterDataManager>.Instance.ResetMasterData(resetList);
        base.Out(action);
    }

    public override void SetInfo(params object[] _data)
    {
        //取得MasterData
        item_data = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Item_Data>>(ENUM.MasterData.item_data, resetList);

        // Expected argument layout: [0] unit ID, [1] and [2] the level before and after, [3] and
        // [4] the exp before and after, [5] the exp for the next level, [6] the material
        // dictionary, [7] the power before.
        unitID = Utility.LoadString(_data[0], string.Empty);
        beforeLevel = Utility.LoadInt(_data[1], 0);
        afterLevel = Utility.LoadInt(_data[2], 0);
        beforeExp = Utility.LoadInt(_data[3], 0);
        afterExp = Utility.LoadInt(_data[4], 0);
        nextExp = Utility.LoadInt(_data[5], 0);
        // A direct cast, so any argument that is not a Dictionary<string, int> throws.
        materialList = (Dictionary<string, int>)_data[6];
        beforePower = Utility.LoadInt(_data[7], 0);
        SetUI();
    }

    private void SetUI()
    {
        //文字
        title_text.text = Localization.GetString("036000155");
        msg_text.text = Localization.GetString("036000156");

        beforeLv_text.text = beforeLevel.ToString();
        afterLv_text.text = afterLevel.ToString();
        // The fill is the float ratio of the after exp to the next exp: 30 of 120 gives 0.25.
        exp_image.fillAmount = (float)afterExp / (float)nextExp;
        exp_text.text = afterExp + "/" + nextExp;
        //按鈕文字
        close_btn.GetComponent<Text>("Text").text = Localization.GetString("005000037");
        confirm_btn.GetComponent<Text>("Text").text = Localization.GetString("016000005");
    }

    /// <summary>
    /// 創建材料道具物件
    /// </summary>
    private void CreateMaterialItem()
    {
        // Only clears the list; the objects themselves were returned to the pool in OnOut.
        itemList.Clear();

        foreach (string key in materialList.Keys)
        {
            GameObject itemObj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(MATERIAL_ITEM_TAG, itemOneSlot_obj, itemList);
            itemObj.SetActive(true);

            // Each slot shows one material ID with its count, and a long press opens the item
            // detail.
            itemObj.GetComponent<Item_OneSlot>().SetInfo(key, materialList[key]).EnableLongPressShowItemDetail();
        }
    }

    /// <summary>
    /// 角色強化回呼
    /// </summary>
    /// <param name="isSuccess"></param>
    private void OnPlayer_Unit_Strengthen(bool isSuccess, int errorCode, object userData)
    {
        // Only success is handled here; on failure the popup stays open.
        if (isSuccess)
        {
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.OneKeyLevelUp);

            MonoBehaviourSingleton<CharacterStatManager>.Instance.ShouldCheckPower(unitID);
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Forging_Main>(ENUM.GamePanelType.Forging, ENUM.PanelType.Main).CheckPlayLevelUpAnimation(afterLevel > beforeLevel);
            // Only the level is written locally here, not the exp.
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data[unitID].lv = afterLevel;

            //升級則顯示戰力
            if (afterLevel > beforeLevel)
                MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Forging_Main>(ENUM.GamePanelType.Forging, ENUM.PanelType.Main).ShowPowerUpShow(beforePower, (MonoBehaviourSingleton<CharacterStatManager>.Instance.GetPower(unitID) - beforePower), 1);


            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Forging_Main>(ENUM.GamePanelType.Forging, ENUM.PanelType.Main).charUpGrade.SetInfo();
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Forging_Main>(ENUM.GamePanelType.Forging, ENUM.PanelType.Main).charInfo.SetExp();
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Forging_Main>(ENUM.GamePanelType.Forging, ENUM.PanelType.Main).charInfo.SetCharInfo();
        }
    }

    #region 按鈕事件
    private void OnClick(GameObject btn)
    {
        // Close plays the close sound; confirm plays the common one.
        string seString = (btn == close_btn ? CONST.SE_Close : CONST.SE_Common);
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(seString);

        if (btn == close_btn)
        {
            // Writes the earlier level and exp back to the local unit and returns every material
            // count.
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data[unitID].lv = beforeLevel;
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data[unitID].exp = beforeExp;

            //恢復原本
            foreach (var key in materialList.Keys)
                MonoBehaviourSingleton<DataManager>.Instance.AddPlayerItem(key, materialList[key]);

            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.OneKeyLevelUp);
        }
        else if (btn == confirm_btn)
        {
            //送強化要求
            MonoBehaviourSingleton<GameAPI>.Instance.Player_Unit_Strengthen(Utility.LoadInt(unitID, 0), materialList, OnPlayer_Unit_Strengthen);
        }
    }
    #endregion
}
