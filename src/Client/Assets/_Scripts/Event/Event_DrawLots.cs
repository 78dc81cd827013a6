/*
 * Runs the draw-lots event panel. It reads the event's draw data from the GameAPI singleton
 * through drawLotsData, lays out the bottle, the pooled result slots and the stage reward boxes,
 * and sends every button click through OnClickFunction. The shared draw_status value picks the
 * layout and texts. It also picks which draw_action and reset_action closures SetBtnState installs
 * each time RefreshBoardInfo runs. Server callbacks patch drawLotsData in place on success and
 * then start DOTween sequences; these hold is_action true to block clicks and end by refreshing
 * the board and stage rewards. Awake binds components and listeners, and Initial needs the data
 * loaded by GetDataFromServer so it can spawn the reward boxes before the first refresh.
 */
using System.Collections;
using System.Collections.Generic;
using APIClass;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;


public class Event_DrawLots : ElneRo.EventInfo, ElneRo.IReset, ElneRo.IInitial
{

    #region 物件
    public GameObject help_btn_obj;

    //獎品提示標題
    public Text big_reward_title_text;
    //大獎文字顯示
    public Text big_reward_text;
    //領獎文字顯示
    public Text got_big_reward_text;
    //領獎Image顯示
    public Image got_big_reward_image;
    //獎品物件顯示
    public GameObject big_reward_item;
    //獎品顯示Obj
    public GameObject big_reward_obj;

    //獎品列表按鈕
    public GameObject reward_list_btn;

    //動作或進度說明
    public Text draw_action_tip_text;
    //動作按鈕
    public GameObject draw_action_btn;
    //重置按鈕
    public GameObject reset_btn;
    //抽獎機資訊顯示物件
    public GameObject drawlots_info_obj;
    //狀態更換按鈕
    public GameObject choose_right_btn;
    /// <summary>
    /// Both arrow buttons only play the shake animation; SetDrawsState shows them only in status 2
    /// and 3.
    /// </summary>
    public GameObject choose_left_btn;

    /// <summary>
    /// Group of lots inside the bottle; its child "Draws_Obj_1" is the clickable lot that starts a
    /// paid or free draw, and the group moves between the two m_draws_group_position entries.
    /// </summary>
    public GameObject in_bottle_draw_lots_group;


    //抽獎機狀態提示
    public Text draw_bottle_state_text;

    /// <summary>
    /// Root of the bottle; the cover, body and back images are found under it by child name in
    /// GetObjectComponent.
    /// </summary>
    public GameObject draw_bottle_obj;

    //抽獎結果顯示物件
    public GameObject show_draw_reward_layout;
    //抽獎結果顯示Obj模型
    public GameObject show_draw_reward_obj;
    /// <summary>
    /// Holds one pooled slot per reward_list entry; ShowGetNewDraw indexes it by reward_list
    /// position, so CreateShowDraw must have filled it first.
    /// </summary>
    private List<GameObject> m_show_draw_reward_oneslot_list = new List<GameObject>();//抽獎結果顯示OneSlot
    /// <summary>
    /// Pool key for the result slots; despawns must use the same key as the spawns.
    /// </summary>
    private readonly string SHOW_DRAW_REWARD_ONESLOT_TAG = "SHOW_DRAW_REWARD_ONESLOT_TAG";


    //獲得新抽獎特效
    public ParticleSystem get_new_draw_particle;
    /// <summary>
    /// Shown and hidden by ShowGetNewDraw around the staggered slot lights.
    /// </summary>
    public ParticleSystem appear_new_draw_particle;
    /// <summary>
    /// Assigned in the inspector alongside the other draw effects.
    /// </summary>
    public ParticleSystem show_draw_particle;

    /// <summary>
    /// Played at the start of ResetDrawBottle when a round runs out of rewards.
    /// </summary>
    public ParticleSystem reset_draw_particle;

    //獎盒進度圖片
    public Image reward_box_value_image;
    /// <summary>
    /// Template cloned once per stage_reward key by CreateRewardBox.
    /// </summary>
    public GameObject reward_box_obj;
    /// <summary>
    /// Titles are filled from localization in SetLocalization.
    /// </summary>
    public Text box_title_text;
    public Text box_sec_title_text;
    /// <summary>
    /// Each box object is named with its stage_reward key; RefreshRewardBox and
    /// OnClickRewardFunction read that name back as the lookup key.
    /// </summary>
    private List<GameObject> m_reward_box_obj_oneslot_list = new List<GameObject>();//獎盒物件
    /// <summary>
    /// Pool key for the reward boxes, shared by CreateRewardBox and Reset.
    /// </summary>
    private readonly string REWARD_BOX_OBJ_ONESLOT_TAG = "REWARD_BOX_OBJ_ONESLOT_TAG";

    //剩餘時間
    public Text remainingTimeText;
    #endregion
    #region 抽獎機物件
    /// <summary>
    /// The three bottle images are faded out and back in together by ResetDrawBottle.
    /// </summary>
    private Image bottle_cover_image;

    /// <summary>
    /// Faded with the cover and back image during the reset animation.
    /// </summary>
    private Image bottle_body_image; 

    /// <summary>
    /// Reactivated at the end of ResetDrawBottle.
    /// </summary>
    private Image bottle_back_image;
    // 抽獎幣圖
    private Image get_draw_currency_image;
    // 抽獎消耗幣
    private Text get_draw_cost_text;
    // 抽獎標題(需要幣)
    private Text get_draw_cost_title_text;
    // 剩餘次數
    private Text left_draw_count_text;

    // 抽獎按鈕文字
    private Text draw_action_btn_text;
    // 重置按鈕文字
    private Text reset_action_btn_text;
    // 寶池文字
    private Text pool_btn_text;

    /// <summary>
    /// Clicking this lot runs the draw branch of OnClickFunction, which checks currency and calls
    /// Event_Activity_Draw_Start_Draw.
    /// </summary>
    private GameObject choose_draw_lots_btn;

