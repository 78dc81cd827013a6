/*
 * Shows the results of a sweep. SetInfo stores the dungeon type and difficulty, sets the labels
 * and starts an endless spin of the light. OnIn spawns one reward slot, plus a second when the
 * sweep response has bonus loot, and shows only the first. Each ShowNext call reveals the
 * following slot 300 units lower, growing and scrolling the content. When no slots are left it
 * shows the completion mark and the again button. Again re-sends the sweep and, on success,
 * rebuilds from a cleared state through Init.
 */
using DG.Tweening;
using ElneRo;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Popup_SPStageSweepResult : GamePanel
{
    public GameObject rewardOneSlot_obj;    //獎勵物品slot

    public GameObject light_obj;            //光束

    public Text title_text;                 //title文字

    public Text compete_text;               //掃蕩完成文字

    public GameObject scroll_obj;           //一次性掃蕩畫面

    public ScrollRect scrolRect;            //掃蕩畫面

    public Slider bar;                      //滑動條

    readonly string REWARD_ITEM_TAG = "REWARD_ITEM_TAG"; //掃蕩獎勵物件池tag

    List<GameObject> rewardList = new List<GameObject>(); //目前掃蕩獎勵

    public GameObject complete_obj;         //掃蕩完成

    public GameObject again_btn;            //再次掃蕩按鈕

    public GameObject close_btn;            //關閉按鈕
    

    /// <summary>
    /// Killed with completion before a replacement is built in LightAnimation and again in OnOut.
    /// </summary>
    Sequence lightSequence;                 //光束特效seq

    int dungeonType;                        //掃蕩目為 Ex,Main,Spxxx

    /// <summary>
    /// Overwritten by SetInfo; the same value is reused for every repeated sweep.
    /// </summary>
    int difficult = 1;                      //掃蕩目前難度

    /// <summary>
    /// Index of the last revealed slot; reset to 0 by Init.
    /// </summary>
    int rewardIndex;                        //掃蕩獎勵索引值

    private void Start()
    {
        // Both buttons share one handler, which tells them apart by the sender.
        EventListener.Get(close_btn).onClick += OnClickFunction;
        EventListener.Get(again_btn).onClick += OnClickFunction;
    }

    public override void Out(UnityEngine.Events.UnityAction action = null)
    {
        //初始化
        Init();

        //重置獎勵位置
        for (int i = 0; i < rewardList.Count; i++)
        {
            rewardList[i].GetComponent<SweepReward_OneSlot>().Reset();
        }

        base.Out(action);
    }

    public override void In()
    {
        base.In();
    }
    protected override void OnIn()
    {
        //生成一組獎勵
        CreateReward();
    }

    protected override void OnOut()
    {
        //回收物件池
        PoolManager.Instance.DespawnList(REWARD_ITEM_TAG, rewardList);

        lightSequence.Kill(true);
    }

    public override void SetInfo(params object[] _data)
    {
        dungeonType = Utility.LoadInt(_data[0]);

        difficult = Utility.LoadInt(_data[1]);

        title_text.text = Localization.GetString("010000041");

        compete_text.text = Localization.GetString("010000043");

        Utility.GetComponent<Text>(again_btn, "Text").text = Localization.GetString("010000067");

        //光束動畫
        LightAnimation();
    }

    //失去焦點時滑動條會根據ScrollRect值改變位置
    public void UpdateScroll()
    {
        // The slider runs opposite to the scroll position: bar 0.25 gives
        // verticalNormalizedPosition 0.75, where 1 is the top.
        scrolRect.verticalNormalizedPosition = 1f - bar.value;
    }
    //失去焦點時ScrollRect值會跟著滑動條改變
    public void UpdateSilder()
    {
        bar.value = 1f - scrolRect.verticalNormalizedPosition;
    }

    //生成獎勵
    void CreateReward()
    {
        GameObject rewardSlot = PoolManager.Instance.SpawnInList(REWARD_ITEM_TAG, rewardOneSlot_obj, rewardList);
        // The first slot is always the base reward; the optional second slot passes true for the
        // bonus loot.
        rewardSlot.GetComponent<SweepReward_OneSlot>().SetRewardInfo(0, difficult);

        //如果額外獎勵不為空
        if (GameAPI.Instance.GetDungeon_Sweep().bonus_loot != null && GameAPI.Instance.GetDungeon_Sweep().bonus_loot.Length > 0)
        {
            rewardSlot = PoolManager.Instance.SpawnInList(REWARD_ITEM_TAG, rewardOneSlot_obj, rewardList);
            rewardSlot.GetComponent<SweepReward_OneSlot>().SetRewardInfo(0, difficult, true);
        }

        scroll_obj.SetActive(true);

        // Only the slot at rewardIndex, 0 after Init, becomes visible here; the others wait for
        // ShowNext.
        rewardList[rewardIndex].SetActive(true);
        rewardList[rewardIndex].GetComponent<RectTransform>().anchoredPosition = new Vector2(0, rewardIndex * -300);

        //掃蕩畫面高度增加
        scroll_obj.GetComponent<RectTransform>().sizeDelta = new Vector2(scroll_obj.GetComponent<RectTransform>().sizeDelta.x, scroll_obj.GetComponent<RectTransform>().sizeDelta.y + 300f);

        //獎勵動畫
        rewardList[rewardIndex].GetComponent<SweepReward_OneSlot>().ShowItemAnimation();

        // Tells the SP stage main panel to refresh its count after each sweep result.
        PanelManager.Instance.GetPanelScript<SPStage_Main>(ENUM.GamePanelType.SPStage, ENUM.PanelType.Main).UpdateCount();
    }

    //下一個獎勵
    public void ShowNext()
    {

        // Slot n sits at y = -300·n, so slot 1 is at -300 and slot 2 at -600. The content grows
        // 300 per slot. At the third slot it moves up by 220 - 33 = 187, and afterwards by 300 per
        // slot.
        if (rewardIndex + 1 < rewardList.Count)
        {

            rewardIndex++;

            rewardList[rewardIndex].SetActive(true);
            rewardList[rewardIndex].GetComponent<RectTransform>().anchoredPosition = new Vector2(0, rewardIndex * -300);

            //掃蕩畫面高度增加
            scroll_obj.GetComponent<RectTransform>().sizeDelta = new Vector2(scroll_obj.GetComponent<RectTransform>().sizeDelta.x, scroll_obj.GetComponent<RectTransform>().sizeDelta.y + 300f);

            if (rewardIndex == 2)
            {
                scroll_obj.GetComponent<RectTransform>().DOLocalMoveY(scroll_obj.transform.localPosition.y + (220 - 33), 0.5f);
            }
            else if (rewardIndex > 2)
            {
                scroll_obj.GetComponent<RectTransform>().DOLocalMoveY(scroll_obj.transform.localPosition.y + 300, 0.5f);
            }

            // The update closure reads the rewardIndex field at each tick, so it fades whichever
            // slot is current while it runs.
            float alpha = 0;

            Sequence itemSequence = DOTween.Sequence();
            itemSequence.Append(DOTween.To(() => alpha, x => alpha = x, 1, 0.25f).OnUpdate(() =>
                        {
                            Utility.SetAlpha(rewardList[rewardIndex].transform, alpha);
                        }));

            rewardList[rewardIndex].GetComponent<SweepReward_OneSlot>().ShowItemAnimation();

        }
        else
        {

            // No slots remain. Putting the completion mark last in the hierarchy draws it after
            // the slots, and 200 more height makes room for the again button.
            complete_obj.SetActive(true);
            complete_obj.transform.SetAsLastSibling();

            again_btn.SetActive(true);

            //再次掃蕩btn高度
            scroll_obj.GetComponent<RectTransform>().sizeDelta = new Vector2(scroll_obj.GetComponent<RectTransform>().sizeDelta.x, scroll_obj.GetComponent<RectTransform>().sizeDelta.y + 200f);

            // Rebuilding layout before and after the assignment makes the jump to the bottom (0)
            // take effect against the enlarged content.
            Canvas.ForceUpdateCanvases();
            scrolRect.verticalNormalizedPosition = 0f;
            Canvas.ForceUpdateCanvases();
        }
    }

    //光束一直旋轉
    void LightAnimation()
    {
        lightSequence.Kill(true);
        lightSequence = DOTween.Sequence();
        // Rotates -360 degrees every 2 s at linear speed and loops forever.
        lightSequence.Append(light_obj.transform.DORotate(new Vector3(0, 0, -360), 2, RotateMode.FastBeyond360).SetEase(Ease.Linear)).SetLoops(-1);
    }

    //掃蕩
    void OnDungeon_Sweep(bool isSuccess, int errorCode, object user_data)
    {
        // A failed sweep leaves the current results as they are.
        if (isSuccess)
        {
            //初始化
            Init();

            //生成獎勵
            CreateReward();
        }
    }

    //初始化
    void Init()
    {
        rewardIndex = 0;
        scroll_obj.gameObject.SetActive(false);
        complete_obj.SetActive(false);
        again_btn.SetActive(false);
        scrolRect.verticalNormalizedPosition = 0;
        // Height restarts from 0 and is then rebuilt by additions, so two revealed slots plus the
        // button make 300 + 300 + 200 = 800.
        scroll_obj.GetComponent<RectTransform>().sizeDelta = new Vector2(scroll_obj.GetComponent<RectTransform>().sizeDelta.x, 0f);

        //回收物件池
        PoolManager.Instance.DespawnList(REWARD_ITEM_TAG, rewardList);
    }

    //按鈕功能
    void OnClickFunction(GameObject btn)
    {
        // The close button plays the close sound; any other sender plays the common one.
        string se = btn == close_btn ? CONST.SE_Close : CONST.SE_Common;

        //音效
        AudioManager.Instance.PlayEffect(se);

        //再次掃蕩
        if (btn == again_btn)
        {
            // Re-sweeps with the stored type and difficulty; OnDungeon_Sweep handles the reply.
            GameAPI.Instance.Dungeon_Sweep(dungeonType, difficult, OnDungeon_Sweep, true);
        }
        //關閉
        else if (btn == close_btn)
        {
            //關閉Pop
            PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.SPStageSweepResult);
        }
    }
}
