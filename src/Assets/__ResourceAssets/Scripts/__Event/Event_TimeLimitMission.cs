/*
 * Shows a timed unit-mission event. GetDataFromServer fetches the mission list and records the
 * unit id from the response. Initial then clears pooled slots, spawns one
 * Event_TimeLimitMission_OneSlot per mission key, sorts them, and loads the unit portrait and name
 * images. All data is read from GameAPI's cached response on each use. Update polls the end time
 * every frame to refresh the countdown or reset the event tabs. CreateNextMissionOneSlot and
 * SortMission are public, so slots can be added and reordered outside Initial.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using ElneRo;

public class Event_TimeLimitMission : EventInfo, IReset, IInitial
{

    public GameObject missionOneSlot_obj;
    public GameObject getWay_btn;

    public Text title_text;
    public Text timeLimit_text;

    public RawImage unit_rawImage;
    public RawImage name_rawImage;

    /// <summary>
    /// Set only when GetDataFromServer succeeds. Initial uses it for the slots and images, so it
    /// depends on a successful fetch first.
    /// </summary>
    private string unit_id;
    private readonly string LIMITMISSION_ITEM_TAG = "LIMITMISSION_ITEM_TAG";

    private List<GameObject> mission_list = new List<GameObject>();

    private void Awake()
    {
        RegisterBtnEvent();
    }
    private void RegisterBtnEvent()
    {
        EventListener.Get(getWay_btn).onClick = OnClickFunction;
    }

    public void Initial(params object[] data)
    {
        Reset();
        // The slots are built before SetUI, which only sets the title and loads images.
        CreateOneSlotAndSetInfo();
        SetUI();
    }

    private void Update()
    {
        CheckTimeLeft();
    }

    private void CheckTimeLeft()
    {
        // The null check covers the case where no mission list has been fetched yet. An
        // activity_end_at of 0 skips the countdown entirely.
        if (MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Unit_Mission_List() != null)
        {
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Unit_Mission_List().activity_end_at != 0)
            {
                CLASS.TimeLeftInfo _timeLeftInfo = MonoBehaviourSingleton<GameManager>.Instance.CheckTimeLeft(MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Unit_Mission_List().activity_end_at);

                if (_timeLeftInfo.timeOut)
                {
                    // On timeout the countdown is left unchanged and Event_Main resets its tabs
                    // for this event_id.
                    MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Event_Main>(ENUM.GamePanelType.Event, ENUM.PanelType.Main).ResetTabs(false, event_id);
                }
                else
                {
                    timeLimit_text.text = string.Format(Localization.GetString("041000001"), _timeLeftInfo.displayString);
                }
            }
        }
    }

    private void SetUI()
    {
        title_text.text = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Unit_Mission_List().title;

        // Both images stay at the alpha 0 set by Reset until their load callbacks make them
        // visible.
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacter(unit_id, unit_rawImage, () =>
        {
            Utility.SetAlpha(unit_rawImage.transform, 1f);
        });
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterName(unit_id, name_rawImage, () =>
        {
            Utility.SetAlpha(name_rawImage.transform, 1f);
            // Resizes the name image to the loaded texture's size.
            name_rawImage.SetNativeSize();

        });
        
    }

    private void CreateOneSlotAndSetInfo()
    {
        // Despawns here as well, so calling this without Reset does not duplicate slots.
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(LIMITMISSION_ITEM_TAG, mission_list);
        foreach (string key in MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Unit_Mission_List().mission_data.Keys)
        {
            GameObject _go = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(LIMITMISSION_ITEM_TAG, missionOneSlot_obj, mission_list);
            _go.GetComponent<Event_TimeLimitMission_OneSlot>().SetMissionInfo(event_id, unit_id, key);
            _go.SetActive(true);
        }

        SortMission();
    }

    public void CreateNextMissionOneSlot(string mission_key)
    {
        // Does not sort; the new slot stays at the end of mission_list until SortMission runs.
        GameObject _go = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(LIMITMISSION_ITEM_TAG, missionOneSlot_obj, mission_list);
        _go.GetComponent<Event_TimeLimitMission_OneSlot>().SetMissionInfo(event_id, unit_id, mission_key);
        _go.SetActive(true);
    }

    public void SortMission()
    {
        // Only mission_list is reordered, ascending by GetSort_Order. The loop then moves each
        // slot whose button status is 3 to the end of its parent, in that sorted order. For
        // example, two such slots with orders 5 and 2 end up at the bottom as 2, then 5.
        mission_list.Sort(
            delegate (GameObject first_obj, GameObject next_obj)
            {
                return first_obj.GetComponent<Event_TimeLimitMission_OneSlot>().GetSort_Order().CompareTo(next_obj.GetComponent<Event_TimeLimitMission_OneSlot>().GetSort_Order());
            }
            );

        for (int i = 0; i < mission_list.Count; i++)
        {
            if (mission_list[i].GetComponent<Event_TimeLimitMission_OneSlot>().GetButton_Status() == 3)
            {
                mission_list[i].transform.SetAsLastSibling();
            }
        }
    }

    #region GetDataFromServer
    public override void GetDataFromServer(UnityAction postCompleteAction, UnityAction postSuccessAction)
    {
        MonoBehaviourSingleton<GameAPI>.Instance.Event_Get_Unit_Mission_List(event_id, (isSuccess, errorCode, userData) =>
        {
            if (isSuccess)
            {
                // Stores the unit id from the response for slot creation, the image loads and the
                // get-way key.
                unit_id = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Unit_Mission_List().unit;
                postSuccessAction?.Invoke();
            }
            postCompleteAction?.Invoke();
        });

    }
    #endregion

    private void OnClickFunction(GameObject btn)
    {
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Common);

        if (btn == getWay_btn)
        {
            // The get-way popup is keyed by "frag_" followed by the unit id.
            MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.ItemGetWay, "frag_" + unit_id);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.ItemGetWay);
        }
    }

    public void Reset()
    {
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(LIMITMISSION_ITEM_TAG, mission_list);
        // Textures are cleared and hidden, so the previous unit is not shown while new images
        // load.
        unit_rawImage.texture = null;
        name_rawImage.texture = null;
        Utility.SetAlpha(unit_rawImage.transform, 0f);
        Utility.SetAlpha(name_rawImage.transform, 0f);
    }
}
