/*
 * Opening requests the turntable reward list for activeID and shows the panel only in the success
 * callback, after the title, cumulative-count message and reward slots are filled. SetInfo must
 * set activeID before In. Each slot gets activeID, a reward key and that key's value; on Out each
 * slot is reset before going back to the pool.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using ElneRo;

public class Popup_TurntableReward : GamePanel
{
    public GameObject rewardOneSlot_obj;
    public GameObject close_btn;
    public ParticleSystem get_particle;
    public Text title_text;
    public Text msg_text;


    private APIClass.Event_Get_Turntable_List list;
    private readonly string REWARDLIST_ITEM_TAG = "REWARDLIST_ITEM_TAG";
    private List<GameObject> rewardList = new List<GameObject>();
    
    private string activeID = string.Empty;

    void Start()
    {
        EventListener.Get(close_btn).onClick += OnClickFunction;
        // Set once on the template, before any slot is spawned from it.
        Utility.GetComponent<Text>(rewardOneSlot_obj, "Bg_Image/Get_Btn/Text").text = Localization.GetString("005000026");
    }

    public override void In()
    {
        // If the request fails, base.In is never called and the panel is not shown.
        GameAPI.Instance.Event_Get_Turntable_List(activeID, GetEvent_Get_Turntable_List, true);
    }

    public override void Out(UnityEngine.Events.UnityAction action = null)
    {
        for (int i = 0; i < rewardList.Count; i++)
        {
            // Each slot is reset before despawning so pooled slots come back cleared.
            rewardList[i].GetComponent<TurntableReward_OneSlot>().Reset();
        }
        PoolManager.Instance.DespawnList(REWARDLIST_ITEM_TAG, rewardList);
        base.Out(action);
    }

    public override void SetInfo(params object[] _data)
    {
        activeID = Utility.LoadString(_data[0], string.Empty);
    }

    void CreateList()
    {
        PoolManager.Instance.DespawnList(REWARDLIST_ITEM_TAG, rewardList);
        // Slot order follows the dictionary's enumeration order through ElementAt.
        for (int i = 0; i < list.activity_reward_list.Count; i++)
        {
            GameObject obj = PoolManager.Instance.SpawnInList(REWARDLIST_ITEM_TAG, rewardOneSlot_obj, rewardList);
            obj.GetComponent<TurntableReward_OneSlot>().SetInfo
            (
                activeID,
                list.activity_reward_list.ElementAt(i).Key, 
                list.activity_reward_list[list.activity_reward_list.ElementAt(i).Key]
            );
            obj.SetActive(true);
        }
    }

    public ParticleSystem GetParticle()
    {
        return get_particle;
    }

    void GetEvent_Get_Turntable_List(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            list = GameAPI.Instance.GetEvent_Get_Turntable_List();
            title_text.text = Localization.GetString("041000028");
            // The cumulative quantity is wrapped in a color tag and passed as a format argument.
            msg_text.text = Localization.GetString("041000029", new object[] { "<color=#ADFF76FF> " + list.cumulative_qty + " </color>" });
            CreateList();
            base.In();
        }
    }

    void OnClickFunction(GameObject btn)
    {
        if (btn == close_btn)
        {
            AudioManager.Instance.PlayEffect(CONST.SE_Close);
            PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.TurntableReward);
        }
    }
}
