/*
 * Builds one pooled slot for each AP item the player owns each time the popup opens and returns
 * them to the pool when it closes. Slots are named after their item key and filled by
 * APItem_OneSlot. Only the close button is wired to the click handler.
 */
using System.Collections.Generic;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 體力不足時的回復體力視窗: 列出玩家持有的AP道具 (APItem_OneSlot), 逐一使用
/// </summary>
public class Popup_RecoverStamina : GamePanel
{
    #region UI Object
    public Text titleText;
    public GameObject closeBtnObj;
    public GameObject apItemObj;
    #endregion

    #region Private Variable
    /// <summary>
    /// The same tag must be used for spawning and despawning so slots go back to the same pool.
    /// </summary>
    private const string AP_ITEM_TAG = "Popup_RecoverStamina_apItemObj";
    private List<GameObject> m_ApItemObjList = new List<GameObject>();
    #endregion

    private void Awake()
    {
        titleText.text = Localization.GetString("018000010"); //回復體力
        EventListener.Get(closeBtnObj).onClick = OnClickFunction;
    }

    public override void In()
    {
        // Slots are built before base.In so they exist when the panel appears.
        CreateApItems();
        base.In();
    }

    protected override void OnOut()
    {
        PoolManager.Instance.DespawnList(AP_ITEM_TAG, m_ApItemObjList);
    }

    private void CreateApItems()
    {
        // Clears earlier slots first, so opening again never leaves duplicates.
        PoolManager.Instance.DespawnList(AP_ITEM_TAG, m_ApItemObjList);
        // Walks the keys of the cached player item response and skips any key that is not an AP
        // item.
        foreach (string key in GameAPI.Instance.GetPlayer_Item().item_data.Keys)
        {
            if (!DataManager.Instance.CheckItemIsAPItem(key))
                continue;
            GameObject obj = PoolManager.Instance.SpawnInList(AP_ITEM_TAG, apItemObj, m_ApItemObjList);
            obj.name = key;
            obj.GetComponent<APItem_OneSlot>().SetAPItemInfo(key);
            obj.SetActive(true);
        }
    }

    private void OnClickFunction(GameObject clickedObj)
    {
        // The close sound plays for any click routed here, before the button check.
        AudioManager.Instance.PlayEffect(CONST.SE_Close);
        if (clickedObj == closeBtnObj)
        {
            PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.RecoverStamina);
        }
    }
}
