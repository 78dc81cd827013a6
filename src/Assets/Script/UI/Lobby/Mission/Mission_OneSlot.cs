/*
 * Renders one mission row: its title, a progress text and fill bar, reward item icons, and an
 * action button chosen by the mission's status. Pressing the button on a claimable row sends a
 * completion request; the callback marks the row as received and shows the rewards from the cached
 * response. Pressing it on a go-to row jumps through GameManager to the mission's target and may
 * close the mission pop panel. Reset drops the per-row state so the object can be filled again by
 * SetMissionInfo.
 */
using ElneRo;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// 任務列表中的單一任務項目
/// </summary>
public class Mission_OneSlot : MonoBehaviour, ElneRo.IReset
{
    [SerializeField] public GameObject reward_obj;
    public GameObject redPoint_obj;

    public GameObject confirm_btn;
    public Text confirm_text;

    public Text title_Text;
    public Text progress_Text;
    public Image progressFilled_image;
    public Image confirmBtn_image;
    private Sprite yellowBtn_sprite;
    private Sprite redBtn_sprite;
    /// <summary>
    /// Sprite names loaded on every SetMissionInfo call: yellow for the claim and go-to buttons,
    /// red for the received state.
    /// </summary>
    public readonly string yellowBtn = "patron_saint_button_yellow";
    public readonly string redBtn = "patron_saint_button_red";

    /// <summary>
    /// Manages the reward item icons under reward_obj; it is recreated on each SetMissionInfo and
    /// released in Reset.
    /// </summary>
    private IOne_Slot rewardOneSlot_class;
    private MasterClass.Mission_Data mission_data;
    private string mission_id;
    /// <summary>
    /// Server status of this mission, interpreted through BUTTON_STATUS; OnClick changes it to 3
    /// after a successful claim.
    /// </summary>
    private int nowStatus;

    /// <summary>
    /// 設置按鈕狀態的列舉
    /// </summary>
    private enum BUTTON_STATUS : int
    {
        /// <summary>
        /// These values match the numeric status stored in nowStatus; any other status matches no
        /// case and leaves the button untouched.
        /// </summary>
        COMPLETE = 1,
        GOTO = 2,
        RECEIVED = 3,
    }

    private void Awake() {
        EventListenerScroll.Get(confirm_btn).onClick = OnClick;
    }

    /// <summary>
    /// 設定任務單的資料
    /// </summary>
    public void SetMissionInfo(CLASS.MissionInfo _info , MasterClass.Mission_Data _data) {
        mission_data = _data;
        yellowBtn_sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(yellowBtn);
        redBtn_sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(redBtn);
        // A new reward slot container is built per call, so CreateRewardList below always starts
        // from a fresh instance.
        rewardOneSlot_class = new IOne_Slot( "MISSIONREWARD_ITEM_TAG" , reward_obj);
        title_Text.text = _info.title;
        progress_Text.text = Localization.GetString("019000052") + _info.nowprogress + "/" + _info.maxprogress;
        // Progress strings are parsed as floats. For example, "3" and "5" give a fill of 0.6 next
        // to the text "3/5" after the localized prefix.
        progressFilled_image.fillAmount = Utility.LoadFloat(_info.nowprogress, 0) / Utility.LoadFloat(_info.maxprogress, 0);
        nowStatus = _info.status;
        mission_id = _info.id;
        // The button is set before the rewards are created; SetButtonStatus needs mission_data,
        // which was assigned at the top of this method.
        SetButtonStatus();
        CreateRewardList(_info.itemarray);
    }

    /// <summary>
    /// 做獎勵的道具List
    /// </summary>
    private void CreateRewardList(CLASS.ItemInfo[] _itemList) {
        // Clears any existing reward icons before creating one slot per item in the array.
        rewardOneSlot_class.OnDestroy();
        int tmpIndex = 0;
        foreach(CLASS.ItemInfo miteminfo in _itemList) {
            rewardOneSlot_class.OnCreate(true , () => {
                // Each callback fills the slot at tmpIndex with the item's id, count and type.
                rewardOneSlot_class.GetOneSlotComponent<Item_OneSlot>( tmpIndex ).SetInfo(
                    miteminfo.id ,
                    miteminfo.count ,
                    miteminfo.type
                );
            });
            tmpIndex++;
        }
    }

