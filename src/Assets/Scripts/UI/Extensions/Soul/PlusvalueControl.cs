/*
 * Fills one stat row with a before and an after value for a stat type: icon and title come from
 * the type, both values get a leading plus, and the arrow and after color depend on which value is
 * larger.
 */
using UnityEngine;
using UnityEngine.UI;
using ElneRo;

public class PlusvalueControl : MonoBehaviour, IReset
{
    public GameObject after_Obj;
    public Text beforeValue_Text,afterValue_Text,title_Text;
    public Image typeIcon_Image, arrow_Image;

    public const string GREENARROW = "member_icon_updatearrow";
    public const string REDARROW = "member_icon_declinearrow";

    /// <summary>
    /// Default before color; replaced by plusColor only when isNew and compare are both true.
    /// </summary>
    private Color originColor = new Color(245 / 255.0f, 1, 148 / 255.0f);
    private Color plusColor = new Color(166 / 255.0f, 1.0f, 100 / 255.0f);
    private Color minusColor = new Color(1.0f, 48 / 255.0f, 0);
    public void Reset()
    {
        typeIcon_Image.sprite = null;
        arrow_Image.sprite = null;
    }

    public void SetPlusValue(int type,float before,float after,bool isNew,bool compare = false)
    {
        typeIcon_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.FIGHTING_ICON_DEFAULT_NAME + type.ToString());
        beforeValue_Text.color = originColor;
        title_Text.text = MonoBehaviourSingleton<DataManager>.Instance.GetValueTypeString(type);
        beforeValue_Text.text = "+" + MonoBehaviourSingleton<DataManager>.Instance.GetValueString(type, before);
        afterValue_Text.text = "+" + MonoBehaviourSingleton<DataManager>.Instance.GetValueString(type, after);

        if (isNew && compare) {
            beforeValue_Text.color = plusColor;
        }

        // The after part is hidden only for a new row whose after value is 0.
        if(after == 0 && isNew)
        {
            after_Obj.SetActive(false);
        }
        else
        {
            after_Obj.SetActive(true);
        }

        // Equal values fall to the else branch, so 5 to 5 shows the red arrow and minus color.
        if (after > before)
        {
            arrow_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(GREENARROW);
            afterValue_Text.color = plusColor;
        }
        else
        {
            arrow_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(REDARROW);
            afterValue_Text.color = minusColor;
        }
    }
}
