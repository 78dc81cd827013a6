/*
 * Popup panel that owns a MissionControl for its lifetime. In creates it and fetches the mission
 * list, then builds the view and opens the panel only if the fetch succeeds. OnFocus refetches and
 * redraws the current tab, and Out resets the view and drops the controller.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using ElneRo;

public class Popup_Mission : GamePanel
{
    public MissionView view;
    private MissionControl control;

    public override void OnFocus()
    {
        control.GetMissionList(() =>
        {
            view.UpdateMissionList(control.GetNowType());
        });
    }

    protected override void OnOut()
    {
    }

    public override void Out(UnityAction action)
    {
        view.ResetUI();
        control.Reset();
        control = null;
        base.Out(action);
    }

    protected override void OnIn() 
    {
        view.UpdateMissionList(CONST.Mission_Daily);
    }

    public override void In()
    {
        control = new MissionControl(view, CONST.Mission_Daily);
        UnityAction _Action = () =>
        {
            view.SetUI();
            base.In();
        };
        control.GetMissionList(_Action);
    }
}
