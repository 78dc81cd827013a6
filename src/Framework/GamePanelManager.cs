/*
 * Tracks which GamePanelInfo is showing, a history of earlier panels for Back, a set of panel
 * types to leave out of that history, and a stack of open pop-ups. Play swaps parts between the
 * old and new panel. Parts the new panel does not use go Out, new parts go In, and parts both use
 * that are already active get OnUpdated. Pop-ups stack with the newest last: opening a new type
 * takes focus from the layer below, and closing the top one gives it back. A Single scene load
 * stops coroutines and clears all of this state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using ElneRo;

/// <summary>
/// Shows the panels that PanelManager loaded: one GamePanelType at a time (its Main/Top/Bottom parts),
/// pop-ups over it, the list of past panels behind Back.
/// </summary>
public class GamePanelManager : MonoBehaviourSingleton<GamePanelManager>
{
    /// <summary>
    /// Null until the first Play and again after a Single scene load.
    /// </summary>
    private CLASS.GamePanelInfo m_CurrentPanel;
    /// <summary>
    /// Appended in order and not checked for duplicates, so one type can appear more than once.
    /// </summary>
    private List<CLASS.GamePanelInfo> m_PastPanelList = new List<CLASS.GamePanelInfo>();
    /// <summary>
    /// Each type here is consumed by the next Play that leaves it, and that departure adds nothing
    /// to history.
    /// </summary>
    private List<ENUM.GamePanelType> m_ExcludeList = new List<ENUM.GamePanelType>();

    // 開啟中的彈出視窗 (最後一個在最上層)
    private List<ENUM.PopPanelType> m_PopupTypeList = new List<ENUM.PopPanelType>();
    /// <summary>
    /// Holds the same keys as m_PopupTypeList, so lookups by any listed type succeed.
    /// </summary>
    private Dictionary<ENUM.PopPanelType, GamePanel> m_PopupDict = new Dictionary<ENUM.PopPanelType, GamePanel>();

    /// <summary>
    /// True from Play until fadeDuration passes, or whatever SetTransition last set.
    /// </summary>
    private bool m_InTransition;

    public CLASS.GamePanelInfo CurrentPanel { get { return m_CurrentPanel; } }
    public List<CLASS.GamePanelInfo> PastPanelList { get { return m_PastPanelList; } }
    public bool InTransition { get { return m_InTransition; } }

    public ENUM.PopPanelType CurrentPopPanelType
    {
        // The last entry is the topmost pop-up; None when no pop-up is open.
        get { return m_PopupTypeList.Count > 0 ? m_PopupTypeList[m_PopupTypeList.Count - 1] : ENUM.PopPanelType.None; }
    }

    protected override void OnAwake()
    {
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    protected override void OnDestroy()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
        base.OnDestroy();
    }

    /// <summary>
    /// 換場景後舊場景的面板都已不在
    /// </summary>
    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // Additive loads keep the existing panels alive, so the state is kept.
        if (mode != LoadSceneMode.Single)
        {
            return;
        }
        // Stops a pending Transition so it cannot change m_InTransition after the reset.
        StopAllCoroutines();
        m_InTransition = false;
        m_CurrentPanel = null;
        m_PastPanelList.Clear();
        m_ExcludeList.Clear();
        m_PopupTypeList.Clear();
        m_PopupDict.Clear();
    }

    #region Panel
    /// <summary>
    /// 切換到info的面板: 前一個面板記入PastPanelList (排除清單內的除外), 不共用的部件Out, 新部件In,
    /// 兩者共用的部件OnUpdated. fadeDuration秒內InTransition為true.
    /// </summary>
    public void Play(CLASS.GamePanelInfo info, float fadeDuration = 0.0f)
    {
        if (info == null)
        {
            return;
        }

        // Cancels an earlier Transition so its wait cannot end this transition early.
        StopAllCoroutines();
        m_InTransition = true;

        CLASS.GamePanelInfo lastInfo = m_CurrentPanel;
        m_CurrentPanel = info;

        // History changes only when the type changes; replaying the same type adds nothing.
        if (lastInfo != null && lastInfo.type != info.type)
        {
            // Example: Back calls CheckExcludeList(A) while A is current, then Play(B). A is
            // removed from the exclude list and is not recorded.
            if (m_ExcludeList.Contains(lastInfo.type))
            {
                m_ExcludeList.Remove(lastInfo.type);
            }
            else
            {
                AddPastPanel(lastInfo);
            }
        }

        // A null lastInfo gives an empty list, so the first Play only brings parts In.
        List<GamePanel> lastPanels = GetPanels(lastInfo);
        List<GamePanel> newPanels = GetPanels(info);

        if (lastInfo != null && lastInfo.type == info.type)
        {
            // 同一面板再次顯示: 重新進場
            foreach (GamePanel panel in newPanels)
            {
                // A per-iteration copy gives each lambda its own panel.
                GamePanel target = panel;
                // Out runs the action after hiding, so each part goes inactive and comes back
                // through In and OnIn.
                target.Out(() => target.In());
            }
        }
        else
        {
            foreach (GamePanel panel in lastPanels)
            {
                if (!newPanels.Contains(panel))
                {
                    panel.Out();
                }
            }
            foreach (GamePanel panel in newPanels)
            {
                // A shared part that was hidden, for example by an earlier Out, is shown again
                // through In instead of OnUpdated.
                if (lastPanels.Contains(panel) && panel.gameObject.activeSelf)
                {
                    panel.OnUpdated();
                }
                else
                {
                    panel.gameObject.SetActive(true);
                    panel.In();
                }
            }
        }

        // 面板的系統教學 (SystemTutorial劇情, type_para_1為面板類型); 標題畫面時尚未取得劇情資料
        if (info.type != ENUM.GamePanelType.Title)
        {
            string storyID = MonoBehaviourSingleton<EventManager>.Instance.GetGamePanelStoryID(info.type);
            if (Utility.StringCheck(storyID))
            {
                MonoBehaviourSingleton<EventManager>.Instance.CheckEvent(EventManager.StoryType.SystemTutorial, storyID);
            }
        }

        // Coroutines cannot start on an inactive object, so the transition then ends at once.
        if (fadeDuration > 0f && gameObject.activeInHierarchy)
        {
            StartCoroutine(Transition(fadeDuration));
        }
        else
        {
            m_InTransition = false;
        }
    }

    public void SetTransition(bool value)
    {
        m_InTransition = value;
    }

    private IEnumerator Transition(float duration)
    {
        yield return new WaitForSeconds(duration);
        m_InTransition = false;
    }

    /// <summary>
    /// Skips null entries and keeps each part once, even when several keys in panels hold the same
    /// part.
    /// </summary>
    private List<GamePanel> GetPanels(CLASS.GamePanelInfo info)
    {
        List<GamePanel> list = new List<GamePanel>();
        if (info == null || info.panels == null)
        {
            return list;
        }
        foreach (GamePanel panel in info.panels.Values)
        {
            if (panel != null && !list.Contains(panel))
            {
                list.Add(panel);
            }
        }
        return list;
    }
    #endregion

    #region Past Panel
    public void AddPastPanel(CLASS.GamePanelInfo info)
    {
        if (info != null)
        {
            m_PastPanelList.Add(info);
        }
    }

    public void RemovePastPanel(CLASS.GamePanelInfo info)
    {
        // LastIndexOf removes only the most recent occurrence of this info.
        int index = m_PastPanelList.LastIndexOf(info);
        if (index >= 0)
        {
            m_PastPanelList.RemoveAt(index);
        }
    }

    /// <summary>
    /// 從PastPanelList移除該類型的面板
    /// </summary>
    public void RemovePastPanel(ENUM.GamePanelType type)
    {
        // Removes every entry of that type, not just the latest.
        m_PastPanelList.RemoveAll(x => x.type == type);
    }

    public void ClearPastPanel()
    {
        m_PastPanelList.Clear();
    }

    /// <summary>
    /// 返回上一頁時: 離開的面板不記入PastPanelList
    /// </summary>
    public void CheckExcludeList(CLASS.GamePanelInfo info)
    {
        if (info != null && !m_ExcludeList.Contains(info.type))
        {
            m_ExcludeList.Add(info.type);
        }
    }

    public void ClearExcludePanel()
    {
        m_ExcludeList.Clear();
    }
    #endregion

    #region Popup
    /// <summary>
    /// 在目前面板上方開啟彈出視窗
    /// </summary>
    public void PlayPopup(ENUM.PopPanelType type, GamePanel panel)
    {
        if (panel == null)
        {
            return;
        }

        // Re-opening a type that is already open moves it to the top without calling LoseFocus.
        if (m_PopupTypeList.Contains(type))
        {
            m_PopupTypeList.Remove(type);
        }
        else
        {
            // Called before the Add, so it reaches the layer that is on top now.
            LoseFocus();
        }
        m_PopupTypeList.Add(type);
        m_PopupDict[type] = panel;
        panel.popPanelType = type;

        // Moves it last among its siblings, so it draws over them.
        panel.transform.SetAsLastSibling();
        panel.gameObject.SetActive(true);
        panel.In();
    }

    /// <summary>
    /// 關閉彈出視窗, 下一層(彈出視窗或面板)重新取得焦點
    /// </summary>
    public void ClosePopup(ENUM.PopPanelType type)
    {
        if (!m_PopupTypeList.Contains(type))
        {
            return;
        }

        // Read before removal, because afterwards CurrentPopPanelType would name the next layer.
        bool isTop = CurrentPopPanelType == type;
        GamePanel panel = m_PopupDict[type];
        m_PopupTypeList.Remove(type);
        m_PopupDict.Remove(type);

        if (panel != null)
        {
            panel.Out();
        }
        // Closing a lower pop-up leaves the top layer's focus unchanged.
        if (isTop)
        {
            Focus();
        }
    }

    public void CloseAllPopup()
    {
        if (m_PopupTypeList.Count <= 0)
        {
            return;
        }

        // Closes from the top of the stack down.
        for (int i = m_PopupTypeList.Count - 1; i >= 0; i--)
        {
            GamePanel panel = m_PopupDict[m_PopupTypeList[i]];
            if (panel != null)
            {
                panel.Out();
            }
        }
        m_PopupTypeList.Clear();
        m_PopupDict.Clear();
        // The list is empty now, so Focus reaches the current panel's parts.
        Focus();
    }

    private void Focus()
    {
        // While pop-ups are open, only the topmost one receives the hook.
        if (m_PopupTypeList.Count > 0)
        {
            GamePanel top = m_PopupDict[CurrentPopPanelType];
            if (top != null)
            {
                top.OnFocus();
            }
            return;
        }
        foreach (GamePanel panel in GetPanels(m_CurrentPanel))
        {
            panel.OnFocus();
        }
    }

    private void LoseFocus()
    {
        if (m_PopupTypeList.Count > 0)
        {
            GamePanel top = m_PopupDict[CurrentPopPanelType];
            if (top != null)
            {
                top.OnLoseFocus();
            }
            return;
        }
        foreach (GamePanel panel in GetPanels(m_CurrentPanel))
        {
            panel.OnLoseFocus();
        }
    }
    #endregion
}
