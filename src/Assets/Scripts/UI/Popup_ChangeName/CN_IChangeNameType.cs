/*
 * Base for the name-change behaviours: it holds the view, the character limit, the first-time
 * flag, the cost and the entered name, and supplies the shared name validation. Subclasses
 * override the virtual hooks, which do nothing here.
 */
using UnityEngine;
using ElneRo;
using ENUM;

public class IChangeNameType
{
    protected ChangeNameView m_view;
    private string m_nameStr;
    public int max_textCount;
    protected bool isFirst;
    /// <summary>
    /// Default cost; each subclass overwrites it in SetUI before it is shown or compared.
    /// </summary>
    public int quartzAmount = 300;
    /// <summary>
    /// Byte allowance per character, multiplied by max_textCount in CheckText.
    /// </summary>
    public readonly int _byte = 3;

    public IChangeNameType(ChangeNameView _view, int _maxCount, bool _isFirst)
    {
        m_view = _view;
        max_textCount = _maxCount;
        isFirst = _isFirst;
    }

    public string nameStr
    {
        set { m_nameStr = value; }
        get { return m_nameStr; }
    }


    //檢查名稱正確性
    public bool CheckText(string _name)
    {
        //空白文字
        if (!Utility.StringCheck(_name))
        {
            // Three checks run in order and the first failure shows its message and returns false:
            // blank text, then length, then disallowed words.
            MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(
                Localization.GetString("016000012"), Localization.GetString("040000009"), MessageType.Confirm);
            return false;
        }

        //文字數量
        if (!MonoBehaviourSingleton<GameManager>.Instance.CheckTextBytes(_name, _byte * max_textCount)
            || _name.Length > max_textCount)
        {
            // Two limits apply: at most _byte * max_textCount bytes and max_textCount characters.
            // With the limit of 8 used by Popup_ChangeName that is 24 bytes and 8 characters, so a
            // 9-character name fails even if its bytes fit.
            MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(
                Localization.GetString("016000012"), Localization.GetString("024000097"), MessageType.Confirm);
            return false;
        }
        //需避免的字詞
        if (!MonoBehaviourSingleton<GameManager>.Instance.CheckTextLegal(_name))
        {
            MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(
                Localization.GetString("016000012"), Localization.GetString("024000036"), MessageType.Confirm);
            return false;
        }
        return true;
    }

    //  ------ virtual ----------
    public virtual void SetLocalization()
    {
    }

    public virtual void RegisterBtnEvent()
    {
    }
    public virtual void SetUI()
    {
    }
    public virtual void SendName()
    {
    }
    public virtual void OnClick(GameObject btn)
    {
    }
    public virtual void Reset()
    {
        
    }
}
