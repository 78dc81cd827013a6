/*
 * Fills one buff row. The name and description are localization keys looked up through
 * Localization, the icon is loaded by sprite name, and the stack count gets an x prefix, so 3
 * shows as x3.
 */
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 洞窟已取得的增益一格 (Popup_CaveBuffList): 名稱、說明、圖示與層數
/// </summary>
public class BuffListControl : MonoBehaviour
{
    public Image icon_Image;
    public Text name_Text;
    public Text info_Text;
    public Text count_Text;

    public void SetBuffList(string buffName, string buffInfo, string statusIcon, int count)
    {
        name_Text.text = Localization.GetString(buffName);
        info_Text.text = Localization.GetString(buffInfo);
        icon_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(statusIcon);
        count_Text.text = "x" + count;
    }
}
