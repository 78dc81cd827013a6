/*
 * Drives one exploration-area tile. It reads the player's explore record for one area key, plus
 * master data for that area and its current level, and derives a status: locked, idle, exploring
 * or done. It then shows or hides child objects, texts, a treasure box and a character animation
 * to match. SetInfo stores the key and calls RefreshUI, which must run before clicks act on data,
 * because player_explore_data stays null until CalculateData fills it. Clicks go through
 * OnClickFunction, which opens dialogs, calls server APIs, patches the cached explore list on
 * success and refreshes. Update spins a light effect and, while exploring, ticks the countdown.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

using System.Collections.Generic;
using CLASS;
using ENUM;
using ElneRo;
using System.Linq;

/// <summary>
/// Implements IReset through the public Reset method, which clears the area texture and the
/// character skeleton before each refresh.
/// </summary>
public class FieldArea_OneSlot : MonoBehaviour, IReset
{
  public GameObject confirmBtnObj;
  public GameObject blessingBtnObj;
  public GameObject unLockBtnObj;
  public GameObject enterHintTextObj;
  public GameObject blessingLvObj;
  public GameObject unlockHintObj;
  public GameObject exploreObj;
  public RawImage areaRawImage;
  public Image leftFrameImage;
  public Image rightFrameImage;
  public Transform lightTransform;
  /// <summary>
  /// Child "ImageNode" of lightTransform, looked up once in Awake and spun every frame by
  /// CheckRotateTreasureBoxLightEffect.
  /// </summary>
  Transform rotateLightTransform;
  public Image blessingImage;
  public Text titleText;
  public Text timeLeftText;
  public Text blessingLvText;
  public Text blessingAdditionText;

  /// <summary>
  /// Map from difficulty number, stored as a string key from "1" to "4", to display text;
  /// SetExplore indexes it with difficulty_type.
  /// </summary>
  Dictionary<string, string> difficultyDisplayStrDic = new Dictionary<string, string>();
  /// <summary>
  /// Same keys as difficultyDisplayStrDic, mapping each difficulty to a text color.
  /// </summary>
  Dictionary<string, Color> difficultyDisplayStrColorDic = new Dictionary<string, Color>();

  string fieldAreaKey = null;
  bool startCheckTimeLeft = false;
  /// <summary>
  /// Derived in SetBlessingLv. When the area is locked that method returns early, so this field
  /// keeps whatever value it had before.
  /// </summary>
  BLESSING_BTN_STATUS blessingBtnStatus = BLESSING_BTN_STATUS.CAN_LV_UP;
  MasterClass.Explore_Data explore_data = null;
  MasterClass.Explore_Level_Data explore_level_data = null;
  APIClass.Explore_Get_Explore_List.Explore_Data player_explore_data = null;
  /// <summary>
  /// Starts as IDLE, so Update's countdown check does nothing until RefreshUI has computed a real
  /// status.
  /// </summary>
  FIELD_EXPLORE_AREA_STATUS areaStatus = FIELD_EXPLORE_AREA_STATUS.IDLE;
  readonly string FIELD_EXPLORE_FRAME_SPRITE_BASE_NAME = "explore_frame_";

  enum BLESSING_BTN_STATUS
  {
    MAX_LV,
    EXPLORING,
    EXPLORE_DONE,
    CAN_LV_UP
  }
  /// <summary>
  /// Entry point for a new tile: sets the key, renames the GameObject after it and builds the whole
  /// UI through RefreshUI.
  /// </summary>
  public void SetInfo(string _fieldAreaKey)
  {
    fieldAreaKey = _fieldAreaKey;
    gameObject.name = fieldAreaKey;
    RefreshUI();
  }

  /// <summary>
  /// Hooks the click handlers once, in Awake, so they exist before any SetInfo call.
  /// </summary>
  void Awake()
  {
    RegisterBtnsEvent();
    rotateLightTransform = lightTransform.Find("ImageNode");
  }

  void Update()
  {
    CheckRotateTreasureBoxLightEffect();
    CheckTimeLeft();
  }

  void RegisterBtnsEvent()
  {
    EventListenerScroll.Get(confirmBtnObj).onClick = OnClickFunction;
    EventListenerScroll.Get(blessingBtnObj).onClick = OnClickFunction;
    EventListenerScroll.Get(unLockBtnObj).onClick = OnClickFunction;
    // The tile itself is also clickable; its click falls through to the status checks at the end
    // of OnClickFunction.
    EventListenerScroll.Get(gameObject).onClick = OnClickFunction;
  }

  /// <summary>
  /// Buttons are checked before the tile, so the tile branch only runs when the click hit none of
  /// the three buttons. A tile click acts only in IDLE or EXPLORE_DONE and is ignored when locked
  /// or exploring.
  /// </summary>
  public void OnClickFunction(GameObject clickedObj)
  {
    // The unlock flow plays its own sounds inside the confirm and cancel actions, so the generic
    // click sound is skipped here.
    if (clickedObj != unLockBtnObj)
    {
      MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Common);
    }

    if (clickedObj == confirmBtnObj)
    {
      switch (areaStatus)
      {
        case FIELD_EXPLORE_AREA_STATUS.EXPLORING:

          // The cost is remaining time divided by 3600, rounded up, times 50. For example, 5400
          // left gives 1.5, which rounds up to 2, for a cost of 100.
          int fastCompleteExploreQuartzCost = Mathf.CeilToInt((player_explore_data.end_at - Utility.GetTimestamp(System.DateTime.Now)) / 3600f) * 50;
          // Quartz is read when the dialog opens, not when the player confirms, and the confirm
          // lambda compares against this captured value.
          int playerQuartz = MonoBehaviourSingleton<DataManager>.Instance.GetPlayerTotalQuartz();
          string confirmQuartzContentMessage = string.Format(Localization.GetString("034000046"), fastCompleteExploreQuartzCost);
          UnityEngine.Events.UnityAction cancelAction = () =>
          {
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(PopPanelType.CommonMessage);
          };
          UnityEngine.Events.UnityAction confirmQuartzAction = () =>
          {

            if (playerQuartz >= fastCompleteExploreQuartzCost)
            {
              MonoBehaviourSingleton<GameAPI>.Instance.Explore_Explore_Finish_Quartz(fieldAreaKey, (isSuccess, errorCode, userData) =>
              {
                if (isSuccess)
                {
                  // Sets end_at to one unit before now so that CheckFieldAreaStatus, which needs
                  // now to be greater than end_at, yields EXPLORE_DONE on this refresh.
                  player_explore_data.end_at = (int)(Utility.GetTimestamp(System.DateTime.Now) - 1);
                  this.RefreshUI();
                  MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(PopPanelType.CommonMessage);
                }
              });
            }
            else
            {
              MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(
                  Localization.GetString("016000012"),
                  Localization.GetString("810000002") /*勾玉不足!*/,
                  MessageType.GotoBuyQuartz
                  );
            }
          };
          MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(
            Localization.GetString("016000012"),
            confirmQuartzContentMessage,
            confirmQuartzAction, cancelAction
            );
          break;
        case FIELD_EXPLORE_AREA_STATUS.EXPLORE_DONE:
          ReceiveReward();
          break;

        default:
          break;
      }
    }
    else if (clickedObj == blessingBtnObj)
    {
      // Only CAN_LV_UP opens a dialog; the other states just show a one-second toast.
      switch (blessingBtnStatus)
      {
        case BLESSING_BTN_STATUS.MAX_LV:
          MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("034000042") /*恭喜!探索區域已達最高加成等級。*/, 1f);
          break;
        case BLESSING_BTN_STATUS.EXPLORING:
          MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("034000043") /*恭喜!探索區域正在探索中。*/, 1f);
          break;
        case BLESSING_BTN_STATUS.EXPLORE_DONE:
          MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("034000044") /*恭喜!探索區域已探索完成。*/, 1f);
          break;
        case BLESSING_BTN_STATUS.CAN_LV_UP:
          // Passes the area key and a reference to this component to the level-up pop panel.
          MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(PopPanelType.ExploreBlessingLvUpConfirm,
                                                                        new object[] { fieldAreaKey, gameObject.GetComponent<FieldArea_OneSlot>() });
          MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(PopPanelType.ExploreBlessingLvUpConfirm);
          break;

        default:
          break;
      }
    }
    else if (clickedObj == unLockBtnObj)
    {
      // Reads the unlock price from master data for this area.
      int unlockQuartzCost = explore_data.act_quartz_cost;
      int playerQuartz = MonoBehaviourSingleton<DataManager>.Instance.GetPlayerTotalQuartz();
      UnityEngine.Events.UnityAction cancelAction = () =>
      {
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Close);
        MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(PopPanelType.CommonMessage);
      };
      UnityEngine.Events.UnityAction confirmQuartzAction = () =>
      {
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Common);
        if (playerQuartz >= unlockQuartzCost)
        {
          MonoBehaviourSingleton<GameAPI>.Instance.Explore_Explore_Id_Unlock(fieldAreaKey, (isSuccess, errorCode, userData) =>
          {
            if (isSuccess)
            {
              // Updates the cached record locally instead of refetching, so RefreshUI leaves the
              // LOCK state right away.
              player_explore_data.map_unlock = 1; // 1 is unlock, 0 is still locked
              this.RefreshUI();
              MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(PopPanelType.CommonMessage);
            }
          });
        }
        else
        {
          MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(
                  Localization.GetString("016000012"),
                  Localization.GetString("810000002"), /*勾玉不足!*/
                  MessageType.GotoBuyQuartz
                  );
        }
      };
      MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(
       Localization.GetString("016000012"),
       string.Format(Localization.GetString("034000030"), unlockQuartzCost, titleText.text),/*將花費_%s勾玉,解鎖\n「XXXXXXXXX」。*/
       new UnityEngine.Events.UnityAction[] { confirmQuartzAction, cancelAction }
       );
    }
    else if (areaStatus == FIELD_EXPLORE_AREA_STATUS.IDLE)
    {
      MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<FieldExploration_Main>(ENUM.GamePanelType.FieldExploration, ENUM.PanelType.Main).SetSelectDifficulty();
      MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(ENUM.GamePanelType.ExploreChoiceDifficulty, ENUM.PanelType.Main, new object[] { this.fieldAreaKey });
      MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.ExploreChoiceDifficulty);
    }
    else if (areaStatus == FIELD_EXPLORE_AREA_STATUS.EXPLORE_DONE)
    {
      ReceiveReward();
    }
  }

  /// <summary>
  /// Claims the finished exploration's rewards. It also releases the characters that were assigned
  /// to this area so they can be sent out again.
  /// </summary>
  void ReceiveReward()
  {
    MonoBehaviourSingleton<GameAPI>.Instance.Explore_Explore_Receive_Award(fieldAreaKey, (isSuccess, errorCode, userData) =>
    {
      if (isSuccess)
      {
        // An end_at of 0 is what CheckFieldAreaStatus reads as IDLE on the next refresh.
        player_explore_data.end_at = 0;
        var exploreReceiveResult = MonoBehaviourSingleton<GameAPI>.Instance.GetExplore_Explore_Receive_Award();
        foreach (var item in exploreReceiveResult.receive_list)
        {
          // Only rewards of type 2 are added to the local inventory here; other reward types are
          // not applied by this method.
          if (item.reward_type == 2) // 2 == item
          {
            MonoBehaviourSingleton<DataManager>.Instance.AddPlayerItem(item.reward_id, item.quantity);
          }
        }
        var allExploreCharIdArray = MonoBehaviourSingleton<GameAPI>.Instance.GetExplore_Get_Explore_List().unit_id_list;
        var tarGetExploreAreaExploringCharIdArray = MonoBehaviourSingleton<GameAPI>.Instance.GetExplore_Get_Explore_List().explore_data[fieldAreaKey].unit_id_list;
        // Keeps every character id not found in this area's list. For example, a global list of
        // [1,2,3] and an area list of [2] give [1,3].
        var newCanStartExploreCharIdArr = allExploreCharIdArray.Where(charId => System.Array.IndexOf(tarGetExploreAreaExploringCharIdArray, charId) == -1).ToArray();
        MonoBehaviourSingleton<GameAPI>.Instance.GetExplore_Get_Explore_List().unit_id_list = newCanStartExploreCharIdArr;
        // Clears this area's character list after removing its ids from the global list; the order
        // matters because the filter above reads this list.
        MonoBehaviourSingleton<GameAPI>.Instance.GetExplore_Get_Explore_List().explore_data[fieldAreaKey].unit_id_list = null;

        // This method does not call RefreshUI itself; the reward panel receives this component and
        // the updated record.
        MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(PopPanelType.ReceiveExploreReward,
          new object[] { fieldAreaKey, gameObject.GetComponent<FieldArea_OneSlot>(), player_explore_data });
        MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(PopPanelType.ReceiveExploreReward);
      }
    });
  }

  /// <summary>
  /// The order of steps matters. Reset clears old visuals. CalculateData loads the records that
  /// every later step reads. CheckFieldAreaStatus sets areaStatus, which SetBlessingLv needs.
  /// SetBlessingLv sets blessingBtnStatus, which CheckActiveObj reads.
  /// </summary>
  public void RefreshUI()
  {
    Reset();
    CalculateData();
    CheckFieldAreaStatus();
    SetBlessingLv();
    CheckActiveObj();
    SetTitle();
    SetBackGround();
    SetExplore();

    SetUnlockHint();
  }

  public void Reset()
  {
    // Drops the texture left over from the previous refresh before SetBackGround loads a new one.
    MonoBehaviourSingleton<GameManager>.Instance.SetTextureNull(true, areaRawImage);
    Utility.GetComponent<Spine.Unity.SkeletonGraphic>(exploreObj, "Char_SkeletonGraphic").Clear();
  }
  void SetTitle()
  {
    titleText.text = Localization.GetString(explore_data.name);
  }

  /// <summary>
  /// Checks run in priority order: locked beats everything, then an end_at of 0 means no
  /// exploration. Otherwise the time decides, with strict greater-than, so at exactly end_at the
  /// area still counts as exploring.
  /// </summary>
  void CheckFieldAreaStatus()
  {
    if (player_explore_data.map_unlock == 0)
    {
      areaStatus = FIELD_EXPLORE_AREA_STATUS.LOCK;
    }
    else if (player_explore_data.end_at == 0)
    {
      areaStatus = FIELD_EXPLORE_AREA_STATUS.IDLE;
    }
    else if (Utility.GetTimestamp(System.DateTime.Now) > player_explore_data.end_at)
    {
      areaStatus = FIELD_EXPLORE_AREA_STATUS.EXPLORE_DONE;
    }
    else
    {
      areaStatus = FIELD_EXPLORE_AREA_STATUS.EXPLORING;
    }
  }

  /// <summary>
  /// The next level's costs are looked up only below max level, since the key map_lv+1 would not
  /// exist at the top.
  /// </summary>
  void CheckActiveObj()
  {
    int nextLvQuartzCost = 0;
    int nextLvItemCost = 0;
    int playerQuartz = MonoBehaviourSingleton<DataManager>.Instance.GetPlayerTotalQuartz();
    int levelUpItemNum = 0;
    if (blessingBtnStatus != BLESSING_BTN_STATUS.MAX_LV)
    {
      MasterClass.Explore_Level_Data nextlvData = MonoBehaviourSingleton<MasterDataManager>.Instance
          .GetMaster_Data<Dictionary<string, MasterClass.Explore_Level_Data>>(MasterData.explore_level_data)[(player_explore_data.map_lv + 1).ToString()];
      nextLvQuartzCost = nextlvData.quartz_cost;
      nextLvItemCost = nextlvData.item_cost;
    }
    levelUpItemNum = MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(CONST.EXPLORE_LV_UP_ITEM_ID);

    switch (areaStatus)
    {
      case FIELD_EXPLORE_AREA_STATUS.LOCK:
        blessingLvObj.SetActive(false);
        enterHintTextObj.SetActive(false);
        exploreObj.SetActive(false);
        unlockHintObj.SetActive(true);
        break;

      case FIELD_EXPLORE_AREA_STATUS.IDLE:
        blessingLvObj.SetActive(true);
        if (blessingBtnStatus == BLESSING_BTN_STATUS.MAX_LV)
        {
          blessingBtnObj.transform.Find("RedPoint_Image").gameObject.SetActive(false);
        }
        else
        {
          // The red dot shows if either resource suffices. For example, having enough quartz but
          // zero level-up items still lights it.
          blessingBtnObj.transform.Find("RedPoint_Image").gameObject.SetActive(playerQuartz >= nextLvQuartzCost || levelUpItemNum >= nextLvItemCost);
        }
        enterHintTextObj.SetActive(true);
        exploreObj.SetActive(false);
        unlockHintObj.SetActive(false);
        break;

      case FIELD_EXPLORE_AREA_STATUS.EXPLORING:
        blessingLvObj.SetActive(true);
        blessingBtnObj.transform.Find("RedPoint_Image").gameObject.SetActive(false);
        enterHintTextObj.SetActive(false);
        exploreObj.SetActive(true);
        // Exploring shows the walking character and countdown; the done case below swaps in the
        // treasure box and hides both.
        exploreObj.transform.Find("TreasureBox").gameObject.SetActive(false);
        exploreObj.transform.Find("Char_SkeletonGraphic").gameObject.SetActive(true);
        timeLeftText.gameObject.SetActive(true);
        unlockHintObj.SetActive(false);
        break;

      case FIELD_EXPLORE_AREA_STATUS.EXPLORE_DONE:
        blessingLvObj.SetActive(true);
        blessingBtnObj.transform.Find("RedPoint_Image").gameObject.SetActive(false);
        enterHintTextObj.SetActive(false);
        exploreObj.SetActive(true);
        exploreObj.transform.Find("TreasureBox").gameObject.SetActive(true);
        exploreObj.transform.Find("Char_SkeletonGraphic").gameObject.SetActive(false);
        timeLeftText.gameObject.SetActive(false);
        unlockHintObj.SetActive(false);
        break;
    }
  }

  /// <summary>
  /// Each dictionary lookup throws if the key is absent, so fieldAreaKey and map_lv must exist in
  /// both the server list and master data.
  /// </summary>
  void CalculateData()
  {
    player_explore_data = MonoBehaviourSingleton<GameAPI>.Instance.GetExplore_Get_Explore_List().explore_data[fieldAreaKey];
    explore_data = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Explore_Data>>(MasterData.explore_data)
        [fieldAreaKey];
    explore_level_data = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Explore_Level_Data>>(MasterData.explore_level_data)
        [player_explore_data.map_lv.ToString()];

    // Cleared first because Add throws on a duplicate key, and this runs on every refresh.
    difficultyDisplayStrDic.Clear();
    difficultyDisplayStrDic.Add(1.ToString(), Localization.GetString("026000006"));
    difficultyDisplayStrDic.Add(2.ToString(), Localization.GetString("026000007"));
    difficultyDisplayStrDic.Add(3.ToString(), Localization.GetString("026000008"));
    difficultyDisplayStrDic.Add(4.ToString(), Localization.GetString("034000031"));

    difficultyDisplayStrColorDic.Clear();
    difficultyDisplayStrColorDic.Add(1.ToString(), Utility.HexToColor("70f81eff"));
    difficultyDisplayStrColorDic.Add(2.ToString(), Utility.HexToColor("1cc9fbff"));
    difficultyDisplayStrColorDic.Add(3.ToString(), Utility.HexToColor("e82618ff"));
    difficultyDisplayStrColorDic.Add(4.ToString(), Utility.HexToColor("ffb21cff"));
  }

  /// <summary>
  /// Locked tiles hide the blessing panel, so this method skips it and leaves blessingBtnStatus
  /// unchanged.
  /// </summary>
  void SetBlessingLv()
  {
    if (areaStatus == FIELD_EXPLORE_AREA_STATUS.LOCK)
    {
      return;
    }
    string blessingSpriteName = explore_data.blessing_img;
    blessingImage.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(blessingSpriteName);
    blessingLvText.text = "Lv." + player_explore_data.map_lv;
    // Shows the blessing name on one line and the formatted addition value of the current level on
    // the next.
    blessingAdditionText.text = Localization.GetString(explore_data.blessing_name) + "\n" + string.Format(Localization.GetString("034000015") /*屬性ATK%s\nATK提升%.2f%%*/, explore_level_data.addition_value);

    SetBlessingBtn();
  }

  void SetBlessingBtn()
  {
    int currentLv = player_explore_data.map_lv;
    // Takes the last key in the level table's enumeration order as the max level, so it relies on
    // that table holding levels in ascending order.
    int maxLv = Utility.LoadInt(MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Explore_Level_Data>>(MasterData.explore_level_data).Keys.Last());

    // Max level outranks the exploring and done states, so a maxed area shows the max-level toast
    // even mid-exploration.
    if (currentLv >= maxLv)
    {
      blessingBtnStatus = BLESSING_BTN_STATUS.MAX_LV;
    }
    else if (areaStatus == FIELD_EXPLORE_AREA_STATUS.EXPLORING)
    {
      blessingBtnStatus = BLESSING_BTN_STATUS.EXPLORING;
    }
    else if (areaStatus == FIELD_EXPLORE_AREA_STATUS.EXPLORE_DONE)
    {
      blessingBtnStatus = BLESSING_BTN_STATUS.EXPLORE_DONE;
    }
    else
    {
      blessingBtnStatus = BLESSING_BTN_STATUS.CAN_LV_UP;
    }

    // Any state except CAN_LV_UP tints the button gray, but it stays clickable so it can show its
    // toast.
    if (blessingBtnStatus == BLESSING_BTN_STATUS.CAN_LV_UP)
    {
      Utility.SetColor(blessingBtnObj.transform, Color.white);
    }
    else
    {
      Utility.SetColor(blessingBtnObj.transform, Color.gray);
    }
  }

  void SetBackGround()
  {
    // The frame sprite name is the base name plus the area key; both frames use the same sprite.
    string frameSpriteName = FIELD_EXPLORE_FRAME_SPRITE_BASE_NAME + fieldAreaKey;
    string areaPrefabName = explore_data.place_img;
    leftFrameImage.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(frameSpriteName);
    rightFrameImage.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(frameSpriteName);
    // The area texture loads asynchronously, and its alpha is set to 1 only in the completion
    // callback.
    MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadUI(areaPrefabName, areaRawImage, () =>
    {
      Utility.SetAlpha(areaRawImage.transform, 1);
    });
  }

  /// <summary>
  /// Only exploring and done areas fill in the explore panel; locked and idle areas return early.
  /// </summary>
  void SetExplore()
  {
    if (areaStatus == FIELD_EXPLORE_AREA_STATUS.LOCK)
    {
      return;
    }
    if (areaStatus == FIELD_EXPLORE_AREA_STATUS.IDLE)
    {
      return;
    }
    // The difficulty lookup needs difficulty_type to be one of the four keys added in
    // CalculateData.
    Utility.GetComponent<Text>(exploreObj, "Difficulty/Value_Text").text = difficultyDisplayStrDic[player_explore_data.difficulty_type.ToString()];
    Utility.GetComponent<Text>(exploreObj, "Difficulty/Value_Text").color = difficultyDisplayStrColorDic[player_explore_data.difficulty_type.ToString()];

    if (areaStatus == FIELD_EXPLORE_AREA_STATUS.EXPLORING)
    {
      Utility.GetComponent<Text>(exploreObj, "Status/Text").text = Localization.GetString("034000018");
      Utility.GetComponent<Text>(exploreObj, "Status/Text").color = Utility.HexToColor("b4fc07ff");
      Utility.GetComponent<Text>(exploreObj, "ConfirmBtn/Text").text = Localization.GetString("034000020");
      Utility.GetComponent<Image>(exploreObj, "ConfirmBtn/Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.COMMON_BUTTON_YELLOW_TYPE_TWO);
      // Scaled to zero so the character stays invisible until the coroutine has set an animation
      // and restored its scale.
      exploreObj.transform.Find("Char_SkeletonGraphic").localScale = Vector3.zero;
      UnityEngine.Events.UnityAction loadAction = () =>
      {
        // Reactivates the tile before StartCoroutine, because Unity cannot start a coroutine on an
        // inactive GameObject.
        gameObject.SetActive(true);
        StartCoroutine(SetSpineAfterInitialDone());
      };
      // Shows only the first character assigned to this area.
      MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterSpine(player_explore_data.unit_id_list.First(), Utility.GetComponent<Spine.Unity.SkeletonGraphic>(exploreObj, "Char_SkeletonGraphic"), loadAction);
    }
    else
    {
      Utility.GetComponent<Text>(exploreObj, "Status/Text").text = Localization.GetString("034000019");
      Utility.GetComponent<Text>(exploreObj, "Status/Text").color = Color.white;
      Utility.GetComponent<Text>(exploreObj, "ConfirmBtn/Text").text = Localization.GetString("034000021");
      Utility.GetComponent<Image>(exploreObj, "ConfirmBtn/Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.COMMON_BUTTON_RED_TYPE_TWO);
    }
  }

  IEnumerator SetSpineAfterInitialDone()
  {
    var skeletonGraphic = Utility.GetComponent<Spine.Unity.SkeletonGraphic>(exploreObj, "Char_SkeletonGraphic");
    // Re-initializes the skeleton with overwrite enabled after the new spine data is assigned;
    // AnimationState can be null until that completes.
    skeletonGraphic.Initialize(true);
    // Polls once per frame until AnimationState exists, so SetAnimation is never called on null.
    yield return new WaitUntil(() => skeletonGraphic.AnimationState != null);
    // Loops the "walk" clip on track 0, then scales the character up from zero to 1.2 on X and Y.
    skeletonGraphic.AnimationState.SetAnimation(0, "walk", true);
    exploreObj.transform.Find("Char_SkeletonGraphic").localScale = new Vector3(1.2f, 1.2f, 1.0f);
  }

  /// <summary>
  /// Re-shows the character object, but only while exploring, so calling it in other states has no
  /// effect.
  /// </summary>
  public void PlaySpine()
  {
    if (areaStatus == FIELD_EXPLORE_AREA_STATUS.EXPLORING)
    {
      Utility.GetComponent<Spine.Unity.SkeletonGraphic>(exploreObj, "Char_SkeletonGraphic").gameObject.SetActive(true);
    }
  }

  /// <summary>
  /// Fills the lock hint with the required level and the unlock quartz price; other states return
  /// early.
  /// </summary>
  void SetUnlockHint()
  {
    if (areaStatus != FIELD_EXPLORE_AREA_STATUS.LOCK)
    {
      return;
    }
    int unlockLv = explore_data.act_lv;
    int unlockQuartzCost = explore_data.act_quartz_cost;
    Utility.GetComponent<Text>(unlockHintObj, "Text").text = string.Format(Localization.GetString("034000023")/*探索區域解鎖條件*/, unlockLv);
    Utility.GetComponent<Text>(unlockHintObj, "Btn/Text").text = string.Format(Localization.GetString("034000041")/*解放(%s勾玉)*/, unlockQuartzCost);
  }

  void CheckRotateTreasureBoxLightEffect()
  {
    // Rotates only while the light's parent is active, so it stops when the treasure box is
    // hidden.
    if (lightTransform.parent.gameObject.activeSelf)
    {
      // Turns half a degree per frame, so the speed depends on frame rate: at 60 fps that is 30
      // degrees per second.
      rotateLightTransform.Rotate(new Vector3(0, 0, -1), 0.5f);
    }
  }

  /// <summary>
  /// Runs every frame while exploring. Once the end time passes, RefreshUI moves the status to
  /// EXPLORE_DONE, so this method stops updating the text from the next frame.
  /// </summary>
  void CheckTimeLeft()
  {
    if (areaStatus == FIELD_EXPLORE_AREA_STATUS.EXPLORING)
    {
      // Guards against an end_at of 0, which CheckFieldAreaStatus treats as idle.
      if (player_explore_data.end_at != 0)
      {
        TimeLeftInfo t = MonoBehaviourSingleton<GameManager>.Instance.CheckTimeLeft(player_explore_data.end_at, true);
        if (t.timeOut)
        {
          RefreshUI();
        }
        else
        {
          timeLeftText.text = t.displayString;
        }
      }
    }
  }
}
