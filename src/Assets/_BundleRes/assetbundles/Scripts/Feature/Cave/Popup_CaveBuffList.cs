/*
 * Shows a pop-up listing the buffs active on the current cave run. In() loads the cave buff master
 * table through resetList, sets the title and rebuilds the pooled rows, and Out() hands resetList
 * back to ResetMasterData before the base close runs. Each row joins one key of the current cave's
 * buff_list with the master record of the same key, passing the buff_list value as the last
 * argument. Clicks on the background or the close button both play a sound and close the pop-up.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ElneRo;
using MasterClass;
using DG.Tweening;
using UnityEngine.Events;

public class Popup_CaveBuffList : GamePanel {
	public Text title_Text;
	public GameObject buff_Obj;

    private const string BUFFOBJ = "buffobjlist";
    private List<GameObject> buffobjlist = new List<GameObject>();

	public GameObject bg_Obj;
	public GameObject clost_Btn;

    //Master Data
    private Dictionary<string, Cave_Buff_Data> master_Cave_Buff;

	/// <summary>
	/// Passed to GetMaster_Data on load and to ResetMasterData on close, linking each load to its
	/// release.
	/// </summary>
	private List<ENUM.MasterData> resetList = new List<ENUM.MasterData>();

	// Use this for initialization
	void Start () {
		EventListener.Get(bg_Obj).onClick=OnClickFunction;
		EventListener.Get(clost_Btn).onClick=OnClickFunction;
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public override void Out(UnityEngine.Events.UnityAction action)
	{
		MasterDataManager.Instance.ResetMasterData(resetList);
		base.Out(action);
	}

	public override void In()
	{
		master_Cave_Buff = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Cave_Buff_Data>>(ENUM.MasterData.cave_buff_data, resetList);
		title_Text.text = Localization.GetString("031000026");
		populateBuffList();

		base.In();
	}

    public void populateBuffList()
    {
        // Returning the previous rows first keeps repeated In() calls from stacking duplicate
        // rows.
        PoolManager.Instance.DespawnList(BUFFOBJ, buffobjlist);

        foreach (string key in GameAPI.Instance.GetCave_Current().buff_list.Keys)
        {
            GameObject obj = PoolManager.Instance.SpawnInList(BUFFOBJ, buff_Obj, buffobjlist);
            // Every key in buff_list must exist in master_Cave_Buff; a missing key makes the
            // dictionary indexer throw KeyNotFoundException and stops the loop part way.
            obj.GetComponent<BuffListControl>().SetBuffList(
                master_Cave_Buff[key].buff_name,
                master_Cave_Buff[key].buff_info,
                master_Cave_Buff[key].status_icon,
                GameAPI.Instance.GetCave_Current().buff_list[key]
            );
            obj.SetActive(true);
        }
    }

	private void OnClickFunction(GameObject btn)
	{
		AudioManager.Instance.PlayEffect("sys_ui_clo");
		PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.CaveBuffList);
	}
}
