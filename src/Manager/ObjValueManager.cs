/*
 * Fills title and value Text components on a UI object, finding them by child name through
 * Utility.GetComponent.
 */
using UnityEngine;
using UnityEngine.UI;
using ElneRo;

public class ObjValueManager : MonoBehaviourSingleton<ObjValueManager>
{
    public void SetText(GameObject go, string title, string value)
    {
        Utility.GetComponent<Text>(go, "Title_Text").text = title;

        // When no Value_Text is found, the value goes to the first child of Title_Text, which must
        // have a Text component.
        if (Utility.GetComponent<Text>(go, "Value_Text") == null)
        {
            Utility.GetComponent<Text>(go, "Title_Text").transform.GetChild(0).GetComponent<Text>().text = value;
        }
        else
        {
            Utility.GetComponent<Text>(go, "Value_Text").text = value;
        }
    }

    /// <summary>
    /// All three named Text components must exist on the object.
    /// </summary>
    public void SetText(GameObject go, string title, string content, string content2)
    {
        Utility.GetComponent<Text>(go, "Title_Text").text = title;
        Utility.GetComponent<Text>(go, "Value_Text").text = content;
        Utility.GetComponent<Text>(go, "PlusValue_Text").text = content2;
    }
}
