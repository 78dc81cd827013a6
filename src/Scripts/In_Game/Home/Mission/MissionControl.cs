/*
 * Coordinates the mission popup between a MissionView and the game's API layer. The constructor
 * wires all four view buttons to one OnClick handler and localizes the tab labels, so the view's
 * button fields must already be set. nowType holds the selected tab, and every refresh reads it:
 * switching tabs redraws the view for it, and a successful list fetch refreshes red points and the
 * one-key button for it. Claim-all requests go out only when the current tab's red point is lit.
 * On success they refetch the list before redrawing, then show the rewards received.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using ElneRo;
public class MissionControl
{
    private MissionView view;
    private string nowType;

    public MissionControl(MissionView _view, string _startTabType)
    {
        view = _view;
        nowType = _startTabType;
        RegisterBtnEvent();
        view.SetLocalization();
    }

    public void RegisterBtnEvent()
    {
        EventListener.Get(view.close_btn).onClick = OnClick;
        EventListener.Get(view.dailyTab_btn).onClick = OnClick;
        EventListener.Get(view.acheTab_btn).onClick = OnClick;
        EventListener.Get(view.oneKeyGet_btn).onClick = OnClick;
    }

    private void ChangeTab(string _type)
    {
        nowType = _type;
        view.ChangeTab(nowType);
        view.UpdateMissionList(nowType);
        view.CheckOnekeyBtn(nowType);
    }

    public string GetNowType()
    {
        return nowType;
    }

    /// <summary>
    /// Requests the mission list. On success it runs the optional callback first, then recomputes
    /// both tab red points and the one-key button tint from the fresh data. On failure nothing
    /// runs, including the callback.
    /// </summary>
    public void GetMissionList(UnityAction _Action = null)
    {
        GameAPI.Instance.Mission_List((bool isSuccess, int errorCode, object obj) =>
        {
            if (isSuccess)
            {
                if(_Action != null)
                    _Action();
                view.CheckRedPoint();
                view.CheckOnekeyBtn(nowType);
            }
        });
    }

    private void OnClick(GameObject btn)
    {
        // Close and one-key buttons play the common sound, and the two tab buttons play the tab
        // sound.
        string _se = (btn == view.oneKeyGet_btn || btn == view.close_btn) ? CONST.SE_Common : CONST.SE_Tab;
        AudioManager.Instance.PlayEffect(_se);

        if (btn == view.close_btn)
        {
            PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.Mission);
        }
        else if (btn == view.dailyTab_btn)
        {
            ChangeTab(CONST.Mission_Daily);
        }
        else if (btn == view.acheTab_btn)
        {
            ChangeTab(CONST.Mission_Ache);
        }
        else if (btn == view.oneKeyGet_btn)
        {
            // MissionView.CheckRedPoint lights this red point only when some mission of this tab
            // has status 1, so with nothing claimable the tap only plays the sound.
            if (nowType == CONST.Mission_Daily && view.GetRedPointStatus(nowType))
            {
                //send API
                GameAPI.Instance.Mission_Daily_Claim_All((bool isSuccess, int errorCode, object obj) =>
                {
                    if (isSuccess)
                    {
                        API.EventLog("Mission", "1", "1");
                        APIClass.Mission_Daily_Claim_All.Receive_List[] _res = GameAPI.Instance.GetMission_Daily_Claim_All().receive_list;
                        // The redraw waits for the refetched list, and the callback reads nowType
                        // when the refetch succeeds, not when the claim was sent.
                        GetMissionList(() => view.UpdateMissionList(nowType));
                        // Each received entry becomes one ItemInfo, in the same order, for the
                        // shared reward popup.
                        CLASS.ItemInfo[] _itemArray = new CLASS.ItemInfo[_res.Length];
                        for (int i = 0; i < _res.Length; i++)
                        {
                            _itemArray[i] = new CLASS.ItemInfo(_res[i].reward_id, (ENUM.ItemOneSlotType)_res[i].reward_type, _res[i].quantity, _res[i].reward_lv);
                        }
                        GameManager.Instance.ShowCommonObtain(_itemArray);
                    }
                });
            }
            else if (nowType == CONST.Mission_Ache && view.GetRedPointStatus(nowType))
            {
                GameAPI.Instance.Mission_Achievement_Claim_All((bool isSuccess, int errorCode, object obj) =>
                {
                    if (isSuccess)
                    {
                        API.EventLog("Mission", "1", "1");
                        APIClass.Mission_Achievement_Claim_All.Receive_List[] _res = GameAPI.Instance.GetMission_Achievement_Claim_All().receive_list;
                        GetMissionList(() => view.UpdateMissionList(nowType));
                        CLASS.ItemInfo[] _itemArray = new CLASS.ItemInfo[_res.Length];
                        for (int i = 0; i < _res.Length; i++)
                        {
                            _itemArray[i] = new CLASS.ItemInfo(_res[i].reward_id, (ENUM.ItemOneSlotType)_res[i].reward_type, _res[i].quantity, _res[i].reward_lv);
                        }
                        GameManager.Instance.ShowCommonObtain(_itemArray);
                    }
                });
            }
        }
    }

    public void Reset()
    {
    }
}
