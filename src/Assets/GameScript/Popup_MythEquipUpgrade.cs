/*
 * Shows a myth equipment's icon before and after an upgrade along with its name, and closing it
 * refreshes the target equipment UI on the main myth panel.
 */
using UnityEngine;
using UnityEngine.UI;
using ElneRo;

/// <summary>
/// 神裝進階：顯示升級前後的神裝圖示與名稱
/// </summary>
public class Popup_MythEquipUpgrade : GamePanel
{
    public GameObject closeBtnObj;
    public Image beforeEquipImage;
    public Image afterEquipImage;
    public Text equipNameText;

    private void Awake()
    {
        // The only button, so any click plays the close sound and closes.
        EventListener.Get(closeBtnObj).onClick = OnClickFunction;
    }

    public override void SetInfo(params object[] _data)
    {
        // _data[0] and _data[1] are sprite names for the two icons, and _data[2] is the name text.
        beforeEquipImage.sprite = SpriteManager.Instance.LoadSprite((string)_data[0]);
        afterEquipImage.sprite = SpriteManager.Instance.LoadSprite((string)_data[1]);
        equipNameText.text = (string)_data[2];
    }

    private void OnClickFunction(GameObject clickedObj)
    {
        AudioManager.Instance.PlayEffect(CONST.SE_Close);
        PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.MythEquipUpgrade);
        PanelManager.Instance.GetPanelScript<MythEquip_Main>(ENUM.GamePanelType.MythEquip, ENUM.PanelType.Main).RefreshTargetEquipUI();
    }
}
