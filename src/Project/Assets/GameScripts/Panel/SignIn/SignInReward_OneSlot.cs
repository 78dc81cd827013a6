/*
 * Shows one day's cell in the sign-in reward list: its reward item, its day number, an optional
 * VIP tag, and a stamp for days already signed. SetRewardInfo fills the cell from master data, and
 * then the server's now_day and month_sign_in_count decide how the cell looks.
 * ShowReceivedAnimtion stamps the cell when it is signed, and Reset enlarges the stamp again for
 * reuse.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;
using ElneRo;

public class SignInReward_OneSlot : MonoBehaviour, IReset
{
  // 至尊PASS獎勵TAG
  public GameObject vip_obj;
  // 已簽到TAG
  public GameObject received_obj;
  // 物件-背景圖
  public Image bg_image;
  // 物件-白底
  public Image whiteBg_image;
  // 物件-印章
  public Transform stamp_transfrom;
  // 文字-至尊PASS
  public Text vip_text;
  // 文字-第幾天
  public Text day_text;
  // 一般獎勵Item
  public Item_OneSlot rewardItem;
  // 道具列表
  private MasterClass.Reward_Data.Reward_List_Data[] reward_list;
  // (Server)玩家簽到資料
  private APIClass.Event_Get_Sign_In_Form.Daily_Reward_Data playerSignInData { get { return GameAPI.Instance.GetEvent_Get_Sign_In_Form().daily_reward_data; } }
  // 設置每日獎勵資訊
  public void SetRewardInfo(string _dayKey, MasterClass.Reward_Data.Reward_List_Data[] _rewardList, bool _isShowEffect, bool _isHaveVip, string _vip_text)
  {
    // 獎勵資訊
    reward_list = _rewardList;
    // Only the active state of the VIP tag depends on the flag; its text is always set.
    vip_obj.SetActive(_isHaveVip);
    vip_text.text = _vip_text;
    // 設置Item
    SetItem();
    // 設置UI
    SetUI(_dayKey, _isShowEffect);
  }
  // 設置UI
  private void SetUI(string _dayKey, bool isShowEffect)
  {
    // The highlighted background is used for days that master data flags with show_reward_effect.
    string resourceKey = isShowEffect ? "sign_button2" : "sign_button1";
    bg_image.sprite = SpriteManager.Instance.LoadSprite(resourceKey);
    // A day counts as received when its number is no greater than the monthly sign-in count, not
    // the current day.
    received_obj.SetActive(Utility.LoadInt(_dayKey) <= playerSignInData.month_sign_in_count);
    day_text.text = Utility.LoadInt(_dayKey).ToString("00");
    // With now_day 10 and a count of 7, day 12 gets a half-faded received tag, while days 5 and 9
    // get full alpha and a stamp at normal scale.
    if (Utility.LoadInt(_dayKey) > playerSignInData.now_day)
    {
      Utility.SetAlpha(received_obj.transform, 0.5f);
      Utility.SetAlpha(rewardItem.transform.Find("DetailDescription").transform, 1f);
    }
    else
    {
      Utility.SetAlpha(received_obj.transform, 1f);
      stamp_transfrom.localScale = Vector3.one;
    }
    if (Utility.LoadInt(_dayKey) <= playerSignInData.month_sign_in_count) Utility.SetAlpha(whiteBg_image.transform, 0.5f);
    rewardItem.SetBlackMaskAlpha(0f);
  }
  // 設置道具
  private void SetItem()
  {
    foreach (var reward in this.reward_list)
    {
      // Type 2 rewards are looked up in item data: horn and compass items also pass their level,
      // and only type 2 rewards get long-press details.
      if (reward.type == 2)
      {
        int tmpItemType = DataManager.Instance.GetItemType(reward.item_id);
        if (tmpItemType == (int)ENUM.ItemType.HORN_ITEM || tmpItemType == (int)ENUM.ItemType.COMPASS_ITEM)
        {
          rewardItem.SetInfo(reward.item_id, reward.count, reward.lv, (ENUM.ItemOneSlotType)reward.type).EnableLongPressShowItemDetail();
        }
        else
        {
          rewardItem.SetInfo(reward.item_id, reward.count, (ENUM.ItemOneSlotType)reward.type).EnableLongPressShowItemDetail();
        }
      }
      else
      {
        rewardItem.SetInfo(reward.item_id, reward.count, (ENUM.ItemOneSlotType)reward.type);
      }
    }
  }
  // 領取獎勵顯示效果
  public void ShowReceivedAnimtion()
  {
    // The stamp starts at 1.5 scale and shrinks back to 1 over 0.25 seconds with an InBack ease.
    stamp_transfrom.localScale = new Vector3(1.5f, 1.5f, 1.0f);
    Utility.SetAlpha(whiteBg_image.transform, 0.5f);
    received_obj.SetActive(true);
    stamp_transfrom.DOScale(Vector3.one, 0.25f).SetEase(Ease.InBack);
  }
  // 重置
  public void Reset()
  {
    // 簽到印章效果設定為1.5f
    stamp_transfrom.localScale = new Vector3(1.5f, 1.5f, 1.0f);
  }
}
