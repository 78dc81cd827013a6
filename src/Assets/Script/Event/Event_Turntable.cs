/*
 * Drives a prize-wheel event screen. Initial fills the wheel's reward slots from the cached
 * turntable data, starts the idle character and the endlessly spinning ball, and requests the
 * winners list, which PopulateBigWin turns into pooled text entries. A draw button checks the
 * player's quartz against frequency times need_quartz and asks the server for a lottery;
 * OnTurntableLottery then hands the returned slot indices to StartShow. StartShow plays one
 * DOTween sequence per result and calls itself with nowIndex advanced until the last result, after
 * which showReward builds the obtained-items list. The isShowEnd flag stays false for the whole
 * show and blocks every button except skip, and the Event panel's back and playing flags are
 * locked and released around the same span.
 */
using System.Collections.Generic;
using DG.Tweening;
using ElneRo;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

/// <summary>
/// 魔道轉蛋
/// </summary>

public class Event_Turntable : EventInfo, IReset, IInitial
{
    public GameObject winOneSlot_obj;
    public GameObject[] roulettes_Btn;
    public GameObject skip_btn;
    public GameObject reward_btn;
    public GameObject iap_btn;
    public GameObject info_btn;
    public Item_OneSlot[] rewards;
    public SkeletonGraphic spine_Skeleton;
    public GameObject roulette_Obj;
    public ParticleSystem playing_Particle;
    public Transform taiChiBall_Transform;
    public ParticleSystem startball_Particle;
    public GameObject lightBall_Obj;
    public ParticleSystem paper_Paritcle;
    public GameObject maskLight_Obj;
    public GameObject rewardList_Obj;

    /// <summary>
    /// True until ChangeIndex first runs after Initial; while it is true, ChangeIndex skips its
    /// layer swap, so the first spin starts from the scene's own layer order.
    /// </summary>
    private bool isFirstRotate = false;
    public Text topTime_Text;
    public Text turnTableName_Text;
    public Text bigWinTitle_Text;
    /// <summary>
    /// Sequence for the result currently being shown, kept so the skip button can complete it.
    /// </summary>
    private Sequence startSequence;
    /// <summary>
    /// Position in the current results array; the show's final callback either advances it or
    /// resets it to 0 after the last result.
    /// </summary>
    private int nowIndex;
    private readonly string WIN_ITEM_TAG = "WIN_ITEM_TAG";
    /// <summary>
    /// Pooled marquee entries spawned by PopulateBigWin and despawned together before each refill.
    /// </summary>
    private List<GameObject> winList = new List<GameObject>();
    /// <summary>
    /// Target Z angle for each of the twelve slot indices, 30 degrees apart; a lottery result is
    /// used directly as the index, so results must lie in 0..11.
    /// </summary>
    private int[] rotateangle = new int[] { 0, -30, -60, -90, -120, -150, -180, -210, -240, -270, -300, -330 };
    /// <summary>
    /// True when no show is running; while it is false, OnClickFunction handles only skip.
    /// </summary>
    private bool isShowEnd = true;

    /// <summary>
    /// Clears the character skeleton and returns every reward slot to its empty state, hiding the
    /// slot's special_reward marker when it has one.
    /// </summary>
    public void Reset()
    {
        spine_Skeleton.Clear();
        foreach (Item_OneSlot oneSlot in rewards)
        {
            if (oneSlot.transform.Find("special_reward") != null)
            {
                oneSlot.transform.Find("special_reward").gameObject.SetActive(false);
            }
            oneSlot.Reset();
        }
    }

