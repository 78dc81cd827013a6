/*
 * Runs the guild island screen. In asks the server for the player's own guild and then for the
 * guild building list. Only when both calls succeed does it set the title and icon, load a spine
 * for each building and for the castle, pick a background, compare building levels with the last
 * saved snapshot, and reveal the buildings. Each building level maps to one of three visual
 * stages. When a stage has risen since the snapshot, a player pref and an attention mark queue a
 * one-time start animation that plays when the building is clicked. Any other click scales and
 * moves world_pos to zoom toward the building and opens the invest/enter menu; the mask, back
 * button or back handler reverse that zoom. OnOut saves the current list as JSON under a
 * per-player, per-guild key for the next visit to compare against.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.UI;
using ElneRo;
using UnityEngine.Events;
using ENUM;
using Spine.Unity;
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;
using DG.Tweening;

public class GuildIsland_Main : GamePanel
{
    /// <summary>
    /// Side targets used in the zoom-in offset: a building at local x &gt;= -366 goes toward
    /// right_pos with its menu at left_menu_pos, and the rest go toward left_pos with the menu at
    /// right_menu_pos.
    /// </summary>
    private Vector2 right_pos = new Vector2(150, -35);
    private Vector2 left_pos = new Vector2(-150, -50);
    private Vector2 center_pos = new Vector2(0, -40);
    private Vector2 right_menu_pos = new Vector2(400, -40);
    private Vector2 left_menu_pos = new Vector2(-400, -40);
    /// <summary>
    /// Where the power-up display is placed: left_show_power_ob_pos when the menu sits at positive
    /// x, otherwise right_show_power_ob_pos, so it does not cover the menu.
    /// </summary>
    private Vector2 right_show_power_ob_pos = new Vector2(280, 0);
    private Vector2 left_show_power_ob_pos = new Vector2(-955, 0);

    public CloudAnimation backCloud_animation = null;
    public CloudAnimation frontCloud_animation = null;

    public SkeletonGraphic[] spine_skeleton = null;
    public SkeletonGraphic castle_spine_skeleton = null;
    public GameObject[] building = null;
    public GameObject castle = null;
    public GameObject world_pos = null;
    public GameObject content = null;
    public GameObject menu_with_enter = null;
    public GameObject back_btn = null;
    public GameObject menu_title = null;
    public GameObject menu_effect = null;
    public GameObject menu_effect1 = null;
    public GameObject menu_invest_bar = null;
    public GameObject menu_invest_btn = null;
    public GameObject menu_enter_btn = null;
    public Image menu_right_bg = null;
    public Image menu_left_bg = null;
    public Text guild_title_text = null;
    public Image guild_icon = null;
    public Text gem_text = null;
    public Text guild_coin_text = null;
    public GameObject gem_btn = null;
    public GameObject question_btn = null;
    public GameObject island_scrollview = null;
    public GameObject guild_gift = null;
    public ParticleSystem invest_particle = null;
    public Image mask = null;
    public RawImage guild_island_bg = null;
    public GameObject showPower_Obj = null;

    /// <summary>
    /// Starts true and is set in SetBuildingState to whether the saved snapshot has no entries.
    /// While true, EnteredPlaySpine runs the castle intro zoom instead of just idling the castle.
    /// </summary>
    private bool is_first_in = true;
    /// <summary>
    /// Name of the building the menu acts on. MenuClickFunction and the attention-mark zoom read
    /// it.
    /// </summary>
    private string now_building = null;
    private string guild_name = null;
    /// <summary>
    /// content_vector holds the scroll content's local position, captured on a regular zoom-in and
    /// subtracted from the world_pos target so the zoom accounts for how far the island has
    /// scrolled.
    /// </summary>
    private Vector2 obj_original_pos = new Vector2();
    private Vector2 content_vector = new Vector2();
    private Vector2 content_size = new Vector2();
    private GameObject now_click_building_obj = null;
    /// <summary>
    /// One sequence field is shared by the castle intro, the attention-mark zoom and the regular
    /// zoom-in. ZoomIn completes and kills whatever it holds before building a new one.
    /// </summary>
    private Sequence zoom_in_sequence = null;
    private Sequence zoom_out_sequence = null;
    /// <summary>
    /// A zoomed building is raised to last sibling so it draws above the others. This index and
    /// now_click_building_obj let RestoreBuildingSiblingIndex put back only the most recently
    /// raised building.
    /// </summary>
    private int building_sibling_index_before_moving = 0;
    private string json_player_last_building_state = null;
    /// <summary>
    /// Maps building name to its level/exp record. SetBuildingState first fills it from the saved
    /// snapshot, then replaces it with the current server list, which is what menus and investing
    /// read afterwards.
    /// </summary>
    private Dictionary<string, APIClass.System_Corps_Building_List.Corps_Building_List> m_system_crops_building_list = new Dictionary<string, APIClass.System_Corps_Building_List.Corps_Building_List>();
    private MasterClass.Game_Settings_Table_Data game_settings_table_data = null;
    private Dictionary<string, MasterClass.Rule_Description_Setting_Data> rule_description_setting = null;
    private List<MasterData> masterDataList = new List<MasterData>();
    /// <summary>
    /// Keys must equal the GameObject names in building, because Awake and SetMenuInfo index this
    /// map by name and would throw on a missing key.
    /// </summary>
    private Dictionary<string, string> building_title = new Dictionary<string, string>()
    {
        { "Guild_Dining","024000129"},
        { "Guild_Cloth","024000130"},
        { "Guild_Bath","024000131"},
        { "Guild_Temple","024000132"},
        { "Guild_Play","024000133"},
        { "Guild_Dorm","024000134"},
        { "Guild_Dessert","024000135"},
        { "Guild_Shop","024000136"},
    };
    /// <summary>
    /// Zoom factor per building. The whole vector scales world_pos, and x also multiplies the move
    /// offset so the target point keeps up with the scale.
    /// </summary>
    private Dictionary<string, Vector3> building_scale = new Dictionary<string, Vector3>()
    {
        { "Guild_Dining",new Vector3(3f,3f,0f)},
        { "Guild_Temple",new Vector3(2.7f,2.7f,0f)},
        { "Guild_Dessert",new Vector3(3f,3f,0f)},
        { "Guild_Bath",new Vector3(2.8f,2.8f,0f)},
        { "Guild_Cloth",new Vector3(3f,3f,0f)},
        { "Guild_Dorm",new Vector3(2.9f,2.9f,0f)},
        { "Guild_Shop",new Vector3(2.9f,2.9f,0f)},
        { "Guild_Play",new Vector3(2.8f,2.8f,0f)}
    };
    private bool check = false;

    #region current currency
    /// <summary>
    /// Pushes the current quartz total and guild gold into the top bar. Each text is skipped when
    /// it is not assigned.
    /// </summary>
    private void RefreshTopCurrency()
    {
        RefreshQuartz();
        RefreshGuildCoin();
    }
    private void RefreshQuartz()
    {
        if (gem_text != null)
        {
            gem_text.text = DataManager.Instance.GetPlayerTotalQuartz().ToString();
        }
    }
    private void RefreshGuildCoin()
    {
        if (guild_coin_text != null)
        {
            guild_coin_text.text = GameAPI.Instance.GetPlayer_Me().user_data.guild_gold.ToString();
        }
    }
    /// <summary>
    /// Added in every In and removed in OnOut, so each entry and exit pair leaves one subscription
    /// at most.
    /// </summary>
    private void RegisterCurrencyChangeCallBack()
    {
        GameManager.Instance.onQuartzRefresh += RefreshQuartz;
        GameManager.Instance.onGuildCoinRefresh += RefreshGuildCoin;
    }
    private void UnRegisterCurrencyChangeCallBack()
    {
        GameManager.Instance.onQuartzRefresh -= RefreshQuartz;
        GameManager.Instance.onGuildCoinRefresh -= RefreshGuildCoin;
    }
    #endregion 

    /// <summary>
    /// Wires click handlers once per instance and localizes each building's title by its GameObject
    /// name. building and spine_skeleton are index-aligned arrays, and Reset and the spine loops
    /// depend on that pairing.
    /// </summary>
    private void Awake() { 
        RegisterBtnEvent();
        for (int i = 0; i < building.Length; i++) {
            Utility.GetComponent<Text>(building[i], "Title_Text").text = Localization.GetString(building_title[building[i].name]);
        }
    }

    /// <summary>
    /// Master data is loaded into masterDataList so Out can release exactly these entries. The
    /// building reveal waits on two nested server callbacks, while the currency refresh and
    /// subscription below run at once, before any reply. If either call fails, base.In is not
    /// reached from here.
    /// </summary>
    public override void In()
    {
        game_settings_table_data = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<MasterClass.Game_Settings_Table_Data>(MasterData.game_settings_table_data, masterDataList);
        rule_description_setting = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Rule_Description_Setting_Data>>(MasterData.rule_description_setting_data, masterDataList);

        MonoBehaviourSingleton<GameAPI>.Instance.System_Corps_Query(SearchType.SELF.ToString(), MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.guild_name, (isSuccess, errorCode, userData) => { 
            if (isSuccess) {
                MonoBehaviourSingleton<GameAPI>.Instance.System_Corps_Building_List((isSuccess2, errorCode2, userData2) =>
                {
                    if (isSuccess2)
                    {
                        backCloud_animation.Initialize(true);
                        frontCloud_animation.SetOtherCloudAnimation(3000);
                        // Order matters here. SetGuildInfo sets guild_name, which is part of every
                        // prefs key SetBuildingState and EnteredPlaySpine read. DownloadSpine
                        // starts the loads whose AnimationState the PlaySpine coroutines poll for.
                        SetGuildInfo();
                        DownloadSpine();
                        CheckIsCastle();
                        SetBuildingState();
                        base.In();
                    }
                });
            }
        });

        RefreshTopCurrency();
        RegisterCurrencyChangeCallBack();
    }

    /// <summary>
    /// Releases the master data loaded in In and asks DataManager to recheck character power before
    /// the base exit runs.
    /// </summary>
    public override void Out(UnityAction action)
    {
        MonoBehaviourSingleton<MasterDataManager>.Instance.ResetMasterData(masterDataList);
        MonoBehaviourSingleton<DataManager>.Instance.CheckSetRecheckCharacterPower();
        base.Out(action);
    }

    /// <summary>
    /// Clears the visuals, then saves the building map so the next SetBuildingState can detect
    /// stage rises. The global button lock and back handler are released so they no longer point at
    /// this panel.
    /// </summary>
    protected override void OnOut()
    {
        Reset();

        json_player_last_building_state = JsonConvert.SerializeObject(m_system_crops_building_list);
        ObscuredPrefs.SetString(CONST.Player_Perfs_Key_Last_Building_State + CONST.Player_Uid + guild_name, json_player_last_building_state);
        GameManager.Instance.SetButtonLock(false);
        GameManager.Instance.onBack = null;
        UnRegisterCurrencyChangeCallBack();
    }
    /// <summary>
    /// Returns the panel to its hidden state. Spines are cleared and made fully transparent so
    /// PlaySpine can reveal them one frame after their animation is set.
    /// </summary>
    private void Reset() {
        guild_island_bg.texture = null;
        guild_island_bg.gameObject.SetActive(false);

        for (int i = 0; i < spine_skeleton.Length; i++)
        {
            building[i].SetActive(false);
            spine_skeleton[i].Clear();
            spine_skeleton[i].color = new Color(0, 0, 0, 0);
            Utility.GetComponent<Image>(building[i], "Title_Image").gameObject.SetActive(false);
            Utility.GetComponent<Text>(building[i], "Title_Text").gameObject.SetActive(false);
            Utility.GetComponent<Image>(building[i], "Base_Image").gameObject.SetActive(false);
        }
        Utility.GetComponent<Image>(castle, "Title_Image").gameObject.SetActive(false);
        Utility.GetComponent<Text>(castle, "Title_Text").gameObject.SetActive(false);
        Utility.GetComponent<Image>(castle, "Base_Image").gameObject.SetActive(false);
        castle_spine_skeleton.Clear();
        castle_spine_skeleton.color = new Color(0, 0, 0, 0);
        // An active mask means the screen was left while zoomed in, so the world transform, mask,
        // menu and scroll are snapped back without tweening. world_pos returns to (0, -60) here,
        // whereas ZoomOut tweens it to (0, 0).
        if (mask.gameObject.activeSelf) {
            world_pos.transform.localScale = new Vector3(1f, 1f, 0);
            world_pos.transform.localPosition = new Vector2(0f, -60f);
            mask.color = new Color(0f, 0f, 0f, 0);
            menu_with_enter.transform.localScale = new Vector3(1.3f, 0f, 0f);
            mask.GetComponent<Image>().raycastTarget = true;
            menu_with_enter.SetActive(false);
            mask.gameObject.SetActive(false);
            island_scrollview.GetComponent<ScrollRect>().enabled = true;
        }
        RestoreBuildingSiblingIndex();
    }

    /// <summary>
    /// guild_name is part of every prefs key, so after this a later OnOut saves the snapshot under
    /// the new name.
    /// </summary>
    public void UpdateGuildName(string guildName)
    {
        guild_name = guildName;
        guild_title_text.text = guild_name;
    }
    public void UpdateGuildIcon(string id)
    {
        guild_icon.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("guild_icon_guild" + id);
    }
    /// <summary>
    /// Each closure captures its own loop-local name and skeleton, so every callback initializes
    /// the skeleton its load belongs to. Initialize gives the skeleton the AnimationState that
    /// PlaySpine and PlayStartSpine wait for.
    /// </summary>
    private void DownloadSpine() {
        //set animation to building
        for (int i = 0; i < building.Length; i++) {
            string tmp_building_name = building[i].name;
            SkeletonGraphic tmp_spine_skeleton = spine_skeleton[i];

            MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadGuildSpine(tmp_building_name, tmp_spine_skeleton, () =>
            {
                // Each completed load overwrites now_building, so its value after loading depends
                // on which load finishes last.
                now_building = tmp_building_name;
                tmp_spine_skeleton.Initialize(true);
            });
        }
        
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadGuildSpine("Guild_Castle", castle_spine_skeleton, () => { castle_spine_skeleton.Initialize(true); });
    }
    /// <summary>
    /// Shows every building and picks its spine state. With a queued start key, the attention mark
    /// is shown and the previous stage is idled, or kept transparent when that stage is 0.
    /// Otherwise the stage comes from the current level.
    /// </summary>
    private void EnteredPlaySpine() {
        for (int i = 0; i < building.Length; i++)
        {
            string tmp_building_name = building[i].name;
            GameObject tmp_building = building[i];
            SkeletonGraphic tmp_spine_skeleton = spine_skeleton[i];

            tmp_building.SetActive(true);
            Utility.GetComponent<Image>(tmp_building,"Title_Image").gameObject.SetActive(true);
            Utility.GetComponent<Text>(tmp_building, "Title_Text").gameObject.SetActive(true);
            Utility.GetComponent<Image>(tmp_building, "Base_Image").gameObject.SetActive(true);

            if (ObscuredPrefs.HasKey(tmp_building_name + CONST.Player_Uid + guild_name))
            {
                Utility.GetComponent<Image>(tmp_building, "AttentionMark").gameObject.SetActive(true);
                // The last_state int is the stage before the rise, recorded by SetBuildingState.
                // For example, 1 plays LV1_idle until the player clicks the building to see the
                // new stage's start animation.
                if (ObscuredPrefs.GetInt(tmp_building_name + CONST.Player_Uid + guild_name + "last_state") == 0)
                {
                    tmp_spine_skeleton.color = new Color(0, 0, 0, 0);
                }
                else
                {
                    StartCoroutine(PlaySpine(tmp_spine_skeleton, ObscuredPrefs.GetInt(tmp_building_name + CONST.Player_Uid + guild_name + "last_state")));
                } 
            }
            else
            {
                // A non-empty map must contain every building name, or the indexer throws. Level 0
                // or below skips the animation, so the spine stays transparent with only its title
                // and base shown.
                if (m_system_crops_building_list.Count > 0)
                {
                    if (m_system_crops_building_list[tmp_building_name].level <= 0)
                    {
                        continue;
                    }
                    else if (m_system_crops_building_list[tmp_building_name].level <= 6)
                    {
                        // Same mapping as CountStateLv. Levels 1 to 3 give 1 and levels 4 to 6
                        // give 2; for example, level 5 gives 5 / 4 + 1 = 2, so LV2_idle plays.
                        int spine_lv = m_system_crops_building_list[tmp_building_name].level / 4 + 1;
                        StartCoroutine(PlaySpine(tmp_spine_skeleton, spine_lv));
                    }
                    else
                    {
                        StartCoroutine(PlaySpine(tmp_spine_skeleton, 3));
                    }
                }
                else
                {
                    Utility.GetComponent<Image>(tmp_building, "Base_Image").gameObject.SetActive(true);
                }
            }
        }
        Utility.GetComponent<Image>(castle, "Title_Image").gameObject.SetActive(true);
        Utility.GetComponent<Text>(castle, "Title_Text").gameObject.SetActive(true);

        //是否有進度
        if (is_first_in)
        {
            obj_original_pos = castle.transform.localPosition;
            KeepBuildingSiblingIndexBeforeMoving(castle);
            zoom_in_sequence = DOTween.Sequence();
            zoom_in_sequence.PrependCallback(() => { GameManager.Instance.SetButtonLock(true); })
            .AppendInterval(1.00f)
            .Append(world_pos.transform.DOScale(new Vector3(2f, 2f, 0), 1.00f))
            .Join(world_pos.transform.DOLocalMove((center_pos - obj_original_pos) * 2 - content_vector, 1.00f))
            .AppendCallback(() => {
                castle.transform.SetAsLastSibling();
                StartCoroutine(PlayStartCastle());
            })
            .AppendInterval(4.00f)
            .Append(world_pos.transform.DOScale(new Vector3(1f, 1f, 0), 1.00f))
            .Join(world_pos.transform.DOLocalMove(new Vector2(0f, 0f), 1.00f))
            .AppendCallback(() => {
                RestoreBuildingSiblingIndex();
                GameManager.Instance.SetButtonLock(false);
            });
        }
        else
        {
            StartCoroutine(PlaySpine(castle_spine_skeleton, 0));
        }
    }
    /// <summary>
    /// Only one building's index is kept, so a second call before a restore overwrites the first
    /// record.
    /// </summary>
    private void KeepBuildingSiblingIndexBeforeMoving(GameObject buildingObj) {
        building_sibling_index_before_moving = buildingObj.transform.GetSiblingIndex();
        now_click_building_obj = buildingObj;
    }
    private void RestoreBuildingSiblingIndex() {
        if (now_click_building_obj != null) {
            now_click_building_obj.transform.SetSiblingIndex(building_sibling_index_before_moving);
        }
    }
    /// <summary>
    /// Reads the first entry of the guild query result, which must be non-empty for ElementAt(0) to
    /// succeed. guild_name must be set here before SetBuildingState builds its prefs keys.
    /// </summary>
    private void SetGuildInfo() {
        guild_title_text.text = MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_Query().corps_query_data.Values.ElementAt(0).corps_name;
        guild_name = MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_Query().corps_query_data.Values.ElementAt(0).corps_name;
        guild_icon.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("guild_icon_guild" + MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_Query().corps_query_data.Values.ElementAt(0).corps_icon);
    }
    /// <summary>
    /// The treasure flag picks the background variant. When it is set, the gift button is shown
    /// once the background has loaded, with its red point on only if today's treasure has not been
    /// received.
    /// </summary>
    private void CheckIsCastle() {
        if (MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_Building_List().corps_treasure_visible)
        {
            MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBackground("guildmap_y", guild_island_bg, () => {
                guild_island_bg.gameObject.SetActive(true);
                guild_gift.SetActive(true);
                Utility.GetComponent<Image>(guild_gift, "Red_Point").gameObject.SetActive(!MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_Building_List().corps_treasure_received_today);
                Utility.GetComponent<Text>(guild_gift, "Gift_Text").text = Localization.GetString("024000388");
            });
        }
        else
        {
            MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBackground("guildmap_n", guild_island_bg, () => {
                guild_island_bg.gameObject.SetActive(true);
                guild_gift.SetActive(false);
            });
        }
    }

    /// <summary>
    /// Buildings go to OnScrollClickFunction, the two menu buttons to MenuClickFunction, and every
    /// other control to OnClickFunction, which tells the sender apart by object identity.
    /// </summary>
    private void RegisterBtnEvent()
    {
        EventListenerScroll.Get(mask.gameObject).onClick = OnClickFunction;
        EventListenerScroll.Get(castle).onClick = OnClickFunction;
        EventListener.Get(guild_gift).onClick = OnClickFunction;
        EventListener.Get(back_btn).onClick = OnClickFunction;
        EventListener.Get(question_btn).onClick = OnClickFunction;
        EventListener.Get(gem_btn).onClick = OnClickFunction;
        EventListener.Get(Utility.GetComponent<Image>(gem_btn, "PlusBtn_Image").gameObject).onClick = OnClickFunction;
        for (int i = 0; i < building.Length; i++)
        {
            EventListenerScroll.Get(building[i]).onClick = OnScrollClickFunction;
        }
        EventListener.Get(menu_invest_btn).onClick = MenuClickFunction;
        EventListener.Get(menu_enter_btn).onClick = MenuClickFunction;
    }
    /// <summary>
    /// Plays the one-shot &lt;prefix&gt;_start clip, then loops &lt;prefix&gt;_idle. spine_lv is
    /// the part before the first underscore of the stored action, so LV2_start gives LV2. The End
    /// handler zooms back out, restores the sibling order and unlocks buttons.
    /// </summary>
    private IEnumerator PlayStartSpine(SkeletonGraphic start_spine, string spine_lv) {
        yield return new WaitUntil(() => start_spine.AnimationState != null);
        start_spine.startingAnimation = spine_lv + "_start";
        start_spine.AnimationState.SetAnimation(0, spine_lv + "_start", false);
        start_spine.AnimationState.AddAnimation(0, spine_lv + "_idle", true, 0f);
        start_spine.AnimationState.End += delegate {
            zoom_in_sequence = DOTween.Sequence();
            zoom_in_sequence.Append(world_pos.transform.DOScale(new Vector3(1f, 1f, 0), 1.00f))
            .Join(world_pos.transform.DOLocalMove(new Vector2(0f, 0f), 1.00f))
            .AppendCallback(() => { RestoreBuildingSiblingIndex(); GameManager.Instance.SetButtonLock(false); });
        };
        // Waiting one frame lets the first animation pose apply before the skeleton is made
        // opaque, so the setup pose is never shown.
        yield return null;
        start_spine.color = new Color(1, 1, 1, 1);
    }
    /// <summary>
    /// Level 0 loops the plain idle clip; any other level loops LV&lt;level&gt;_idle. For example,
    /// 3 gives LV3_idle. The caller's AnimationState must become non-null, otherwise the coroutine
    /// waits forever.
    /// </summary>
    private IEnumerator PlaySpine(SkeletonGraphic obj, int level = 0) {
        yield return new WaitUntil(() => obj.AnimationState != null);
        string spine_action_name = null;
        if (level == 0)
        {
            spine_action_name = "idle";
        }
        else
        {
            spine_action_name = "LV" + level + "_idle";
        }
        obj.AnimationState.SetAnimation(0, spine_action_name, true);

        yield return null;
        obj.color = new Color(1, 1, 1, 1);
    }
    /// <summary>
    /// Plays the castle start clip once and then loops idle, revealing the skeleton after 0.1s.
    /// </summary>
    private IEnumerator PlayStartCastle() {
        yield return new WaitUntil(() => castle_spine_skeleton.AnimationState != null);
        check = true;
        castle_spine_skeleton.AnimationState.SetAnimation(0, "start", false);
        castle_spine_skeleton.AnimationState.AddAnimation(0, "idle", true, 0f);
        yield return new WaitForSeconds(0.1f);
        castle_spine_skeleton.color = new Color(1, 1, 1, 1);
        check = false;
    }

    #region on click
    /// <summary>
    /// A click plays one of three flows: the queued stage animation when the attention mark is on,
    /// a zoom-in when not zoomed, or a zoom-out when already zoomed. The close sound plays only for
    /// that last case.
    /// </summary>
    private void OnScrollClickFunction(GameObject obj)
    {
        now_building = obj.name;
        obj_original_pos = obj.transform.localPosition;
        string ob_se_type = Utility.GetComponent<Image>(obj, "AttentionMark").gameObject.activeSelf || !mask.gameObject.activeSelf ? CONST.SE_Common : CONST.SE_Close;
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(ob_se_type);

        // The stored action name is read before its key is deleted further down. This branch
        // centers on center_pos and does not refresh content_vector, so it uses the value from the
        // last regular zoom-in, which is zero before any.
        if (Utility.GetComponent<Image>(obj, "AttentionMark").gameObject.activeSelf)
        {
            KeepBuildingSiblingIndexBeforeMoving(obj);
            string[] spine_split_name = ObscuredPrefs.GetString(obj.name + CONST.Player_Uid + guild_name).Split('_');
            zoom_in_sequence = DOTween.Sequence();
            zoom_in_sequence.PrependCallback(() => { GameManager.Instance.SetButtonLock(true); })
            .Append(world_pos.transform.DOScale(building_scale[obj.name], 0.75f))
            .Join(world_pos.transform.DOLocalMove((center_pos - obj_original_pos) * building_scale[obj.name].x - content_vector, 0.75f))
            .AppendCallback(() => { obj.transform.SetAsLastSibling(); StartCoroutine(PlayStartSpine(Utility.GetComponent<SkeletonGraphic>(obj, obj.name + "_Spine"), spine_split_name[0])); });

            // Deleting both keys makes the start animation a one-time event, and the next
            // EnteredPlaySpine falls back to level-based idling.
            ObscuredPrefs.DeleteKey(obj.name + CONST.Player_Uid + guild_name);
            ObscuredPrefs.DeleteKey(obj.name + CONST.Player_Uid + guild_name + "last_state");
            Utility.GetComponent<Image>(obj, "AttentionMark").gameObject.SetActive(false);
        }
        else
        {
            if (!mask.gameObject.activeSelf)
            {
                KeepBuildingSiblingIndexBeforeMoving(obj);
                content_vector = content.transform.localPosition;
                // Buildings at local x of -366 or more zoom toward the right point with the menu
                // on the left, and the rest mirror that. Scrolling is disabled while zoomed, and
                // ZoomOut re-enables it.
                if (obj.transform.localPosition.x >= -366)
                {
                    ZoomIn(obj, right_pos, left_menu_pos, obj_original_pos, content_vector, now_building);
                }
                else
                {
                    ZoomIn(obj, left_pos, right_menu_pos, obj_original_pos, content_vector, now_building);
                }
                island_scrollview.GetComponent<ScrollRect>().enabled = false;
            }
            else
            {
                ZoomOut();               
            }
        }
    }
    /// <summary>
    /// Completes and kills any running zoom-in, then resets the menu to a flat y scale at its side
    /// and the mask to transparent. The zero-duration steps and the callback all run at time 0, so
    /// input is off, OnBack is registered and the menu is filled before the 0.75s zoom. Example:
    /// Guild_Dining (scale 3) at (-500, 100) targets left_pos, and world_pos moves to ((-150 + 500)
    /// * 3, (-50 - 100) * 3) - content = (1050, -450) - content.
    /// </summary>
    private void ZoomIn(GameObject obj, Vector2 building_position, Vector2 menu_position, Vector2 original_position, Vector2 content_position, string _building_name) {
        zoom_in_sequence.Kill(true);

        zoom_in_sequence = DOTween.Sequence();
        zoom_in_sequence
        .Prepend(menu_with_enter.transform.DOLocalMove(menu_position, 0))
        .Prepend(menu_with_enter.transform.DOScale(new Vector3(1.3f, 0, 0), 0))
        .Prepend(mask.DOColor(new Color(0f, 0f, 0f, 0f), 0))
        .PrependCallback(() => 
        {
            mask.GetComponent<Image>().raycastTarget = false;
            GameManager.Instance.SetButtonLock(true);
            GameManager.Instance.onBack = OnBack;
            menu_with_enter.SetActive(true);
            SetMenuInfo(_building_name);
            obj.transform.SetAsLastSibling();
            mask.gameObject.SetActive(true);
        })
        .Append(world_pos.transform.DOScale(building_scale[_building_name], 0.75f).SetEase(Ease.InOutQuad))
        .Join(world_pos.transform.DOLocalMove((building_position - original_position) * building_scale[_building_name].x - content_position, 0.75f).SetEase(Ease.InOutQuad))
        .Join(mask.DOColor(new Color(0f, 0f, 0f, 0.69411767f), 0.75f))
        .AppendInterval(0.30f)
        .Append(menu_with_enter.transform.DOScale(new Vector3(1.3f, 1.3f, 0), 0.4f).SetEase(Ease.OutBack))
        .AppendCallback(() =>
        {
            mask.GetComponent<Image>().raycastTarget = true;
            GameManager.Instance.SetButtonLock(false);
        });
    }
    /// <summary>
    /// Reverses ZoomIn in parallel: scale and position return to (1, 1) and (0, 0) over 0.75s while
    /// the mask fades and the menu collapses over 0.4s. The final callback hides the menu and mask,
    /// restores sibling order, re-enables scrolling and clears the back handler.
    /// </summary>
    public void ZoomOut() {
        zoom_out_sequence = DOTween.Sequence();
        zoom_out_sequence.PrependCallback(() => { mask.GetComponent<Image>().raycastTarget = false; GameManager.Instance.SetButtonLock(true); })
            .Append(world_pos.transform.DOScale(new Vector3(1f, 1f, 0), 0.75f).SetEase(Ease.InOutQuad))
            .Join(world_pos.transform.DOLocalMove(new Vector2(0f, 0f), 0.75f).SetEase(Ease.InOutQuad))
            .Join(mask.DOColor(new Color(0f, 0f, 0f, 0f), 0.75f))
            .Join(menu_with_enter.transform.DOScale(new Vector3(1.3f, 0f, 0), 0.40f).SetEase(Ease.InBack))
            .AppendCallback(() =>
            {
                mask.GetComponent<Image>().raycastTarget = true;
                menu_with_enter.SetActive(false);
                RestoreBuildingSiblingIndex();
                mask.gameObject.SetActive(false);
                island_scrollview.GetComponent<ScrollRect>().enabled = true;
                GameManager.Instance.SetButtonLock(false);
                GameManager.Instance.onBack = null;
            });
    }
    /// <summary>
    /// Enter opens a panel only for Guild_Temple and Guild_Shop, the only buildings SetMenuInfo
    /// shows the enter button for. Invest checks, in order, the level cap, the daily fund count and
    /// then the quartz needed.
    /// </summary>
    private void MenuClickFunction(GameObject obj) 
    {
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Common);
        if (obj == menu_enter_btn)
        {
            if (now_building == "Guild_Temple")
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(GamePanelType.MythEquip);
            }
            else if (now_building == "Guild_Shop")
            {
                MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(GamePanelType.Shop, PanelType.Main, ENUM.SHOP_STORE_TYPE.Guild);
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(GamePanelType.Shop);
            }
        }
        else if (obj == menu_invest_btn)
        {
            if (m_system_crops_building_list[now_building].level >= game_settings_table_data.guild_building_lv)
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("024000146"));
            }
            else if (MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_Building_List().corps_building_fund_times_today >= game_settings_table_data.guild_build_times)
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("024000147"));
            }
            else if (MonoBehaviourSingleton<DataManager>.Instance.GetPlayerTotalQuartz() >= MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_Building_List().corps_building_fund_times_today * 50)
            {
                MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(PopPanelType.GuildIslandInvestment, now_building, MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_Building_List().corps_building_fund_times_today);
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(PopPanelType.GuildIslandInvestment);
            }
            else if (MonoBehaviourSingleton<DataManager>.Instance.GetPlayerTotalQuartz() < MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_Building_List().corps_building_fund_times_today * 50)
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("810000002"), MessageType.GotoBuyQuartz);
            }
        }
    }
    /// <summary>
    /// Fills the menu for one building. The extra effect line appears only for Guild_Temple,
    /// showing ceil(level / 3) (level 4 gives 2), and for Guild_Dorm, showing level * 2 (level 3
    /// gives +6).
    /// </summary>
    private void SetMenuInfo(string _building_name)
    {
        Utility.GetComponent<Text>(menu_title, "BuildingLv_Text").text = Localization.GetString("035000008") + m_system_crops_building_list[_building_name].level;
        menu_enter_btn.SetActive(_building_name == "Guild_Temple" || _building_name == "Guild_Shop");

        Utility.GetComponent<Text>(menu_title, "BuildingName_Text").text = Localization.GetString(building_title[_building_name]);
        menu_effect1.SetActive(_building_name == "Guild_Temple" || _building_name == "Guild_Dorm");
        if (_building_name == "Guild_Temple")
        {
            Utility.GetComponent<Text>(menu_effect1, "Effect_Text").text = Localization.GetString("024000148");
            Utility.GetComponent<Text>(menu_effect1, "EffectValue_Text").text = Mathf.CeilToInt(m_system_crops_building_list[_building_name].level / 3f).ToString();
        }
        else if (_building_name == "Guild_Dorm")
        {
            Utility.GetComponent<Text>(menu_effect1, "Effect_Text").text = Localization.GetString("024000142");
            Utility.GetComponent<Text>(menu_effect1, "EffectValue_Text").text = "+" + (m_system_crops_building_list[_building_name].level * 2).ToString();
        }
        SetEffect(_building_name);
        // Below the cap, the bar is exp / (30 + 60 * level^2). For example, level 2 needs 30 + 240
        // = 270, so exp 135 fills it to 0.5 and shows 135/270.
        if (m_system_crops_building_list[_building_name].level >= game_settings_table_data.guild_building_lv)
        {
            Utility.GetComponent<Image>(menu_invest_bar, "InvestmentBar_Image").fillAmount = 1f;
            Utility.GetComponent<Text>(menu_invest_bar, "InvestmentBar_Text").text = "MAX";
        }
        else
        {
            Utility.GetComponent<Image>(menu_invest_bar, "InvestmentBar_Image").fillAmount = m_system_crops_building_list[_building_name].exp / (30f + 60f * Mathf.Pow(m_system_crops_building_list[_building_name].level, 2));
            Utility.GetComponent<Text>(menu_invest_bar, "InvestmentBar_Text").text = m_system_crops_building_list[_building_name].exp + "/" + (30f + 60f * Mathf.Pow(m_system_crops_building_list[_building_name].level, 2));
        }

        StartCoroutine(MenuAppear());
    }
    /// <summary>
    /// Builds the building's stat info from its name and shows the stat icon, label and bonus value
    /// from DataManager.
    /// </summary>
    private void SetEffect(string _building_name) {
        CLASS.GuildBuildingInfo info = new CLASS.GuildBuildingInfo(_building_name);
        ElneRo.Utility.GetComponent<Image>(menu_effect, "EffectIcon_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.FIGHTING_ICON_DEFAULT_NAME + info.building_state_type);
        ElneRo.Utility.GetComponent<Text>(menu_effect, "Effect_Text").text = MonoBehaviourSingleton<DataManager>.Instance.GetValueTypeString(info.building_state_type);
        ElneRo.Utility.GetComponent<Text>(menu_effect, "EffectValue_Text").text = "+ " + MonoBehaviourSingleton<DataManager>.Instance.GetValueString(info.building_state_type, MonoBehaviourSingleton<DataManager>.Instance.SetGuildBuildingStat(_building_name), false);
        menu_effect.SetActive(true);
    }
    /// <summary>
    /// Waits one frame so the menu Content has its laid-out size, then sizes both side backgrounds
    /// to half its width and two-thirds of its height. For example, 600x300 gives 300x200.
    /// </summary>
    private IEnumerator MenuAppear()
    {
        yield return null;
        content_size = ElneRo.Utility.GetComponent<RectTransform>(menu_with_enter, "Content").sizeDelta;
        content_size.y = content_size.y / 1.5f;
        content_size.x = content_size.x / 2f;
        (menu_right_bg).GetComponent<RectTransform>().sizeDelta = content_size;
        (menu_left_bg).GetComponent<RectTransform>().sizeDelta = content_size;
    }
    /// <summary>
    /// The close sound plays for the mask and the back button and the common sound for every other
    /// control, and then the action is chosen by which object was clicked.
    /// </summary>
    private void OnClickFunction(GameObject obj)
    {
        string se_type = obj == mask.gameObject || obj == back_btn ? CONST.SE_Close : CONST.SE_Common;
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(se_type);
        if (obj == mask.gameObject)
        {
            ZoomOut();
        }
        else if (obj == castle)
        {
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(PopPanelType.GuildLobby);
        }
        else if (obj == guild_gift)
        {
            // A local received flag short-circuits to a toast. Otherwise the reward request runs.
            // On a non-empty result, type-2 rewards are added to the local inventory, all rewards
            // are shown, and the flag is set locally so the next click takes the toast branch. An
            // empty list leaves the red point and flag unchanged.
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_Building_List().corps_treasure_received_today)
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("024000141"));
                Utility.GetComponent<Image>(guild_gift, "Red_Point").gameObject.SetActive(false);
            }
            else
            {
                MonoBehaviourSingleton<GameAPI>.Instance.System_Receive_Systemreward("guild_treasure", (isSuccess, errorCode, userData) =>
                {
                    if (isSuccess)
                    {
                        if (MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Receive_Systemreward().reward_list.Length > 0)
                        {
                            for (int i = 0; i < MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Receive_Systemreward().reward_list.Length; i++)
                            {
                                if (MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Receive_Systemreward().reward_list[i].reward_type == 2)
                                {
                                    MonoBehaviourSingleton<DataManager>.Instance.AddPlayerItem(MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Receive_Systemreward().reward_list[i].reward_id, MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Receive_Systemreward().reward_list[i].quantity);
                                }
                            }
                            APIClass.System_Receive_Systemreward.Reward_List[] receive_list = MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Receive_Systemreward().reward_list;
                            CLASS.ItemInfo[] obtain = new CLASS.ItemInfo[receive_list.Length];
                            for (int j = 0; j < receive_list.Length; j++)
                            {
                                obtain[j] = new CLASS.ItemInfo(receive_list[j].reward_id, (ItemOneSlotType)receive_list[j].reward_type, receive_list[j].quantity, receive_list[j].reward_lv);
                            }
                            MonoBehaviourSingleton<GameManager>.Instance.ShowCommonObtain(obtain, true, null);

                            Utility.GetComponent<Image>(guild_gift, "Red_Point").gameObject.SetActive(false);
                            MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_Building_List().corps_treasure_received_today = true;
                        }
                    }
                });
            }
        }
        else if (obj == back_btn)
        {
            // With no menu open, back zooms out and leaves the panel. With the menu open, it only
            // zooms out and turns scrolling back on at once, instead of waiting for ZoomOut's end
            // callback.
            if (!menu_with_enter.activeSelf)
            {
                ZoomOut();
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPreviousPanel();
            }
            else
            {
                ZoomOut();
                island_scrollview.GetComponent<ScrollRect>().enabled = true;
            }
        }
        else if (obj == gem_btn || obj == Utility.GetComponent<Image>(gem_btn, "PlusBtn_Image").gameObject)
        {
            MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(GamePanelType.IAP, PanelType.Main, IAP_Main.Type.IAP);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(GamePanelType.IAP);
        }
        else if (obj == question_btn)
        {
            // Shows the tutorial popup when the rule table has an entry named after this panel
            // type, and otherwise falls back to a fixed information text.
            if (rule_description_setting.ContainsKey(GamePanelType.GuildIsland.ToString()))
            {
                MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(PopPanelType.Tutorials, GamePanelType.GuildIsland);
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(PopPanelType.Tutorials);
            }
            else
            {
                MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(PopPanelType.Information, "024000389");
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(PopPanelType.Information);
            }
        }
    }
    #endregion

    #region power up show
    /// <summary>
    /// Forwards before/after power values to the PowerUpShow on showPower_Obj, the same component
    /// CheckAfterInvest calls ShowPower on.
    /// </summary>
    public void PresetPowerUpShowPower(int presetted_before_power, int presetted_after_power)
    {
        showPower_Obj.GetComponent<PowerUpShow>().PresetPower(presetted_before_power, presetted_after_power);
    }
    #endregion
    /// <summary>
    /// Applies an investment result. Exp and today's fund count are updated locally, so the next
    /// quartz check uses the new count. The fund rewards are shown. If the level rose, the new
    /// level is stored, and after the reward dialog the particle and power display play; the menu
    /// is refreshed at once in both cases.
    /// </summary>
    public void CheckAfterInvest(string _building_name, int after_building_lv, int after_building_exp)
    {
        string spine_start_action_name;
        m_system_crops_building_list[_building_name].exp = after_building_exp;
        UnityAction obtain_rewards;

        CLASS.ItemInfo[] obtain = new CLASS.ItemInfo[MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_Building_Fund().receive_list.Length];
        APIClass.System_Corps_Building_Fund.Receive_List[] receive_list = MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_Building_Fund().receive_list;
        for (int i = 0; i < receive_list.Length; i++)
        {
            obtain[i] = new CLASS.ItemInfo(receive_list[i].reward_id, (ItemOneSlotType)receive_list[i].reward_type, receive_list[i].quantity, receive_list[i].reward_lv);
        }
        MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_Building_List().corps_building_fund_times_today++;
        if (m_system_crops_building_list[_building_name].level == after_building_lv)
        {
            obtain_rewards = () => { DOTween.Sequence().AppendInterval(0.50f).AppendCallback(() => { invest_particle.Play(); }); };
            MonoBehaviourSingleton<GameManager>.Instance.ShowCommonObtain(obtain, true, obtain_rewards);
        }
        else
        {
            m_system_crops_building_list[_building_name].level = after_building_lv;
            // The power display goes to the side opposite the menu.
            bool IsRignt = menu_with_enter.transform.localPosition.x > 0f;
            showPower_Obj.transform.localPosition = IsRignt ? left_show_power_ob_pos : right_show_power_ob_pos;
            UnityAction actionAfterAnimationEnd = () => 
            {
                // 1, 4 and 7 are the first levels of stages 1, 2 and 3 in CountStateLv, and
                // after_building_lv / 3 + 1 maps them to LV1, LV2 and LV3. The start action is
                // queued the same way SetBuildingState does it, the mark is shown on the zoomed
                // building, and the view zooms out so the player can click it.
                if (after_building_lv == 1 || after_building_lv == 4 || after_building_lv == 7)
                {
                    spine_start_action_name = "LV" + (after_building_lv / 3 + 1) + "_start";
                    Utility.GetComponent<Image>(now_click_building_obj, "AttentionMark").gameObject.SetActive(true);
                    ObscuredPrefs.SetString(_building_name + CONST.Player_Uid + guild_name, spine_start_action_name);
                    ZoomOut();

                }
            };
            obtain_rewards = () => 
            { 
                DOTween.Sequence().AppendInterval(0.50f).AppendCallback(()=> 
                {
                    invest_particle.Play();
                    showPower_Obj.GetComponent<PowerUpShow>().ShowPower(true, actionAfterAnimationEnd);
                }); 
            };
            MonoBehaviourSingleton<GameManager>.Instance.ShowCommonObtain(obtain, true, obtain_rewards);
        }
        SetMenuInfo(_building_name);
    }
    /// <summary>
    /// Copies the current server building list into a new dictionary and saves it as JSON under the
    /// same key OnOut uses.
    /// </summary>
    private void SaveBuildingInfo()
    {
        Dictionary<string, APIClass.System_Corps_Building_List.Corps_Building_List> corps_building_list = new Dictionary<string, APIClass.System_Corps_Building_List.Corps_Building_List>();
        foreach (var key in MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_Building_List().corps_building_list.Keys)
        {
            corps_building_list.Add(key, MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_Building_List().corps_building_list[key]);
        }
        json_player_last_building_state = JsonConvert.SerializeObject(corps_building_list);
        ObscuredPrefs.SetString(CONST.Player_Perfs_Key_Last_Building_State + CONST.Player_Uid + guild_name, json_player_last_building_state);
    }
    /// <summary>
    /// Compares the saved snapshot with the server list, stage by stage. When a building's stage
    /// rose, it stores LV&lt;new stage&gt;_start and, only if none is stored yet, the old stage.
    /// Repeated rises therefore keep the earliest unseen stage. Example: a saved level of 3 (stage
    /// 1) and a current level of 5 (stage 2) store LV2_start with last_state 1.
    /// </summary>
    private void SetBuildingState()
    {
        m_system_crops_building_list.Clear();
        if (ObscuredPrefs.HasKey(CONST.Player_Perfs_Key_Last_Building_State + CONST.Player_Uid + guild_name))
        {
            m_system_crops_building_list = JsonConvert.DeserializeObject<Dictionary<string, APIClass.System_Corps_Building_List.Corps_Building_List>>(ObscuredPrefs.GetString(CONST.Player_Perfs_Key_Last_Building_State + CONST.Player_Uid + guild_name));
            is_first_in = m_system_crops_building_list.Count == 0 ? true : false;
        }
        foreach (var key in MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_Building_List().corps_building_list.Keys)
        {
            // A missing or empty snapshot counts every building as level 0, so every built
            // building gets a start key. A non-empty snapshot must contain each server key, or the
            // indexer throws.
            int last_building_level = m_system_crops_building_list.Count == 0 ? 0 : m_system_crops_building_list[key].level;
            int building_level = MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_Building_List().corps_building_list[key].level;
            if (CountStateLv(last_building_level) < CountStateLv(building_level))
            {
                string last_level_action = "LV" + CountStateLv(building_level) + "_start";
                ObscuredPrefs.SetString(key + CONST.Player_Uid + guild_name, last_level_action);
                if (!ObscuredPrefs.HasKey(key + CONST.Player_Uid + guild_name + "last_state"))
                {
                    ObscuredPrefs.SetInt(key + CONST.Player_Uid + guild_name + "last_state", CountStateLv(last_building_level));
                }
            }
        }
        // The map is replaced with the server list and saved straight away, so a stage rise is
        // queued only once even if the panel is left without the player clicking.
        Dictionary<string, APIClass.System_Corps_Building_List.Corps_Building_List> corps_building_list = new Dictionary<string, APIClass.System_Corps_Building_List.Corps_Building_List>();
        foreach (var key in MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_Building_List().corps_building_list.Keys)
        {
            corps_building_list.Add(key, MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_Building_List().corps_building_list[key]);
        }
        m_system_crops_building_list = corps_building_list;
        json_player_last_building_state = JsonConvert.SerializeObject(corps_building_list);

        ObscuredPrefs.SetString(CONST.Player_Perfs_Key_Last_Building_State + CONST.Player_Uid + guild_name, json_player_last_building_state);
        EnteredPlaySpine();
    }
    /// <summary>
    /// Maps a level to its visual stage: 0 gives 0, levels 1 to 3 give 1, levels 4 to 6 give 2, and
    /// 7 or more give 3. A negative level falls to the last branch and also gives 3.
    /// </summary>
    private int CountStateLv(int level) {
        if (level == 0)
        {
            return 0;
        }
        else if (1 <= level && level <= 6)
        {
            return level / 4 + 1;
        }
        else
        {
            return 3;
        }
    }
    /// <summary>
    /// Registered as the global back handler by ZoomIn. It closes the current pop panel unless it
    /// is None or Sel, and otherwise zooms out.
    /// </summary>
    private void OnBack() {
        if (MonoBehaviourSingleton<GamePanelManager>.Instance.CurrentPopPanelType != ENUM.PopPanelType.None && MonoBehaviourSingleton<GamePanelManager>.Instance.CurrentPopPanelType != ENUM.PopPanelType.Sel)
        {
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(MonoBehaviourSingleton<GamePanelManager>.Instance.CurrentPopPanelType);
        }
        else
        {
            ZoomOut();
        }
    }
}
