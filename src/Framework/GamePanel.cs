using UnityEngine;
using UnityEngine.Events;
using ElneRo;

/// <summary>
/// Base of every panel part (X_Main, X_Top, X_Bottom) and pop-up (Popup_Y) that PanelManager loads.
/// In() shows it, Out(action) hides it and then calls action; GamePanelManager calls the focus hooks.
/// </summary>
public class GamePanel : MonoBehaviour
{
    // 面板的進出場動畫
    [SerializeField] protected Animation panelAnimation;

    private bool m_IsIn;

    /// <summary>
    /// 面板顯示中 (In之後, Out之前)
    /// </summary>
    public bool IsIn { get { return m_IsIn; } }

    /// <summary>
    /// 彈出視窗的類型 (GamePanelManager.PlayPopup時設定)
    /// </summary>
    public ENUM.PopPanelType popPanelType { get; internal set; }

    /// <summary>
    /// 面板Canvas的排序 (粒子等Renderer排在面板之上用)
    /// </summary>
    public int Depth
    {
        get
        {
            Canvas canvas = GetComponent<Canvas>();
            return canvas != null ? canvas.sortingOrder : 0;
        }
    }

    protected PanelManager PanelM { get { return MonoBehaviourSingleton<PanelManager>.Instance; } }
    protected GameManager GM { get { return MonoBehaviourSingleton<GameManager>.Instance; } }
    protected DataManager DM { get { return MonoBehaviourSingleton<DataManager>.Instance; } }
    protected MasterDataManager MasterDataM { get { return MonoBehaviourSingleton<MasterDataManager>.Instance; } }
    protected PoolManager PM { get { return MonoBehaviourSingleton<PoolManager>.Instance; } }
    protected AudioManager AM { get { return MonoBehaviourSingleton<AudioManager>.Instance; } }

    /// <summary>
    /// 顯示面板
    /// </summary>
    public virtual void In()
    {
        m_IsIn = true;
        gameObject.SetActive(true);
        OnIn();
    }

    /// <summary>
    /// 隱藏面板, 隱藏後執行action
    /// </summary>
    public virtual void Out(UnityAction action = null)
    {
        m_IsIn = false;
        OnOut();
        gameObject.SetActive(false);
        if (action != null)
        {
            action();
        }
    }

    /// <summary>
    /// 設定面板資訊 (PanelManager.SetPanelInfo / SetPopPanelInfo)
    /// </summary>
    public virtual void SetInfo(params object[] data)
    {
    }

    /// <summary>
    /// 上層的彈出視窗都已關閉, 面板重新取得焦點
    /// </summary>
    public virtual void OnFocus()
    {
    }

    /// <summary>
    /// 彈出視窗開在面板上方
    /// </summary>
    public virtual void OnLoseFocus()
    {
    }

    /// <summary>
    /// 面板沿用到另一個GamePanelType (例: 共用的Member_Top)
    /// </summary>
    public virtual void OnUpdated()
    {
    }

    protected virtual void OnIn()
    {
    }

    protected virtual void OnOut()
    {
    }
}
