/*
 * Drives one row in the character stage list. SetStageInfo fills the title, reward, enemy power
 * and pooled drop items. It also picks the start button's look: default, play, sweep or finished
 * for today. Detail and arrow clicks run a coroutine that grows or shrinks the row in steps. The
 * start button sweeps, enters the stage, or shows a toast listing unmet conditions. Reset returns
 * drop items to the pool and collapses the row, and RefreshInfo switches the button to finished
 * when cached player data says so.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using ElneRo;

public class CharStage_OneSlot : MonoBehaviour, IReset
{
    public GameObject wholeObj; //整體物件
    public Text title_text; //標題文字
    public Image bg_image; // 背景圖片
    public Text powertitle_text; //戰力_標題文字
    public Text power_text; //戰力文字
    public GameObject main_item;
    public GameObject alreadyget;
    public GameObject start_button;
    public GameObject opendetail_button;
    public GameObject open_button;
    public GameObject open_arrow;
    public GameObject detail_info;
    public Text detail_text;
    public GameObject item_obj;

    const string DROPITEMKEY = "Char_Stage_Drop_Item";

    List<GameObject> dropitem = new List<GameObject>();

    /// <summary>
    /// Layout pairs where index 0 is the collapsed row and index 1 the expanded row.
    /// </summary>
    float[] objheight = { 245f, 400f };
    float[] bgheight = { 225, 385 };
    float[] btnposition = { -200, -360 };
    float[] objposition = { -125, -200 };

    /// <summary>
    /// Cleared by SetStageInfo and flipped by changeBg; Reset collapses the layout without touching
    /// it.
    /// </summary>
    bool isopen = false;
    string stage_id;
    ENUM.StageType mStagetype;
    /// <summary>
    /// These flags pick the start button's look and action; the later ones take priority in both
    /// places.
    /// </summary>
    bool mCanPlay;
    bool mCanSweep;
    bool mtodayFinish;

    void Start()
    {
        // Both the detail button and the arrow button toggle the same expansion.
        EventListenerScroll.Get(opendetail_button).onClick = OnClick;
        EventListenerScroll.Get(open_button).onClick = OnClick;
        EventListenerScroll.Get(start_button).onClick = OnClickStart;
    }

    public void SetStageInfo(string mstage_id, bool canplay)
    {
        stage_id = mstage_id;

        isopen = false;

        mCanPlay = canplay;
        mCanSweep = false;
        mtodayFinish = false;

        Dictionary<string, MasterClass.Stage_Data> stage_data_dic = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Stage_Data>>(ENUM.MasterData.stage_data);
        Dictionary<string, MasterClass.Enemy_Group_Data> eneny_group_dic = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Enemy_Group_Data>>(ENUM.MasterData.enemy_group_data);
        Dictionary<string, MasterClass.Stage_Drop_Data> stage_drop_data_dic = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Stage_Drop_Data>>(ENUM.MasterData.stage_drop_data);

        MasterClass.Stage_Data StageData = stage_data_dic[stage_id];

        string[] temp_stage_id = stage_id.Split('_');
        // Uses the third underscore-separated part of the id, which must exist and be an integer.
        // For 1023: 23 / 10 + 1 gives 3 and 1023 % 10 gives 3, so the title starts "3-3".
        string tempstring = ((int.Parse(temp_stage_id[2]) % 100) / 10 + 1).ToString() + "-" + (int.Parse(temp_stage_id[2]) % 10).ToString();

        title_text.text = tempstring + " " + Localization.GetString(StageData.name);
        mStagetype = (ENUM.StageType)StageData.type;

        alreadyget.SetActive(false);

        // Player progress is keyed first by the stage type as a decimal string, then by stage id;
        // without both entries, alreadyget and mtodayFinish stay false.
        if (GameAPI.Instance.GetPlayer_Unit_Stage().stage_data.ContainsKey(((int)mStagetype).ToString()))
        {
            if (GameAPI.Instance.GetPlayer_Unit_Stage().stage_data[((int)mStagetype).ToString()].stage.ContainsKey(stage_id))
            {
                APIClass.Player_Unit_Stage.Stage_Data.Stage stageData = GameAPI.Instance.GetPlayer_Unit_Stage().stage_data[((int)mStagetype).ToString()].stage[stage_id];
                alreadyget.SetActive(stageData.sss_reward);

                if (stageData.today_finished)
                {
                    mtodayFinish = true;
                }
            }
        }
        
        main_item.GetComponent<Item_OneSlot>().SetInfo(StageData.sss_reward.id, StageData.sss_reward.count, (ENUM.ItemOneSlotType)StageData.sss_reward.type);

        int powerWholeNumber = 0;
        // Enemy power is the sum of battle_value over every enemy group of the stage.
        foreach (string ene in StageData.ene_group)
        {
            powerWholeNumber = powerWholeNumber + eneny_group_dic[ene].battle_value;
        }

        power_text.text = powerWholeNumber.ToString();


        // Each drop key with a non-empty list adds one icon showing only its first item, with the
        // count hidden.
        foreach(string drop_key in StageData.stage_drop_key_array)
        {
            if (stage_drop_data_dic[drop_key].drop_list != null && 
                stage_drop_data_dic[drop_key].drop_list.Length > 0)
            {
                GameObject dropObj = PoolManager.Instance.SpawnInList(DROPITEMKEY, item_obj, dropitem);
                // Re-parented next to the template so the spawned icons sit in the same layout as
                // item_obj.
                dropObj.transform.SetParent(item_obj.transform.parent);
                dropObj.GetComponent<Item_OneSlot>().SetInfo(stage_drop_data_dic[drop_key].drop_list[0].item_id, 1, ENUM.ItemOneSlotType.Item).HideCountText().EnableLongPressShowItemDetail().DisableSetAlphaInAwake();
                dropObj.SetActive(true);
            }


        }

        if (mCanPlay)
        {
            // Sweeping needs the stage to be playable and its star count to be exactly 3.
            if (DataManager.Instance.GetCharStageCount(stage_id) == 3)
            {
                mCanSweep = true;
            }
        }

        
        // The button starts in the blue default look; each later block overwrites it, so finished
        // beats sweep, which beats play.
        Utility.GetComponent<Image>(start_button, "btn_Image").sprite = SpriteManager.Instance.LoadSprite(CONST.COMMON_BUTTON_BLUE_TYPE_ONE);
        Utility.GetComponent<Text>(start_button, "btn_Text").text = Localization.GetString("036000058");

        if (mCanPlay)
        {
            Utility.GetComponent<Image>(start_button, "btn_Image").sprite = SpriteManager.Instance.LoadSprite(CONST.COMMON_BUTTON_RED_TYPE_ONE);
            Utility.GetComponent<Text>(start_button, "btn_Text").text = Localization.GetString("010000055");
        }

        if (mCanSweep)
        {
            Utility.GetComponent<Image>(start_button, "btn_Image").sprite = SpriteManager.Instance.LoadSprite(CONST.COMMON_BUTTON_RED_TYPE_ONE);
            Utility.GetComponent<Text>(start_button, "btn_Text").text = Localization.GetString("010000046");
        }

        if (mtodayFinish)
        {
            Utility.GetComponent<Image>(start_button, "btn_Image").sprite = SpriteManager.Instance.LoadSprite(CONST.COMMON_BUTTON_RED_TYPE_ONE);
            Utility.GetComponent<Text>(start_button, "btn_Text").text = Localization.GetString("805020319");
        }

    }

    public void Reset()
    {
        // Drop icons go back to the pool first, so the next SetStageInfo starts from an empty
        // list.
        PoolManager.Instance.DespawnList(DROPITEMKEY, dropitem);

        gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(587.5f, objheight[0]);
        wholeObj.GetComponent<RectTransform>().sizeDelta = new Vector2(587.5f, bgheight[0]);
        bg_image.GetComponent<RectTransform>().sizeDelta = new Vector2(587.5f, bgheight[0]);
        detail_info.SetActive(false);
        // Rebuilding the parent layout makes the sibling rows take up the collapsed height at
        // once.
        LayoutRebuilder.ForceRebuildLayoutImmediate(transform.parent.gameObject.GetComponent<RectTransform>());
        opendetail_button.transform.localPosition = new Vector3(0, btnposition[0], 0);
        open_arrow.transform.localEulerAngles = new Vector3(0, 0, 180);

    }

    void OnClick(GameObject btn)
    {
        AudioManager.Instance.PlayEffect(CONST.SE_Common);

        StartCoroutine(changeBg());
    }

    void OnClickStart(GameObject btn)
    {
        AudioManager.Instance.PlayEffect(CONST.SE_Common);

        if (btn == start_button)
        {
            // Nothing happens once the stage is finished for today.
            if (mtodayFinish)//已通關
            {
                return;
            }

            if (mCanSweep)
            {
                GameManager.Instance.Player_Stage_sweep(stage_id, 1, () =>
                {
                    GameAPI.Instance.GetPlayer_Unit_Stage().stage_data[((int)mStagetype).ToString()].stage[stage_id].today_finished = true;
                    GameAPI.Instance.GetPlayer_Unit_Stage().finish_count++;

                    PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.CharStageSweepResult, stage_id, 1);
                    PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.CharStageSweepResult);
                });
            }
            else
            {
                if (mCanPlay)
                {
                    // Enters with the party currently in use; OnPlayer_Enter_Stage handles the
                    // reply.
                    GameAPI.Instance.Player_Enter_Stage(stage_id, GameAPI.Instance.GetPlayer_Party().use_party, "0", OnPlayer_Enter_Stage);
                }
                else
                {
                    // Builds one line for each unmet or listed condition and shows them all in a
                    // single toast.
                    string powerStr = string.Empty;

                    ENUM.StageType _stageType = PanelManager.Instance.GetPanelScript<CharStage_Main>(ENUM.GamePanelType.CharStage, ENUM.PanelType.Main).GetStageType();
                    //進入前檢查條件

                    Dictionary<string, MasterClass.Stage_Data> stageData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Stage_Data>>(ENUM.MasterData.stage_data);

                    //前關未通關
                    foreach (string iKey in stageData[stage_id].conditions.stage_clear)
                    {
                        // The stage type comes from the main panel, not mStagetype, and missing
                        // prerequisites are reported only when the player has data for that type.
                        if (GameAPI.Instance.GetPlayer_Unit_Stage().stage_data.ContainsKey(((int)_stageType).ToString()))
                        {
                            if (!GameAPI.Instance.GetPlayer_Unit_Stage().stage_data[((int)_stageType).ToString()].stage.ContainsKey(iKey))
                            {
                                // Each missing prerequisite adds the same line, built from this
                                // stage's name and sub title.
                                powerStr += Localization.GetString("010000070", Localization.GetString(stageData[stage_id].name), Localization.GetString(stageData[stage_id].sub_title)) + "\n";
                            }
                        }
                    }

                    if (stageData[stage_id].conditions.char_lv != null)
                    {
                        foreach (string iKey in stageData[stage_id].conditions.char_lv.Keys)
                        {
                            powerStr += Localization.GetString("805020280", stageData[stage_id].conditions.char_lv[iKey]) + "\n";
                        }
                    }

                    if (stageData[stage_id].conditions.char_int != null)
                    {
                        foreach (string iKey in stageData[stage_id].conditions.char_int.Keys)
                        {
                            powerStr += Localization.GetString("805020281", stageData[stage_id].conditions.char_int[iKey]) + "\n";
                        }
                    }

                    if (stageData[stage_id].conditions.char_star != null)
                    {
                        foreach (string iKey in stageData[stage_id].conditions.char_star.Keys)
                        {
                            int starup = Utility.LoadInt(stageData[stage_id].conditions.char_star[iKey]);

                            // Values above 5 are split into two numbers: 27 gives 5 + 22 / 10 = 7
                            // and 22 % 10 = 2. A value of 4 uses the simpler key with 4.
                            if (starup > 5)
                            {
                                powerStr += Localization.GetString("805020284", 5 + (starup - 5) / 10, (starup - 5) % 10) + "\n";
                            }
                            else
                            {
                                powerStr += Localization.GetString("805020283", starup) + "\n";
                            }
                        }
                    }

                    if (stageData[stage_id].conditions.exceed_lv != null)
                    {
                        foreach (string iKey in stageData[stage_id].conditions.exceed_lv.Keys)
                        {
                            powerStr += Localization.GetString("805020282", stageData[stage_id].conditions.exceed_lv[iKey]) + "\n";
                        }
                    }

                    // Removes the trailing newline left by the last line.
                    powerStr = powerStr.TrimEnd('\n');

                    PanelManager.Instance.ShowToastMessage(powerStr, 1);
                }
            }
        }
    }

    /// <summary>
    /// Loads the Gameplay scene and yields each frame until loading completes.
    /// </summary>
    IEnumerator LoadScene()
    {

        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync("Gameplay");

        while (!asyncLoad.isDone)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Flips isopen first, then resizes the row, background and image on separate frames before
    /// showing the details. The button and arrow move only after the layout rebuild and the end of
    /// that frame.
    /// </summary>
    IEnumerator changeBg()
    {
        isopen = !isopen;
        yield return 0;

        gameObject.GetComponent<RectTransform>().sizeDelta = isopen ? new Vector2(587.5f, objheight[1]) : new Vector2(587.5f, objheight[0]);
        yield return 0;
        wholeObj.GetComponent<RectTransform>().sizeDelta = isopen ? new Vector2(587.5f, bgheight[1]) : new Vector2(587.5f, bgheight[0]);
        yield return 0;
        bg_image.GetComponent<RectTransform>().sizeDelta = isopen ? new Vector2(587.5f, bgheight[1]) : new Vector2(587.5f, bgheight[0]);
        yield return 0;
        detail_info.SetActive(isopen);
       
        LayoutRebuilder.ForceRebuildLayoutImmediate(transform.parent.gameObject.GetComponent<RectTransform>());

        yield return new WaitForEndOfFrame();

        opendetail_button.transform.localPosition = isopen ? new Vector3(0, btnposition[1], 0) : new Vector3(0, btnposition[0], 0);
        open_arrow.transform.localEulerAngles = isopen ? new Vector3(0, 0, 0) : new Vector3(0, 0, 180);
    }

    //進入進行關卡
    void OnPlayer_Enter_Stage(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            DataManager.Instance.SetStageID(stage_id);
            DataManager.Instance.SetLastEnteredStageInfo(stage_id, mStagetype);
            GameManager.Instance.SetSceneAction(null, ENUM.GamePanelType.CharStage);
            DataManager.Instance.last_charstage_focus_id = PanelManager.Instance.GetPanelScript<CharStage_Main>(ENUM.GamePanelType.CharStage, ENUM.PanelType.Main).now_focus_id;
            DataManager.Instance.charstageback = true;
            StartCoroutine(LoadScene());
        }
    }

    void SetLocalization()
    {
        detail_text.text = Localization.GetString("010000052");
    }

    /// <summary>
    /// Can only switch the button to finished for today; it never clears that state.
    /// </summary>
    public void RefreshInfo()
    {
        if (GameAPI.Instance.GetPlayer_Unit_Stage().stage_data.ContainsKey(((int)mStagetype).ToString()))
        {
            if (GameAPI.Instance.GetPlayer_Unit_Stage().stage_data[((int)mStagetype).ToString()].stage.ContainsKey(stage_id))
            {
                APIClass.Player_Unit_Stage.Stage_Data.Stage stageData = GameAPI.Instance.GetPlayer_Unit_Stage().stage_data[((int)mStagetype).ToString()].stage[stage_id];

                if (stageData.today_finished)
                {
                    mtodayFinish = true;
                    Utility.GetComponent<Image>(start_button, "btn_Image").sprite = SpriteManager.Instance.LoadSprite(CONST.COMMON_BUTTON_RED_TYPE_ONE);
                    Utility.GetComponent<Text>(start_button, "btn_Text").text = Localization.GetString("805020319");
                }
            }
        }
    }
}