    public void Initial(params object[] data)
    {
        // Reset runs before SetTurnTable, so slots are refilled from a blank state and markers
        // that are not flagged stay hidden.
        Reset();
        SetTurnTable();
        lightBall_Obj.SetActive(false);
        // The highlight frame starts fully transparent; StartShow flashes it to opaque and back on
        // each landing.
        maskLight_Obj.GetComponent<Image>("Frame_Image").color = new Color(1, 1, 1, 0);
        // The idle loop is set inside the load callback, so it starts only after the skeleton
        // asset has loaded.
        AssetBundleManager.Instance.LoadCharacterSpine("138", spine_Skeleton, delegate
        {
            spine_Skeleton.Initialize(true);
            spine_Skeleton.AnimationState.SetAnimation(0, "idle", true);
            spine_Skeleton.gameObject.SetActive(true);
        });
        // A loop count of -1 repeats the 5-second full turn forever, and the linear ease keeps the
        // speed constant across loop boundaries.
        taiChiBall_Transform.DORotate(new Vector3(0, 0, -360), 5.0f, RotateMode.FastBeyond360).SetLoops(-1).SetEase(Ease.Linear);
        // Ensures the first ChangeIndex of the next show does not swap layers.
        isFirstRotate = true;
        skip_btn.SetActive(false);
        GameAPI.Instance.Event_List_Of_Awards(event_id, OnEventListAwards);
        // Each of the three draw buttons shows its draw count and total cost; for example, a
        // frequency of 10 and a need_quartz of 300 give 3000.
        for (int i = 0; i < 3; i++)
        {
            roulettes_Btn[i].GetComponent<Text>("Btn_Text").text = Localization.GetString("041000041", GameAPI.Instance.GetEvent_Get_Turntable_Data().frequency[i]);
            roulettes_Btn[i].GetComponent<TextPic>("Message_Text").text = Localization.GetString("041000042", GameAPI.Instance.GetEvent_Get_Turntable_Data().frequency[i] * GameAPI.Instance.GetEvent_Get_Turntable_Data().need_quartz);
        }
    }

    /// <summary>
    /// Wires all seven buttons to one handler, which tells them apart by reference.
    /// </summary>
    private void Start()
    {
        bigWinTitle_Text.text = Localization.GetString("041000043");
        skip_btn.GetComponent<Text>("Btn_Text").text = Localization.GetString("041000044");
        EventListener.Get(roulettes_Btn[0]).onClick = OnClickFunction;
        EventListener.Get(roulettes_Btn[1]).onClick = OnClickFunction;
        EventListener.Get(roulettes_Btn[2]).onClick = OnClickFunction;
        EventListener.Get(iap_btn).onClick = OnClickFunction;
        EventListener.Get(skip_btn).onClick = OnClickFunction;
        EventListener.Get(reward_btn).onClick = OnClickFunction;
        EventListener.Get(info_btn).onClick = OnClickFunction;
    }

    /// <summary>
    /// Refreshes the countdown, or reacts to the event's expiry, every frame.
    /// </summary>
    private void Update()
    {
        CheckTimeLeft();
    }

    /// <summary>
    /// Plays the landing show for ans[nowIndex]. In its final callback it either calls itself for
    /// the next result or finishes the whole draw. Each result indexes both rotateangle and
    /// rewards, so it must be a valid slot index.
    /// </summary>
    public void StartShow(int[] ans, bool fastmode)
    {
        int times = ans.Length;
        // Trace for result 3: fast mode rotates to -360 + -90 = -450 degrees in 1 second, while
        // normal mode rotates to -2880 + -90 = -2970 degrees over 6 seconds, which is eight extra
        // turns.
        int rotatetimes = fastmode ? -360 : -360 * 8;
        float spintime = fastmode ? 1 : 6;
        skip_btn.SetActive(true);
        // A fresh sequence per result replaces the previous one, so skip always completes the one
        // that is running.
        startSequence = DOTween.Sequence();
        startSequence
            .PrependCallback(() =>
            {
                // Removing the handler before adding it keeps a single subscription across
                // repeated shows; the handler also unsubscribes itself once the attack animation
                // finishes.
                spine_Skeleton.AnimationState.Complete -= OnAnimationComplete;
                spine_Skeleton.AnimationState.Complete += OnAnimationComplete;
                spine_Skeleton.AnimationState.SetAnimation(0, "attack", false);
                startball_Particle.Play();
            })
            .AppendInterval(0.9f)
            .AppendCallback(() =>
            {
                // First of two ChangeIndex calls per result. Later spins swap here and again after
                // landing, but the very first spin after Initial skips this swap.
                ChangeIndex(isFirstRotate);
                lightBall_Obj.SetActive(true);
                playing_Particle.Play();
            })
            .Append(roulette_Obj.transform.DORotate(new Vector3(0, 0, rotatetimes + rotateangle[ans[nowIndex]]), spintime, RotateMode.FastBeyond360).SetEase(Ease.InOutQuart))
            .AppendCallback(() => maskLight_Obj.transform.localPosition = rewards[ans[nowIndex]].transform.localPosition)
            .Append(maskLight_Obj.GetComponent<Image>("Frame_Image").DOColor(new Color(1, 1, 1, 1), 0.1f))
            .Append(maskLight_Obj.GetComponent<Image>("Frame_Image").DOColor(new Color(1, 1, 1, 0), 0.1f))
            .AppendCallback(() =>
            {
                // Swaps the layers after landing, so each spin and each landed state keep the same
                // relative order from result to result.
                ChangeIndex(isFirstRotate);
                paper_Paritcle.Play();
                playing_Particle.Stop();
                spine_Skeleton.AnimationState.SetAnimation(0, "idle", true);
            })
            .AppendCallback(() =>
            {
                // isShowEnd is restored and showReward run only after the last result; otherwise
                // the recursive call builds the next result's sequence.
                if (nowIndex == times - 1)
                {
                    nowIndex = 0;
                    isShowEnd = true;
                    skip_btn.SetActive(false);
                    showReward();
                }
                else
                {
                    nowIndex++;
                    StartShow(ans, fastmode);
                }
            });
    }

