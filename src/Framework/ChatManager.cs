using UnityEngine;
using ElneRo;

/// <summary>
/// 聊天室的管理: 開啟聊天視窗的按鈕 (聊天視窗開啟、劇情輸入名稱、重新遊戲時隱藏)
/// </summary>
public class ChatManager : MonoBehaviourSingleton<ChatManager>
{
    // 開啟聊天視窗的按鈕
    [SerializeField] private GameObject chat_btn;

    /// <summary>
    /// 顯示或隱藏聊天按鈕
    /// </summary>
    public void SetChatBtnActive(bool isActive)
    {
        if (chat_btn != null)
        {
            chat_btn.SetActive(isActive);
        }
    }
}
