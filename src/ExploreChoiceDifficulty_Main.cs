/*
 * Shows the difficulty choices for exploring one field area and starts the exploration flow for
 * the chosen one. SetInfo stores the area key. In then reads the player's explore record and the
 * master data, fills the blessing banner, and spawns one pooled stage card per difficulty. It
 * calls the base In only after the background has loaded. Clicking a card checks the current
 * party's total power against that difficulty's limit and opens the explore-time popup; Out
 * releases the master data this panel requested.
 */
using APIClass;
using MasterClass;
using ElneRo;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using ENUM;

public class ExploreChoiceDifficulty_Main : GamePanel
{
    public Image			blessingImage;
    public RawImage			background_rawImage;
    public Text				blessingText;
    public GameObject		helpBtnObj;
    public GameObject       stageObj;

    // 地區key
    private string fieldAreaKey;
    /// <summary>
    /// Pool tag for the difficulty cards, used for both despawning and spawning so reopening the
    /// panel reuses the same pooled objects.
    /// </summary>
    private readonly string DIFFICULTY_STAGE_OBJECT_TAG = "DIFFICULTY_STAGE_OBJECT_TAG";
    /// <summary>
    /// Cards spawned for the current area; OnOut clears the stage texture on each, and card
    /// creation despawns them before spawning again.
    /// </summary>
    private List<GameObject> m_DifficultyObjList = new List<GameObject>();

    private Explore_Data explore_data;
    private Explore_Level_Data explore_level_data;
    private Explore_Get_Explore_List.Explore_Data player_explore_data;
    private Dictionary<string, Rule_Description_Setting_Data> rule_description_setting = new Dictionary<string, Rule_Description_Setting_Data>();

    private Dictionary<string, string> difficultyDisplayStrDic = new Dictionary<string, string>();
    private Dictionary<string, Color> difficultyDisplayStrColorDic = new Dictionary<string, Color>();

    /// <summary>
    /// Collects the master data requested here so that Out can hand the same list to
    /// ResetMasterData.
    /// </summary>
    private List<MasterData> masterDataList = new List<MasterData>();

    /// <summary>
    /// Needs fieldAreaKey and player_explore_data set first: level data is looked up by map_lv as a
    /// string, so map_lv 3 reads entry "3", and a missing key throws.
    /// </summary>
    private void SetMasterData() {
        explore_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Explore_Data>>(MasterData.explore_data, masterDataList)[fieldAreaKey];
        explore_level_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Explore_Level_Data>>(MasterData.explore_level_data, masterDataList)[player_explore_data.map_lv.ToString()];
        rule_description_setting = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Rule_Description_Setting_Data>>(MasterData.rule_description_setting_data, masterDataList);
    }
    private void Awake()
    {
        RegisterBtnsEvent();
    }

    /// <summary>
    /// Must run before In, which reads fieldAreaKey for every lookup.
    /// </summary>
    public override void SetInfo(params object[] _data) {
        fieldAreaKey = Utility.LoadString(_data[0], string.Empty);
    }

    /// <summary>
    /// Order matters: CalculateData fills the record and master data that SetBlessing and card
    /// creation read, and base In waits for the background callback.
    /// </summary>
    public override void In()
    {
        CalculateData();
        SetBlessing();
        CreateDifficultyObjsAndSetInfo();

        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBackground("explore_bg", background_rawImage, delegate
        {
            Utility.SetAlpha(background_rawImage.transform, 1);
            AudioManager.Instance.PlayBGMSmooth("adventure_bgm_Loop", true);
            BaseIn();
        });
    }

    /// <summary>
    /// Drops texture and sprite references on the background, every spawned card and the blessing
    /// image.
    /// </summary>
    protected override void OnOut()
    {
        GameManager.Instance.SetTextureNull(true, background_rawImage);
        foreach (GameObject obj in m_DifficultyObjList) {
            Utility.GetComponent<RawImage>(obj, "Frame_Image/CenterMask/StageBg_RawImage").texture = null;
        }
        blessingImage.sprite = null;
    }

    /// <summary>
    /// Master data is released before the base Out runs.
    /// </summary>
    public override void Out(UnityEngine.Events.UnityAction action)
    {
        MasterDataManager.Instance.ResetMasterData (masterDataList);
        
        base.Out(action);
    }

    void RegisterBtnsEvent() {
        EventListener.Get(helpBtnObj).onClick = OnClickFunction;
    }

    /// <summary>
    /// Shared by the help button and every difficulty card; a card is identified by its GameObject
    /// name, which holds its difficulty key.
    /// </summary>
    public void OnClickFunction(GameObject clickedObj) {
        AudioManager.Instance.PlayEffect(CONST.SE_Common);

        // 規則說明
        if (clickedObj == helpBtnObj) {
            // The tutorial popup opens only when the rule descriptions have an entry keyed by this
            // panel type's name; otherwise a generic information popup opens.
            if(rule_description_setting.ContainsKey(GamePanelType.ExploreChoiceDifficulty.ToString())){
                PanelManager.Instance.SetPopPanelInfo(PopPanelType.Tutorials, GamePanelType.ExploreChoiceDifficulty);
                PanelManager.Instance.ShowPopPanel(PopPanelType.Tutorials);
            }else{
                PanelManager.Instance.SetPopPanelInfo(PopPanelType.Information, "041000098");
                PanelManager.Instance.ShowPopPanel(PopPanelType.Information);
            }
        }else{
            string difficulty_key = clickedObj.name;
            int team_power = GetNowTeamPower();
            int difficulty_power = explore_data.difficulty_type[difficulty_key].power_limit;
            string[] char_id_array = GetExploreCharIdArray();
            // An empty party gets a toast and stops before the power check.
            if(char_id_array.Length < 1){
                PanelManager.Instance.ShowToastMessage(Localization.GetString("034000047"));
                return;
            }
            // Equal power passes, so a team of 1200 against a limit of 1200 proceeds.
            if(team_power >= difficulty_power){
                // 第二段探索
                PanelManager.Instance.SetPopPanelInfo(PopPanelType.SelectExploreTime, fieldAreaKey, difficulty_key, char_id_array);
                PanelManager.Instance.ShowPopPanel(PopPanelType.SelectExploreTime);
            }else{
                PanelManager.Instance.ShowToastMessage(Localization.GetString("034000033"));
                return;
            }
        }
    }

