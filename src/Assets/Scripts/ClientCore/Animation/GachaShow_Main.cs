/*
 * Shows a gacha result as one pooled egg per drawn entry and keeps a second list of the eggs still
 * unopened. Each Egg_Slot reports back through RemoveFormListAndCheckEnd, and when that list
 * empties the skip button gives way to the close button. SetInfo must run before In, because In
 * builds the eggs from the stored draw list.
 */
using System.Collections.Generic;
using UnityEngine;
using ElneRo;
using ENUM;

/// <summary>
/// 轉蛋結果面板 (GamePanelType.GachaShow): 每個抽到的獎勵一顆蛋 (Egg_Slot), 點擊或略過後開蛋;
/// 全部開完才能離開, 抽到角色時離開前重新取得角色列表
/// </summary>
public class GachaShow_Main : GamePanel
{
    public GameObject egg_obj;
    public GameObject skip_btn;
    public GameObject close_btn;

    /// <summary>
    /// One pool key serves both spawning and despawning, so the eggs return to the pool they came
    /// from.
    /// </summary>
    private const string EGG_OBJ_NAME = "GACHASHOW_EGG_OBJ";

    private APIClass.Gacha_Draw.Draw_List[] m_DrawList;
    private APIClass.Gacha_List.Gacha_List_Data m_GachaData;
    /// <summary>
    /// Every egg spawned for the current show, which ClearEggs resets and despawns;
    /// m_ClosedEggObjList is the subset not yet opened.
    /// </summary>
    private List<GameObject> m_EggObjList = new List<GameObject>();
    private List<GameObject> m_ClosedEggObjList = new List<GameObject>();
    /// <summary>
    /// Cleared on each In so that a unit draw from an earlier show does not trigger a unit refresh
    /// now.
    /// </summary>
    private bool m_IsUpdateUnit;

    void Start()
    {
        EventListener.Get(skip_btn).onClick = OnClickFunction;
        EventListener.Get(close_btn).onClick = OnClickFunction;
    }

    /// <param name="_data">draw_list, gacha_Data, isReGacha</param>
    public override void SetInfo(params object[] _data)
    {
        // Only the first two elements are read; the casts throw if they arrive in another order or
        // type.
        m_DrawList = (APIClass.Gacha_Draw.Draw_List[])_data[0];
        m_GachaData = (APIClass.Gacha_List.Gacha_List_Data)_data[1];
    }

    public override void In()
    {
        m_IsUpdateUnit = false;
        CreateEggs();
        base.In();
    }

    public override void Out(UnityEngine.Events.UnityAction action = null)
    {
        ClearEggs();
        base.Out(action);
    }

    /// <summary>
    /// 抽到角色 (角色列表有變)
    /// </summary>
    public void SetUpdateUnit(bool isUpdateUnit)
    {
        m_IsUpdateUnit = isUpdateUnit;
    }

    /// <summary>
    /// 蛋開完時由Egg_Slot呼叫, 全部開完後顯示離開鈕
    /// </summary>
    public void RemoveFormListAndCheckEnd(GameObject eggObj)
    {
        // Removing an egg that is not in the list changes nothing, so a repeated report only
        // re-checks the count. For example, with three eggs, the third report brings the count to
        // 0 and swaps the buttons.
        m_ClosedEggObjList.Remove(eggObj);
        if (m_ClosedEggObjList.Count == 0)
        {
            skip_btn.SetActive(false);
            close_btn.SetActive(true);
        }
    }

    private void CreateEggs()
    {
        // Clearing first means re-entering replaces the old eggs instead of adding to them.
        ClearEggs();
        for (int i = 0; i < m_DrawList.Length; i++)
        {
            GameObject obj = PoolManager.Instance.SpawnInList(EGG_OBJ_NAME, egg_obj, m_EggObjList);
            m_ClosedEggObjList.Add(obj);
            obj.SetActive(true);

            Egg_Slot egg = obj.GetComponent<Egg_Slot>();
            egg.Init();
            egg.SetInfo(m_DrawList[i]);
            egg.PlayBgParticle();
            egg.PlayAnima();
        }
        // An empty draw list leaves nothing to open, so close shows at once and skip stays hidden.
        skip_btn.SetActive(m_ClosedEggObjList.Count > 0);
        close_btn.SetActive(m_ClosedEggObjList.Count == 0);
    }

    private void ClearEggs()
    {
        for (int i = 0; i < m_EggObjList.Count; i++)
        {
            m_EggObjList[i].GetComponent<Egg_Slot>().Reset();
        }
        PoolManager.Instance.DespawnList(EGG_OBJ_NAME, m_EggObjList);
        m_ClosedEggObjList.Clear();
    }

    private void OnClickFunction(GameObject btn)
    {
        if (btn == skip_btn)
        {
            AudioManager.Instance.PlayEffect(CONST.SE_Common);
            // Iterates over a copy because opening an egg can lead to RemoveFormListAndCheckEnd
            // removing from the live list, which would break a foreach over it.
            foreach (GameObject obj in new List<GameObject>(m_ClosedEggObjList))
            {
                obj.GetComponent<Egg_Slot>().OpenEgg(true);
            }
        }
        else if (btn == close_btn)
        {
            AudioManager.Instance.PlayEffect(CONST.SE_Close);
            // 回到抽的那個轉蛋機
            PanelManager.Instance.SetPanelInfo(GamePanelType.GachaInfo, PanelType.Main, m_GachaData.gacha_series_id);
            if (m_IsUpdateUnit)
            {
                // The result flags are ignored, so the panel goes back once the unit request
                // answers, whether it succeeded or not.
                GameAPI.Instance.Player_Unit((isSuccess, errorCode, userData) =>
                {
                    PanelManager.Instance.ShowPreviousPanel();
                });
            }
            else
            {
                PanelManager.Instance.ShowPreviousPanel();
            }
        }
    }
}
