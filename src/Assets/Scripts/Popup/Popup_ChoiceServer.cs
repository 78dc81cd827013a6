/*
 * Fills the server-choice popup every time it opens, with one pooled ServerControl slot per
 * server-list entry, a single last-login slot and localized labels. In() builds this content while
 * the scroll view is disabled, then calls base.In(). OnIn scrolls to the top and re-enables
 * scrolling, OnOut returns the pooled slots, and the close button closes the popup through
 * PanelManager.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ElneRo;
using CodeStage.AntiCheat.ObscuredTypes;

public class Popup_ChoiceServer : GamePanel
{
    public GameObject closeBtn;

    public Text titleText;
    public Text lastLoginText;
    public Text recommandText;
    public GameObject lastServer;
    public GameObject server_obj;
    public Text serverStatusText_0;
    public Text serverStatusText_1;
    public Text serverStatusText_2;
    public ScrollRect scrollRect;

    private readonly string SERVER_ONE_SLOT_OBJ_TAG = "SERVER_ONE_SLOT_OBJ_TAG";
    private List<GameObject> m_ServerObjList = new List<GameObject>();

    private void Start()
    {
        RegisterBtnEvent();
        SetUILocalizationLabel();
    }

    private void RegisterBtnEvent()
    {
        EventListener.Get(closeBtn).onClick += onClickFunc;
    }

    private void SetUILocalizationLabel()
    {
        titleText.text = Localization.GetString("017000014");
        lastLoginText.text = Localization.GetString("017000015");
        recommandText.text = Localization.GetString("017000016");
    }

    public override void In()
    {
        // Scrolling stays off while the slots are respawned. OnIn turns it back on after jumping
        // to the top.
        scrollRect.enabled = false;
        PopulateRecommandServerListAndSetInfo();
        SetLastLoginServerInfo();
        SetStatusText();
        base.In();
    }

    protected override void OnIn()
    {
        scrollRect.verticalNormalizedPosition = 1;
        scrollRect.enabled = true;
    }

    protected override void OnOut()
    {
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(SERVER_ONE_SLOT_OBJ_TAG, m_ServerObjList);
    }

    private void SetStatusText()
    {
        var _key = "017000006";
        serverStatusText_0.text = Localization.GetString(_key);

        _key = "017000007";
        serverStatusText_1.text = Localization.GetString(_key);

        _key = "017000008";
        serverStatusText_2.text = Localization.GetString(_key);
    }

    private void SetLastLoginServerInfo()
    {
        // The slot is hidden when there is no last-login record. Only the first key of
        // server_last_login is shown, and that key must also exist in server_list_data, because
        // ServerControl.SetInfo indexes that map with it.
        lastServer.SetActive(MonoBehaviourSingleton<GameAPI>.Instance.GetServer_List().server_last_login != null);
        if (!lastServer.activeSelf) return;
        var _serverKey = string.Empty;
        foreach (var key in MonoBehaviourSingleton<GameAPI>.Instance.GetServer_List().server_last_login.Keys)
        {
            _serverKey = key;
            break;
        }
        lastServer.GetComponent<ServerControl>().SetInfo(_serverKey);
    }

    private void PopulateRecommandServerListAndSetInfo()
    {
        // Slots from the previous opening are returned first, so reopening the popup does not add
        // duplicates.
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(SERVER_ONE_SLOT_OBJ_TAG, m_ServerObjList);
        foreach (var key in MonoBehaviourSingleton<GameAPI>.Instance.GetServer_List().server_list_data.Keys)
        {
            var _serverObj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(SERVER_ONE_SLOT_OBJ_TAG, server_obj, m_ServerObjList);

            _serverObj.GetComponent<ServerControl>().SetInfo(key);
            _serverObj.SetActive(true);
        }
    }
    
    private void onClickFunc(GameObject btn)
    {
        if (btn.GetComponent<AudioSource>() != null)
        {
            // The button sound's volume follows the "Effect" preference, which counts as on when
            // it has not been set.
            btn.GetComponent<AudioSource>().volume = ObscuredPrefs.GetBool("Effect", true) ? 1 : 0;
            btn.GetComponent<AudioSource>().Play();
        }

        if (btn == closeBtn)
        {
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.ChoiceServer);
        }
    }
}
