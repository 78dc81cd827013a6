/*
 * Drives a flower-card event panel: a row of face-down cards the player flips one at a time for a
 * cost, a progress bar of total draws with claimable milestone boxes, a featured top prize and a
 * live countdown. Initial rebuilds everything from the server's sequence data, which the
 * flowerCardData getter reads from GameAPI on each access. A card click runs a currency check and
 * a draw request, then a flip animation and reward popup, then a refresh. Draws are serialized by
 * can_draw_card, while Reset returns pooled cards and boxes so the panel can be built again.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;
using Spine.Unity;
using ElneRo;


/// <summary>
/// Event_FlowerCard
/// </summary>
public class Event_FlowerCard : EventInfo, IReset, IInitial
{
    [Header("Title")]
    public GameObject titleObj;
    public Text titleText;
    public GameObject lanternNodeObj;
    public GameObject shouldCloseTitleObj;
    public Text timeLeftTitleText;
    public Text timeLeftText;

    [Header("Card")]
    public GameObject flowerCardOneslotObj;
    /// <summary>
    /// Spawned card objects, each named with its index string so a click maps back to a key in
    /// flowerCardData.cards.
    /// </summary>
    private List<GameObject> m_FlowerCardObjList = new List<GameObject>();
    /// <summary>
    /// Pool tag for the cards; the same tag must be used for both spawning and despawning so
    /// objects return to the right pool.
    /// </summary>
    private readonly string EVENT_FLOWER_CARD_TAG = "EVENT_FLOWER_CARD_TAG";

    [Header("ExpAndRewardBox")]
    public Text accumulationTitleText;
    public Image barImage;
    public GameObject accumulationRewardBoxOneslotObj;
    /// <summary>
    /// Spawned milestone boxes, each named with its box ID, which RefreshRewardBox uses both as the
    /// status dictionary key and as the displayed target.
    /// </summary>
    private List<GameObject> m_AccumulationRewardBoxObjList = new List<GameObject>();
    private readonly string EVENT_FLOWER_CARD_REWARD_BOX_TAG = "EVENT_FLOWER_CARD_REWARD_BOX_TAG";

    [Header("Talk")]
    public GameObject talkObj;
    public GameObject helpBtnObj;
    /// <summary>
    /// Talk bubble tween, kept in a field so a new bubble can end the previous one before starting.
    /// </summary>
    private Sequence show_text_sequence;

    [Header("BigReward")]
    public SkeletonGraphic bigRewardCharSpine;
    public RawImage bigRewardBoxRawImage;
    public GameObject detailBtnObj;
    public Item_OneSlot bigRewardItemScript;
    public Text bigRewardItemTitleText;
    public Text bigRewardItemDetailText;

    [Header("CurrencyRight")]
    public Text drawCardCostTitleText;
    public Image drawCardCostCurrencyImage;
    public Text drawCardCostText;
    public Text todayDrawAmountTitleText;
    public Text todayDrawAmountText;

    /// <summary>
    /// Re-reads the cached sequence response from GameAPI on every access rather than holding a
    /// copy in this class.
    /// </summary>
    private APIClass.Event_Get_Activity_Flowercard_Sequence flowerCardData => GameAPI.Instance.GetEvent_Get_Activity_Flowercard_Sequence();

    /// <summary>
    /// Blocks further card clicks from the moment a draw request is sent until its failure callback
    /// or post-reward refresh clears it.
    /// </summary>
    private bool can_draw_card = true;

    private void Awake()
    {
        RegisterBtnsEvent();
        SetUILocalizationLabel();
    }

    private void Update()
    {
        // Polls the countdown every frame; see CheckTimeLeft for the null and zero guards.
        CheckTimeLeft();
    }

    private void SetUILocalizationLabel()
    {
        titleText.text = Localization.GetString("041000201");
        timeLeftTitleText.text = Localization.GetString("041000039");

        accumulationTitleText.text = Localization.GetString("041000204");
        drawCardCostTitleText.text = Localization.GetString("041000202");
        todayDrawAmountTitleText.text = Localization.GetString("041000203");
    }

    private void RegisterBtnsEvent()
    {
        // Both buttons share one handler, which tells them apart by comparing the clicked object.
        EventListener.Get(helpBtnObj).onClick = OnClickFunction;
        EventListener.Get(detailBtnObj).onClick = OnClickFunction;
    }

    public void OnClickFunction(GameObject clickedObj)
    {
        AudioManager.Instance.PlayEffect(CONST.SE_Common);

        if (clickedObj == helpBtnObj)
        {
            PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.Information, new object[] { flowerCardData.help });
            PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.Information);
        }
        else if (clickedObj == detailBtnObj)
        {
            // The character ID is passed as a string so the unit info panel can open the featured
            // character.
            PanelManager.Instance.SetPanelInfo(ENUM.GamePanelType.PartyUnitInfo, ENUM.PanelType.Main, new object[] { flowerCardData.character_id.ToString() });
            PanelManager.Instance.ShowPanel(ENUM.GamePanelType.PartyUnitInfo, 0f);
        }
    }

    /// <summary>
    /// Restores the panel to a blank pooled state: sprites and textures are cleared before
    /// despawning so a reused card or box does not briefly show an old image on its next spawn.
    /// </summary>
    public void Reset()
    {
        bigRewardCharSpine.gameObject.SetActive(false);
        bigRewardBoxRawImage.gameObject.SetActive(false);
        Utility.SetAlpha(bigRewardBoxRawImage.transform, 0f);

        // The special_reward marker child is optional on the slot, so it is looked up and toggled
        // only when present.
        if (bigRewardItemScript.transform.Find("special_reward") != null)
        {
            bigRewardItemScript.transform.Find("special_reward").gameObject.SetActive(false);
        }

        foreach (GameObject rewardBoxObj in m_AccumulationRewardBoxObjList)
        {
            Utility.GetComponent<Image>(rewardBoxObj, "Image").sprite = null;
        }
        PoolManager.Instance.DespawnList(EVENT_FLOWER_CARD_REWARD_BOX_TAG, m_AccumulationRewardBoxObjList);

        foreach (GameObject flowerCardObj in m_FlowerCardObjList)
        {
            flowerCardObj.GetComponent<RawImage>().texture = null;
        }
        PoolManager.Instance.DespawnList(EVENT_FLOWER_CARD_TAG, m_FlowerCardObjList);

        talkObj.SetActive(false);

        lanternNodeObj.SetActive(true);
        shouldCloseTitleObj.SetActive(true);

        // Clears any draw lock left from a request that was interrupted.
        can_draw_card = true;
    }

    private void DisableObj()
    {
        lanternNodeObj.SetActive(false);
        shouldCloseTitleObj.SetActive(false);
    }

    /// <summary>
    /// The order matters: Reset must run before spawning so the lists start empty; DisableObj then
    /// hides the two title nodes Reset just enabled; boxes must exist before
    /// RefreshExpBarAndRewardBox iterates them.
    /// </summary>
    public void Initial(params object[] data)
    {
        Reset();
        DisableObj();
        CreateCards();
        CreateRewardBoxs();
        RefreshExpBarAndRewardBox();
        SetRightBoard();
    }

    private void SetRightBoard()
    {
        SetBigRewardDetail();
        SetBigRewardDescription();
        SetCost();
        SetTodayDrawAmountText();
    }

    private void SetTodayDrawAmountText()
    {
        todayDrawAmountText.text = flowerCardData.draw_count_today.ToString();
    }

    /// <summary>
    /// The currency type from the server is cast to ENUM.Currency and used as a key into
    /// CONST.currencySpriteMapDic, so a type with no entry there would throw.
    /// </summary>
    private void SetCost()
    {
        ENUM.Currency currency = (ENUM.Currency)flowerCardData.next_cost.currency_type;
        drawCardCostCurrencyImage.sprite = SpriteManager.Instance.LoadSprite(CONST.currencySpriteMapDic[currency]);
        drawCardCostText.text = flowerCardData.next_cost.amount.ToString();
    }

    /// <summary>
    /// Only the first special prize entry is shown; the list is indexed without a length check.
    /// </summary>
    private void SetBigRewardDescription()
    {
        APIClass.Event_Get_Activity_Flowercard_Sequence.Special_Prize_Reward specialPrizeReward = flowerCardData.special_prize_reward[0];
        // Reward type 2 takes the item path with long-press details; for items whose master type
        // is 6 or 4 the reward level is also passed to SetInfo.
        if (specialPrizeReward.reward_type == 2)
        {
            if (DataManager.Instance.GetItemType(specialPrizeReward.reward_id) == 6 ||
                DataManager.Instance.GetItemType(specialPrizeReward.reward_id) == 4)
            {
                bigRewardItemScript.SetInfo(specialPrizeReward.reward_id, specialPrizeReward.quantity, specialPrizeReward.reward_lv, (ENUM.ItemOneSlotType)specialPrizeReward.reward_type).EnableLongPressShowItemDetail();
            }
            else
            {
                bigRewardItemScript.SetInfo(specialPrizeReward.reward_id, specialPrizeReward.quantity, (ENUM.ItemOneSlotType)specialPrizeReward.reward_type).EnableLongPressShowItemDetail();
            }
        }
        else
        {
            bigRewardItemScript.SetInfo(specialPrizeReward.reward_id, specialPrizeReward.quantity, (ENUM.ItemOneSlotType)specialPrizeReward.reward_type);
        }

        if (bigRewardItemScript.transform.Find("special_reward") != null)
        {
            bigRewardItemScript.transform.Find("special_reward").gameObject.SetActive(specialPrizeReward.reward_sp);
        }

        // The display name comes from the item master table keyed by reward_id, then localized;
        // for example quantity 3 gives "Name * 3".
        Dictionary<string, MasterClass.Item_Data> item_data_md = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Item_Data>>(ENUM.MasterData.item_data);
        string name = Localization.GetString(item_data_md[specialPrizeReward.reward_id].name);
        bigRewardItemDetailText.text = name + " * " + specialPrizeReward.quantity;
        bigRewardItemTitleText.text = flowerCardData.is_character ? Localization.GetString("041000140") : Localization.GetString("041000141");
    }

    /// <summary>
    /// A character prize shows the Spine model and the detail button; otherwise the treasure box
    /// image is shown, and the alpha that Reset set to zero is restored once the texture has
    /// loaded.
    /// </summary>
    private void SetBigRewardDetail()
    {
        detailBtnObj.SetActive(flowerCardData.is_character);

        if (flowerCardData.is_character)
        {
            bigRewardBoxRawImage.gameObject.SetActive(false);
            AssetBundleManager.Instance.LoadCharacterSpine(flowerCardData.character_id.ToString(), bigRewardCharSpine, () =>
            {
                // The skeleton is initialized and activated only inside the load callback, so the
                // model appears only after its asset arrives, then loops the idle animation on
                // track 0.
                bigRewardCharSpine.Initialize(true);
                bigRewardCharSpine.gameObject.SetActive(true);
                bigRewardCharSpine.AnimationState.SetAnimation(0, "idle", true);
            });
        }
        else
        {
            bigRewardCharSpine.gameObject.SetActive(false);
            bigRewardBoxRawImage.gameObject.SetActive(true);
            AssetBundleManager.Instance.LoadUI(flowerCardData.treasure_box_img, bigRewardBoxRawImage, () =>
            {
                Utility.SetAlpha(bigRewardBoxRawImage.transform, 1f);
            });
        }
    }

    /// <summary>
    /// One box is spawned per key of cumulate_reward_status, and its key becomes the object name
    /// for later lookups.
    /// </summary>
    private void CreateRewardBoxs()
    {
        foreach (string rewardBoxID in flowerCardData.cumulate_reward_status.Keys)
        {
            GameObject rewardBoxObj = PoolManager.Instance.SpawnInList(EVENT_FLOWER_CARD_REWARD_BOX_TAG, accumulationRewardBoxOneslotObj, m_AccumulationRewardBoxObjList);
            EventListener.Get(rewardBoxObj).onClick = OnClickRewardBox;
            rewardBoxObj.name = rewardBoxID;
            rewardBoxObj.SetActive(true);
        }
    }

    private void RefreshExpBarAndRewardBox()
    {
        RefreshExpBar();
        RefreshRewardBox();
    }

    private void RefreshExpBar()
    {
        // The fill is total draws over the maximum milestone count; for example 15 draws against
        // 30 gives 0.5.
        barImage.fillAmount = (float)flowerCardData.draw_count_total / (float)flowerCardData.max_cumulate_count;
    }

    /// <summary>
    /// Each box takes one of three states: claimed (over sprite), reached but unclaimed (on sprite,
    /// red point, yellow count), or not reached (off sprite, white count).
    /// </summary>
    private void RefreshRewardBox()
    {
        string rewardBoxSpStr = string.Empty;
        string rewardBoxID = string.Empty;
        bool isRedPoint = false;
        foreach (GameObject rewardBoxObj in m_AccumulationRewardBoxObjList)
        {
            rewardBoxID = rewardBoxObj.name;
            isRedPoint = false;
            string conditionStrColor = "FFFFFFFF";
            if (flowerCardData.cumulate_reward_status[rewardBoxID].is_claimed)
            {
                rewardBoxSpStr = "story_button_starpoint10_over";
            }
            else
            {
                // The milestone threshold is the value Utility.LoadInt returns for the box ID,
                // with 0 as its second argument.
                int condition = Utility.LoadInt(rewardBoxID, 0);
                if (flowerCardData.draw_count_total >= condition)
                {
                    rewardBoxSpStr = "story_button_starpoint10_on";
                    isRedPoint = true;
                    conditionStrColor = "FAFA3C";
                }
                else
                {
                    rewardBoxSpStr = "story_button_starpoint10_off";
                }
            }

            // The sprite is reloaded only when missing or different by name, which avoids a load
            // on every refresh of an unchanged box.
            if (Utility.GetComponent<Image>(rewardBoxObj, "Image").sprite == null ||
                Utility.GetComponent<Image>(rewardBoxObj, "Image").sprite.name != rewardBoxSpStr)
            {
                Utility.GetComponent<Image>(rewardBoxObj, "Image").sprite = SpriteManager.Instance.LoadSprite(rewardBoxSpStr);
            }
            rewardBoxObj.transform.Find("RedPoint_Image").gameObject.SetActive(isRedPoint);
            // Builds rich text such as "<color=#FAFA3C>12</color><color=#FFFFFF>/10</color>" for
            // 12 draws at a reached box "10"; the target shown is the box ID string itself.
            Utility.GetComponent<Text>(rewardBoxObj, "Condition_Text").text = "<color=#" + conditionStrColor + ">" + flowerCardData.draw_count_total + "</color><color=#FFFFFF>" + "/" + rewardBoxID + "</color>";
        }
    }

    /// <summary>
    /// Spawns card_count cards named "0", "1" and so on; an index already present in cards shows
    /// its drawn image, the rest show default_card_img.
    /// </summary>
    private void CreateCards()
    {
        string imgStr = string.Empty;
        for (int i = 0; i < flowerCardData.card_count; i++)
        {
            GameObject flowerCardObj = PoolManager.Instance.SpawnInList(EVENT_FLOWER_CARD_TAG, flowerCardOneslotObj, m_FlowerCardObjList);

            EventListener.Get(flowerCardObj).onClick = OnClickFlowerCard;
            flowerCardObj.name = i.ToString();
            imgStr = flowerCardData.cards.ContainsKey(i.ToString()) ? flowerCardData.cards[i.ToString()] : flowerCardData.default_card_img;
            AssetBundleManager.Instance.LoadUI(imgStr, flowerCardObj.GetComponent<RawImage>());
            flowerCardObj.SetActive(true);
        }
    }
    

    /// <summary>
    /// Only undrawn cards start a draw; clicking a card whose index is already in cards only plays
    /// the click sound.
    /// </summary>
    public void OnClickFlowerCard(GameObject clickedObj)
    {
        AudioManager.Instance.PlayEffect(CONST.SE_Common);

        if (!can_draw_card)
        {
            return;
        }

        string flower_card_key = clickedObj.name;
        if (!flowerCardData.cards.ContainsKey(flower_card_key))
        {
            // The draw logic is wrapped in a closure so it can run either at once or from the
            // confirm popup.
            UnityEngine.Events.UnityAction ActionAfterConfirmToDraw = () =>
            {
                //Check currency count.
                int cost = flowerCardData.next_cost.amount;
                int player_total_quartz = 0;
                // Quartz balance comes from DataManager; any other currency is read from the
                // player's user_data field whose name matches the enum's ToString.
                if (flowerCardData.next_cost.currency_type == (int)ENUM.Currency.quartz)
                {
                    player_total_quartz = DataManager.Instance.GetPlayerTotalQuartz();
                }
                else
                {
                    player_total_quartz = Utility.GetValue<int>(GameAPI.Instance.GetPlayer_Me().user_data, ((ENUM.Currency)flowerCardData.next_cost.currency_type).ToString());
                }
                if (player_total_quartz >= cost)
                {
                    // The lock is set before the request so repeated taps cannot send a second
                    // draw while this one is pending.
                    can_draw_card = false;
                    GameAPI.Instance.Event_Draw_Flowercard(event_id, flower_card_key, (isSuccess, errorCode, userData) =>
                    {
                        if (!isSuccess)
                        {
                            can_draw_card = true;
                            return;
                        }
                        // The local sequence data is patched with the draw result (new card, both
                        // counters, next cost) so the refresh below reflects it without another
                        // fetch.
                        flowerCardData.cards.Add(flower_card_key, GameAPI.Instance.GetEvent_Draw_Flowercard().card_img);
                        flowerCardData.draw_count_today++;
                        flowerCardData.draw_count_total++;
                        flowerCardData.next_cost.amount = GameAPI.Instance.GetEvent_Draw_Flowercard().next_cost.amount;
                        flowerCardData.next_cost.currency_type = GameAPI.Instance.GetEvent_Draw_Flowercard().next_cost.currency_type;

                        // Runs after the reward popup closes, or directly when there were no
                        // rewards; it refreshes the UI and the event tab red point and only then
                        // releases the draw lock.
                        UnityEngine.Events.UnityAction action_after_show_common_obtion = () =>
                        {
                            RefreshExpBarAndRewardBox();
                            SetCost();
                            SetTodayDrawAmountText();
                            // A talk line is shown only when the draw returned one and the talk
                            // bubble is currently active.
                            if (talkObj.activeSelf && Utility.StringCheck(GameAPI.Instance.GetEvent_Draw_Flowercard().talk_string_id))
                            {
                                ShowTalkingBubble(talkObj, GameAPI.Instance.GetEvent_Draw_Flowercard().talk_string_id);
                            }
                            PanelManager.Instance.GetPanelScript<Event_Main>(ENUM.GamePanelType.Event).RefreshTabRedPoint(event_type, event_id);
                            can_draw_card = true;
                        };

                        // The one-second flip turns the card edge-on in 0.5s, swaps the texture
                        // while it is invisible, then turns it back in 0.5s, so the new face
                        // appears without a visible pop.
                        Sequence action_sequence = DOTween.Sequence();
                        float total_anim_duration = 1f;
                        action_sequence.Append(clickedObj.transform.DORotate(new Vector3(0, 90, 0), total_anim_duration / 2f).SetEase(Ease.InExpo));
                        action_sequence.AppendCallback(() =>
                        {
                            AssetBundleManager.Instance.LoadUI(GameAPI.Instance.GetEvent_Draw_Flowercard().card_img, clickedObj.GetComponent<RawImage>());
                        });
                        action_sequence.Append(clickedObj.transform.DORotate(new Vector3(0, 0, 0), total_anim_duration / 2f).SetEase(Ease.OutExpo));
                        action_sequence.AppendCallback(() =>
                        {
                            if (GameAPI.Instance.GetEvent_Draw_Flowercard().recieved_reward.Length > 0)
                            {
                                // The draw's received rewards are converted to ItemInfo entries
                                // for the common obtain popup, which calls the refresh action when
                                // it is done.
                                CLASS.ItemInfo[] ItemArr = new CLASS.ItemInfo[GameAPI.Instance.GetEvent_Draw_Flowercard().recieved_reward.Length];
                                for (int i = 0; i < GameAPI.Instance.GetEvent_Draw_Flowercard().recieved_reward.Length; i++)
                                {
                                    APIClass.Event_Draw_Flowercard.Recieved_Reward recieved_reward = GameAPI.Instance.GetEvent_Draw_Flowercard().recieved_reward[i];
                                    ItemArr[i] = new CLASS.ItemInfo(recieved_reward.reward_id, (ENUM.ItemOneSlotType)recieved_reward.reward_type, recieved_reward.quantity, recieved_reward.reward_lv);
                                }
                                GameManager.Instance.ShowCommonObtain(ItemArr, true, action_after_show_common_obtion);
                            }
                            else
                            {
                                action_after_show_common_obtion();
                            }
                        });

                    }, true);
                }
                else
                {
                    // Insufficient quartz offers a purchase message; any other currency only shows
                    // a one-second toast.
                    if (flowerCardData.next_cost.currency_type == (int)ENUM.Currency.quartz)
                    {
                        PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("810000002"), MessageType.GotoBuyQuartz);
                    }
                    else
                    {
                        PanelManager.Instance.ShowToastMessage(Localization.GetString("1704"), 1f);
                    }
                }
            };

            // The skip flag is stored per player and per event and holds a day of the month; the
            // confirm popup is skipped only when it equals today's DateTime.Now.Day.
            if (ObscuredPrefs.HasKey(CONST.Player_Perfs_Key_Event_Flower_Card_Skip_Draw_Confirm + CONST.Player_Uid + event_id))
            {
                int skip_confirm_day = ObscuredPrefs.GetInt(CONST.Player_Perfs_Key_Event_Flower_Card_Skip_Draw_Confirm + CONST.Player_Uid + event_id);
                if (skip_confirm_day == System.DateTime.Now.Day)
                {
                    ActionAfterConfirmToDraw();
                }
                else
                {
                    // The popup receives the event ID and the draw closure, so confirming runs the
                    // same path as a skipped confirmation.
                    PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.EventFlowerCardDrawConfirm, new object[] { event_id, ActionAfterConfirmToDraw });
                    PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.EventFlowerCardDrawConfirm);
                }
            }
            else
            {
                PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.EventFlowerCardDrawConfirm, new object[] { event_id, ActionAfterConfirmToDraw });
                PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.EventFlowerCardDrawConfirm);
            }
        }
    }

    /// <summary>
    /// Claiming is delegated to the reward box confirm popup, which is given the event ID, box ID,
    /// a refresh callback and 0; the callback re-evaluates box states and the tab red point.
    /// </summary>
    public void OnClickRewardBox(GameObject clickedObj)
    {
        AudioManager.Instance.PlayEffect(CONST.SE_Common);

        UnityEngine.Events.UnityAction ActionAfterCommonObtain = () =>
        {
            RefreshRewardBox();
            PanelManager.Instance.GetPanelScript<Event_Main>(ENUM.GamePanelType.Event).RefreshTabRedPoint(event_type, event_id);
        };

        string rewardBoxID = clickedObj.name;
        PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.EventFlowerCardRewardBoxConfirm, new object[] { event_id, rewardBoxID, ActionAfterCommonObtain, 0 });
        PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.EventFlowerCardRewardBoxConfirm);
    }

    /// <summary>
    /// Does nothing when data is absent or activity_end_at is 0; on timeout it asks Event_Main to
    /// reset its tabs for this event, otherwise it shows the formatted remaining time.
    /// </summary>
    private void CheckTimeLeft()
    {
        if (flowerCardData != null && flowerCardData.activity_end_at != 0)
        {
            CLASS.TimeLeftInfo timeLeftInfo = GameManager.Instance.CheckTimeLeft(flowerCardData.activity_end_at);
            if (timeLeftInfo.timeOut)
            {
                PanelManager.Instance.GetPanelScript<Event_Main>(ENUM.GamePanelType.Event).ResetTabs(false, event_id);
            }
            else
            {
                timeLeftText.text = string.Format(Localization.GetString("041000001"), timeLeftInfo.displayString);
            }
        }
    }

    /// <summary>
    /// Timeline of 5.5s: wait 1.5s, snap the bubble to zero scale, show it with the new text, grow
    /// over 0.5s, hold 3s, shrink over 0.5s, then hide it.
    /// </summary>
    private void ShowTalkingBubble(GameObject obj, string text)
    {
        // Kill(true) completes the previous sequence before killing it, so its final callback runs
        // and the old bubble is hidden before the new one begins.
        show_text_sequence.Kill(true);
        show_text_sequence = DOTween.Sequence();
        show_text_sequence.AppendInterval(1.5f)
                .Append(obj.transform.DOScale(new Vector3(0f, 0f, 0f), 0f))
                .AppendCallback(() => {
                    obj.SetActive(true);
                    Utility.GetComponent<Text>(obj, "Talk_Text").text = Localization.GetString(text);
                    }).Append(obj.transform.DOScale(new Vector3(1f, 1f, 1f), 0.5f).SetEase(Ease.OutBack))
                .AppendInterval(3f)
                .Append(obj.transform.DOScale(new Vector3(0f, 0f, 0f), 0.5f).SetEase(Ease.InBack))
                .AppendCallback(() => {
                    obj.SetActive(false);
            });
    }

    /// <summary>
    /// postSuccessAction runs only on success, and postCompleteAction runs afterwards in both
    /// cases.
    /// </summary>
    public override void GetDataFromServer(UnityEngine.Events.UnityAction postCompleteAction, UnityEngine.Events.UnityAction postSuccessAction)
    {
        GameAPI.Instance.Event_Get_Activity_Flowercard_Sequence(event_id, (isSuccess, errorCode, userData) =>
            {
                if (isSuccess)
                {
                    postSuccessAction();
                }
                postCompleteAction();
            }, true);
    }

    /// <summary>
    /// Returns false as soon as any milestone box has been reached but not claimed; it returns true
    /// when none qualify, including when there are no boxes at all.
    /// </summary>
    public override bool NeedPostToServerClearRedPoint()
    {
        bool canClaim = true;
        foreach (string rewardBoxID in GameAPI.Instance.GetEvent_Get_Activity_Flowercard_Sequence().cumulate_reward_status.Keys)
        {
            if (GameAPI.Instance.GetEvent_Get_Activity_Flowercard_Sequence().draw_count_total >= Utility.LoadInt(rewardBoxID, 0) &&
                !GameAPI.Instance.GetEvent_Get_Activity_Flowercard_Sequence().cumulate_reward_status[rewardBoxID].is_claimed)
            {
                canClaim = false;
                break;
            }
        }
        return canClaim;
    }
}
