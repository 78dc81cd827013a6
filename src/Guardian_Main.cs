/*
 * Drives a panel that lists the player's guardians. On entry it loads master tables and requests
 * guardian data from GameAPI, and the response callback builds the pooled slot list, the Spine
 * preview of the guardian in use, and a summed stat panel. Every rebuild goes through
 * PopulateGuardian: it despawns old slots, re-sorts the shared m_PlayerGuardian dictionary, spawns
 * one slot per entry and then refreshes the preview and stats. Select and unlock callbacks from
 * slots change m_PlayerGuardian locally and rebuild. On exit, the tables recorded in m_ResetList
 * are released before base.Out runs.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;
using MasterClass;
using ElneRo;
using Spine.Unity;
using APIClass;

public class Guardian_Main : GamePanel
{
  /// <summary>
  /// Pool key for slot instances; PopulateOneSlot spawns and Reset despawns under this same key, so
  /// the two must match.
  /// </summary>
  private const string OBJ_NAME = "Guardian_Main_Guardian_Obj";

  [SerializeField]
  public SkeletonGraphic   guardian_Skeleton;

  [SerializeField]
  public Text        name_Text;

  [SerializeField]
  public Text        total_Text;

  [SerializeField]
  public RawImage        name_RawImage;

  [SerializeField]
  public GameObject        guardian_Obj;

  [SerializeField]
  public GameObject        spine_Obj;

  [SerializeField]
  public Transform       stat_Transform;

  [SerializeField]
  public Transform       stat_Touch_Transform;

  #region 暫存的參數
  private APIClass.Player_Guardian      m_PlayerGuardian;

  /// <summary>
  /// Slots spawned by the last populate; Reset despawns this list and RefreshOneSlot walks it.
  /// </summary>
  private List<GameObject>        m_GuardianObjList = new List<GameObject>();

  /// <summary>
  /// Collects the master data entries requested in SetMasterData so that Out can release them all
  /// in one ResetMasterData call.
  /// </summary>
  private List<ENUM.MasterData>       m_ResetList = new List<ENUM.MasterData>();
  #endregion

  #region 暫存的參數
  private Sequence          m_Sequence;

  /// <summary>
  /// Set by SetSpine when some entry has guardian_using == 1. ShowSpine uses it to choose preview
  /// or empty text, and Out uses it to decide whether to clear the skeleton.
  /// </summary>
  private bool            findUsingGuardian;

  [SerializeField]
  public GameObject        stat_Btn;

  [SerializeField]
  public GameObject        touch_Btn;

  /// <summary>
  /// True while the stat panel is shown. Reset hides the panel only when this is set, and OnIn
  /// clears it.
  /// </summary>
  private bool            m_IsStatOpened;

  [SerializeField]
  public GameObject        plusValue_Obj;

  private const string GUARDIANPLUSVALUE        = "GuardianPlusValue";
  private List<GameObject>        plusValueList       = new List<GameObject>();
  [SerializeField]
  public GameObject        statBackground_Obj;
  [SerializeField]
  public GameObject        statSubBackground_Obj;
  [SerializeField]
  public GameObject        statScrollRect_Obj;
  [SerializeField]
  public GameObject        statGrid_Obj;

  [SerializeField]
  public GameObject        showPower_Obj;
  #endregion

  #region 暫存的遊戲資料
  [SerializeField]
  public Text          empty_Text;
  [SerializeField]
  public GameObject        helpBtnObj;
  [SerializeField]
  public Image         white_Image;
  private Dictionary<string, Guardian_Lv_Data>      m_GuardianLVData;
  private Dictionary<string, Rule_Description_Setting_Data> rule_description_setting;
  private Game_Settings_Table_Data            m_GameSettingsTableData;
  private Dictionary<string, Guardian_Data>       m_GuardianData;
  private Dictionary<string, Character_Data>      m_CharacterData;
  private Dictionary<string, Item_Data>         m_ItemData;
  #endregion

  #region In & Out
  /// <summary>
  /// The master tables load first because checkRed, reached from the API callback, indexes
  /// m_GuardianLVData and m_GameSettingsTableData. base.In is not called here; PopulateGuardian
  /// calls it once the data arrives.
  /// </summary>
  public override void In()
	{
    SetMasterData();
    GameAPI.Instance.Player_Guardian(OnPlayer_Guardian, true);
    stat_Touch_Transform.localScale = new Vector3(0f, 0f, 0f);
	}
 private void SetMasterData()
  {
    m_GuardianLVData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Guardian_Lv_Data>>(ENUM.MasterData.guardian_lv_data, m_ResetList);
    rule_description_setting = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Rule_Description_Setting_Data>>(ENUM.MasterData.rule_description_setting_data, m_ResetList);
    m_GuardianData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Guardian_Data>>(ENUM.MasterData.guardian_data, m_ResetList);
    m_CharacterData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Character_Data>>(ENUM.MasterData.character_data, m_ResetList);
    m_ItemData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Item_Data>>(ENUM.MasterData.item_data, m_ResetList);
    m_GameSettingsTableData = MasterDataManager.Instance.GetMaster_Data<Game_Settings_Table_Data>(ENUM.MasterData.game_settings_table_data, m_ResetList);
  }
  public override void OnFocus()
  {
    ShowSpine();
  }
	protected override void OnIn()
	{
    m_IsStatOpened = false;
  }

	protected override void OnOut()
	{
    Reset();
    name_RawImage.texture = null;
  }
  
  /// <summary>
  /// Releases the master tables and the stat manager data before handing off to base.Out with the
  /// caller's action.
  /// </summary>
  public override void Out(UnityAction action)
	{
    MasterDataManager.Instance.ResetMasterData(m_ResetList);
    CharacterStatManager.Instance.ResetMasterData();
    DataManager.Instance.CheckSetRecheckCharacterPower();
    if(findUsingGuardian)
    {
      guardian_Skeleton.Clear();
      guardian_Skeleton.color = new Color(0f,0f,0f,0f);
    }
    base.Out(action);
	}
 #endregion

  #region Init
  /// <summary>
  /// The stat panel starts fully transparent; ShowStat fades it in from alpha 0.
  /// </summary>
  private void Start()
  {
    RegisterBtnsEvent();
    SetUILocalizationLabel();
    Utility.SetAlpha(stat_Transform, 0f);
  }

  private void RegisterBtnsEvent()
  {
    EventListener.Get(stat_Btn).onClick               = OnClick;
    EventListener.Get(touch_Btn).onClick              = OnClick;
    EventListener.Get(helpBtnObj).onClick             = OnClick;
  }
  private void SetUILocalizationLabel()
  {
    Utility.GetComponent<Text>(stat_Btn, "Title_Text").text = Localization.GetString("038000046");
    empty_Text.text = Localization.GetString("038000045");
    total_Text.text = Localization.GetString("038000004");
  }
  #endregion

  #region life cycle

  /// <summary>
  /// Reset runs first so the old pooled slots are despawned before new ones spawn. firstIn true
  /// completes the panel entry through base.In. Rebuilds from slot callbacks pass false and only
  /// rerun OnIn, which clears the stat-open flag.
  /// </summary>
  private void PopulateGuardian(bool firstIn = true)
  {
    Reset();
    SortGuardian();
    foreach (string idString in m_PlayerGuardian.guardian_data.Keys)
    {
      PopulateOneSlot(idString);
    }
    SetSpine();
    SetStat();
    if(firstIn == true)
      base.In();
    else
    {
      OnIn();
    }
  }
  /// <summary>
  /// Orders entries by in-use first, then unlocked, then can-unlock, each descending, and breaks
  /// ties ascending by Utility.LoadInt of the key. The dictionary is then rebuilt from this order,
  /// and PopulateGuardian's foreach enumerates it to set slot order.
  /// </summary>
  private void SortGuardian()
  {
    IOrderedEnumerable<KeyValuePair<string, Player_Guardian.Guardian_Data>> tmpList =
      m_PlayerGuardian.guardian_data.OrderByDescending(x => x.Value.guardian_using)
                      .ThenByDescending(x => x.Value.guardian_unlock)
                      .ThenByDescending(x => x.Value.guardian_can_unlock)
                      .ThenBy(x => Utility.LoadInt(x.Key, 0));
    m_PlayerGuardian.guardian_data = tmpList.ToDictionary(x => x.Key, x => x.Value);
  }
  /// <summary>
  /// Decides whether a slot gets the red marker. It reads state from GameAPI.GetPlayer_Guardian()
  /// and looks up the level row for the next level. For example, with max 10, level 3 uses row "4",
  /// while level 10 gives 11 &gt; 10 and falls back to row "10". The marker needs the guardian
  /// unlocked, enough of all three items and gold, and a level below max, so at max it is false. A
  /// missing row key throws.
  /// </summary>
  private bool checkRed(string id)
  {
    bool isRed = false;
    // This instance is replaced in both branches below; it only gives the variable a starting
    // value.
    Guardian_Lv_Data guardian_Lv_Data = new Guardian_Lv_Data();;
    if(GameAPI.Instance.GetPlayer_Guardian().guardian_data[id].guardian_lv + 1 > m_GameSettingsTableData.guardian_level_max)
    {
      guardian_Lv_Data = m_GuardianLVData[GameAPI.Instance.GetPlayer_Guardian().guardian_data[id].guardian_lv.ToString()];
    }
    else
    {
      guardian_Lv_Data = m_GuardianLVData[(GameAPI.Instance.GetPlayer_Guardian().guardian_data[id].guardian_lv + 1).ToString()];
    }
    
    if(GameAPI.Instance.GetPlayer_Guardian().guardian_data[id].guardian_unlock == 1 &&
       DataManager.Instance.GetPlayerItem("glv_improver_1") >= guardian_Lv_Data.material_1 && 
       DataManager.Instance.GetPlayerItem("glv_improver_2") >= guardian_Lv_Data.material_2 && 
       DataManager.Instance.GetPlayerItem("glv_improver_3") >= guardian_Lv_Data.material_3 && 
       GameAPI.Instance.GetPlayer_Me().user_data.gold >= guardian_Lv_Data.cost_gold && 
       GameAPI.Instance.GetPlayer_Guardian().guardian_data[id].guardian_lv < m_GameSettingsTableData.guardian_level_max)
       {
         isRed = true;
       }
    return isRed;
  }
  private void PopulateOneSlot(string id)
  {
    // The spawned object is tracked in m_GuardianObjList so that Reset can despawn it on the next
    // rebuild.
    GameObject obj = PoolManager.Instance.SpawnInList(OBJ_NAME, guardian_Obj, m_GuardianObjList);
    Guardian_OneSlot oneSlot = obj.GetComponent<Guardian_OneSlot>();
    oneSlot.SetInfo(id, m_PlayerGuardian.guardian_data[id], checkRed(id));
    // The object name is set to the guardian id.
    oneSlot.name = id;
    oneSlot.onSelected = OnSelected;
    oneSlot.onUnlocked = OnUnlocked;
    oneSlot.onLevel = OnLevel;
    oneSlot.gameObject.SetActive(true);
  }
  /// <summary>
  /// Updates existing slots in place, without respawning, using each slot's own Guardian_ID. It
  /// throws if that id is no longer a key in m_PlayerGuardian.guardian_data.
  /// </summary>
  public void RefreshOneSlot()
  {
    foreach (GameObject obj in m_GuardianObjList)
    {
      obj.GetComponent<Guardian_OneSlot>().SetInfo(obj.GetComponent<Guardian_OneSlot>().Guardian_ID, m_PlayerGuardian.guardian_data[obj.GetComponent<Guardian_OneSlot>().Guardian_ID], checkRed(obj.GetComponent<Guardian_OneSlot>().Guardian_ID));
    }
  }
  /// <summary>
  /// Scans every entry and starts a name and Spine load for each one marked in use. Alphas are
  /// zeroed first so that ShowSpine, passed as the load callback, fades the preview in from
  /// invisible. spine_Obj is shown only when such an entry was found.
  /// </summary>
  private void SetSpine()
  {
    findUsingGuardian = false;
    foreach (string id in m_PlayerGuardian.guardian_data.Keys)
		{
			if (m_PlayerGuardian.guardian_data[id].guardian_using == 1)
			{
        findUsingGuardian = true;
        name_Text.color = new Color(1,1,1,0);
        name_RawImage.color = new Color(1,1,1,0);
        guardian_Skeleton.color = new Color(0,0,0,0);
        AssetBundleManager.Instance.LoadGuardianName(id.ToString(), name_RawImage, () => name_RawImage.SetNativeSize());
        AssetBundleManager.Instance.LoadGuardianSpine(id, guardian_Skeleton, ShowSpine);
			}
		}
    if(findUsingGuardian == false)
    {
      spine_Obj.SetActive(false);
    }
    else
    {
      spine_Obj.SetActive(true);
    }
  }

  /// <summary>
  /// Also runs from OnFocus, which restores what HideSpine blanked before a pop panel opened. With
  /// no guardian in use, only the empty text is shown.
  /// </summary>
  private void ShowSpine()
  {
    if(findUsingGuardian == false)
    {
      name_RawImage.gameObject.SetActive(false);
      guardian_Skeleton.gameObject.SetActive(false);
      empty_Text.gameObject.SetActive(true);
      return;
    }
    else
    {
      name_RawImage.gameObject.SetActive(true);
      guardian_Skeleton.gameObject.SetActive(true);
      empty_Text.gameObject.SetActive(false);
    }
    // startingAnimation is set before Initialize(true) rebuilds the skeleton. Track 0 loops idle
    // and track 2 loops fx_A, which leaves track 1 for the eye animation in SpineAnimation.
    guardian_Skeleton.startingAnimation = "fx_A";
    guardian_Skeleton.Initialize(true);
    guardian_Skeleton.AnimationState.SetAnimation(0, "idle", true);
    guardian_Skeleton.AnimationState.SetAnimation(2, "fx_A", true);

    // The tween drives a captured local alpha from 0 to 1 over 0.25s, and OnUpdate copies it into
    // all three colors each step.
    float alpha = 0f;
    Sequence sequence = DOTween.Sequence();
    sequence.Append(DOTween.To(() => alpha, x => alpha = x, 1f, 0.25f)
        .OnUpdate(() => 
        {
          name_Text.color = new Color(1,1,1,alpha);
          name_RawImage.color = new Color(1,1,1,alpha);
          guardian_Skeleton.color = new Color(1,1,1,alpha);
        }));
  }
  /// <summary>
  /// Called before the level pop panel opens; the preview comes back through OnFocus and ShowSpine.
  /// </summary>
  private void HideSpine()
  {
    name_Text.color = new Color(1,1,1,0);
    name_RawImage.color = new Color(1,1,1,0);
    guardian_Skeleton.color = new Color(0,0,0,0);
  }
  /// <summary>
  /// Plays the one-shot eye animation after a random 2 to 5 second wait, then reschedules itself.
  /// The earlier sequence is killed first, so only one chain runs at a time.
  /// </summary>
  private void SpineAnimation()
  {
    if (m_Sequence != null)
      m_Sequence.Kill();

    m_Sequence = DOTween.Sequence();
    m_Sequence.AppendInterval(Random.Range(2f, 5f)).AppendCallback(() =>
    {
      guardian_Skeleton.AnimationState.SetAnimation(1, "eye", false);
      SpineAnimation();
    });
  }

  /// <summary>
  /// Scale 1 restores stat_Touch_Transform, which In and HideStat collapse to zero, and the panel
  /// then fades from alpha 0 to 1 over 0.25s.
  /// </summary>
  private void ShowStat()
  {
    m_IsStatOpened = true;
    stat_Touch_Transform.localScale = new Vector3(1f, 1f, 1f);

    float alpha = 0f;
    Sequence sequence = DOTween.Sequence();
    sequence.Append(DOTween.To(() => alpha, x => alpha = x, 1f, 0.25f)
        .OnUpdate(() => Utility.SetAlpha(stat_Transform, alpha)));
  }
  /// <summary>
  /// Collapses the touch transform at once but fades the panel from 1 to 0, starting at 1 whatever
  /// the current alpha is.
  /// </summary>
  private void HideStat()
  {
    m_IsStatOpened = false;
    stat_Touch_Transform.localScale = new Vector3(0f, 0f, 0f);

    float alpha = 1f;
    Sequence sequence = DOTween.Sequence();
    sequence.Append(DOTween.To(() => alpha, x => alpha = x, 0f, 0.25f)
        .OnUpdate(() => Utility.SetAlpha(stat_Transform, alpha)));
  }
  #endregion

  #region Stat Func
  /// <summary>
  /// DataManager recomputes GuardianStatDict before RefreshStat reads it.
  /// </summary>
  private void SetStat()
  {
    DataManager.Instance.SetGuardianStat();
    RefreshStat();
  }
  /// <summary>
  /// Sums the non-zero values of each stat type across all guardians. For example, A with atk 5 and
  /// B with atk 3 and hp 0 give {atk: 8}, and hp gets no row.
  /// </summary>
  public void RefreshStat()
  {
    Dictionary<int, float> tmpDict = new Dictionary<int, float>();
    // The previous rows are despawned first; otherwise each refresh would add duplicate rows.
    PoolManager.Instance.DespawnList(GUARDIANPLUSVALUE, plusValueList);
    foreach (string id in DataManager.Instance.GuardianStatDict.Keys)
    {
      foreach (ENUM.StatType statType in DataManager.Instance.GuardianStatDict[id].Keys)
      {
        if (DataManager.Instance.GuardianStatDict[id][statType] != 0)
        {
          if (!tmpDict.ContainsKey((int)statType))
          {
            tmpDict.Add((int)statType, DataManager.Instance.GuardianStatDict[id][statType]);
          }
          else
          {
            tmpDict[(int)statType] += DataManager.Instance.GuardianStatDict[id][statType];
          }
        }
      }
    }
    foreach (KeyValuePair<int, float> kv in tmpDict)
    {
      GameObject obj = PoolManager.Instance.SpawnInList(GUARDIANPLUSVALUE, plusValue_Obj, plusValueList);
      obj.GetComponent<PlusvalueControl>().SetPlusValue(kv.Key, kv.Value, 0, true, true);
      obj.SetActive(true);
    }
    // The layout is rebuilt at once so that the grid height includes this frame's rows. The
    // heights then follow it: a grid of 300 gives sub background 320, scroll rect 300 and
    // background 420.
    LayoutRebuilder.ForceRebuildLayoutImmediate(statGrid_Obj.GetComponent<RectTransform>());
    float tmpY = statGrid_Obj.GetComponent<RectTransform>().sizeDelta.y;
    statSubBackground_Obj.GetComponent<RectTransform>().sizeDelta = new Vector2(statSubBackground_Obj.GetComponent<RectTransform>().sizeDelta.x, tmpY + 20f);
    statScrollRect_Obj.GetComponent<RectTransform>().sizeDelta = new Vector2(statScrollRect_Obj.GetComponent<RectTransform>().sizeDelta.x, tmpY);
    statBackground_Obj.GetComponent<RectTransform>().sizeDelta = new Vector2(statBackground_Obj.GetComponent<RectTransform>().sizeDelta.x, tmpY + 120f);
  }

  #endregion

  #region Private Function

  /// <summary>
  /// Shared by PopulateGuardian and OnOut. It clears the slots, hides the skeleton, and closes the
  /// stat panel only if it is open.
  /// </summary>
  private void Reset()
  {
    PoolManager.Instance.DespawnList(OBJ_NAME, m_GuardianObjList);
    guardian_Skeleton.color = new Color(0,0,0,0);
    if(m_IsStatOpened)
    {
      HideStat();
    }
  }
  #endregion

  #region Call Back
  /// <summary>
  /// On failure nothing is populated and base.In is not reached, so the panel entry does not
  /// complete.
  /// </summary>
  private void OnPlayer_Guardian(bool isSuccess, int errorCode, object userData)
  {
    if (isSuccess)
    {
      m_PlayerGuardian = GameAPI.Instance.GetPlayer_Guardian();
      PopulateGuardian();
    }
  }

  /// <summary>
  /// Marks only the chosen id as in use, changing local data only in this method, then rebuilds
  /// without base.In.
  /// </summary>
  private void OnSelected(string id)
  {
    foreach (string idString in m_PlayerGuardian.guardian_data.Keys)
    {
      m_PlayerGuardian.guardian_data[idString].guardian_using = idString == id ? 1 : 0;
    }
    PopulateGuardian(false);
  }
  /// <summary>
  /// Sets the unlock flag on the matching id only, then rebuilds.
  /// </summary>
  private void OnUnlocked(string id)
  {
    foreach (string idString in m_PlayerGuardian.guardian_data.Keys)
    {
      if(idString == id)
      {
        m_PlayerGuardian.guardian_data[idString].guardian_unlock = 1;
      }
    }
    PopulateGuardian(false);
  }
  /// <summary>
  /// Hides the preview and passes the id and its data to the Guardian pop panel.
  /// </summary>
  private void OnLevel(string id, Player_Guardian.Guardian_Data data)
  {
    HideSpine();
    PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.Guardian, new object[]{id, data});
    PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.Guardian);
  }

  /// <summary>
  /// Fades white_Image to opaque over 1s, opens the new-guardian pop panel while the screen is
  /// white, then fades back out over 5.5s.
  /// </summary>
  public void turnToGetPage(string unit_ID)
  {
    Sequence sequence = DOTween.Sequence();
      sequence.Append(white_Image.DOColor(new Color(1,1,1,1), 1f))
      .AppendCallback(() =>
      {
        PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.GetNewGuardian, new object[]{unit_ID});
        PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.GetNewGuardian);
      })
      .Append(white_Image.DOColor(new Color(1,1,1,0), 5.5f));
  }
  /// <summary>
  /// Every button except touch_Btn plays the common sound. The stat button toggles the panel, and
  /// touch_Btn only hides it.
  /// </summary>
  private void OnClick(GameObject obj)
  {
    if(obj != touch_Btn)
      AudioManager.Instance.PlayEffect(CONST.SE_Common);
    if(obj == stat_Btn)
    {
      if(m_IsStatOpened == true)
        HideStat();
      else
        ShowStat();
    }
    else if(obj == touch_Btn)
    {
      HideStat();
    }
    else if(obj == helpBtnObj)
    {
      // Shows the tutorial when a rule description is keyed by the Guardian panel type's name;
      // otherwise it shows an information pop panel.
      if(rule_description_setting.ContainsKey(ENUM.GamePanelType.Guardian.ToString()))
      {
        PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.Tutorials, new object[]{ENUM.GamePanelType.Guardian});
        PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.Tutorials);
      }
      else
      {
        PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.Information, new object[]{"038000010"});
        PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.Information);
      }
    }
  }
  public void ShowPowerUpShow()
  {
    // Passes the power before leveling and the gain, computed as after minus before; for example,
    // 1200 and 1350 give a gain of 150.
    showPower_Obj.GetComponent<PowerUpShow>().ShowPower(DataManager.Instance.TmpPowerBeforeLvUp, DataManager.Instance.TmpPowerAfterLvUp - DataManager.Instance.TmpPowerBeforeLvUp, true);
  }
  #endregion
}
