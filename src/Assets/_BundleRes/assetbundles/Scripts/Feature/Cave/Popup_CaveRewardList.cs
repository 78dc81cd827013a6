/*
 * Lists a reward row for each cave floor divisible by five, up to the configured maximum floor.
 * In() loads the game settings table, sets the title and spawns the rows. OnIn scrolls back to the
 * top, OnOut returns the rows to the pool and Out releases the master data. The close button plays
 * a sound and closes the pop-up.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ElneRo;
using MasterClass;
using DG.Tweening;
using UnityEngine.Events;

public class Popup_CaveRewardList : GamePanel {
	public Text title_Text;
	public GameObject close_Btn;

    public GameObject rewardList_Obj;
    public ScrollRect mScrollRect;

    private MasterClass.Game_Settings_Table_Data master_gamesetting;

    private const string REWARDLIST = "rewardList_Obj";
    private List<GameObject> rewardlist = new List<GameObject>();

	private List<ENUM.MasterData> resetList = new List<ENUM.MasterData>();

	// Use this for initialization
	void Start () {
		EventListener.Get(close_Btn).onClick=OnClickFunction;
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public override void In()
	{
        master_gamesetting = MasterDataManager.Instance.GetMaster_Data<MasterClass.Game_Settings_Table_Data>(ENUM.MasterData.game_settings_table_data, resetList);

        title_Text.text = Localization.GetString("031000031");
        PopulateRewardList();
        base.In();
	}

    protected override void OnIn()
    {
        // A vertical normalized position of 1 is the top of a ScrollRect, so each opening starts
        // at the first row.
        mScrollRect.verticalNormalizedPosition = 1;
    }

    protected override void OnOut()
	{
		// PopulateRewardList spawns without despawning first, so the rows have to be returned here
		// before the next In().
		PoolManager.Instance.DespawnList(REWARDLIST, rewardlist);
    }

	public override void Out(UnityEngine.Events.UnityAction action)
	{
		MasterDataManager.Instance.ResetMasterData(resetList);

		base.Out(action);
	}

    public void PopulateRewardList()
    {
        // Only multiples of 5 get a row, e.g. a cave_floor_max of 23 gives rows for floors 5, 10,
        // 15 and 20, and a maximum below 5 gives no rows.
        for (int j = 1; j <= master_gamesetting.cave_floor_max; j++)
        {
            if (j % 5 == 0)
            {
                GameObject obj = PoolManager.Instance.SpawnInList(REWARDLIST, rewardList_Obj, rewardlist);
                obj.GetComponent<RewardListControl>().SetRewardInfo(j);
                obj.SetActive(true);
            }
        }
    }

	private void OnClickFunction(GameObject btn)
	{
		AudioManager.Instance.PlayEffect("sys_ui_clo");
		PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.CaveRewardList);
	}
}
