/*
 * Shows a chapter tip with localized title and content from map_reward_data. It shows either the
 * close button or the confirm button, chosen by the caller. The master table is loaded into
 * m_ResetList, so Out releases it again. Either button plays a sound, releases the button lock and
 * closes the popup, then tells Stage_Main to clear its new-unit flag and run CheckEvent.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ElneRo;

/// <summary>
/// 章節提示 (名將的足跡): 章節的獎勵角色與說明 (map_reward_data), 關閉後關卡地圖繼續檢查劇情
/// SetInfo: model_id, 章節ID, 是否顯示關閉按鈕
/// </summary>
public class Popup_ChapterTip : GamePanel
{
    public Text titleText;
    public Text contentText;
    public GameObject closeBtnObj;
    public GameObject confirmBtnObj;

    private List<ENUM.MasterData> m_ResetList = new List<ENUM.MasterData>();

    void Awake()
    {
        EventListener.Get(closeBtnObj).onClick = OnClickFunction;
        EventListener.Get(confirmBtnObj).onClick = OnClickFunction;
    }

    public override void SetInfo(params object[] _data)
    {
        // _data[0] is not read here; the area id is at [1] and the button choice at [2].
        string areaId = (string)_data[1];
        bool isShowCloseBtn = (bool)_data[2];
        // Passing m_ResetList records this table so that Out can release it.
        Dictionary<string, MasterClass.Map_Reward_Data> mapRewardData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Map_Reward_Data>>(ENUM.MasterData.map_reward_data, m_ResetList);

        titleText.text = Localization.GetString(mapRewardData[areaId].title_word);
        contentText.text = Localization.GetString(mapRewardData[areaId].content_word);
        // Exactly one of the two buttons is visible.
        closeBtnObj.SetActive(isShowCloseBtn);
        confirmBtnObj.SetActive(!isShowCloseBtn);
    }

    public override void Out(UnityEngine.Events.UnityAction action = null)
    {
        // Master data is released before the base close runs.
        MasterDataManager.Instance.ResetMasterData(m_ResetList);
        base.Out(action);
    }

    private void OnClickFunction(GameObject btn)
    {
        AudioManager.Instance.PlayEffect(btn == closeBtnObj ? CONST.SE_Close : CONST.SE_Common);
        // The button lock is released before closing so the stage map can respond again.
        GameManager.Instance.SetButtonLock(false);
        PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.ChapterTip);

        Stage_Main stageMain = PanelManager.Instance.GetPanelScript<Stage_Main>(ENUM.GamePanelType.Stage, ENUM.PanelType.Main);
        stageMain.SetGetNewUnitEnd(false);
        stageMain.CheckEvent();
    }
}
