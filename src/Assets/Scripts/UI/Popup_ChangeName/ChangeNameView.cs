/*
 * Holds the widgets of the name-change popup and is shared by both the player and guild
 * behaviours, which call its setup and success methods. The entered name lives in nowName, which
 * is refreshed with spaces removed when editing ends and is also set directly whenever the field
 * is filled by code. Setup methods choose the title, tip and which buttons show. Success methods
 * write the new name into cached data and other open panels, then close the popup.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using ElneRo;

public class ChangeNameView : MonoBehaviour
{
    #region Variable
    public GameObject cancel_btn;
    public GameObject confrim_btn;
    public GameObject rand_btn;
    public SkeletonGraphic spine_Skeleton;
    public RawImage bg_rawImage;
    public Text title_text;
    public Text topTip_text;
    public Text bottomTip_text;
    public InputField name_inputField;

    /// <summary>
    /// Value the behaviours read on confirm; it can differ from the field text because spaces are
    /// stripped from it.
    /// </summary>
    private string m_nowName;
    #endregion
    public string nowName
    {
        get { return m_nowName; }
    }
    private void Awake()
    {
        // Registered once in Awake, so every later opening of the popup uses this single listener.
        RegisterInputField();
    }

    #region Event Register

    //多國語系-----
    public void SetLocalization()
    {
        // button
        Utility.GetComponent<Text>(confrim_btn, "Btn_Text").text = Localization.GetString("016000005");
        Utility.GetComponent<Text>(cancel_btn, "Btn_Text").text = Localization.GetString("016000006");
        Utility.GetComponent<Text>(rand_btn, "Btn_Text").text = Localization.GetString("031000038");
        Utility.GetComponent<Text>(name_inputField.gameObject, "Placeholder").text = Localization.GetString("024000081");
        topTip_text.text = Localization.GetString("021000006");
    }

    public void RegisterInputField()
    {
        name_inputField.onEndEdit.AddListener((string name) =>
        {
            SetString(name_inputField);
        });
    }
    #endregion

    private void SetString(InputField target)
    {
        // Only the plain space character is removed, so "A B" becomes "AB"; other whitespace
        // stays.
        m_nowName = target.text.Replace(" ", string.Empty);
    }

    public void ResetUI()
    {
        bg_rawImage.gameObject.SetActive(false);
        spine_Skeleton.Clear();
        bg_rawImage.texture = null;
    }

    #region ChangePlayername
    public void SetUIByChangePlayerName(int _quartzAmount, bool _isFirst)
    {
        // The first-time flow starts empty, otherwise the current nickname is prefilled; nowName
        // is set directly next so confirm sees the prefilled value.
        name_inputField.text = (!_isFirst) ? MonoBehaviourSingleton<DataManager>.Instance.GetPlayerNickname() : string.Empty;
        m_nowName = name_inputField.text;
        title_text.text = (!_isFirst) ? Localization.GetString("021000005") : Localization.GetString("805020211");

        var leftStr = "<color=#000000FF>" + Localization.GetString("021000009") + " [quartz] " + _quartzAmount + "</color>";
        bottomTip_text.text = "<color=#000000FF>" + Localization.GetString("021000008") + "\n" + leftStr + "</color>";
        // Hiding the cost tip and the cancel button in the first-time flow leaves no way to close
        // the popup other than completing a name.
        bottomTip_text.gameObject.SetActive(!_isFirst);
        cancel_btn.SetActive(!_isFirst);
        rand_btn.SetActive(true);
    }

    public void SetBackgroundByFirstInGame(bool _isFirst)
    {
        if (_isFirst)
        {
            // Popup_ChangeName.In sets the layer to UI before calling SetUI, so this later
            // assignment wins in the first-time flow.
            GetComponent<Canvas>().sortingLayerName = "Event";
            // Both loads report back through callbacks; the background and the spine are made
            // visible only inside them, once loaded.
            MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBackground("mythmonster_bg", bg_rawImage, () =>
            {
                bg_rawImage.gameObject.SetActive(true);
            });

            MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterSpine("147", spine_Skeleton, () =>
            {
                spine_Skeleton.Initialize(true);
                spine_Skeleton.AnimationState.SetAnimation(0, "idle", true);
                spine_Skeleton.gameObject.SetActive(true);
            });
        }
    }

    public void UpdatePlayerName(string _name)
    {
        name_inputField.text = _name;
        m_nowName = _name;
    }

    //success ---
    public void UpdateUIByChangeNameSuccess(bool _isFirst)
    {
        // The lobby nickname label is refreshed only while the lobby is the current panel.
        if (MonoBehaviourSingleton<GamePanelManager>.Instance.CurrentPanel.type == ENUM.GamePanelType.GameLobby)
        {
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<GameLobby_Top>(ENUM.GamePanelType.GameLobby,
            ENUM.PanelType.Top).RefreshPlayerNickNameLabel();
        }
        UpdateNickName(_isFirst);

        //UPDATE CHAT ---
        MonoBehaviourSingleton<ChatManager>.Instance.UpdatePlayerName();
    }

    private void UpdateNickName(bool _isFirst)
    {
        m_nowName = name_inputField.text;
        // The first-time flow skips the player info panel and the success message and only closes
        // the popup.
        if (!_isFirst)
        {
            MonoBehaviourSingleton<PanelManager>.Instance.GetPopPanelScript<Popup_PlayerInfo>(ENUM.PopPanelType.PlayerInfo).UpdateNickName(name_inputField.text);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(ElneRo.Localization.GetString("016000012"), ElneRo.Localization.GetString("021000018"), MessageType.Confirm);
        }
        MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.ChangeName);
    }
    #endregion

    #region ChangeGuildName
    public void SetUIByChangeGuildName(string _name, int _quartzAmount)
    {
        name_inputField.text = _name;
        m_nowName = name_inputField.text;
        title_text.text = ElneRo.Localization.GetString("024000084");
        var leftStr = "<color=#000000FF>" + ElneRo.Localization.GetString("024000108") + " [quartz] " + _quartzAmount + "</color>";
        bottomTip_text.text = leftStr;
        rand_btn.SetActive(false);
    }
    public void UpdateGuildName()
    {
        // Writes to the first entry of the guild query, the same entry ChangeGuildName.SetUI read
        // the old name from.
        var corpsId = MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_Query().corps_query_data.ElementAt(0).Key;
        MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_Query().corps_query_data[corpsId].corps_name = name_inputField.text;

        m_nowName = name_inputField.text;
        MonoBehaviourSingleton<PanelManager>.Instance.GetPopPanelScript<Popup_GuildLobby>(ENUM.PopPanelType.GuildLobby).UpdateGuildName(name_inputField.text);
    }
    #endregion
}