    /// <summary>
    /// Reads the party shown by the SPStage bottom panel and skips zero slots, so [101, 0, 205]
    /// becomes ["101", "205"].
    /// </summary>
    string[] GetExploreCharIdArray(){
        int[] party = PanelManager.Instance.GetPanelScript<SPStage_Bottom>(GamePanelType.SPStage, PanelType.Bottom).GetNowParty();
        List<string> id_list = new List<string>();
        for(int i=0; i<party.Length; i+=1){
            if(party[i] != 0)
                id_list.Add(party[i].ToString());
        }
        return id_list.ToArray();
    }

    /// <summary>
    /// Sums each party member's power from the player's unit data; an id missing there throws.
    /// </summary>
    int GetNowTeamPower(){
        int total_power = 0;
        string[] char_id_array = GetExploreCharIdArray();
        for(int i=0; i<char_id_array.Length; i+=1){
            total_power += GameAPI.Instance.GetPlayer_Unit().unit_data[char_id_array[i]].power;
        }
        return total_power;
    }

    void CalculateData() {
        player_explore_data = GameAPI.Instance.GetExplore_Get_Explore_List().explore_data[fieldAreaKey];
        SetMasterData();

        // Clearing before Add lets In run again without duplicate-key errors; keys "1" to "4" must
        // cover every difficulty key in the area's data, or card creation throws.
        difficultyDisplayStrDic.Clear();
        difficultyDisplayStrDic.Add(1.ToString(), Localization.GetString("026000006")); // l_ 簡單
        difficultyDisplayStrDic.Add(2.ToString(), Localization.GetString("026000007")); // l_ 困難
        difficultyDisplayStrDic.Add(3.ToString(), Localization.GetString("026000008")); // l_ 地獄
        difficultyDisplayStrDic.Add(4.ToString(), Localization.GetString("034000031")); // l_ 神話

        difficultyDisplayStrColorDic.Clear();
        difficultyDisplayStrColorDic.Add(1.ToString(), Utility.HexToColor("70f81eff"));
        difficultyDisplayStrColorDic.Add(2.ToString(), Utility.HexToColor("1cc9fbff"));
        difficultyDisplayStrColorDic.Add(3.ToString(), Utility.HexToColor("e82618ff"));
        difficultyDisplayStrColorDic.Add(4.ToString(), Utility.HexToColor("ffb21cff"));
    }

    void SetBlessing() {
        blessingImage.sprite = SpriteManager.Instance.LoadSprite(explore_data.blessing_img);
        // The banner format receives the map level, the localized area name and the level's
        // addition value as arguments 0, 1 and 2.
        blessingText.text = string.Format(Localization.GetString("034000032"), player_explore_data.map_lv.ToString(),
            Localization.GetString(explore_data.name), explore_level_data.addition_value.ToString());
    }

    void CreateDifficultyObjsAndSetInfo() {
        Utility.GetComponent<Text>(stageObj, "Name/Text").text = Localization.GetString(explore_data.name);
        Utility.GetComponent<Text>(stageObj, "ConfirmBtn/Text").text = Localization.GetString("034000011");
        // Returns the previous cards to the pool before spawning new ones for this area.
        PoolManager.Instance.DespawnList(DIFFICULTY_STAGE_OBJECT_TAG, m_DifficultyObjList);
        // 動態產出每個難度，並帶入參數
        foreach (string key in explore_data.difficulty_type.Keys) {
            Explore_Data.Difficulty_Type data = explore_data.difficulty_type[key];
            GameObject newObj = PoolManager.Instance.SpawnInList(DIFFICULTY_STAGE_OBJECT_TAG, stageObj, m_DifficultyObjList);
         
            Utility.GetComponent<Text>(newObj, "Power/Text").text = Localization.GetString("010000062") + data.power_limit.ToString();
            Utility.GetComponent<Text>(newObj, "Name/Text").text = Localization.GetString(explore_data.name);
            Utility.GetComponent<Text>(newObj, "Difficulty_Text").text = difficultyDisplayStrDic[key];
            Utility.GetComponent<Text>(newObj, "Difficulty_Text").color = difficultyDisplayStrColorDic[key];
            AssetBundleManager.Instance.LoadUI(data.place_img, Utility.GetComponent<RawImage>(newObj, "Frame_Image/CenterMask/StageBg_RawImage"));
            // The difficulty key becomes the object name so OnClickFunction can read it back.
            newObj.name = key;
            EventListener.Get(newObj).onClick = OnClickFunction;
            newObj.SetActive(true);
        }
    }

	/// <summary>
	/// Wrapper that lets the background-load callback in In reach base.In.
	/// </summary>
	void BaseIn(){base.In ();}
}
