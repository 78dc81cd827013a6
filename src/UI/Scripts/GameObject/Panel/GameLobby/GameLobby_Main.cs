using System.Collections.Generic;
using UnityEngine;
using ElneRo;
using ENUM;

/// <summary>
/// 遊戲大廳: 登入後進入大廳時, 依序顯示待處理的彈出視窗 (關閉後由該視窗呼叫 CheckNextPopupQueue)
/// </summary>
public class GameLobby_Main : GamePanel
{
    private Queue<PopPanelType> m_PopupQueue = new Queue<PopPanelType>();
    private bool m_IsPopupQueueSet = false;

    // 主線關卡 (關卡地圖)
    public GameObject stage_btn;

    // 修練 (每日/角色/金幣經驗關卡等挑戰的選單)
    public GameObject improve_btn;

    void Awake()
    {
        EventListener.Get(stage_btn).onClick = OnClickFunction;
        EventListener.Get(improve_btn).onClick = OnClickFunction;
    }

    private void OnClickFunction(GameObject btn)
    {
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Common);
        if (btn == stage_btn)
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(GamePanelType.Stage);
        else if (btn == improve_btn)
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(GamePanelType.Improve);
    }

    public override void In()
    {
        if (!m_IsPopupQueueSet)
        {
            m_IsPopupQueueSet = true;
            SetPopupQueue();
        }
        base.In();
    }

    protected override void OnIn()
    {
        CheckNextPopupQueue();
    }

    /// <summary>
    /// 今日尚未簽到 (簽到圖示有紅點) 時先開啟簽到
    /// </summary>
    private void SetPopupQueue()
    {
        APIClass.Event_Lobby_Icon_List iconList = GameAPI.Instance.GetEvent_Lobby_Icon_List();
        if (iconList == null || iconList.lobby_icons == null || !iconList.lobby_icons.ContainsKey("sign_in"))
            return;

        APIClass.Event_Lobby_Icon_List.Icon_Data signIn = iconList.lobby_icons["sign_in"];
        if (signIn.is_active && signIn.is_spot_on)
            m_PopupQueue.Enqueue(PopPanelType.SignIn);
    }

    public void CheckNextPopupQueue()
    {
        if (m_PopupQueue.Count > 0)
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(m_PopupQueue.Dequeue());
    }

    /// <summary>
    /// 最後進入的關卡名稱, 尚未進入過關卡時為空字串
    /// </summary>
    public string GetStageAreaData()
    {
        CLASS.StageInfo stageInfo = MonoBehaviourSingleton<DataManager>.Instance.GetLastEnteredStageInfo();
        return stageInfo == null ? string.Empty : MonoBehaviourSingleton<DataManager>.Instance.GetStageName(stageInfo.stageId);
    }
}
