/*
 * Runs the event page where the player claims AP at set times, filling a fixed array of slot
 * objects from the cached AP list in GameAPI. GetDataFromServer loads that list, Initial then sets
 * the texts, the character image and each slot, and Reset undoes the title layout and resets the
 * slots. Every frame the page checks the activity end time and resets the event tabs once it has
 * passed. NeedPostToServerClearRedPoint reports from the same cached list whether any slot is
 * still claimable.
 */
using APIClass;
using CLASS;
using ENUM;
using ElneRo;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Event_ReceiveAP : EventInfo, IReset, IInitial
{
    public GameObject mainEventTypeObj;
    public GameObject mainTitleObj;
    public GameObject mainTabScrollViewObj;
    public GameObject titleNeedCloseObj;
    public Text titleText;
    public GameObject helpBtnObj;
    public Text resetHintText;
    public RawImage charRawImage;
    public Text charMurmurText;
    /// <summary>
    /// Each slot's array index, as a string, is used as its key into reward_list.
    /// </summary>
    public GameObject[] receiveApObjArray;

    /// <summary>
    /// Fetched anew on each access, so it always reflects the latest Event_Get_Ap_List response.
    /// </summary>
    private Event_Get_Ap_List eventGetApListData => MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Ap_List();

    void Awake()
    {
        RegisterBtnsEvent();
    }

    private void RegisterBtnsEvent()
    {
        EventListener.Get(helpBtnObj).onClick = OnClickFunction;
    }

    public void OnClickFunction(GameObject clickedObj)
    {
        if(clickedObj == helpBtnObj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Common);
            MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(PopPanelType.Information, eventGetApListData.help);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(PopPanelType.Information);
        }
    }

    void Update()
    {
         CheckTimeLeft();
    }

    public void Reset()
    {
        // Puts the event-type object back just before the tab scroll view, where Initial put the
        // main title.
        mainEventTypeObj.transform.SetSiblingIndex(mainTabScrollViewObj.transform.GetSiblingIndex() - 1);
        MonoBehaviourSingleton<GameManager>.Instance.SetTextureNull(true, charRawImage);
        ActiveEventMainTitle(true);


        foreach(GameObject obj in receiveApObjArray)
        {
            obj.GetComponent<Event_ReceiveAP_OneSlot>().Reset();
        }
    }

    public void Initial(params object[] data)
    {
        mainTitleObj.transform.SetSiblingIndex(mainTabScrollViewObj.transform.GetSiblingIndex() - 1);
        ActiveEventMainTitle(false);
        SetText();
        SetChar();
        SetReceiveAPOneSlot();

    }

    private void SetText()
    {
        titleText.text = Localization.GetString(eventGetApListData.title);
        charMurmurText.text = Localization.GetString(eventGetApListData.talk_text);
        resetHintText.text = Localization.GetString("041000085");
    }

    private void SetReceiveAPOneSlot()
    {
        for (int i = 0; i < receiveApObjArray.Length; i++)
        {
            // Example: the third slot gets key "2", so reward_list must use keys "0", "1", "2",
            // and so on, matching the array order.
            receiveApObjArray[i].GetComponent<Event_ReceiveAP_OneSlot>().SetInfo(event_type, event_id, i.ToString());
        }
    }

    private void ActiveEventMainTitle(bool open)
    {
        titleNeedCloseObj.SetActive(open);
    }

    private void SetChar()
    {
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacter("147", charRawImage, () => {
            Utility.SetAlpha(charRawImage.transform, 1);
        });
    }

    private void CheckTimeLeft()
    {
        // Skips the check before the list is loaded or when the end time is 0.
        if (eventGetApListData != null && eventGetApListData.activity_end_at != 0)
        {
            TimeLeftInfo timeInfo = MonoBehaviourSingleton<GameManager>.Instance.CheckTimeLeft(eventGetApListData.activity_end_at);
            if (timeInfo.timeOut)
            {
                // Once time is up the tabs are reset, which is expected to close or replace this
                // page.
                MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Event_Main>(GamePanelType.Event, PanelType.Main).ResetTabs();
            }
        }
    }

    public override void GetDataFromServer(UnityAction postCompleteAction, UnityAction postSuccessAction)
    {
        // postSuccessAction runs only on success; postCompleteAction always runs, after it.
        MonoBehaviourSingleton<GameAPI>.Instance.Event_Get_Ap_List(event_id, (bool isSuccess, int errorCode, object userData)
            => {
                if (isSuccess)
                {
                    postSuccessAction();
                }
                postCompleteAction();
            });
    }

    public override bool NeedPostToServerClearRedPoint()
    {
        // True when no slot has status 1 (waiting to be claimed), including when reward_list is
        // empty.
        bool needPost = true;

        foreach (string cellKey in MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Ap_List().reward_list.Keys)
        {
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Ap_List().reward_list[cellKey].status == 1)
            {
                needPost = false;
                break;
            }
        }

        return needPost;
    }

}
