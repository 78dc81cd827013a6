/*
 * Fills a pooled list with one slot for each key in the cached Player_Event_Stage stage_data. The
 * list is rebuilt on every In and cleared on Out. RemoveOneSlotObj takes a single slot out and
 * closes the popup once none are left.
 */
using System.Collections.Generic;
using UnityEngine;
using ElneRo;

/// <summary>
/// 選擇活動關卡: 列出 Player_Event_Stage 的每個活動關卡 (ChoiceEventStage_OneSlot), 過期的格子由格子自己移除
/// </summary>
public class Popup_ChoiceEventStage : GamePanel
{
    public GameObject choiceEventStageOneSlot_obj;
    public GameObject close_btn;

    /// <summary>
    /// One pool key for every spawn and despawn call, so slots return to the same pool they came
    /// from.
    /// </summary>
    private const string CHOICE_EVENT_STAGE_ONESLOT_OBJECT_TAG = "CHOICE_EVENT_STAGE_ONESLOT_OBJECT_TAG";

    private List<GameObject> m_OneSlotObjList = new List<GameObject>();

    void Start()
    {
        EventListener.Get(close_btn).onClick = OnClickFunction;
    }

    public override void In()
    {
        CreateList();
        base.In();
    }

    public override void Out(UnityEngine.Events.UnityAction action = null)
    {
        ClearList();
        base.Out(action);
    }

    /// <summary>
    /// 移除已結束的活動關卡, 全部結束時關閉
    /// </summary>
    public void RemoveOneSlotObj(GameObject oneSlotObj)
    {
        // Resets the slot before it goes back to the pool, the same as ClearList does for each
        // slot.
        oneSlotObj.GetComponent<ChoiceEventStage_OneSlot>().Reset();
        m_OneSlotObjList.Remove(oneSlotObj);
        PoolManager.Instance.Despawn(CHOICE_EVENT_STAGE_ONESLOT_OBJECT_TAG, oneSlotObj);

        // Removing the last slot closes the popup, e.g. with two slots shown, the second removal
        // closes it.
        if (m_OneSlotObjList.Count == 0)
        {
            PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.ChoiceEventStage);
        }
    }

    void CreateList()
    {
        // Clears first so that calling In again does not stack new slots on those from an earlier
        // opening.
        ClearList();
        foreach (string eventStageTypeKey in GameAPI.Instance.GetPlayer_Event_Stage().stage_data.Keys)
        {
            GameObject obj = PoolManager.Instance.SpawnInList(CHOICE_EVENT_STAGE_ONESLOT_OBJECT_TAG, choiceEventStageOneSlot_obj, m_OneSlotObjList);
            obj.SetActive(true);
            obj.GetComponent<ChoiceEventStage_OneSlot>().SetInfo(eventStageTypeKey);
        }
    }

    void ClearList()
    {
        for (int i = 0; i < m_OneSlotObjList.Count; i++)
        {
            m_OneSlotObjList[i].GetComponent<ChoiceEventStage_OneSlot>().Reset();
        }
        PoolManager.Instance.DespawnList(CHOICE_EVENT_STAGE_ONESLOT_OBJECT_TAG, m_OneSlotObjList);
    }

    void OnClickFunction(GameObject btn)
    {
        if (btn == close_btn)
        {
            AudioManager.Instance.PlayEffect(CONST.SE_Close);
            PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.ChoiceEventStage);
        }
    }
}
