/*
 * Runs a pick-one-of-three box pop-up that reveals the buff earned at the end of a cave fight.
 * In() loads the cave buff master table, puts all three boxes back to their closed picture, hides
 * the confirm button and clears isOpen. The first box clicked goes through openShow, which sets
 * isOpen so later box clicks do nothing, fills that box from the fight-end get_buff_list and
 * reveals confirm. Confirm closes the pop-up and clears get_buff_list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ElneRo;
using MasterClass;
using DG.Tweening;
using UnityEngine.Events;

public class Popup_CaveBuffSelect : GamePanel {
	public Text title_Text;
	public Text botTip_Text;
    public GameObject[] Box_Btn = new GameObject[3];
    public GameObject confirm_Btn;

    /// <summary>
    /// True once a box has been revealed; only In() sets it back to false.
    /// </summary>
    private bool isOpen;

    //Master Data
    private Dictionary<string, Cave_Buff_Data> master_Cave_Buff;

	private List<ENUM.MasterData> resetList = new List<ENUM.MasterData>();

	// Use this for initialization
	void Start () {
        EventListener.Get(Box_Btn[0]).onClick = OnClick;
        EventListener.Get(Box_Btn[1]).onClick = OnClick;
        EventListener.Get(Box_Btn[2]).onClick = OnClick;
        EventListener.Get(confirm_Btn).onClick = OnClick;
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
        isOpen = false;
        title_Text.text = Localization.GetString("031000040");
        botTip_Text.text = Localization.GetString("031000041");
        Utility.GetComponent<Text>(confirm_Btn, "Text").text = Localization.GetString("016000005");
        confirm_Btn.SetActive(false);

        foreach (GameObject item in Box_Btn)
        {
            item.transform.Find("GetBuff").gameObject.SetActive(false);
            item.transform.Find("Image").gameObject.SetActive(true);
        }
        base.In();
    }

    /// <summary>
    /// The confirm branch is tested after the box branches and ignores isOpen, but confirm stays
    /// hidden until openShow has run.
    /// </summary>
    void OnClick(GameObject btn)
    {
        if (btn == Box_Btn[0] && isOpen == false)
        {
            openShow(Box_Btn[0]);
        }

        else if (btn == Box_Btn[1] && isOpen == false)
        {
            openShow(Box_Btn[1]);
        }
        else if (btn == Box_Btn[2] && isOpen == false)
        {
            openShow(Box_Btn[2]);
        }

        else if (btn == confirm_Btn)
        {
            AudioManager.Instance.PlayEffect(CONST.SE_Common);
            PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.CaveBuffSelect);
            // The fight-end buff list is emptied after the close is requested, so the same entries
            // are not shown by a later reveal.
            GameAPI.Instance.GetCave_Fight_End().get_buff_list.Clear();
        }
    }

    void openShow(GameObject mobj)
    {
        isOpen = true;
        mobj.transform.Find("GetBuff").gameObject.SetActive(true);
        mobj.transform.Find("Image").gameObject.SetActive(false);

        // Each key overwrites the same text and image, so with several keys only the last one
        // enumerated stays visible; with no keys the box keeps whatever its labels already held.
        foreach (string key in GameAPI.Instance.GetCave_Fight_End().get_buff_list.Keys )
        {
            Utility.GetComponent<Text>(mobj, "GetBuff/Text").text = Localization.GetString(master_Cave_Buff[key].buff_name);
            Utility.GetComponent<Image>(mobj, "GetBuff/Image").sprite = SpriteManager.Instance.LoadSprite(master_Cave_Buff[key].status_icon);
        }
        confirm_Btn.SetActive(true);
    }
}
