/*
 * Lets the player pick one of ten guild icons. SetInfo builds the localization key table and reads
 * whether an existing guild is being edited. It then spawns ten pooled icons named "1" to "10".
 * OnIn and any icon tap move a blinking effect under the chosen icon and store its name in
 * icon_id. The change button either sends an edit request to the server or passes the id to the
 * guild-creation panel, and closes in both cases. OnOut returns the icons to the pool and hides
 * the effect.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ElneRo;
using DG.Tweening;
using APIClass;
using ENUM;


/// <summary>
/// 設定公會圖示 頁面
/// </summary>
public class Popup_SetGuildIcon : GamePanel
{
    #region GameObject

    /// <summary>
    /// icon
    /// </summary>
    public GameObject icon_obj;
    /// <summary>
    /// 特效顯示物件
    /// </summary>
    public GameObject effect_obj;
    /// <summary>
    /// 變更圖示按鈕
    /// </summary>
    public GameObject change_btn;
    /// <summary>
    /// 關閉按鈕
    /// </summary>
    public GameObject close_btn;
    #endregion

    #region text
    /// <summary>
    /// 設定公會圖示 標題 公告
    /// </summary>
    public Text title_text;
    #endregion

    #region List
    /// <summary>
    /// Pool tag shared by the spawn in CreateIconList and the despawn in OnOut.
    /// </summary>
    private readonly string ICON_ITEM_TAG = "ICON_ITEM_OBJ";                                                    // 公會圖示PoolManager記錄的ID
    private List<GameObject> icon_list = new List<GameObject>();                                                // 公會圖示顯示
    #endregion

    #region Dictionary
    /// <summary>
    /// Maps short names to localization keys; it is filled once by ListInit.
    /// </summary>
    private Dictionary<string, string> keyList = new Dictionary<string, string>();                              // 多語言使用
    #endregion

    #region bool
    /// <summary>
    /// True when an existing guild's icon is being changed, false during guild creation; it picks
    /// the branch in OnClickFunction.
    /// </summary>
    private bool isChenageIcon;
    #endregion

    #region string
    /// <summary>
    /// Holds the selected icon's object name, "1" to "10", which is sent to the server or to the
    /// creation panel.
    /// </summary>
    public string icon_id = string.Empty;

    #endregion

    #region UnityDefault

    protected override void OnIn()
    {
        // 選到第一個公會圖示
        icon_id = icon_list[0].name;
        // icon_list[0] exists only after SetInfo has spawned the icons, so SetInfo must run before
        // the panel opens.
        SetSelect(icon_list[0]);
    }
    /// <summary>
    /// 關閉時做甚麼事
    /// </summary>
    protected override void OnOut()
    {
        // 回收物件池
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(ICON_ITEM_TAG, icon_list);

        // 清掉圖片避免出現在遊戲錄影/截圖功能上
        foreach(GameObject icon in icon_list)
        {
            icon.GetComponent<Image>().sprite = null;
        }
        // 關閉選取按鈕
        effect_obj.SetActive(false);
    }
    /// <summary>
    /// 事件初始化
    /// </summary>
    private void Start()
    {
        // 綁定按鈕點擊
        EventListener.Get(change_btn).onClick = OnClickFunction;
        // Both buttons share one handler, which branches on the clicked object.
        EventListener.Get(close_btn).onClick = OnClickFunction;

        // Started once here and looped forever, so the blink keeps running across openings.
        SelectEffect();
    }
    #endregion

    #region SET
    /// <summary>
    /// 設定所需參數
    /// </summary>
    /// <param name="_data"></param>
    public override void SetInfo(params object[] _data)
    {
        // Fills the keys only while the dictionary is empty, so repeated openings do not throw on
        // duplicate Add calls.
        ListInit();

        // 讀取資料

        isChenageIcon = Utility.LoadBool(_data[0]);         // 非創建公會用的話為true
        title_text.text = Localization.GetString(keyList["Title"]);
        Utility.GetComponent<Text>(change_btn, "Text").text = Localization.GetString(keyList["ChangeBtn"]);


        // 建立公會圖示顯示
        CreateIconList();
    }

    /// <summary>
    /// 設定公會圖示的list
    /// </summary>
    private void CreateIconList()
    {
        // The count is fixed at ten; index i becomes the name i + 1, which OnSelectIcon parses
        // back into the list position.
        for (int i = 0 ; i < 10; i++)
        {
            // 引用物件池
            GameObject icon = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(ICON_ITEM_TAG, icon_obj, icon_list);
            // 設定物件名稱
            icon.name = (i + 1).ToString();
            // 設定公會圖示的圖片
            SetGuildIconSprite(icon, i);
            // 設定EventListener
            EventListenerScroll.Get(icon).onClick -= OnSelectIcon;
            // Removing before adding keeps a single handler on pooled objects that are reused
            // between openings.
            EventListenerScroll.Get(icon).onClick += OnSelectIcon;
            // 顯示
            icon.SetActive(true);
        }
    }
    /// <summary>
    /// 讀取公會圖片
    /// </summary>
    /// <param name="icon_obj"></param>
    /// <param name="index"></param>
    private void SetGuildIconSprite(GameObject icon_obj, int index)
    {
        // Index 0 loads "guild_icon_guild1" and index 9 loads "guild_icon_guild10".
        Utility.GetComponent<Image>(icon_obj, "Icon_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("guild_icon_guild" + (index + 1));
    }
    /// <summary>
    /// 公會圖示的閃爍特效
    /// </summary>
    private void SelectEffect()
    {
        Sequence selectEffect = DOTween.Sequence();
        float alpha = 0.5f;
        // Alpha goes from 0.5 to 1 in 0.75s and back again; a loop count of -1 repeats this
        // without end, so each full blink takes 1.5s.
        selectEffect.Append(DOTween.To(() => alpha, x => alpha = x, 1f, 0.75f).SetEase(Ease.Linear).OnUpdate(() =>
        {
            effect_obj.transform.SetAlpha(alpha);
        })).SetLoops(-1, LoopType.Yoyo);
    }

    /// <summary>
    /// 設定點中的按鈕
    /// </summary>
    /// <param name="icon_obj"></param>
    public void SetSelect(GameObject icon_obj)
    {
        // 傳到點中icon的子下
        effect_obj.transform.SetParent(icon_obj.transform);
        // 位置歸零
        effect_obj.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
        // 大小
        effect_obj.transform.localScale = Vector3.one;
        // 位置在點中icon物件中的第1個
        effect_obj.transform.SetSiblingIndex(0);
        // 選擇效果顯示
        effect_obj.SetActive(true);
    }

    /// <summary>
    ///  Dictionary初始化
    /// </summary>
    private void ListInit()
    {
        if (keyList.Count == 0)
        {
            //key值 for 多語系
            keyList.Add("Title", "024000028");
            keyList.Add("ChangeBtn", "024000029");
            keyList.Add("SystemTitle", "016000012");
            keyList.Add("ChangeIconSuccess", "024000069");

        }
    }
    #endregion

    #region updateData

    /// <summary>
    /// 更改公會圖示回調
    /// </summary>
    private void OnSystem_Corps_Edit_Icon(bool isSuccess, int errorCode, object userData)
    {
        // On failure nothing happens; on success the guild lobby gets the new id and a confirm
        // message is shown.
        if (isSuccess)
        {
            // 刷新資料
            MonoBehaviourSingleton<PanelManager>.Instance.GetPopPanelScript<Popup_GuildLobby>(PopPanelType.GuildLobby).UpdateGuildIcon(icon_id);

            // 提示訊息
            MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString(keyList["SystemTitle"]), Localization.GetString(keyList["ChangeIconSuccess"]), MessageType.Confirm);
        }
    }
    #endregion

    #region 按鈕 function
    /// <summary>
    /// 按鈕回收事件分配
    /// </summary>
    /// <param name="btn"></param>
    private void OnClickFunction(GameObject btn)
    {
        // 按鈕點擊聲音
        string se = btn == close_btn ? CONST.SE_Close : CONST.SE_Common;
        // The close button plays the close sound, and every other button plays the common one.
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(se);

        if (btn == change_btn)
        {
            // Both branches are followed by closing this panel.
            if (isChenageIcon)
            {
                // 公會介面更改icon
                MonoBehaviourSingleton<GameAPI>.Instance.System_Corps_Edit_Icon(icon_id, OnSystem_Corps_Edit_Icon);
            }
            else
            {
                // 創建公會icon
                MonoBehaviourSingleton<PanelManager>.Instance.GetPopPanelScript<Popup_ALLGuildList>(PopPanelType.ALLGuildList).UpdateCreateGuildUI(icon_id);
            }
            // 關閉介面
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(PopPanelType.SetGuildIcon);
        }
        else if(btn == close_btn)
        {
            // 關閉介面
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(PopPanelType.SetGuildIcon);
        }
    }
    /// <summary>
    /// 公會圖示選擇
    /// </summary>
    /// <param name="btn"></param>
    private void OnSelectIcon(GameObject btn)
    {
        // A name such as "3" maps to icon_list[2], so only an icon at its matching position is
        // accepted; a non-numeric name makes int.Parse throw.
        if (btn == icon_list[int.Parse(btn.name) - 1])
        {
            icon_id = btn.name;
            SetSelect(btn);
        }
    }

    #endregion
}
