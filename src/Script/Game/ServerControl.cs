/*
 * Shows one entry in the server list. It looks the server key up in GameAPI's server list, then
 * fills in the status icon, number, tag, localized name and, when present, the player's level and
 * nickname. Clicking the entry sends its number and name texts to the Title panel's main script
 * and closes the server-choice popup. A looping DOTween sequence keeps the status tab hopping
 * until Reset kills it, and Reset also clears the sprites.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using ElneRo;
using CodeStage.AntiCheat.ObscuredTypes;

public class ServerControl : MonoBehaviour, IReset
{
    public Image statusImage;
    public Text serverNumText;
    public Text serverNameText;
    public Image tagImage;
    public Text tagText;
    public GameObject serverStatusTabObj;
    public GameObject player_info_obj;
    public Text player_level_text;
    public Text player_nickname_text;

    private string serverKey;
    private APIClass.Server_List.Server_List_Data serverListData;
    /// <summary>
    /// Local position the status tab snaps back to after every hop and on Reset.
    /// </summary>
    private Vector3 defaultPos = new Vector3(-108, 26.5f, 0);
    /// <summary>
    /// Holds the most recently started cycle, because each cycle builds a new sequence, so Kill in
    /// Reset stops the loop.
    /// </summary>
    private Sequence sequence;

    private void Awake()
    {
        EventListenerScroll.Get(this.gameObject).onClick = delegate (GameObject go)
        {
            if (go.GetComponent<AudioSource>() != null)
            {
                go.GetComponent<AudioSource>().volume = ObscuredPrefs.GetBool("Effect", true) ? 1 : 0;
                go.GetComponent<AudioSource>().Play();
            }
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Title_Main>(ENUM.GamePanelType.Title, ENUM.PanelType.Main).UpdateServerInfo(serverNumText.text, serverNameText.text);
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.ChoiceServer);
        };
    }

    public void Reset()
    {
        statusImage.sprite = null;
        tagImage.sprite = null;
        serverStatusTabObj.transform.localPosition = defaultPos;
        sequence.Kill();
    }

    public void SetInfo(string _serverKey)
    {
        serverKey = _serverKey;
        gameObject.name = serverKey;
        // serverKey must be a key of server_list_data, because the map is indexed directly here.
        serverListData = MonoBehaviourSingleton<GameAPI>.Instance.GetServer_List().server_list_data[serverKey];
        SetServerObj();
    }

    private void SetServerObj()
    {
        SetStatusImage();
        serverNumText.text = serverKey;
        SetTagImageAndText();
        SetServerNameText();
        SetMoveAnimation();
        SetPlayerInfo();
    }
    
    private void SetMoveAnimation()
    {
        if (serverStatusTabObj != null)
        {
            // Each hop aims 3 units above the current position and arcs 30 units high over 0.5 s
            // with InOutCirc easing, then waits 2 s.
            var _jumpPos = serverStatusTabObj.transform.localPosition;
            _jumpPos.y += 3;
            
            sequence = DOTween.Sequence();
            sequence.Append(serverStatusTabObj.transform.DOLocalJump(_jumpPos, 30, 1, 0.5f, false).SetEase(Ease.InOutCirc));
            sequence.AppendInterval(2);
            // The callback snaps the tab back to defaultPos and calls this method again, which
            // starts the next cycle and replaces sequence.
            sequence.AppendCallback
            (
                () =>
                {
                    serverStatusTabObj.transform.localPosition = defaultPos;
                    SetMoveAnimation();
                }
            );
        }
    }

    private void SetTagImageAndText()
    {
        // Only the two listed status keys show a tag, green or red, each with darker matching
        // text. Any other value hides the tag image.
        var _key = serverListData.desc_text_status;
        switch (_key)
        {
            case ("017000004"):
                tagImage.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.GREEN_BG_SPRITE_NAME);
                tagText.text = Localization.GetString(_key);
                tagText.color = Utility.HexToColor("#355113FF");
                break;
            case ("017000005"):
                tagImage.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.RED_BG_SPRITE_NAME);
                tagText.text = Localization.GetString(_key);
                tagText.color = Utility.HexToColor("#511313FF");
                break;
            default:
                tagImage.gameObject.SetActive(false);
                break;
        }
    }

    private void SetServerNameText()
    {
        var _key = serverListData.server_name;
        serverNameText.text = Localization.GetString(_key);
    }

    private void SetStatusImage()
    {
        statusImage.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.statusImageDic[serverListData.server_status]);
    }

    private void SetPlayerInfo()
    {
        // Player info is shown only when the level is above 0.
        player_info_obj.SetActive(serverListData.player_lv > 0);
        if (serverListData.player_lv <= 0)
        {
            return;
        }
        player_level_text.text = serverListData.player_lv.ToString();
        player_nickname_text.text = MonoBehaviourSingleton<DataManager>.Instance.GetNickName(serverListData.nickname);
    }
}
