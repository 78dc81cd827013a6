/*
 * Shows the arena battle record popup: In() requests the record list and, only when it succeeds,
 * spawns one pooled row per record and then calls base.In(). Each row shows the opponent's name,
 * team power, rank and leader head, plus a win or lose icon, label and text gradient chosen from
 * battle_result. A slider mirrors the scroll view, and when the panel leaves, each row's sprite
 * and head texture are cleared before all rows go back to the pool.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using ElneRo;

public class Popup_ArenaReport : GamePanel
{
    /// <summary>
    /// Compared with the integer battle_result of each record; only 1 takes the win branch, and any
    /// other value takes the lose branch.
    /// </summary>
    private enum BattleResult
    {
        Lose = 0,
        Win = 1,
    };

    #region Public Property
    // 關閉 Button
    public GameObject closeBtnObj;

    // 對戰記收 Obj
    public GameObject reportObj;

    // 對戰記錄 Text
    public Text titleText;

    // 對戰記錄 ScrollRect
    public ScrollRect scrollRect;

    // 滑鼠滾輪 Slider
    public Slider slider;
    #endregion
    #region Private Property

    #region Pool parameters
    // 對戰記錄 Pool Tag
    private readonly string REPORT_OBJ_TAG = "REPORT_OBJ_TAG";
    // 對戰記錄 物件清單
    private List<GameObject> m_ReportObjList = new List<GameObject>();
    #endregion
    #region Texture parameters
    private const string WIN_SPRITE_NAME = "common_icon_winner";        // 勝利圖檔名稱

    private const string LOSE_SPRITE_NAME = "common_icon_fail";         // 失敗圖檔名稱

    /// <summary>
    /// The start and end colors become the top and bottom colors of the result text gradient.
    /// </summary>
    private Color winColorStart = ElneRo.Utility.HexToColor("ff7d02ff"); // 勝利顏色(起始)

    private Color winColorEnd = ElneRo.Utility.HexToColor("ffff00ff");   // 勝利顏色(結束)

    private Color loseColorStart = ElneRo.Utility.HexToColor("a7a7a7ff"); // 失敗顏色(起始)

    private Color loseColorEnd = ElneRo.Utility.HexToColor("f8f8ff");    // 失敗顏色(結束)
    #endregion
    #endregion

    #region Overrid Method
    /// <summary>
    /// Runs once per instance, so the close and scroll listeners are attached once for every
    /// opening of the popup.
    /// </summary>
    protected void Awake()
    {
        // 註冊按鈕事件
        RegisterBtnsEvent();

        // 本地化文字物件
        SetUILocalizationLabel();
    }

    /// <summary>
    /// On failure no rows are built and base.In() is not called.
    /// </summary>
    public override void In()
    {
        // 取得龍門對戰記錄
        ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.Player_Ranking_Realtime_Dojo((bool isSuccess, int errorCode, object userData) =>
        {
            if (isSuccess == true)
            {
                // 產生訊息物件
                CreateReportAndSetInfo();

                base.In();
            }
        }, true);
    }

    protected override void OnOut()
    {
        // The result sprite and head texture are cleared first, so pooled rows keep no reference
        // to them until the next spawn sets new ones.
        foreach (GameObject obj in m_ReportObjList)
        {
            ElneRo.Utility.GetComponent<Image>(obj, "Result/Image").sprite = null;
            ElneRo.Utility.GetComponent<RawImage>(obj, "Character/CharHead_RawImage").texture = null;
        }

        // 將舊有的生成物件重新緩存起來
        ElneRo.MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(REPORT_OBJ_TAG, m_ReportObjList);
    }

    protected override void OnIn()
    {
        // Starts the record list at the top each time the panel comes in.
        scrollRect.verticalNormalizedPosition = 1;
    }
    #endregion

    #region Private Method
    /// <summary>
    /// [私有] 註冊按鈕事件
    /// </summary>
    private void RegisterBtnsEvent()
    {
        EventListener.Get(closeBtnObj).onClick = OnClickFunction;

        // The scroll view and the slider update each other inverted, since
        // verticalNormalizedPosition is 1 at the top; e.g. scroll 0.25 gives slider 0.75.
        scrollRect.onValueChanged.AddListener((Vector2 a) => { ChangeScrollPos(); });
        slider.onValueChanged.AddListener((float a) => { ChangeSliderPos(); });
    }

    public void ChangeScrollPos()
    {
        slider.value = 1 - scrollRect.verticalNormalizedPosition;
    }

    public void ChangeSliderPos()
    {
        scrollRect.verticalNormalizedPosition = 1 - slider.value;
    }

    /// <summary>
    /// [私有] 本地化文字物件
    /// </summary>
    private void SetUILocalizationLabel()
    {
        titleText.text = ElneRo.Localization.GetString("025000008");  // 龍門對戰記錄
        // These labels are written on reportObj, the object passed as the source to SpawnInList
        // for every record row.
        ElneRo.Utility.GetComponent<Text>(reportObj, "Power/Title_Text").text = ElneRo.Localization.GetString("036000033");  // 戰力
        ElneRo.Utility.GetComponent<Text>(reportObj, "Rank/Title_Text").text = ElneRo.Localization.GetString("025000033");   // 排名
    }

    /// <summary>
    /// [私有] 點擊關閉按鈕(OneClick)
    /// </summary>
    public void OnClickFunction(GameObject clickedObj)
    {
        if (clickedObj == closeBtnObj)
        {
            ElneRo.MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Close);
            ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.ArenaReport);
        }
    }

    private void CreateReportAndSetInfo()
    {
        // Rows follow the order of dojo_list_data; each is named after the record's uid.
        foreach (var recordInfo in ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Ranking_Realtime_Dojo().dojo_list_data)
        {
            GameObject tmpObj = ElneRo.MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(REPORT_OBJ_TAG, reportObj, m_ReportObjList);
            tmpObj.name = recordInfo.uid;

            ElneRo.Utility.GetComponent<Text>(tmpObj, "PlayerName/Text").text = ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetNickName(recordInfo.nickname);
            ElneRo.Utility.GetComponent<Text>(tmpObj, "Power/Value_Text").text = recordInfo.team_power.ToString();
            ElneRo.Utility.GetComponent<Text>(tmpObj, "Rank/Value_Text").text = recordInfo.rank.ToString();

            // The leader head is loaded into the row's RawImage, which OnOut clears again before
            // the row returns to the pool.
            ElneRo.MonoBehaviourSingleton<ElneRo.AssetBundleManager>.Instance.LoadCharacterHead(recordInfo.leader_unit.unit_id, ElneRo.Utility.GetComponent<RawImage>(tmpObj, "Character/CharHead_RawImage"), null);

            // The win branch and the lose branch each set the same four properties, so a pooled
            // row never keeps the previous record's result.
            if (recordInfo.battle_result == (int)BattleResult.Win)
            {
                ElneRo.Utility.GetComponent<Image>(tmpObj, "Result/Image").sprite = ElneRo.MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(WIN_SPRITE_NAME);
                ElneRo.Utility.GetComponent<Text>(tmpObj, "Result/Text").text = ElneRo.Localization.GetString("025000011");
                ElneRo.Utility.GetComponent<TextGradient>(tmpObj, "Result/Text").topColor = winColorStart;
                ElneRo.Utility.GetComponent<TextGradient>(tmpObj, "Result/Text").bottomColor = winColorEnd;
            }
            else
            {
                ElneRo.Utility.GetComponent<Image>(tmpObj, "Result/Image").sprite = ElneRo.MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(LOSE_SPRITE_NAME);
                ElneRo.Utility.GetComponent<Text>(tmpObj, "Result/Text").text = ElneRo.Localization.GetString("025000010");
                ElneRo.Utility.GetComponent<TextGradient>(tmpObj, "Result/Text").topColor = loseColorStart;
                ElneRo.Utility.GetComponent<TextGradient>(tmpObj, "Result/Text").bottomColor = loseColorEnd;
            }
            tmpObj.SetActive(true);
        }
    }
    #endregion
}