    /// <summary>
    /// Looked up in GetObjectComponent from the same group as the lot button.
    /// </summary>
    private GameObject in_bottle_draw_obj;

    private List<GameObject> m_in_bottle_draw_oneslot_list = new List<GameObject>();//獎盒裡的抽獎物件
    private readonly string IN_BOTTLE_DRAW_ONESLOT_TAG = "IN_BOTTLE_DRAW_ONESLOT_TAG";
    #endregion

    #region 變數

    //是否進行動畫中
    private bool is_action = false;

    //當前最大抽獎進度
    private int max_finish_value = 0;

    #region Sequence
    /// <summary>
    /// Rebuilt by SetBtnState for each draw_status; when null, the draw button click does nothing.
    /// </summary>
    private UnityAction draw_action;
    /// <summary>
    /// Only survives SetBtnState in status 2 and 3; the other status cases set it to null after the
    /// reset closures are built.
    /// </summary>
    private UnityAction reset_action;
    #endregion

    //重置時間資訊
    private CLASS.TimeLeftInfo reset_time_left_info;
    //重置資料請求中
    private bool is_reset_requesting = false;

    #region test
    //所有動畫集合
    private List<Sequence> test_sequence_list = new List<Sequence>();
    #endregion
    #endregion

    #region 位置資料

    //完整抽獎機位置
    //0.底下
    //1.上面
    private List<Vector3> m_whole_bottle_position = new List<Vector3> { new Vector3(-328.1f, -163.8f, 0), new Vector3(-328.1f, 800, 0) };

    //抽獎機蓋子位置
    //0.底下
    //1.上面
    private List<Vector3> m_bottle_cover_position = new List<Vector3> { new Vector3(0, 188.8f, 0), new Vector3(0, 700, 0) };


    //抽獎集合位置
    //0.底下
    //1.上面
    private List<Vector3> m_draws_group_position = new List<Vector3> { new Vector3(0, 216, 0), new Vector3(0, 10, 0) };


    //抽獎結果顯示位置
    //0.底下
    //1.上面
    private List<Vector3> m_reward_layout_position = new List<Vector3> { new Vector3(-317, -126, 0), new Vector3(-317, 800, 0) };
    #endregion
    /// <summary>
    /// Every read goes through GameAPI, and the property type is a class, so each assignment below
    /// changes the object GameAPI holds and later reads see those edits.
    /// </summary>
    private APIClass.Event_Get_Activity_Draw_List drawLotsData => MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Activity_Draw_List();

    /// <summary>
    /// Order matters: SetLocalization writes into texts and RegisterBtnsEvent uses
    /// choose_draw_lots_btn, and both of these are only found by GetObjectComponent.
    /// </summary>
    private void Awake()
    {
        GetObjectComponent();
        SetLocalization();
        RegisterBtnsEvent();
    }
    //避免監聽重複事件
    private void RegisterBtnsEvent()
    {
        // All seven buttons share one handler that branches on which object was clicked.
        EventListener.Get(help_btn_obj).onClick = OnClickFunction;

        EventListener.Get(reward_list_btn).onClick = OnClickFunction;

        EventListener.Get(draw_action_btn).onClick = OnClickFunction;

        EventListener.Get(reset_btn).onClick = OnClickFunction;

        EventListener.Get(choose_right_btn).onClick = OnClickFunction;
        EventListener.Get(choose_left_btn).onClick = OnClickFunction;

        EventListener.Get(choose_draw_lots_btn).onClick = OnClickFunction;
    }

    private void SetLocalization()
    {
        // These labels do not depend on draw_status; the draw button text is set later in
        // SetBtnState.
        reset_action_btn_text.text = Localization.GetString("805020227");
        // 抽獎需要1個
        get_draw_cost_title_text.text = Localization.GetString("041000388");
        // 領獎
        got_big_reward_text.text = Localization.GetString("041000609");
        // 最終總獎勵
        big_reward_title_text.text = Localization.GetString("041000378");
        //寶箱累積抽獎3次
        box_title_text.text = Localization.GetString("041000384");
        //獎品
        box_sec_title_text.text = Localization.GetString("041000385");
    }