    /// <summary>
    /// 依狀態設定按鈕
    /// </summary>
    private void SetButtonStatus() {
        // The red point is hidden by default and only the COMPLETE case turns it back on.
        redPoint_obj.SetActive(false);
        switch((BUTTON_STATUS)nowStatus) {
            case BUTTON_STATUS.COMPLETE:
                confirm_btn.SetActive(true);
                confirm_text.text = Localization.GetString("005000026");
                confirmBtn_image.sprite = yellowBtn_sprite;
                redPoint_obj.SetActive(true);
                break;

            case BUTTON_STATUS.GOTO:
                confirm_text.text = Localization.GetString("016000008");
                confirmBtn_image.sprite = yellowBtn_sprite;
                // A go-to mission whose movetype is -1 has no destination, so its button is
                // hidden.
                confirm_btn.SetActive(!(mission_data.movetype == -1));
                break;

            case BUTTON_STATUS.RECEIVED:
                confirm_btn.SetActive(true);
                confirm_text.text = Localization.GetString("019000053");
                confirmBtn_image.sprite = redBtn_sprite;
                break;
        }
    }

    /// <summary>
    /// 要獎勵用
    /// </summary>
    private void GetReward() {
        // Reads the reward list from the cached Mission_Complete response, so it must run after
        // that request's callback.
        APIClass.Mission_Complete.Receive_List[] _rewardList = MonoBehaviourSingleton<GameAPI>.Instance.GetMission_Complete().receive_list;
        CLASS.ItemInfo[] _itemList = new CLASS.ItemInfo[MonoBehaviourSingleton<GameAPI>.Instance.GetMission_Complete().receive_list.Length];
        for(int i = 0; i < MonoBehaviourSingleton<GameAPI>.Instance.GetMission_Complete().receive_list.Length; i++) {
            _itemList[i] = new CLASS.ItemInfo(_rewardList[i].reward_id , (ENUM.ItemOneSlotType)_rewardList[i].reward_type , _rewardList[i].quantity , _rewardList[i].reward_lv);
        }
        MonoBehaviourSingleton<GameManager>.Instance.ShowCommonObtain(_itemList , true , null);
    }

    /// <summary>
    /// 做event
    /// </summary>
    private void OnClick(GameObject btn) {
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Common);
        if(btn == confirm_btn) {
            switch((BUTTON_STATUS)nowStatus) {
                // The red point is hidden at once on click; the status change to RECEIVED (3) and
                // the reward popup happen inside the request callback.
                case BUTTON_STATUS.COMPLETE:
                    redPoint_obj.SetActive(false);
                    MonoBehaviourSingleton<GameAPI>.Instance.Mission_Complete(mission_id , (bool isSuccess , int errorCode , object obj) => {
                        API.EventLog("Mission" , "1" , "1");
                        nowStatus = 3;
                        SetButtonStatus();
                        GetReward();
                    } , true , null);
                    break;

                case BUTTON_STATUS.GOTO:
                    // Jumps using the mission's movetype and movevalue from the master data row.
                    MonoBehaviourSingleton<GameManager>.Instance.MoveByTypeAndValue(mission_data.movetype , mission_data.movevalue);
                    //杯賽入口頁面開啟的時候，關閉任務系統
                    ENUM.BUTTON_GOTO_TYPE _gotoType = (ENUM.BUTTON_GOTO_TYPE)mission_data.movetype;
                    // As written, the condition is true for EVENT_STAGE, for MEMBER with value
                    // "4", and for any type other than BUY_GOLD and BUY_AP, so only those two
                    // purchase targets keep the mission panel open. A RECEIVED row does nothing on
                    // click.
                    if(_gotoType == ENUM.BUTTON_GOTO_TYPE.EVENT_STAGE
                        || (_gotoType == ENUM.BUTTON_GOTO_TYPE.MEMBER && mission_data.movevalue == "4"
                            || (_gotoType != ENUM.BUTTON_GOTO_TYPE.BUY_GOLD
                                && _gotoType != ENUM.BUTTON_GOTO_TYPE.BUY_AP))) {
                        MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.Mission);
                    }
                    break;
            }
        }
    }

    public void Reset() {
        // Destroys the reward icons and drops all references; SetMissionInfo must run again before
        // the row is used.
        rewardOneSlot_class.OnDestroy();
        rewardOneSlot_class = null;
        mission_data = null;
        yellowBtn_sprite = null;
        redBtn_sprite = null;
    }
}
