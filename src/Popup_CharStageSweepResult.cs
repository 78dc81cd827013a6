/// <summary>
/// 角色關卡掃蕩結果 (CharStage_OneSlot掃蕩後: stage_id, 掃蕩次數): 同主線關卡掃蕩結果, 關閉後更新角色關卡
/// </summary>
public class Popup_CharStageSweepResult : Popup_StageSweepResult
{
    /// <summary>
    /// This subclass's own tag for the base class's reward items.
    /// </summary>
    protected override string ITEM_TAG { get { return "CharStageSweepResult_ITEM_TAG"; } }

    protected override void Close()
    {
        PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.CharStageSweepResult);
        // Closes this popup type and then refreshes the character stage list.
        PanelManager.Instance.GetPanelScript<CharStage_Main>(ENUM.GamePanelType.CharStage, ENUM.PanelType.Main).RefreshStageInfo();
    }
}
