using ElneRo;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 洞窟本層敵人的簡易顯示 (Cave_Main): 頭像與等級
/// </summary>
public class SimpleEnemy : MonoBehaviour
{
    public RawImage head_RawImage;
    public Text lv_Text;

    public void SetEnemyInfo(string enemyID, int lv)
    {
        MonoBehaviourSingleton<GameManager>.Instance.SetCharTexture(ENUM.CharDisplayType.narrow, enemyID, head_RawImage);
        lv_Text.text = "Lv." + lv;
    }
}
