/*
 * Popup panel that picks the player or guild name-change behaviour from its arguments and runs it
 * on the shared view. SetInfo must come before In, which calls SetUI on the chosen behaviour, and
 * OnOut resets the behaviour, drops it and clears the view.
 */
using UnityEngine.Events;
using ENUM;
using ElneRo;

public class Popup_ChangeName : GamePanel
{
    #region Variable
    public ChangeNameView m_view;
    private IChangeNameType changeName;
    #endregion


    // ------ override ------
    public override void SetInfo(params object[] _data)
    {
        switch ((ChangeNameType)_data[0])
        {
            case ChangeNameType.Player:
                // _data[1] is the first-time flag; both behaviours get a limit of 8 characters.
                changeName = new ChangePlayerName(m_view, 8, Utility.LoadBool(_data[1], false));
                break;
            case ChangeNameType.Guild:
                changeName = new ChangeGuildName(m_view, 8, Utility.LoadBool(_data[1], false));
                break;
        }
    }

    public override void In()
    {
        // Set before SetUI so the player first-time flow can change it to Event.
        GetComponent<UnityEngine.Canvas>().sortingLayerName = "UI";
        changeName.SetUI();
        base.In();
    }

    public override void Out(UnityAction action)
    {
        base.Out(action);
    }

    protected override void OnOut()
    {
        changeName.Reset();
        changeName = null;
        m_view.ResetUI();
    }
}
