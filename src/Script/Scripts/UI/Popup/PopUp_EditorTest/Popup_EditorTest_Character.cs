/*
 * Edits one slot of a test party. SetInfo loads the slot's character from GameplayTestManager into
 * private fields and the input fields, then shows the panel. When editing of a field ends,
 * ValueCheck clamps level, star and quality and copies the value into the matching field. Clicking
 * load writes the fields back through SetParty, refreshes the editor popup's character view and
 * raises onConfirm. Cancel raises onCancel, and either click hides the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using ElneRo;
using ENUM;

public class EditorTest_Character : MonoBehaviour
{
    public delegate void CharacterDelegate(GameObject obj);
    public InputField id_Field;
    public InputField level_Field;
    public InputField star_Field;
    public InputField quality_Field;

    public GameObject load_Obj;
    public GameObject cancel_Obj;
    public CharacterDelegate onConfirm;
    public CharacterDelegate onCancel;
    /// <summary>
    /// The slot index is kept as text because party characters are looked up by a string key.
    /// </summary>
    private string m_Index;
    private string m_ID;
    private int m_Level;
    private int m_StarLV;
    private int m_QualityLV;

    public string ID
    {
        get
        {
            return m_ID;
        }
    }

    private void Start()
    {
        EventListener.Get(load_Obj).onClick = OnClick;
        EventListener.Get(cancel_Obj).onClick = OnClick;
        id_Field.onEndEdit.AddListener((a) => { ValueCheck(id_Field); });
        level_Field.onEndEdit.AddListener((a) => { ValueCheck(level_Field); });
        star_Field.onEndEdit.AddListener((a) => { ValueCheck(star_Field); });
        quality_Field.onEndEdit.AddListener((a) => { ValueCheck(quality_Field); });
    }

    public void SetInfo(int index)
    {
        m_Index = index.ToString();

        var character = GameplayTestManager.Instance.Party.character[m_Index.ToString()];
        m_ID = character.id;
        m_Level = character.level;
        m_StarLV = character.star_lv;
        m_QualityLV = character.quality_lv;


        // An id of "0" is shown as an empty field, but m_ID keeps "0" until the id field itself is
        // edited.
        id_Field.text = m_ID == "0" ? string.Empty : m_ID;
        level_Field.text = m_Level.ToString();
        star_Field.text = m_StarLV.ToString();
        quality_Field.text = m_QualityLV.ToString();

        gameObject.SetActive(true);
    }

    void ValueCheck(InputField target)
    {
        if (target == star_Field)
        {
            // Valid stars are 1 to 10. Anything else, including text that LoadInt reads as 0 or
            // less, is replaced by "1". For example, "12" becomes "1" and m_StarLV becomes 1.
            if (Utility.LoadInt(star_Field.text) > 10 || Utility.LoadInt(star_Field.text) <= 0)
                star_Field.text = "1";

            m_StarLV = Utility.LoadInt(star_Field.text);
        }
        else if (target == quality_Field)
        {
            // Quality follows the same rule with a valid range of 1 to 19.
            if (Utility.LoadInt(quality_Field.text) > 19 || Utility.LoadInt(quality_Field.text) <= 0)
                quality_Field.text = "1";

            m_QualityLV = Utility.LoadInt(quality_Field.text);
        }
        else if (target == level_Field)
        {
            // Level follows the same rule with a valid range of 1 to 99.
            if (Utility.LoadInt(level_Field.text) > 99 || Utility.LoadInt(level_Field.text) <= 0)
                level_Field.text = "1";

            m_Level = Utility.LoadInt(level_Field.text);
        }
        else if (target == id_Field)
        {
            // The id is stored exactly as typed, with no range check.
            m_ID = id_Field.text;
        }
    }

    void OnClick(GameObject obj)
    {
        if (obj == load_Obj)
        {
            // Values that were not edited still hold what SetInfo loaded, so they are written back
            // unchanged.
            GameplayTestManager.Instance.SetParty(m_Index, m_ID, m_Level, m_StarLV, m_QualityLV);
            PanelManager.Instance.GetPopPanelScript<Popup_EditorTest>(PopPanelType.EditorTest).RefreshCharacter();
            if (onConfirm != null)
            {
                onConfirm(gameObject);
            }
        }
        else if (obj == cancel_Obj)
        {
            if (onCancel != null)
            {
                onCancel(gameObject);
            }
        }

        // The panel hides after either registered click, even when no callback is set.
        gameObject.SetActive(false);
    }
}