    private void GetObjectComponent()
    {
        // Paths are child names relative to each root object passed to Utility.
        bottle_cover_image = Utility.GetComponent<Image>(draw_bottle_obj, "BottleCover_Image");
        bottle_body_image = Utility.GetComponent<Image>(draw_bottle_obj, "Bottle_Image");
        bottle_back_image = Utility.GetComponent<Image>(draw_bottle_obj, "BottleBack_Image");

        choose_draw_lots_btn = Utility.GetGameObject(in_bottle_draw_lots_group, "Draws_Obj_1");
        in_bottle_draw_obj = Utility.GetGameObject(in_bottle_draw_lots_group, "Draws_Obj_3");

        // 抽獎幣圖
        get_draw_currency_image = Utility.GetComponent<Image>(drawlots_info_obj, "Quartz/Image");
        // 抽獎標題(需要幣)
        get_draw_cost_title_text = Utility.GetComponent<Text>(drawlots_info_obj, "QuartzNeed_Text");
        // 抽獎幣
        get_draw_cost_text = Utility.GetComponent<Text>(drawlots_info_obj, "Quartz/Quartz_Text");
        // 剩餘次數
        left_draw_count_text = Utility.GetComponent<Text>(drawlots_info_obj, "DrawsQuantity_Text");

        draw_action_btn_text = Utility.GetComponent<Text>(draw_action_btn, "Text");
        reset_action_btn_text = Utility.GetComponent<Text>(reset_btn, "Text");
        pool_btn_text = Utility.GetComponent<Text>(reward_list_btn, "Text");
    }
    /// <summary>
    /// The click sound plays before the is_action check, so clicks during an animation still make a
    /// sound but trigger nothing.
    /// </summary>
    public void OnClickFunction(GameObject clickedObj)
    {
        AudioManager.Instance.PlayEffect(CONST.SE_Common);
        if (is_action) return;

        #region 按鈕區
        if (clickedObj == help_btn_obj)
        {
            // Shows the event's help text from drawLotsData in the information popup.
            PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.Information, drawLotsData.help);
            PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.Information);
        }
        else if (clickedObj == reward_list_btn)
        {

            // 如果文案有值則直接開啟
            if (GameAPI.Instance.GetEvent_Activity_Draw_Pool_List() != null)
            {
                // Uses the cached pool list when GameAPI already holds it; otherwise the request
                // below fetches it and opens the same popup only on success.
                PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.DrawPoolInfo, GameAPI.Instance.GetEvent_Activity_Draw_Pool_List().reward_list);
                PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.DrawPoolInfo);
            }
            else //如果沒有就向服務端拿資料
            {
                GameAPI.Instance.Event_Activity_Draw_Pool_List(event_id, (isSuccess, errorCode, userData) =>
                {
                    if (isSuccess)
                    {
                        PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.DrawPoolInfo, GameAPI.Instance.GetEvent_Activity_Draw_Pool_List().reward_list);
                        PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.DrawPoolInfo);
                    }
                });
            }

        }
        else if (clickedObj == draw_action_btn)
        {
            // draw_action is null in status 2 and 3, so the draw button is inert there.
            if (draw_action != null) draw_action(); 
        }
        else if (clickedObj == reset_btn)
        {
            if (reset_action != null) 
                reset_action();
        }
        else if (clickedObj == choose_left_btn || clickedObj == choose_right_btn)
        {
            // Only plays ShowShakeBottle; no data changes.
            ShowShakeBottle();
        }
        else if (clickedObj == choose_draw_lots_btn)
        {
            // A free draw is used whenever any free count remains; left_point is only read from
            // the player when the draw is paid.
            bool is_free = drawLotsData.free_draw_count > 0;
            var left_point = 0;
            if (!is_free)
            {
                // Type 7 reads the player's total quartz from DataManager; any other type reads
                // the user_data field named after the matching ENUM.Currency value.
                if (drawLotsData.draw_point_type == 7)
                {
                    left_point = DataManager.Instance.GetPlayerTotalQuartz();
                }
                else
                {
                    left_point = Utility.GetValue<int>(GameAPI.Instance.GetPlayer_Me().user_data, ((ENUM.Currency)drawLotsData.draw_point_type).ToString());
                }
            }
            // For example, with 30 points held and draw_point 50, the server is not called and the
            // message at 339 is shown instead.
            if (left_point >= drawLotsData.draw_point)
            {
                // On success, local data is patched from the Start_Draw response instead of
                // refetching the whole draw list.
                GameAPI.Instance.Event_Activity_Draw_Start_Draw(event_id, is_free, (isSuccess, errorCode, userData) =>
                {
                    if (isSuccess)
                    {
                        //刷新抽獎次數
                        drawLotsData.free_draw_count = is_free ? drawLotsData.free_draw_count -= 1 : drawLotsData.free_draw_count;
                        //刷新花費點類型
                        drawLotsData.draw_point_type = GameAPI.Instance.GetEvent_Activity_Draw_Start_Draw().draw_point_type;
                        //刷新花費點數
                        drawLotsData.draw_point = GameAPI.Instance.GetEvent_Activity_Draw_Start_Draw().next_point;

                        //刷新完成抽獎次數
                        drawLotsData.total_draw_count++;

                        UnityAction targetAction;

                        bool is_has_avaliable_reward = false;
                        // Every reward entry whose type equals the drawn draw_type becomes status
                        // 3; if no entry is left at status 1, the round is over. With statuses
                        // 1,1,3 and the first entry drawn, the result is 3,1,3, so rewards remain.
                        foreach (string key in drawLotsData.reward_list.Keys)//如果為不可領狀態順便刷新
                        {
                            if (drawLotsData.reward_list[key].type == GameAPI.Instance.GetEvent_Activity_Draw_Start_Draw().draw_type)
                            {
                                drawLotsData.reward_list[key].receiving_status = 3; //設定為已領取及不可領取
                            }
                            if (drawLotsData.reward_list[key].receiving_status == 1)    //在期限內可領取
                            {
                                is_has_avaliable_reward = true;
                            }
                        }
                        if (!is_has_avaliable_reward)
                        {
                            // With nothing left, the closure given to ShowCommonObtain sets status
                            // 4 and plays the reset animation, which refreshes the board at its
                            // end.
                            targetAction = () => {
                                drawLotsData.draw_status = 4;
                                ResetDrawBottle();
                            };
                        }
                        else
                        {
                            // With rewards left, the closure only refreshes the board and stage
                            // progress.
                            targetAction = () => {
                                RefreshBoardInfo();
                                RefreshStageReward();
                            };
                        }

                        // Builds one ItemInfo per received item, in the same order as
                        // receive_list.
                        CLASS.ItemInfo[] showdata = new CLASS.ItemInfo[GameAPI.Instance.GetEvent_Activity_Draw_Start_Draw().receive_list.Length];
                        APIClass.Event_Activity_Draw_Start_Draw.Receive_List[] pendingToShow = GameAPI.Instance.GetEvent_Activity_Draw_Start_Draw().receive_list;
                        for (int i = 0; i < pendingToShow.Length; i++)
                        {
                            showdata[i] = new CLASS.ItemInfo(pendingToShow[i].reward_id, (ENUM.ItemOneSlotType)pendingToShow[i].reward_type, pendingToShow[i].quantity, pendingToShow[i].reward_lv);
                        }

                        MonoBehaviourSingleton<GameManager>.Instance.ShowCommonObtain(showdata, true, targetAction);
                    }
                });
            }
            else
            {
                // Shown when the player cannot cover draw_point.
                PanelManager.Instance.ShowCommonMessage(
                    Localization.GetString("016000012")
                    , Localization.GetString("001000031")
                    , MessageType.Confirm
                    );
            }
        }
        #endregion

    }
    //點擊獎品處理
    void OnClickRewardFunction(GameObject obj)
    {
        // obj.name is the stage_reward key set in CreateRewardBox. The confirm popup gets
        // event_id, that key, a callback and the number 4, and the callback refreshes the boxes
        // and the Event_Main tab red point.
        AudioManager.Instance.PlayEffect(CONST.SE_Common);

        UnityAction afterAction = () => {
            RefreshRewardBox();
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Event_Main>(ENUM.GamePanelType.Event, ENUM.PanelType.Main).RefreshTabRedPoint(event_type, event_id);
        };
        string rewardString = obj.name;
        PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.EventFlowerCardRewardBoxConfirm, new object[] { event_id, rewardString, afterAction, 4 });
        PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.EventFlowerCardRewardBoxConfirm);
    }
    #region 獎盒處理區
    //產生獎盒
    private void CreateRewardBox()
    {
        // max_finish_value becomes the largest finish_values among the stage rewards, for example
        // 3, 6 and 10 give 10, and it is the divisor in RefreshBoxValue.
        max_finish_value = 0;

        foreach (string key in drawLotsData.stage_reward.Keys)
        {
            // Spawned boxes are tracked in m_reward_box_obj_oneslot_list, which RefreshRewardBox
            // walks and Reset despawns.
            GameObject rewardBoardObj = PoolManager.Instance.SpawnInList(REWARD_BOX_OBJ_ONESLOT_TAG, reward_box_obj, m_reward_box_obj_oneslot_list);
            rewardBoardObj.name = key;
            // Assigning onClick replaces any handler left on a reused pooled object.
            EventListener.Get(rewardBoardObj).onClick = OnClickRewardFunction;
            rewardBoardObj.SetActive(true);

            max_finish_value = max_finish_value < drawLotsData.stage_reward[key].finish_values ? drawLotsData.stage_reward[key].finish_values : max_finish_value;
        }
    }

    //刷新任務進度區
    private void RefreshStageReward()
    {
        RefreshBoxValue();
        RefreshRewardBox();
    }

    private void RefreshBoxValue()
    {
        // Progress is total draws over the largest box threshold; for example, 4 draws with a max
        // of 10 gives 0.4.
        reward_box_value_image.fillAmount = (float)drawLotsData.total_draw_count / (float)(max_finish_value);
    }

    private void RefreshRewardBox()
    {
        // Each box gets one of three sprites. Status 3 boxes stay claimed, and every other box is
        // rewritten to status 1 or 2 by comparing total_draw_count with its finish_values.
        string spirteName = string.Empty;
        string rewardID = string.Empty;
        bool is_enableReceive = false;
        foreach (GameObject obj in m_reward_box_obj_oneslot_list)
        {
            rewardID = obj.name;    //獎盒ID;
            is_enableReceive = false;

            string highlightHex = "FFFFFFFF";
            int finishValues = drawLotsData.stage_reward[rewardID].finish_values;

            if (drawLotsData.stage_reward[rewardID].receiving_status == 3)//已領取及不可領取
            {
                spirteName = "story_button_starpoint10_over";
            }
            else if (drawLotsData.total_draw_count >= finishValues)//抽獎機集點值大於獎盒前置值
            {
                // Example: with 5 draws and finish_values 3, the box turns on, its count is
                // highlighted and its red point shows; with finish_values 6 it stays off at status
                // 2.
                spirteName = "story_button_starpoint10_on";
                is_enableReceive = true;
                highlightHex = "FAFA3C";
                drawLotsData.stage_reward[rewardID].receiving_status = 1;
            }
            else
            {
                spirteName = "story_button_starpoint10_off";
                drawLotsData.stage_reward[rewardID].receiving_status = 2;
            }
            // The sprite is reloaded only when its name differs, which avoids loading it again on
            // every refresh.
            if (Utility.GetComponent<Image>(obj, "Image").sprite == null ||
                Utility.GetComponent<Image>(obj, "Image").sprite.name != spirteName)
            {
                Utility.GetComponent<Image>(obj, "Image").sprite = SpriteManager.Instance.LoadSprite(spirteName);
            }
            obj.transform.Find("RedPoint_Image").gameObject.SetActive(is_enableReceive);

            // Produces text like "5/6", where the draw count takes highlightHex (white unless the
            // box is receivable) and the slash and target stay white.
            Utility.GetComponent<Text>(obj, "Condition_Text").text =
                "<color=#" + highlightHex + ">" + drawLotsData.total_draw_count.ToString() + "</color>" +
                "<color=#FFFFFF>" + "/" + finishValues + "</color>";
        }

    }
    #endregion
    #region 抽獎機看板處理

    private void RefreshBoardInfo()
    {
        // Result slots are rebuilt only in status 1. SetBtnState runs last so the click closures
        // match the layout just applied.
        if (drawLotsData.draw_status == 1)
        {
            CreateShowDraw();
        }
        SetDrawsState();
        SetBigRewardState();
        SetDrawsInfo();
        SetBtnState();
    }
    //產生所有可抽到得物件
    private void CreateShowDraw()
    {
        // Despawning first keeps repeated calls from stacking extra slots.
        PoolManager.Instance.DespawnList(SHOW_DRAW_REWARD_ONESLOT_TAG, m_show_draw_reward_oneslot_list);

        foreach (string key in drawLotsData.reward_list.Keys)
        {
            APIClass.Event_Get_Activity_Draw_List.Reward_List_Data tempReward = drawLotsData.reward_list[key];

            GameObject lotobj = PoolManager.Instance.SpawnInList(SHOW_DRAW_REWARD_ONESLOT_TAG, show_draw_reward_obj, m_show_draw_reward_oneslot_list);
            // Only the first reward of each entry is shown in its slot, tagged with the entry's
            // type.
            lotobj.GetComponent<Lots_OneSlot>().SetInfo(tempReward.reward_list[0], tempReward.type);
            lotobj.SetActive(true);
        }
    }
    private void CreateInBottleDraw()
    {
        for(int i=0; i< drawLotsData.reward_list.Count; i++)
        {

        }
    }
    //設置抽獎狀態
    private void SetDrawsState()
    {
        // A new sequence is made on each call; only status 2 and 3 add the endless yoyo pulse, and
        // the other cases kill it straight away.
        Sequence show_back_sequence = DOTween.Sequence();
        switch (drawLotsData.draw_status)
        {
            // Status 0 and 4 share a layout: cover lowered and visible, lots group at index 1,
            // bottle fully opaque and the localized state text shown.
            case 0://剛抽完獎
            case 4:
                choose_right_btn.SetActive(false);
                choose_left_btn.SetActive(false);

                bottle_cover_image.transform.localPosition = m_bottle_cover_position[0];
                bottle_cover_image.gameObject.SetActive(true);

                in_bottle_draw_lots_group.transform.localPosition = m_draws_group_position[1];

                Utility.SetAlpha(draw_bottle_obj.transform, 1f, null);

                draw_bottle_state_text.gameObject.SetActive(true);
                draw_bottle_state_text.text = Localization.GetString("041000383");//簽到抽獎機狀態文字
                show_draw_reward_layout.SetActive(false);
                show_back_sequence.Kill();
                break;
            // Status 1 hides the cover, dims the bottle to half alpha and shows the result layout
            // with every slot light turned off.
            case 1://開抽獎機
                choose_right_btn.SetActive(false);
                choose_left_btn.SetActive(false);

                bottle_cover_image.transform.localPosition = m_bottle_cover_position[0];
                bottle_cover_image.gameObject.SetActive(false);

                in_bottle_draw_lots_group.transform.localPosition = m_draws_group_position[1];

                Utility.SetAlpha(draw_bottle_obj.transform, 0.5f, null);

                draw_bottle_state_text.gameObject.SetActive(false);
                show_draw_reward_layout.SetActive(true);

                for (int i = 0; i < m_show_draw_reward_oneslot_list.Count; i++)
                {
                    m_show_draw_reward_oneslot_list[i].GetComponent<Lots_OneSlot>().light_image.gameObject.SetActive(false);
                }
                show_back_sequence.Kill();
                break;
            // Status 2 and 3 show the arrows, park the hidden cover at its top position, lower the
            // lots group to index 0 and pulse the lot's glow between its scale and 0.6 every 0.3
            // s.
            case 2://東西放回去準備抽抽樂
            case 3://剛重置
                choose_right_btn.SetActive(true);
                choose_left_btn.SetActive(true);

                bottle_cover_image.transform.localPosition = m_bottle_cover_position[1];
                bottle_cover_image.gameObject.SetActive(false);

                in_bottle_draw_lots_group.transform.localPosition = m_draws_group_position[0];

                Utility.SetAlpha(draw_bottle_obj.transform, 1f, null);

                draw_bottle_state_text.gameObject.SetActive(true);
                show_draw_reward_layout.SetActive(false);

                show_back_sequence.Append(Utility.GetComponent<Image>(choose_draw_lots_btn, "BgLight_Image").transform.DOScale(new Vector3(0.6f, 0.6f, 0.6f), 0.3f).SetLoops(-1, LoopType.Yoyo));
                break;
        }

    }
    //設置大獎及時間區塊狀態
    private void SetBigRewardState()
    {
        if (drawLotsData.reward_list.Count > 0)
        {
            // Takes the first entry of type 5 and shows its first reward. Items with reward_type 2
            // and item type 6 or 4 also get a long-press detail view; the loop stops after the
            // first match.
            foreach (string key in drawLotsData.reward_list.Keys)
            {
                if (drawLotsData.reward_list[key].type == 5)//定獎種類
                {
                    APIClass.Event_Get_Activity_Draw_List.Reward_List[] temprewardList = drawLotsData.reward_list[key].reward_list;

                    Item_OneSlot script = big_reward_item.GetComponent<Item_OneSlot>();
                    if (temprewardList[0].reward_type == 2)
                    {
                        if (DataManager.Instance.GetItemType(temprewardList[0].reward_id) == 6 || DataManager.Instance.GetItemType(temprewardList[0].reward_id) == 4)
                        {
                            script.SetInfo(temprewardList[0].reward_id, temprewardList[0].quantity, temprewardList[0].reward_lv, (ENUM.ItemOneSlotType)temprewardList[0].reward_type, null).EnableLongPressShowItemDetail();
                        }
                        else
                            script.SetInfo(temprewardList[0].reward_id, temprewardList[0].quantity, (ENUM.ItemOneSlotType)temprewardList[0].reward_type, null);
                    }
                    else
                        script.SetInfo(temprewardList[0].reward_id, temprewardList[0].quantity, (ENUM.ItemOneSlotType)temprewardList[0].reward_type, null);
                    big_reward_text.text = DataManager.Instance.GetItemName(temprewardList[0].reward_id) + " x" + temprewardList[0].quantity;
                    break;
                }
            }
        }
        // Status 1 and 2 show the item only, and status 3 adds the claimed text and image. Any
        // other status shows big_reward_obj and overwrites the name set above with the localized
        // placeholder.
        switch (drawLotsData.draw_status)
        {
            case 1:
            case 2:
                big_reward_item.SetActive(true);
                got_big_reward_text.gameObject.SetActive(false);
                got_big_reward_image.gameObject.SetActive(false);
                big_reward_obj.SetActive(false);
                break;
            case 3:
                big_reward_item.SetActive(true);
                got_big_reward_text.gameObject.SetActive(true);
                got_big_reward_image.gameObject.SetActive(true);
                big_reward_obj.SetActive(false);
                break;
            default:
                big_reward_item.SetActive(false);
                got_big_reward_text.gameObject.SetActive(false);
                got_big_reward_image.gameObject.SetActive(false);
                big_reward_obj.SetActive(true);
                big_reward_text.text = Localization.GetString("010000214");//無
                break;
        }
    }

    private void SetDrawsInfo()
    {
        // The cost and remaining-count panel is only visible in status 2 and 3.
        drawlots_info_obj.SetActive(drawLotsData.draw_status == 2 || drawLotsData.draw_status == 3);

        ENUM.Currency tempCurrency = (ENUM.Currency)drawLotsData.draw_point_type;
        // The currency icon is looked up from CONST by the current draw point type; the cost is
        // the next draw_point.
        get_draw_currency_image.sprite = SpriteManager.Instance.LoadSprite(CONST.currencySpriteMapDic[tempCurrency]);
        get_draw_cost_text.text = drawLotsData.draw_point.ToString();

        // Remaining count is the number of entries still at status 1; statuses 1,3,1 give 2.
        int left_count = 0;
        foreach (string key in drawLotsData.reward_list.Keys)
        {
            if (drawLotsData.reward_list[key].receiving_status == 1)
            {
                left_count++;
            }
        }
        left_draw_count_text.text = Localization.GetString("041000389") + left_count.ToString();
    }

    private void SetBtnState()
    {
        //重置type
        int type = 2;
        //重置免費券 
        int is_free = drawLotsData.free_reset_count > 0 || type == 1 ? 1 : MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem("event_sign_reset") > 0 ? 2 : 3;

        // action[0] sends the reset request and action[1] only closes the common message; the two
        // are passed together as the message's buttons.
        UnityAction[] action = new UnityAction[2];
        action[0] = () => {
            // On success the round restarts at status 1 with the new reward list and slots. The
            // spent free reset or item is deducted locally, the reset cost is updated, and
            // ShowGetNewDraw animates and refreshes.
            GameAPI.Instance.Event_Activity_Draw_Get_Sign(event_id, type, is_free, (bool isSuccess, int errorCode, object userData) => {
                if (isSuccess)
                {
                    drawLotsData.draw_status = 1;
                    drawLotsData.reward_list = GameAPI.Instance.GetEvent_Activity_Draw_Get_Sign().reward_list;
                    CreateShowDraw();

                    if (is_free == 1)
                    {
                        // Never lets the free reset count go below 0.
                        drawLotsData.free_reset_count = drawLotsData.free_reset_count > 0 ? drawLotsData.free_reset_count -= 1 : 0;
                    }
                    else if (is_free == 2)
                    {
                        DataManager.Instance.DeductPlayerItem("event_sign_reset", 1);
                    }
                    drawLotsData.draw_point_type = GameAPI.Instance.GetEvent_Activity_Draw_Get_Sign().reset_point_type;
                    drawLotsData.reset_point = GameAPI.Instance.GetEvent_Activity_Draw_Get_Sign().next_point;
                    drawLotsData.reset_count++;
                    ShowGetNewDraw();
                }
            });
        };
        action[1] = () => {
            PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.CommonMessage);
        };
        // Free resets confirm with the free count, the item path opens the item confirm popup that
        // calls action[0] directly, and the paid path confirms with reset_point.
        if (is_free == 1)
        {
            reset_action = () => { PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("041000391", drawLotsData.free_reset_count), action); };
        }
        else if (is_free == 2)
        {
            reset_action = () =>
            {
                PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.DrawLotsItemConfirm, new object[] { "event_sign_reset", action[0] });
                PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.DrawLotsItemConfirm);
            };
        }
        else
        {
            reset_action = () => { PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("041000393", drawLotsData.reset_point), action); };
        }

        // Status 0, 1 and 4 set reset_action back to null, so resetting is only reachable in
        // status 2 and 3.
        switch (drawLotsData.draw_status)
        {
            case 0:
                draw_action_tip_text.text = Localization.GetString("041000380");//請抽獎
                draw_action_btn_text.text = Localization.GetString("041000386");//抽獎
                Utility.SetColor(draw_action_btn.transform, Color.white, null);
                Utility.SetColor(reset_btn.transform, Color.gray, null);
                draw_action = () => {
                    // Same endpoint as the reset, but with fixed arguments 1 and 1; it does not
                    // touch the reset counters or items.
                    GameAPI.Instance.Event_Activity_Draw_Get_Sign(event_id, 1, 1, (isSuccess, errorCode, userData) => {
                        if (isSuccess)
                        {
                            drawLotsData.draw_status = 1;

                            drawLotsData.reward_list = GameAPI.Instance.GetEvent_Activity_Draw_Get_Sign().reward_list;
                            CreateShowDraw();

                            drawLotsData.draw_point_type = GameAPI.Instance.GetEvent_Activity_Draw_Get_Sign().reset_point_type;
                            drawLotsData.reset_point = GameAPI.Instance.GetEvent_Activity_Draw_Get_Sign().next_point;
                            ShowGetNewDraw();
                        }
                    });
                };
                reset_action = null;
                break;
            case 1:
                draw_action_tip_text.text = Localization.GetString("041000381");//召喚結果
                draw_action_btn_text.text = Localization.GetString("041000613");//領取
                Utility.SetColor(draw_action_btn.transform, Color.white, null);
                Utility.SetColor(reset_btn.transform, Color.gray, null);
                // Claiming moves to status 2 locally with no server call, then plays the
                // return-to-bottle animation, which refreshes the board.
                draw_action = () => {
                    //抽獎動畫開始，等到抽獎動畫結束再執行下列的動作
                    drawLotsData.draw_status = 2;
                    ShowDrawBackToBottle();
                };
                reset_action = null;
                break;
            case 2:
            case 3:
                draw_action_tip_text.text = Localization.GetString("041000382");//可領取獎品為獎項載體
                draw_action_btn_text.text = Localization.GetString("041000606");
                Utility.SetColor(draw_action_btn.transform, Color.gray, null);
                Utility.SetColor(reset_btn.transform, Color.white, null);
                //抽獎中
                draw_action = null;
                break;
            case 4:
                draw_action_tip_text.text = Localization.GetString("041000380");//請抽獎
                draw_action_btn_text.text = Localization.GetString("041000386");//抽獎
                Utility.SetColor(draw_action_btn.transform, Color.white, null);
                Utility.SetColor(reset_btn.transform, Color.gray, null);
                // Same as status 0, used after a round has run out of rewards.
                draw_action = () => {
                    GameAPI.Instance.Event_Activity_Draw_Get_Sign(event_id, 1, 1, (isSuccess, errorCode, userData) => {
                        if (isSuccess)
                        {
                            //抽獎動畫開始，等到抽獎動畫結束再執行下列的動作
                            drawLotsData.draw_status = 1;//查看抽到的東西

                            drawLotsData.reward_list = GameAPI.Instance.GetEvent_Activity_Draw_Get_Sign().reward_list;
                            CreateShowDraw();

                            drawLotsData.draw_point_type = GameAPI.Instance.GetEvent_Activity_Draw_Get_Sign().reset_point_type;
                            drawLotsData.reset_point = GameAPI.Instance.GetEvent_Activity_Draw_Get_Sign().next_point;
                            ShowGetNewDraw();
                        }
                    });
                };
                reset_action = null;
                break;
        }
    }
    #endregion

    #region 動畫執行區
    //抽獎機搖晃特效
    private void ShowShakeBottle(UnityAction action = null)
    {
        // Timeline of about 3.7 s. The lots rise for 0.8 s, and the cover drops and fades in for
        // 0.8 s at the same time as the show callback. After 0.1 s the bottle shakes for 0.8 s,
        // then the cover lifts and fades out while the lots sink back. The lock clears 0.4 s
        // later.
        SetIsAction(true);
        Sequence show_shake = DOTween.Sequence();
        show_shake.Append(in_bottle_draw_lots_group.transform.DOLocalMove(m_draws_group_position[1], 0.8f).SetEase(Ease.InBack)).AppendCallback(() =>
        {
            in_bottle_draw_lots_group.SetActive(true);
            bottle_cover_image.gameObject.SetActive(true);
        }).Join(bottle_cover_image.transform.DOLocalMove(m_bottle_cover_position[0], 0.8f))
        .Join(bottle_cover_image.DOFade(1, 0.8f))
        .AppendInterval(0.1f).Append(draw_bottle_obj.transform.DOShakeRotation(0.8f, new Vector3(0, 0, 30), 10, 90))
        .Append(bottle_cover_image.transform.DOLocalMove(m_bottle_cover_position[1], 0.8f))
        .Join(bottle_cover_image.DOFade(0, 0.8f).SetEase(Ease.OutQuart))
        .Join(in_bottle_draw_lots_group.transform.DOLocalMove(m_draws_group_position[0], 0.8f))
        .AppendInterval(0.4f).AppendCallback(() =>
        {
            SetIsAction(false);
        });
    }
    //抽到新的
    private void ShowGetNewDraw()
    {
        // About 4 s long: at 2 s the slot lights start in 0.1 s steps, and at 4 s the particles
        // hide, the board and progress refresh and input unlocks.
        SetIsAction(true);

        get_new_draw_particle.gameObject.SetActive(true);
        get_new_draw_particle.Play();

        // Turns the bottle off and back on in the same call, while the lots group stays hidden
        // until a later animation activates it.
        draw_bottle_obj.SetActive(false);
        in_bottle_draw_lots_group.SetActive(false);

        draw_bottle_obj.SetActive(true);

        // Parks the cover at its top position fully transparent, ready for the shake to drop and
        // fade it in.
        bottle_cover_image.gameObject.transform.localPosition = m_bottle_cover_position[1];
        Color tempColor = bottle_cover_image.GetComponent<Image>().color;
        tempColor.a = 0;
        bottle_cover_image.GetComponent<Image>().color = tempColor;
        Sequence show_shake = DOTween.Sequence();
        Sequence show_shake_close = DOTween.Sequence();

        show_shake.AppendInterval(2).AppendCallback(() =>
        {
            appear_new_draw_particle.gameObject.SetActive(true);
            for (int i = 0; i < drawLotsData.reward_list.Count; i++)
            {
                // Slot i starts after 0.1 s times i, so with 4 rewards the last light starts at
                // 0.3 s.
                float waitsec = 0.1f * i;
                ShowRewardLight(m_show_draw_reward_oneslot_list[i], waitsec);
            }
        }).AppendInterval(2).AppendCallback(() =>
        {
            get_new_draw_particle.gameObject.SetActive(false);
            appear_new_draw_particle.gameObject.SetActive(false);

            RefreshBoardInfo();
            RefreshStageReward();
            SetIsAction(false);
        });
    }

    #region test
    IEnumerator SetShowRewardAlpha()
    {
        // Children named "Collider" keep their alpha. Waits build up, so slot i appears after 0.1
        // times (0+1+…+i) seconds, for example 0.6 s for slot 3.
        List<string> skip_list = new List<string>();
        skip_list.Add("Collider");
        for (int i = 0; i < m_show_draw_reward_oneslot_list.Count; i++)
        {
            yield return new WaitForSeconds(0.1f * i);
            Utility.SetAlpha(m_show_draw_reward_oneslot_list[i].transform, 1f, skip_list);
        }
    }
    private void ShowRewardLight(GameObject obj, float wait_sec)
    {
        // Shows the slot and its light at full strength, then fades the light out over 0.8 s;
        // every sequence is kept in test_sequence_list.
        obj.SetActive(true);
        Image lightimage = obj.GetComponent<Lots_OneSlot>().light_image;
        lightimage.gameObject.SetActive(true);
        test_sequence_list.Add(DOTween.Sequence());
        // The fade is appended after the callback inserted at wait_sec + 0.01, and SetDelay adds
        // wait_sec again, so with wait_sec 0.2 the fade starts about 0.41 s after creation.
        test_sequence_list[test_sequence_list.Count - 1].SetDelay(wait_sec).InsertCallback(wait_sec + 0.01f, () => { obj.SetActive(true); }).Append(lightimage.DOFade(0, 0.8f));
    }
    #endregion

    //抽獎獎項返回抽獎機
    private void ShowDrawBackToBottle()
    {
        // Restores the bottle's alpha and lifts the result layout off screen in 0.8 s. Then it
        // shakes the bottle, despawns the slots and moves the layout back to index 0 for the next
        // round; ShowShakeBottle's end clears the lock.
        SetIsAction(true);
        Sequence show_shake = DOTween.Sequence();
        show_shake.AppendCallback(() => { Utility.SetAlpha(draw_bottle_obj.transform, 1f, null); }).Append(show_draw_reward_layout.transform.DOLocalMove(m_reward_layout_position[1], 0.8f).SetEase(Ease.InBack)).AppendCallback(() =>
        {
            ShowShakeBottle();

            show_draw_reward_layout.SetActive(false);
            PoolManager.Instance.DespawnList(SHOW_DRAW_REWARD_ONESLOT_TAG, m_show_draw_reward_oneslot_list);
            show_draw_reward_layout.transform.localPosition = m_reward_layout_position[0];

            RefreshStageReward();
            RefreshBoardInfo();
        });
    }

    //重置抽獎機動畫
    private void ResetDrawBottle()
    {
        // Runs after the last reward of a round is taken. It hides the lots, plays the reset
        // particle, fades all three bottle images out over 1.2 s and snaps the bottle to its top
        // position.
        SetIsAction(true);
        Sequence show_shake = DOTween.Sequence();
        show_shake.AppendInterval(0.3f).AppendCallback(() =>
        {
            in_bottle_draw_lots_group.SetActive(false);
            bottle_cover_image.gameObject.SetActive(true);

            reset_draw_particle.gameObject.SetActive(true);
            reset_draw_particle.Play();
        })
        .Append(bottle_body_image.DOFade(0, 1.2f)).Join(bottle_cover_image.DOFade(0, 1.2f)).Join(bottle_back_image.DOFade(0, 1.2f))
        .Append(draw_bottle_obj.transform.DOLocalMove(m_whole_bottle_position[1], 0.1f, true))
        .Join(bottle_cover_image.transform.DOLocalMove(m_bottle_cover_position[0], 0.1f, true))
        .AppendInterval(1.2f)
        .Append(bottle_body_image.DOFade(1, 1.2f)).Join(bottle_cover_image.DOFade(1, 1.2f)).Join(bottle_back_image.DOFade(1, 1.2f))
        .Join(draw_bottle_obj.transform.DOLocalMove(m_whole_bottle_position[0], 1.2f, true))
        .Join(bottle_cover_image.transform.DOLocalMove(m_bottle_cover_position[0], 1.2f, true))
        .AppendInterval(0.3f).AppendCallback(() =>
        {
            in_bottle_draw_lots_group.SetActive(true);
            bottle_back_image.gameObject.SetActive(true);

            RefreshBoardInfo();
            RefreshStageReward();
            SetIsAction(false);
        });
    }
    #endregion

    public void SetIsAction(bool set_is_action)
    {
        // While true, OnClickFunction ignores every button except for playing the sound.
        is_action = set_is_action;
    }
    // 大廳初始化事件
    public void Initial(params object[] data)
    {
        // The boxes are spawned first so max_finish_value and the box list exist before the
        // progress refresh reads them.
        CreateRewardBox();
        RefreshBoardInfo();
        RefreshStageReward();
    }
    public void Reset()
    {
        // Returns the boxes and result slots to the pool so the next Initial does not spawn
        // duplicates.
        PoolManager.Instance.DespawnList(REWARD_BOX_OBJ_ONESLOT_TAG, m_reward_box_obj_oneslot_list);
        PoolManager.Instance.DespawnList(SHOW_DRAW_REWARD_ONESLOT_TAG, m_show_draw_reward_oneslot_list);
    }
    public override void GetDataFromServer(UnityAction postCompleteAction, UnityAction postSuccessAction)
    {
        // postSuccessAction runs only on success, then postCompleteAction runs in either case.
        GameAPI.Instance.Event_Get_Activity_Draw_List(event_id, (isSuccess, errorCode, userData) =>
        {
            if (isSuccess)
            {
                postSuccessAction();
            }
            postCompleteAction();
        });
    }

    //每幀檢查是否有任務過期等等
    void Update()
    {
        // Both time checks poll on every frame.
        CheckTimeLeft();
        CheckDrawTimeLeft();
    }

    //檢查抽獎結尾時間是否過期
    private void CheckTimeLeft()
    {
        if (drawLotsData == null || drawLotsData.activity_end_at == 0) return;  // STATUS_ACTIVITY_CLOSE 會沒資料

        // When the event end time has passed, Event_Main resets the tabs for this event; this
        // repeats on every frame while the data still shows it as timed out.
        CLASS.TimeLeftInfo info = MonoBehaviourSingleton<GameManager>.Instance.CheckTimeLeft(
            drawLotsData.activity_end_at);
        if (info.timeOut)
        {
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Event_Main>(ENUM.GamePanelType.Event, ENUM.PanelType.Main).ResetTabs(
                false, event_id
            );
        }
        else
        {
            remainingTimeText.text = string.Format(
                Localization.GetString("041000001") // 剩餘時間 {0}
               , info.displayString
            );
        }
    }

    //檢查抽獎過期時間是否過期
    private void CheckDrawTimeLeft()
    {
        if (drawLotsData == null || drawLotsData.activity_reset_at == 0) return;
        // The reset countdown is only shown in status 2 and 3. When it runs out, a single refetch
        // is sent; is_reset_requesting blocks duplicates until the reply, and if the data still
        // shows the reset as timed out, another request goes out on the next frame.
        reset_time_left_info = MonoBehaviourSingleton<GameManager>.Instance.CheckTimeLeft(drawLotsData.activity_reset_at);
        if (drawLotsData.draw_status == 2 || drawLotsData.draw_status == 3)
        {
            draw_bottle_state_text.text = Localization.GetString("041000390") + reset_time_left_info.displayString;//重置時間剩餘
            if (reset_time_left_info.timeOut && !is_reset_requesting)
            {
                is_reset_requesting = true;
                GameAPI.Instance.Event_Get_Activity_Draw_List(event_id, (isSuccess, errorCode, userData) =>
                {
                    // Cleared whether or not the request succeeds.
                    is_reset_requesting = false;
                    if (isSuccess)
                    {
                        RefreshStageReward();
                        RefreshBoardInfo();
                    }
                });
            }
        }
    }
}