    /// <summary>
    /// Exchanges the sibling positions of the reward list and the wheel, which changes which one
    /// draws on top, unless isFirst is true. Either way it clears isFirstRotate, so only the first
    /// call after Initial skips the swap.
    /// </summary>
    private void ChangeIndex(bool isFirst)
    {
        if (isFirst == false)
        {
            int rewardIndex = rewardList_Obj.transform.GetSiblingIndex();
            int rouletteIndex = roulette_Obj.transform.GetSiblingIndex();
            rewardList_Obj.transform.SetSiblingIndex(rouletteIndex);
            roulette_Obj.transform.SetSiblingIndex(rewardIndex);
        }
        isFirstRotate = false;
    }

    /// <summary>
    /// After the one-shot attack animation ends, switches to a looping walk and unsubscribes, so
    /// later completions are ignored until StartShow subscribes again. Other animation names have
    /// no effect.
    /// </summary>
    private void OnAnimationComplete(Spine.TrackEntry entry)
    {
        switch (entry.Animation.Name)
        {
            case "attack":
                spine_Skeleton.AnimationState.SetAnimation(0, "walk", true);
                spine_Skeleton.AnimationState.Complete -= OnAnimationComplete;
                break;
        }
    }

    private void OnClickFunction(GameObject btn)
    {
        // The click sound plays for any click while idle and for skip during a show; other clicks
        // during a show are silent and ignored.
        if ((isShowEnd) || (btn == skip_btn && !isShowEnd))
        {
            AudioManager.Instance.PlayEffect(CONST.SE_Common);
        }

        if (btn == roulettes_Btn[0] && isShowEnd)
        {
            // Affordability check: for example, 10 draws at 300 each need 3000 quartz. A player
            // with less gets the buy-quartz message and no lottery request is sent.
            if (DataManager.Instance.GetPlayerTotalQuartz() >= GameAPI.Instance.GetEvent_Get_Turntable_Data().frequency[0] * GameAPI.Instance.GetEvent_Get_Turntable_Data().need_quartz)
            {
                GameAPI.Instance.Event_Turntable_Lottery(event_id, GameAPI.Instance.GetEvent_Get_Turntable_Data().frequency[0], OnTurntableLottery);
            }
            else
            {
                PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("810000002"), MessageType.GotoBuyQuartz);
            }
        }
        else if (btn == roulettes_Btn[1] && isShowEnd)
        {
            if (DataManager.Instance.GetPlayerTotalQuartz() >= GameAPI.Instance.GetEvent_Get_Turntable_Data().frequency[1] * GameAPI.Instance.GetEvent_Get_Turntable_Data().need_quartz)
            {
                GameAPI.Instance.Event_Turntable_Lottery(event_id, GameAPI.Instance.GetEvent_Get_Turntable_Data().frequency[1], OnTurntableLottery);
            }
            else
            {
                PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("810000002"), MessageType.GotoBuyQuartz);
            }
        }
        else if (btn == roulettes_Btn[2] && isShowEnd)
        {
            if (DataManager.Instance.GetPlayerTotalQuartz() >= GameAPI.Instance.GetEvent_Get_Turntable_Data().frequency[2] * GameAPI.Instance.GetEvent_Get_Turntable_Data().need_quartz)
            {
                GameAPI.Instance.Event_Turntable_Lottery(event_id, GameAPI.Instance.GetEvent_Get_Turntable_Data().frequency[2], OnTurntableLottery);
            }
            else
            {
                PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("810000002"), MessageType.GotoBuyQuartz);
            }
        }
        else if (btn == skip_btn && !isShowEnd)
        {
            // Completing the sequence jumps it to its end. The code then resets the show state
            // itself, fixing the two layers at sibling positions 2 and 1 rather than going through
            // ChangeIndex, so the next swap starts from that arrangement.
            startSequence.Complete();
            skip_btn.SetActive(false);
            rewardList_Obj.transform.SetSiblingIndex(2);
            roulette_Obj.transform.SetSiblingIndex(1);
            playing_Particle.Stop();
            spine_Skeleton.AnimationState.SetAnimation(0, "idle", true);
            // Resetting nowIndex here matches what the final sequence callback does after the last
            // result.
            nowIndex = 0;
            isShowEnd = true;
            showReward();
        }
        else if (btn == reward_btn && isShowEnd)
        {
            PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.TurntableReward, event_id);
            PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.TurntableReward);
        }
        else if (btn == info_btn && isShowEnd)
        {
            // The help popup opens only when the event text holds a help entry; otherwise the
            // click does nothing.
            if (GameAPI.Instance.GetEvent_Get_Turntable_Data().activity_text != null && GameAPI.Instance.GetEvent_Get_Turntable_Data().activity_text.ContainsKey("help"))
            {
                PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.Information, GameAPI.Instance.GetEvent_Get_Turntable_Data().activity_text["help"]);
                PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.Information);
            }
        }
        else if (btn == iap_btn && isShowEnd)
        {
            PanelManager.Instance.SetPanelInfo(ENUM.GamePanelType.IAP, ENUM.PanelType.Main, IAP_Main.Type.IAP);
            PanelManager.Instance.ShowPanel(ENUM.GamePanelType.IAP);
        }
    }

    private void CheckTimeLeft()
    {
        // An activity_end_at of 0 is treated as having no end time, so no countdown text is set.
        if (GameAPI.Instance.GetEvent_Get_Turntable_Data() != null && GameAPI.Instance.GetEvent_Get_Turntable_Data().activity_end_at != 0)
        {
            CLASS.TimeLeftInfo info = GameManager.Instance.CheckTimeLeft(GameAPI.Instance.GetEvent_Get_Turntable_Data().activity_end_at, true);
            if (info.timeOut)
            {
                // Once expired, the Event main panel's tabs are rebuilt with this event's id; this
                // branch runs on each Update for as long as the time stays out.
                Event_Main panel = PanelManager.Instance.GetPanelScript<Event_Main>(ENUM.GamePanelType.Event, ENUM.PanelType.Main);
                string OpenEventId = event_id;
                panel.ResetTabs(false, OpenEventId);
            }
            else
            {
                topTime_Text.text = string.Format(Localization.GetString("041000001"), info.displayString);
            }
        }
    }

    private void SetTurnTable()
    {
        if (GameAPI.Instance.GetEvent_Get_Turntable_Data() != null)
        {
            turnTableName_Text.text = GameAPI.Instance.GetEvent_Get_Turntable_Data().activity_text["title"];
            // Slot i shows reward_list[i], so reward_list needs at least as many entries as
            // rewards. Type 2 is shown as an item and type 3 as a currency; any other type leaves
            // the slot as Reset left it.
            for (int i = 0; i < rewards.Length; i++)
            {
                if (GameAPI.Instance.GetEvent_Get_Turntable_Data().reward_list[i].reward_type == 2)
                {
                    // Cornucopia effect and damage items are shown with a count of 1 and their
                    // reward_lv instead of their quantity.
                    if (DataManager.Instance.GetItemType(GameAPI.Instance.GetEvent_Get_Turntable_Data().reward_list[i].reward_id) == (int)ENUM.ItemType.CornucopiaEffect || DataManager.Instance.GetItemType(GameAPI.Instance.GetEvent_Get_Turntable_Data().reward_list[i].reward_id) == (int)ENUM.ItemType.CornucopiaDamage)
                    {
                        rewards[i].GetComponent<Item_OneSlot>().SetInfo(GameAPI.Instance.GetEvent_Get_Turntable_Data().reward_list[i].reward_id, 1, GameAPI.Instance.GetEvent_Get_Turntable_Data().reward_list[i].reward_lv, ENUM.ItemOneSlotType.Item, null).EnableLongPressShowItemDetail();
                    }
                    else
                    {
                        rewards[i].GetComponent<Item_OneSlot>().SetInfo(GameAPI.Instance.GetEvent_Get_Turntable_Data().reward_list[i].reward_id, GameAPI.Instance.GetEvent_Get_Turntable_Data().reward_list[i].quantity, ENUM.ItemOneSlotType.Item, null).EnableLongPressShowItemDetail();
                    }
                }
                else if (GameAPI.Instance.GetEvent_Get_Turntable_Data().reward_list[i].reward_type == 3)
                {
                    // Currency slots get no long-press item detail.
                    rewards[i].GetComponent<Item_OneSlot>().SetInfo(GameAPI.Instance.GetEvent_Get_Turntable_Data().reward_list[i].reward_id, GameAPI.Instance.GetEvent_Get_Turntable_Data().reward_list[i].quantity, ENUM.ItemOneSlotType.Currency, null);
                }
                if (rewards[i].transform.Find("special_reward") != null)
                {
                    // For slots that have the child, the special marker's visibility follows
                    // reward_sp.
                    rewards[i].transform.Find("special_reward").gameObject.SetActive(GameAPI.Instance.GetEvent_Get_Turntable_Data().reward_list[i].reward_sp);
                }
            }
        }
    }

    private void OnTurntableLottery(bool isSuccess, int errorCode, object mobj)
    {
        if (isSuccess == true)
        {
            // More than one result selects fast mode: 1-second spins with one extra turn instead
            // of 6-second spins with eight.
            bool isTimes = GameAPI.Instance.GetEvent_Turntable_Lottery().lottery_list.Length > 1 ? true : false;
            // Back navigation is locked and the main panel is flagged as playing until showReward
            // releases both. On a failed request nothing changes and isShowEnd stays true.
            PanelManager.Instance.GetPanelScript<Member_Top>(ENUM.GamePanelType.Event, ENUM.PanelType.Top).CanBack = false;
            PanelManager.Instance.GetPanelScript<Event_Main>(ENUM.GamePanelType.Event, ENUM.PanelType.Main).turntableisPlaying = true;
            isShowEnd = false;
            StartShow(GameAPI.Instance.GetEvent_Turntable_Lottery().lottery_list, isTimes);
        }
    }

    private void showReward()
    {
        // This local array shadows the rewards field. Each lottery result is an index into
        // reward_list, so duplicate results produce duplicate entries in the obtained list.
        CLASS.ItemInfo[] rewards = new CLASS.ItemInfo[GameAPI.Instance.GetEvent_Turntable_Lottery().lottery_list.Length];
        for (int i = 0; i < GameAPI.Instance.GetEvent_Turntable_Lottery().lottery_list.Length; i++)
        {
            var rewardInfo = GameAPI.Instance.GetEvent_Get_Turntable_Data().reward_list[GameAPI.Instance.GetEvent_Turntable_Lottery().lottery_list[i]];
            // The reward_type number is cast straight to ItemOneSlotType.
            rewards[i] = new CLASS.ItemInfo(rewardInfo.reward_id, (ENUM.ItemOneSlotType)rewardInfo.reward_type, rewardInfo.quantity, rewardInfo.reward_lv);
        }
        GameManager.Instance.ShowCommonObtain(rewards, true, null);
        PanelManager.Instance.GetPanelScript<Member_Top>(ENUM.GamePanelType.Event, ENUM.PanelType.Top).CanBack = true;
        PanelManager.Instance.GetPanelScript<Event_Main>(ENUM.GamePanelType.Event, ENUM.PanelType.Main).turntableisPlaying = false;
    }

    private void OnEventListAwards(bool isSuccess, int errorCode, object mobj)
    {
        // On failure the marquee keeps its previous entries.
        if (isSuccess == true)
        {
            PopulateBigWin();
        }
    }

    private void PopulateBigWin()
    {
        // Returns the previous entries to the pool first, so repeated calls don't stack entries.
        PoolManager.Instance.DespawnList(WIN_ITEM_TAG, winList);
        //大獎跑馬燈
        for (int i = 0; i < GameAPI.Instance.GetEvent_List_Of_Awards().awards_list.Length; i++)
        {
            GameObject slot = PoolManager.Instance.SpawnInList(WIN_ITEM_TAG, winOneSlot_obj, winList);
            // The server number is concatenated directly with the result of GetNickName, with no
            // separator.
            slot.GetComponent<Text>().text = GameAPI.Instance.GetEvent_List_Of_Awards().awards_list[i].server_number + DataManager.Instance.GetNickName(GameAPI.Instance.GetEvent_List_Of_Awards().awards_list[i].nickname);
            slot.SetActive(true);
        }
    }

    public override void GetDataFromServer(UnityEngine.Events.UnityAction postCompleteAction, UnityEngine.Events.UnityAction postSuccessAction)
    {
        // postSuccessAction runs only on success and before postCompleteAction, which runs in both
        // cases.
        GameAPI.Instance.Event_Get_Turntable_Data(event_id, delegate (bool isSuccess, int errorCode, object userData)
        {
            if (isSuccess)
            {
                postSuccessAction.Invoke();
            }
            postCompleteAction.Invoke();
        });
    }
}
