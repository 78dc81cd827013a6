/*
 * Runs the daily sign-in popup: it wires the view's five buttons to one click handler, sends the
 * normal and paid early sign-in requests, and opens the related panels. Sign-in state is read on
 * every access from the cached server sign-in form, and the success callbacks change that shared
 * object directly, so the view and the reward slots see the new counts at once. SetUI must run
 * after construction so that the view loads its master data before the buttons are used. Reset
 * hands every master table this class has fetched back to MasterDataManager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using ElneRo;

namespace CLASS
{
  public class SignInControl
  {
    private SignInView view;
    /// <summary>
    /// Wires the buttons and sets the localized label here, but the popup's data is only filled in
    /// by a later call to SetUI.
    /// </summary>
    public SignInControl(SignInView _view)
    {
      // 初始化
      this.view = _view;
      RegisterBtnEvent();
      view.SetLocalization();
    }

    // 記錄內有異動的資料Master
    private List<ENUM.MasterData> reset_list = new List<ENUM.MasterData>();
    // 玩家簽到資料
    private APIClass.Event_Get_Sign_In_Form.Daily_Reward_Data playerSignInData => GameAPI.Instance.GetEvent_Get_Sign_In_Form().daily_reward_data;
    // 玩家簽到獎勵資料
    private APIClass.Event_Get_Sign_In_Reward.Receive_List signInRewardList => GameAPI.Instance.GetEvent_Get_Sign_In_Reward().receive_list;
    // 提前簽到費用
    private int patchQuartzCost
    {
      get
      {
        // 提前簽到累積購買次數
        int tmpBuyCount = playerSignInData.buy_sign_in_conut;
        // Cost grows by 10 for each early sign-in bought after the first: a count of 0 or 1 costs
        // 20, and a count of 3 costs 20 + 2 * 10 = 40.
        return tmpBuyCount < 1 ? 20 : 20 + (tmpBuyCount - 1) * 10;
      }
    }

    public void SetUI()
    {
      // The cost is worked out here so that the view can show it on the early sign-in button.
      view.SetUI(patchQuartzCost);
    }

    // 註冊按鈕事件
    private void RegisterBtnEvent()
    {
      // All five buttons share OnClick, which tells them apart by comparing the clicked GameObject
      // with each of the view's fields.
      EventListener.Get(view.unitInfo_btn).onClick = OnClick;
      EventListener.Get(view.help_btn).onClick = OnClick;
      EventListener.Get(view.confirm_btn).onClick = OnClick;
      EventListener.Get(view.patch_btn).onClick = OnClick;
      EventListener.Get(view.close_btn).onClick = OnClick;
    }

    // 顯示簽到獎勵
    private void ShowReceivedReward()
    {
      // Builds one item from the single reward in the latest sign-in reward response and shows it
      // in the common obtain popup.
      ItemInfo[] tmpReward = new ItemInfo[1];
      tmpReward[0] = new ItemInfo((string)signInRewardList.reward_id, (ENUM.ItemOneSlotType)(int)signInRewardList.reward_type, (int)signInRewardList.quantity, (int)signInRewardList.reward_lv);
      GameManager.Instance.ShowCommonObtain(tmpReward);
    }

    // 回首頁重置紀錄內容的Master
    public void Reset()
    {
      // Hands back the tables that were recorded in reset_list by the GetMaster_Data calls in
      // OnClick.
      MasterDataManager.Instance.ResetMasterData(reset_list);
    }

    // 按鈕事件
    private void OnClick(GameObject btn)
    {
      // The common sound plays for every button, including a click that then returns early.
      AudioManager.Instance.PlayEffect(CONST.SE_Common);
      if (btn == view.close_btn)
      {
        // 關閉畫面
        PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.SignIn);
      }
      else if (btn == view.unitInfo_btn)
      {
        // 角色資訊
        string tmpMonth = Utility.LoadString(DateTime.Now.Month);
        // The month key comes from the device clock, but the day key comes from the server's
        // now_day, so the lookup depends on both agreeing.
        string tmpDay = Utility.LoadString(playerSignInData.now_day);
        var tmpDic = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Daily_Reward_Data>>(ENUM.MasterData.daily_reward_data, reset_list);
        string tmp_modelID = tmpDic[tmpMonth].day[tmpDay].model_id;
        if (Utility.StringCheck(tmp_modelID))
        {
          // Closes the sign-in popup before opening the unit page.
          PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.SignIn);
          // 防止進入派對之後意外回到簽到畫面
          PanelManager.Instance.SetPanelInfo(ENUM.GamePanelType.PartyUnitInfo, ENUM.PanelType.Main, tmp_modelID);
          PanelManager.Instance.ShowPanel(ENUM.GamePanelType.PartyUnitInfo, 0f);
        }
      }
      else if (btn == view.help_btn)
      {
        // 教學或說明
        var tmpDic = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Rule_Description_Setting_Data>>(ENUM.MasterData.rule_description_setting_data, reset_list);
        // The tutorial is chosen only when the rule table has an entry keyed by the enum name of
        // SignIn; otherwise a fixed information message is shown.
        if (tmpDic.ContainsKey(ENUM.PopPanelType.SignIn.ToString()))
        {
          // 顯示教學說明
          PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.Tutorials, ENUM.PopPanelType.SignIn);
          PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.Tutorials);
        }
        else
        {
          // 顯示說明訊息
          PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.Information, "041000097");
          PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.Information);
        }
      }
      else if (btn == view.confirm_btn)
      {
        // 確認簽到
        if (playerSignInData.today_sign_in) return;
        // A second tap is ignored once today is signed, and nothing local changes until the server
        // reports success.
        GameAPI.Instance.Event_Get_Sign_In_Reward((bool isSuccess, int errorCode, object userData) =>
        {
          if (isSuccess)
          {
            // EventLog
            API.EventLog("DAILY_CHECK", new string[] { "1" });
            // 數值更改
            playerSignInData.today_sign_in = true;
            playerSignInData.month_sign_in_count++;
            // After the increment the count is the 1-based number of the day just signed, so
            // subtracting one gives the slot index: a count going from 4 to 5 animates slot 4.
            view.ShowGetAnimation(playerSignInData.month_sign_in_count - 1);
            view.UpdateBtn(patchQuartzCost);
            // 顯示應得獎勵
            ShowReceivedReward();
          }
        });
      }
      else if (btn == view.patch_btn)
      {
        // 購買提前簽到
        if (!playerSignInData.today_sign_in) return;
        // 確認訊息
        int playerQuartz = DataManager.Instance.GetPlayerTotalQuartz();
        // The quartz balance is read once, when the dialog opens, and the Yes action compares it
        // with the current cost.
        string tmpString = string.Format(Localization.GetString("041000006"), patchQuartzCost + " ");
        UnityAction tmpNoAction = () =>
        {
          AudioManager.Instance.PlayEffect(CONST.SE_Close);
          PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.CommonMessage);
        };
        UnityAction tmpYesAction = () =>
        {
          AudioManager.Instance.PlayEffect(CONST.SE_Common);
          if (playerQuartz >= patchQuartzCost)
          {
            // An early sign-in increases both the purchase count, which raises the next cost, and
            // the monthly count, but it does not change today_sign_in.
            GameAPI.Instance.Event_Get_Sign_In_Reward((bool isSuccess, int errorCode, object userData) =>
            {
              if (isSuccess)
              {
                // 關閉確認訊息
                PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.CommonMessage);
                // 數值更改
                playerSignInData.buy_sign_in_conut++;
                playerSignInData.month_sign_in_count++;
                view.ShowGetAnimation(playerSignInData.month_sign_in_count - 1);
                view.UpdateBtn(patchQuartzCost);
                // 顯示應得獎勵
                ShowReceivedReward();
              }
            });
          }
          else
          {
            // Without enough quartz no request is sent, and a message of the buy-quartz type is
            // shown instead.
            PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("810000002"), MessageType.GotoBuyQuartz);
          }
        };
        PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), tmpString, new UnityAction[] { tmpYesAction, tmpNoAction });
      }
    }
  }
}
