/*
 * Drives one row in the special-stage list. SetStageInfo takes a stage type and a numeric dungeon
 * key, then combines the dungeon record from DataManager with master stage data to fill the lock,
 * stars, difficulty label and colour, name, power text, picture and start button. Clicking start
 * checks the remaining daily fights, then either sweeps a cleared dungeon (state 2) or starts a
 * fight. The API callbacks then open the sweep result popup or load the Gameplay scene. Challenge
 * rows use a Spine character instead of a still image, and that character is started later by
 * PlaySpine.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Spine.Unity;
using ElneRo;

public class SPStage_OneSlot : MonoBehaviour, IReset
{
    public GameObject lock_obj;
    public GameObject star_obj;
    public GameObject start_btn;

    public RawImage stage_image;
    public SkeletonGraphic spine_Skeleton;

    public Text difficult_text;
    public Text stageName_text;
    public Text stagePower_text;

    /// <summary>
    /// These entries are indexed by the dungeon key minus one, so the key must parse to a value
    /// from 1 to 6. For example, key "3" uses the third entry.
    /// </summary>
    string[] stageDifficult = 
    {
        "027000016",
        "027000017",
        "027000018",
        "027000012",
        "027000013",
        "027000014"
    };

    /// <summary>
    /// This array is indexed the same way as stageDifficult, by key minus one, and each entry gives
    /// the colour of the difficulty label.
    /// </summary>
    string[] stageNameColor = 
    {
        "70f81e",
        "1cc9fb",
        "e82618",
        "ffb21c",
        "fcff1c",
        "8f1ef8"
    };

    ENUM.StageType stageType = ENUM.StageType.Coin;
    string stageID = string.Empty;
    string difficultID = string.Empty;

    #region ◆Life Cycle
    /// <summary>
    /// Hides both picture kinds and clears the skeleton, so a reused row shows nothing until
    /// SetStageInfo and PlaySpine run again.
    /// </summary>
    public void Reset()
    {
        stage_image.texture = null;

        spine_Skeleton.Clear();
        spine_Skeleton.gameObject.SetActive(false);
        stage_image.gameObject.SetActive(false);

        star_obj.SetActive(false);
    }

    void Start()
    {
        EventListenerScroll.Get(start_btn).onClick = OnClickFunction;
    }
    #endregion
    
    #region ◆UI
    public void SetStageInfo(ENUM.StageType _type, string index)
    {   
        stageType = _type;
        difficultID = index;
        // stageID is the link from this dungeon entry to its row in the master stage_data table,
        // which is used for the name and for power.
        stageID = DataManager.Instance.GetDungeonData(difficultID).stage_id;

        // A state of 0 means locked, matching lock_obj below. Only unlocked Challenge rows show
        // stars. Stars are lit from child 0 up to got_star, so got_star 2 lights the first two
        // children and leaves the rest as they were.
        if(stageType == ENUM.StageType.Challenge && DataManager.Instance.GetDungeonData(index).state != 0)
        {
            star_obj.SetActive(true);
            for(int i = 0; i < DataManager.Instance.GetDungeonData(index).got_star; i++)
            {
                star_obj.transform.GetChild(i).GetComponent<Image>().sprite = SpriteManager.Instance.LoadSprite(CONST.LIGHT_STAR_SPRITE_NAME);
            }

            string enemyGroup = DataManager.Instance.GetDungeonData(index).enemy_group;
            // Overwrites the shared master stage_data entry so its enemy group list holds only
            // this dungeon's group. Anything that reads this entry later, such as GetStagePower,
            // sees that group. SPStage_Main loads stage_data through its reset list.
            MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Stage_Data>>(ENUM.MasterData.stage_data, null)[stageID].ene_group = new string[] { enemyGroup };
        }

        lock_obj.SetActive(DataManager.Instance.GetDungeonData(index).state == 0);
        difficult_text.text = Localization.GetString(stageDifficult[int.Parse(index) - 1]);
        difficult_text.color = Utility.HexToColor(stageNameColor[int.Parse(index) - 1]);
        stageName_text.text = Localization.GetString(MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Stage_Data>>(ENUM.MasterData.stage_data, null)[stageID].name);

        SetStageSprite();

        // A locked row shows a message built from the previous difficulty's label at key minus
        // two, so key "3" uses entry 2. An unlocked row shows the power label followed by
        // GetStagePower.
        stagePower_text.text = DataManager.Instance.GetDungeonData(index).state == 0 ? Localization.GetString("027000015", Localization.GetString(stageDifficult[int.Parse(index) - 2])) : Localization.GetString("036000033") + GetStagePower();
        
        // State 2 gets the yellow button. This is the same state for which OnClickFunction sends a
        // sweep instead of a fight.
        if(DataManager.Instance.GetDungeonData(difficultID).state == 2)
        {
            SetButton(CONST.COMMON_BUTTON_YELLOW_TYPE_TWO, "010000046");
        }
        else
        {
            SetButton(CONST.COMMON_BUTTON_RED_TYPE_ONE, "025000003");
        }
    }

    /// <summary>
    /// Maps the stage type to the number the dungeon API expects: Coin gives 1, Exp gives 2, and
    /// any other type gives 3. SPStage_Main uses the same mapping.
    /// </summary>
    int CheckType()
    {
        if(stageType == ENUM.StageType.Coin) return 1;
        if(stageType == ENUM.StageType.Exp) return 2;
        return 3;
    }

    void SetButton(string spriteName, string text)
    {
        Utility.GetComponent<Image>(start_btn, "Btn_Image").sprite = SpriteManager.Instance.LoadSprite(spriteName);
        Utility.GetComponent<Image>(start_btn, "Btn_Image").SetNativeSize();
        Utility.GetComponent<Text>(start_btn, "Text").text = Localization.GetString(text);
    }

    /// <summary>
    /// Both branches use boss_tag_img as the asset name. Non-Challenge rows load it as a still
    /// image. Challenge rows load it as a Spine skeleton and leave it hidden until WaitUnitSpine
    /// shows it.
    /// </summary>
    void SetStageSprite()
    {   
        if(stageType != ENUM.StageType.Challenge)
        {
            AssetBundleManager.Instance.LoadUI(DataManager.Instance.GetDungeonData(difficultID).boss_tag_img, stage_image);

            stage_image.gameObject.SetActive(true);
            spine_Skeleton.gameObject.SetActive(false);
        }
        else
        {
            stage_image.gameObject.SetActive(false);

            string boss_tag_img = DataManager.Instance.GetDungeonData(difficultID).boss_tag_img;
            AssetBundleManager.Instance.LoadCharacterSpine(boss_tag_img, spine_Skeleton);
        }
    }

    /// <summary>
    /// Rebuilds the skeleton and waits frame by frame until its AnimationState exists. It then
    /// loops "idle" on track 0 and only after that makes the skeleton visible.
    /// </summary>
    IEnumerator WaitUnitSpine() 
    {
        spine_Skeleton.Initialize(true);
        yield return new WaitUntil(() => spine_Skeleton.AnimationState != null);
        spine_Skeleton.AnimationState.SetAnimation(0, "idle", true);
        spine_Skeleton.gameObject.SetActive(true);
    }

    public void PlaySpine()
    {
        if(stageType == ENUM.StageType.Challenge)
        {
            StartCoroutine(WaitUnitSpine());
        }
    }

    /// <summary>
    /// For Challenge, returns the battle_value of the dungeon's single enemy group. Otherwise it
    /// adds up battle_value over every group in the stage's master list, so groups worth 1200 and
    /// 800 give "2000".
    /// </summary>
    string GetStagePower()
    {   
        if(stageType == ENUM.StageType.Challenge)
        {
            string battleValue = DataManager.Instance.GetDungeonData(difficultID).enemy_group;
            return MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Enemy_Group_Data>>(ENUM.MasterData.enemy_group_data, null)[battleValue].battle_value.ToString();
        }
        else
        {
            string enemyGroupId = string.Empty;
            int totalBattleValue = 0;

            for (int i = 0; i < MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Stage_Data>>(ENUM.MasterData.stage_data, null)[stageID].ene_group.Length; i++)
            {
                enemyGroupId = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Stage_Data>>(ENUM.MasterData.stage_data, null)[stageID].ene_group[i];
                totalBattleValue += MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Enemy_Group_Data>>(ENUM.MasterData.enemy_group_data, null)[enemyGroupId].battle_value;
            }

            return totalBattleValue.ToString();
        }
    }
    #endregion

    #region ◆API
    /// <summary>
    /// Does something only on success. It records the stage as current and last entered, and
    /// registers an action that sets up the SPStage panel with this stage type. Only after that
    /// does it load the Gameplay scene.
    /// </summary>
    private void OnDungeon_Fight_Start(bool isSuccess, int errorCode, object user_data)
    {
        if (isSuccess)
        {   
            DataManager.Instance.SetStageID(stageID);
            DataManager.Instance.SetLastEnteredStageInfo(stageID, stageType);
           
            GameManager.Instance.SetSceneAction(() => { PanelManager.Instance.SetPanelInfo(ENUM.GamePanelType.SPStage, ENUM.PanelType.Main, stageType); }, ENUM.GamePanelType.SPStage);
            GameManager.Instance.LoadScenes("Gameplay");
        }
    }

    private void OnDungeon_Sweep(bool isSuccess, int errorCode, object user_data)
    {
        if (isSuccess)
        {   
            // The result popup receives the numeric stage type and the dungeon key, which it can
            // use to look up the sweep data.
            PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.SPStageSweepResult, CheckType(), difficultID);
			PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.SPStageSweepResult);
        }
    }
    #endregion

    #region ◆Button Event
    private void OnClickFunction(GameObject btn)
    {   
        AudioManager.Instance.PlayEffect(CONST.SE_Common);

        // The daily count is checked before the state, so a cleared dungeon cannot be swept once
        // the count reaches 0. In that case only a message is shown.
        if(GameAPI.Instance.GetDungeon_List().today_last_fight_count <= 0)
        {   
            PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("1121"), MessageType.Confirm);
        }
        else if(DataManager.Instance.GetDungeonData(difficultID).state == 2)
        {
            // int.Parse requires the dungeon key to be numeric. This already holds for the array
            // indexing in SetStageInfo.
            GameAPI.Instance.Dungeon_Sweep(CheckType(), int.Parse(difficultID), OnDungeon_Sweep);
        }
        else if(GameAPI.Instance.GetDungeon_List().today_last_fight_count > 0)
        {
            GameAPI.Instance.Dungeon_Fight_Start(CheckType(), int.Parse(difficultID), OnDungeon_Fight_Start);
        }
    }
    #endregion
}
