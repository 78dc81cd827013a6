/*
 * Shows one milestone reward of a turntable event and lets the player claim it. SetInfo stores the
 * event and reward ids, fills the labels, sets the button, mask and stamp from receiving_status,
 * and spawns pooled item slots. Clicking the get button sends a receive request. On success, the
 * callback builds itemInfoList from GameAPI's receive result and starts the stamp animation, which
 * ends by playing a particle and a sound and showing the obtained items. Reset restores the
 * button, hides the stamp and mask and despawns items, so the row can be reused.
 */
using DG.Tweening;
using ElneRo;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TurntableReward_OneSlot : MonoBehaviour, IReset
{
    public GameObject rewardOneSlot_obj;
    public GameObject geted_obj;
    public GameObject get_btn;
    public Image mask_image;
    public Text countTip_text;
    public Text tip_text;
    public Text count_text;

    /// <summary>
    /// Pool key shared by the spawn and despawn calls for this row's reward slots.
    /// </summary>
    readonly string REWARD_ITEM_TAG = "REWARD_ITEM_TAG";
    /// <summary>
    /// Kept so a running stamp animation can be killed before a new one starts.
    /// </summary>
    private Sequence getSequence;

    private List<GameObject> rewardList = new List<GameObject>();
    private APIClass.Event_Get_Turntable_List.Activity_Reward_List_Data reward_data = null;
    private CLASS.ItemInfo[] itemInfoList;
    string rewardAID = string.Empty;
    string activeID = string.Empty;

    /// <summary>
    /// Durations passed to the stamp's scale and alpha tweens.
    /// </summary>
    public float getScaleSpeed;
    public float getAlphaSpeed;

    void Start()
    {
        // Registered once in Start rather than in SetInfo, so repeated SetInfo calls do not add
        // the handler again.
        EventListenerScroll.Get(get_btn).onClick += OnClickFunction;
    }

    public void SetInfo(string active_id, string aid, APIClass.Event_Get_Turntable_List.Activity_Reward_List_Data data)
    {
        activeID = active_id;
        rewardAID = aid;
        reward_data = data;
        countTip_text.text = Localization.GetString("041000030");
        tip_text.text = Localization.GetString("041000031");
        count_text.text = reward_data.need_extraction_qty.ToString();
        SetButtonState();
        CreateReward();

    }

    private void CreateReward()
    {
        // Despawns first, so calling SetInfo again replaces the slots instead of adding to them.
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(REWARD_ITEM_TAG, rewardList);
        for (int i = 0; i < reward_data.reward_list.Length; i++)
        {
            APIClass.Event_Get_Turntable_List.Reward_List_Data reward_list_data = reward_data.reward_list[i];
            GameObject item_obj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(REWARD_ITEM_TAG, rewardOneSlot_obj, rewardList);
            // Type 2 rewards get long-press detail; item types 6 and 4 also use the overload that
            // takes reward_lv.
            if (reward_list_data.reward_type == 2)
            {
                if (MonoBehaviourSingleton<DataManager>.Instance.GetItemType(reward_list_data.reward_id) == 6 || MonoBehaviourSingleton<DataManager>.Instance.GetItemType(reward_list_data.reward_id) == 4)
                    item_obj.GetComponent<Item_OneSlot>().SetInfo(reward_list_data.reward_id, reward_list_data.quantity, reward_list_data.reward_lv, (ENUM.ItemOneSlotType)reward_list_data.reward_type).EnableLongPressShowItemDetail();
                else
                    item_obj.GetComponent<Item_OneSlot>().SetInfo(reward_list_data.reward_id, reward_list_data.quantity, (ENUM.ItemOneSlotType)reward_list_data.reward_type).EnableLongPressShowItemDetail();
            }
            else
                item_obj.GetComponent<Item_OneSlot>().SetInfo(reward_list_data.reward_id, reward_list_data.quantity, (ENUM.ItemOneSlotType)reward_list_data.reward_type);
            item_obj.SetActive(true);
        }
    }

    private void SetButtonState()
    {
        // Status 1 shows the get button, 3 shows the stamp at full scale and opacity, and 0 shows
        // the mask.
        get_btn.SetActive(reward_data.receiving_status == 1);
        if (reward_data.receiving_status == 3)
        {
            geted_obj.transform.localScale = new Vector3(1, 1, 0);
            Utility.SetAlpha(geted_obj.transform, 1f);
        }
        mask_image.gameObject.SetActive(reward_data.receiving_status == 0);
    }

    private void SetItemInfoList(int index, APIClass.Event_Turntable_List_Receive.Receive_List_Data data)
    {
        itemInfoList[index] = new CLASS.ItemInfo(data.reward_id, (ENUM.ItemOneSlotType)(data.reward_type), data.quantity, data.reward_lv);
    }

    private void GetAnimation()
    {
        float alpha = 0.0f;
        get_btn.SetActive(false);
        // Stops any earlier sequence so two animations never drive the stamp at once.
        getSequence.Kill();
        // The stamp starts at double scale and fully transparent, then shrinks to scale 1 with
        // InBack easing while a joined tween fades it to opaque.
        geted_obj.transform.localScale = new Vector3(2, 2, 0);
        Utility.SetAlpha(geted_obj.transform, 0.0f);
        // Borrows the popup's particle and moves it onto the stamp at its local origin.
        ParticleSystem particle = MonoBehaviourSingleton<PanelManager>.Instance.GetPopPanelScript<Popup_TurntableReward>(ENUM.PopPanelType.TurntableReward).GetParticle();
        particle.transform.SetParent(geted_obj.transform);
        particle.transform.localPosition = Vector3.zero;
        getSequence = DOTween.Sequence();
        // The callback runs only after both the scale tween and the joined alpha tween have
        // finished.
        getSequence.Append(geted_obj.transform.DOScale(Vector3.one, getScaleSpeed).SetEase(Ease.InBack)).Join(DOTween.To(() => alpha, (float x) => alpha = x, 1f, getAlphaSpeed).OnUpdate(() => Utility.SetAlpha(geted_obj.transform, alpha)))
            .AppendCallback(() =>
            {
                particle.Play();
                MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_su02");
                MonoBehaviourSingleton<GameManager>.Instance.ShowCommonObtain(itemInfoList, true);
            });
    }

    void OnEvent_Turntable_List_Receive(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            // The array is sized from receive_list before it is filled; on failure nothing changes
            // and the get button stays visible.
            itemInfoList = new CLASS.ItemInfo[MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Turntable_List_Receive().receive_list.Length];
            for (int i = 0; i < itemInfoList.Length; i++)
            {
                SetItemInfoList(i, MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Turntable_List_Receive().receive_list[i]);
            }
           GetAnimation();
        }
    }

    public void Reset()
    {
        // Restores the defaults only; SetInfo applies the real status again when the row is
        // reused.
        get_btn.SetActive(true);
        geted_obj.transform.localScale = new Vector3(2, 2, 0);
        Utility.SetAlpha(geted_obj.transform, 0.0f);
        mask_image.gameObject.SetActive(false);
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(REWARD_ITEM_TAG, rewardList);
    }
    void OnClickFunction(GameObject btn)
    {
        if (btn == get_btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Common);
            // Sends activeID and rewardAID; the result arrives in OnEvent_Turntable_List_Receive.
            MonoBehaviourSingleton<GameAPI>.Instance.Event_Turntable_List_Receive(activeID, rewardAID, OnEvent_Turntable_List_Receive);
        }
    }
}
