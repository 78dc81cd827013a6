/*
 * Draws the sign-in popup: the day's character spine and speech text, the scrolling list of daily
 * reward cells, and the confirm and early sign-in buttons. SetUI must run first, because it loads
 * the daily reward table, creates the slot helper and fixes the month and day keys that the other
 * methods use. CreateDailyRewardsAndSetInfo builds one cell for each day of the month.
 * ShowGetAnimation and UpdateBtn are called from SignInControl after a sign-in succeeds. ResetUI
 * clears the helper and the master data, so SetUI has to run again before the popup is reused.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ElneRo;
using Spine.Unity;

public class SignInView : MonoBehaviour
{
  // 獎勵道具物件
  public GameObject reward_obj;

  // 物件-sign按鈕紅點
  public GameObject confirmRedPoint_obj;
  // 按鈕-角色詳細資訊
  public GameObject unitInfo_btn;
  // 按鈕-提前簽到
  public GameObject patch_btn;
  // 按鈕-確認簽到
  public GameObject confirm_btn;
  // 按鈕-說明
  public GameObject help_btn;
  // 按鈕-關閉
  public GameObject close_btn;

  // Spine-角色
  public SkeletonGraphic unit_spine;

  // ScrollRect-Item
  public ScrollRect item_scrollRect;
  // ScrollRect捲軸
  public Scrollbar scrollRect_scrollBar;
  // 角色喃喃自語
  public Text charMurmur_text;

  // 已知角色Spine大小
  private readonly Vector3 unit_scale = new Vector3(-1.2f, 1.2f, 1f);

  // (Client)Master-每日獎勵資料
  private Dictionary<string, MasterClass.Daily_Reward_Data> reward_data;
  // (Server)玩家簽到資料
  private APIClass.Event_Get_Sign_In_Form.Daily_Reward_Data playerSignInData { get { return GameAPI.Instance.GetEvent_Get_Sign_In_Form().daily_reward_data; } }
  // Item的類別
  private IOne_Slot rewardOneSlot_class;
  // 現在月份day key值
  private string nowMonth;
  // 現在日期day key值
  private string nowDay;

  // 記錄內有異動的資料Master
  private List<ENUM.MasterData> reset_list = new List<ENUM.MasterData>();

  // 設置翻譯版本資訊
  public void SetLocalization()
  {
    // 初始化文字
    Utility.GetComponent<Text>(patch_btn, "Btn_Text").text = Localization.GetString("041000005"); // 提前信到
  }

  // 設置UI
  public void SetUI(int _patchQuartzCost)
  {
    // 取得Master-每日獎勵資料
    reward_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Daily_Reward_Data>>(ENUM.MasterData.daily_reward_data, reset_list);
    // Item的類別
    rewardOneSlot_class = new IOne_Slot("DAILY_REWARD_ITEM_TAG", reward_obj);
    // 現在月份day key值
    nowMonth = Utility.LoadString(DateTime.Now.Month);
    // 現在日期day key值
    nowDay = Utility.LoadString(playerSignInData.now_day);
    // 設置角色Spine
    SetUnitSpine();
    // 更新按鈕
    UpdateBtn(_patchQuartzCost);
  }

  // 設置角色Spine
  private void SetUnitSpine()
  {
    // The unit button is shown only when today's entry has a model id.
    bool hasUnit = Utility.StringCheck(reward_data[nowMonth].day[nowDay].model_id);
    unitInfo_btn.SetActive(hasUnit);
    // The spine is kept at zero scale, which hides it, until PlaySpine gives it its real scale.
    unit_spine.transform.localScale = Vector3.zero;
    if (hasUnit)
    {
      // The speech text is set inside the load callback, so it stays hidden until the spine has
      // finished loading.
      AssetBundleManager.Instance.LoadCharacterSpine(reward_data[nowMonth].day[nowDay].model_id, unit_spine, () =>
      {
        var tmpDic = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Character_Data>>(ENUM.MasterData.character_data, reset_list);
        this.charMurmur_text.gameObject.SetActive(Utility.StringCheck(reward_data[nowMonth].day[nowDay].char_text));
        unit_spine.Initialize(true);
        if (Utility.StringCheck(reward_data[nowMonth].day[nowDay].char_text))
        {
          this.charMurmur_text.text = Localization.GetString(reward_data[nowMonth].day[nowDay].char_text);
        }
      });
    }
  }

  /* ========== OnCreate ========== */

  // 建立每日獎勵並設置資訊
  public void CreateDailyRewardsAndSetInfo()
  {
    // Removes the cells of any earlier build so that repeated calls do not stack duplicate days.
    rewardOneSlot_class.OnDestroy();
    // 綁定索引值
    int index = 0;
    // Server-簽到於所有天數的獎勵ID列表
    var tmpDay = reward_data[nowMonth].day;
    var tmpRewardDic = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Reward_Data>>(ENUM.MasterData.giftbox_reward_data, reset_list);
    var tmpItemData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Item_Data>>(ENUM.MasterData.item_data, reset_list);
    // Cells are created in the order of the day dictionary's keys, and ShowGetAnimation looks
    // cells up by this creation index.
    foreach (string dayKey in tmpDay.Keys)
    {
      // Server-該天獎勵
      var tmp = tmpDay[dayKey];
      // 該天獎勵Key值
      string dayRewardKey = tmp.reward_id;
      // Server道具列表-該天獎勵Key值
      var tmpList = tmpRewardDic[dayRewardKey].reward_list;
      // 之後是否需要特效(剛好算到的那天)
      bool tmpIsShowEffect = tmp.show_reward_effect;
      // 是否有至尊Pass
      bool tmpIsHaveVip = tmp.vip_lv > 0;
      // The VIP tag shows the VIP level in yellow, followed by a white multiplier made from
      // vip_add.
      string tmpVip_text = "<color=#FAFF65FF>" + tmp.vip_lv + "</color> <color=white>X" + tmp.vip_add + "</color>";
      // The cell is renamed to its day key so that each cell can be found by day.
      rewardOneSlot_class.OnCreate(true, () =>
      {
        // 改變索引值的名稱
        rewardOneSlot_class.GetOneSlotGameObject(index).name = dayKey;
        // 設置每日獎勵資訊
        rewardOneSlot_class.GetOneSlotComponent<SignInReward_OneSlot>(index).SetRewardInfo(dayKey, tmpList, tmpIsShowEffect, tmpIsHaveVip, tmpVip_text);
      });
      index++;
    }
    // 設置scrollRect位置為預設
    item_scrollRect.verticalNormalizedPosition = 1f;
    // The list is reset to its top position, and its scrollbar, which ResetUI hides, is shown
    // again.
    scrollRect_scrollBar.value = 0f;
    scrollRect_scrollBar.gameObject.SetActive(true);
  }

  // 播放Spine
  public void PlaySpine()
  {
    unit_spine.AnimationState.SetAnimation(0, "idle", true);
    // The negative x scale mirrors the character horizontally.
    unit_spine.transform.localScale = unit_scale;
  }
  // 顯示獲得獎勵動畫
  public void ShowGetAnimation(int _index)
  {
    // The index is the zero-based position of a cell in the creation order, which SignInControl
    // derives from the monthly count.
    rewardOneSlot_class.GetOneSlotComponent<SignInReward_OneSlot>(_index).ShowReceivedAnimtion();
  }

  /* ==========  UpdateBtn  ========== */

  // 更新按鈕
  public void UpdateBtn(int _patchQuartzCost)
  {
    // Days remain to sign while now_day is greater than the count: with now_day 10 and a count of
    // 7, the confirm button shows until today is signed, and after that the early sign-in button
    // shows its cost.
    string tmpConfirmText = string.Empty;
    // 簽到天數未滿
    if (playerSignInData.now_day > playerSignInData.month_sign_in_count)
    {
      // 有沒有簽到
      tmpConfirmText = "041000004"; // and_check_in(簽到)
      confirm_btn.SetActive(!playerSignInData.today_sign_in);
      patch_btn.SetActive(playerSignInData.today_sign_in);
      if (playerSignInData.today_sign_in)
      {
        Utility.GetComponent<Text>(patch_btn, "Quartz/Text").text = Utility.LoadString(_patchQuartzCost);
      }
    }
    // 簽到天數已滿
    else
    {
      // When every day up to now_day is signed, confirm stays visible but grey with no red point,
      // and early sign-in is hidden.
      tmpConfirmText = "041000004";
      Utility.SetColor(confirm_btn.transform, Color.gray);
      confirmRedPoint_obj.SetActive(false);
      confirm_btn.SetActive(true);
      patch_btn.SetActive(false);
    }
    Utility.GetComponent<Text>(confirm_btn, "Btn_Text").text = Localization.GetString(tmpConfirmText);
  }

  /* ==========  重置 ========== */

  // 重置UI
  public void ResetUI()
  {
    // 確認簽到紅點顯示正常
    this.confirmRedPoint_obj.SetActive(true);
    // 重置ScrollRect
    this.scrollRect_scrollBar.value = 0f;
    this.scrollRect_scrollBar.gameObject.SetActive(false);

    // 角色資訊
    this.unit_spine.Clear();
    this.charMurmur_text.gameObject.SetActive(false);
    // The helper is set to null, so any call that uses it fails until SetUI creates a new one.
    this.rewardOneSlot_class.OnDestroy();
    this.rewardOneSlot_class = null;

    // Master資料清除
    MasterDataManager.Instance.ResetMasterData(reset_list);
  }
}
