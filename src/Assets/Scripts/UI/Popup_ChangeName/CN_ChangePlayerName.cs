/*
 * Drives the name-change popup for the player's nickname, including the first-time naming flow
 * selected by isFirst. SetUI reads the rename cost from cached user info and configures the view,
 * adding the first-time background. Confirm validates the view's current name and chooses between
 * a free rename, a paid rename after confirmation, or the quartz shop prompt, while the random
 * button fills the field with a generated name. SendName sends the request and, on success,
 * updates the locally cached player data before handing off to the view.
 */
using UnityEngine;
using ENUM;

public class ChangePlayerName : IChangeNameType
{
    public ChangePlayerName(ChangeNameView _view, int _maxCount, bool _isFirst) : base(_view, _maxCount, _isFirst)
    {
        RegisterBtnEvent();
        m_view.SetLocalization();
    }
    public override void RegisterBtnEvent()
    {
        // btns
        EventListener.Get(m_view.confrim_btn).onClick = OnClick;
        EventListener.Get(m_view.cancel_btn).onClick = OnClick;
        // Only this behaviour registers the random-name button; the guild flow hides it.
        EventListener.Get(m_view.rand_btn).onClick = OnClick;
    }

    public override void SetUI()
    {
        quartzAmount = ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_User_Info().userinfo_data.rename_cost;
        m_view.SetUIByChangePlayerName(quartzAmount, isFirst);
        m_view.SetBackgroundByFirstInGame(isFirst);
    }

    /// <summary>
    /// Builds three localization keys from random numbers and joins their strings as adjective,
    /// separator, noun. Unity's int Random.Range excludes the upper bound, so adj is 1 to 500, noun
    /// 501 to 1000 and space 1001 to 1030. For adj 7, noun 642 and space 1005 the keys are
    /// 809000007, 809000642 and 809001005.
    /// </summary>
    private string GetRandomName()
    {
        int adj = Random.Range(1, 501);
        int noun = Random.Range(501, 1001);
        int space = Random.Range(1001, 1031);
        var adjStr = "809000" + string.Format("{0:000}", adj);
        var nounStr = "80900" + string.Format("{0:0000}", noun);
        var spaceStr = "80900" + string.Format("{0:0000}", space);
        return ElneRo.Localization.GetString(adjStr) + ElneRo.Localization.GetString(spaceStr) + ElneRo.Localization.GetString(nounStr);
    }

    public override void SendName()
    {
        ElneRo.MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Common);
        if (CheckText(nameStr))
        {
            ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.Player_Modify_Nickname(nameStr, (bool isSuccess, int errorCode, object userData) =>
            {
                if (isSuccess)
                {
                    // Keeps the cached player data in step with the server so later checks in
                    // OnClick see no free rename left and compare against the new nickname,
                    // without a refetch.
                    ElneRo.MonoBehaviourSingleton<EventManager>.Instance.isFirstSetName = isFirst;
                    ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.nickname_free = 0;
                    ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.nickname.str = nameStr;
                    ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.nickname.is_default = false;
                    m_view.UpdateUIByChangeNameSuccess(isFirst);
                }
            }, true, null);
        }
    }

    /// <summary>
    /// Nothing to hand back; the player flow loads no master data list in SetUI.
    /// </summary>
    public override void Reset()
    {
    }

    // btn method ---------------
    public override void OnClick(GameObject btn)
    {
        var audio = (btn == m_view.cancel_btn) ? CONST.SE_Close : CONST.SE_Common;
        ElneRo.MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(audio);

        //close btn
        if (btn == m_view.cancel_btn)
        {
            ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(PopPanelType.ChangeName);
        }
        // confirm btn
        else if (btn == m_view.confrim_btn)
        {
            nameStr = m_view.nowName;
            if (CheckText(nameStr))
            {
                if (nameStr == ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetPlayerNickname())
                {
                    ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(PopPanelType.ChangeName);
                    return;
                }

                // A free rename skips the cost check; in the first-time flow it is sent at once
                // without a confirmation dialog.
                if (ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.nickname_free > 0)
                {
                    if (isFirst)
                        SendName();
                    else
                        ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(ElneRo.Localization.GetString("016000012"),
                    ElneRo.Localization.GetString("021000019"), SendName, null);
                }
                else if (ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetPlayerTotalQuartz() >= quartzAmount)
                {
                    var msg = ElneRo.Localization.GetString("021000020", quartzAmount);
                    ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(ElneRo.Localization.GetString("016000012"), msg, SendName, null);
                }
                else
                {
                    ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(ElneRo.Localization.GetString("016000012"),
                        ElneRo.Localization.GetString("810000002"), ElneRo.MessageType.GotoBuyQuartz);
                }
            }
        }
        else if (btn == m_view.rand_btn)
        {
            // Only fills the field and nowName; the generated name is validated when confirm is
            // pressed.
            m_view.UpdatePlayerName(GetRandomName());
        }
    }
}
