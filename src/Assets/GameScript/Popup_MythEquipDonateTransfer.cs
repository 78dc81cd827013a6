/*
 * Reuses the donate popup's count picker but converts the chosen tokens through
 * System_Myth_Convert instead of upgrading an equipment, so SetInfo needs only the token id.
 */
using ElneRo;

/// <summary>
/// 神裝捐獻轉換：把持有的代幣轉換成公會幣 (數量的選擇同神裝捐獻)
/// </summary>
public class Popup_MythEquipDonateTransfer : Popup_MythEquipDonate
{
    public override void SetInfo(params object[] _data)
    {
        tokenId = (string)_data[0];
    }

    protected override ENUM.PopPanelType PopPanelType
    {
        get { return ENUM.PopPanelType.MythEquipDonateTransfer; }
    }

    /// <summary>
    /// 轉換選擇的代幣數量
    /// </summary>
    protected override void Donate()
    {
        GameAPI.Instance.System_Myth_Convert(tokenId, count, (isSuccess, errorCode, userData) =>
        {
            if (isSuccess)
            {
                // Deducts the chosen count itself, then closes and refreshes the token display on
                // the main myth panel.
                DataManager.Instance.DeductPlayerItem(tokenId, count);

                PanelManager.Instance.ClosePopPanel(PopPanelType);
                PanelManager.Instance.GetPanelScript<MythEquip_Main>(ENUM.GamePanelType.MythEquip, ENUM.PanelType.Main).RefreshTokenItem();
            }
        }, true);
    }
}
