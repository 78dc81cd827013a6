/*
 * Shows one of four castles in the guild lobby: its background, badge, name art, the owning
 * guild's name, icon, level and total power, and which action button applies. Awake wires every
 * button and the slot itself to one click handler. SetCastleInfo must run before any click,
 * because it caches the index, position, key and status that SetButton and OnClick read. Occupying
 * goes through a confirmation dialog and then a server call, and on success the lobby refreshes
 * and the fire effect starts. Joining or attacking opens the guild war panel for the castle key,
 * and Reset clears the background texture and hides the fire.
 */
using System.Linq;
using ElneRo;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Castle_OneSlot : MonoBehaviour, IReset {

    #region Member Variables
    /// <summary>
    /// Button status for this castle, copied from the city list's button_status and compared
    /// against AttackBtnStatus values cast to int.
    /// </summary>
    private int status;
    /// <summary>
    /// Slot position given by the lobby; only the check "&lt;= 2" uses it, which gates the occupy
    /// button and its click.
    /// </summary>
    private int myPosition;

    //對應的location
    private string castleKey;
    private string castleName;

    /// <summary>
    /// Zero-based index into castleNameList; asset names use index + 1, so index 0 loads
    /// "War_Intran_01", "War_Badge_01" and "War_Name_01".
    /// </summary>
    private int index;

    //4個城池的key,name
    private Dictionary<string, string> castleNameList = new Dictionary<string, string>{
        { "castle_01", "024000395" },
        { "castle_02", "024000396" },
        { "castle_03", "024000397" },
        { "castle_04", "024000398" },
    };
    #endregion

    #region Inspector Variables
    public GameObject startBattle_btn;

    public GameObject castleInfo_btn;

    public GameObject goGuildBattle_btn;

    public RawImage castle_rawImage;
    public Image battleEffect_image;
    public Image guildIcon_image;
    public Image castleIcon_image;
    public Image castleName_image;
    public Image attackingMask_image;

    public ParticleSystem fire_particle;

    public Text guildName_text;
    public Text guildLevel_text;
    public Text totalPower_text;

    #endregion

    #region Override MonoBehaviour Function
    private void Awake() {
        RegisterBtnEvent();
    }
    #endregion

    #region Member Function

    #region Register UI And SetInfo

    /// <summary>
    /// The three buttons and the slot root all share OnClick, which tells them apart by comparing
    /// the sender.
    /// </summary>
    private void RegisterBtnEvent() {
        EventListener.Get(startBattle_btn).onClick = OnClick;
        EventListener.Get(castleInfo_btn).onClick = OnClick;
        EventListener.Get(goGuildBattle_btn).onClick = OnClick;

        // A click on the slot body reaches the same branch as castleInfo_btn and opens the castle
        // detail.
        EventListenerScroll.Get(gameObject).onClick = OnClick;
    }

    /// <summary>
    /// The index must be 0 to 3 or ElementAt throws, and the resulting key must exist in
    /// corps_city_list or the lookups below throw.
    /// </summary>
    public void SetCastleInfo(int m_index, int position) {
        index = m_index;
        myPosition = position;
        // ElementAt picks by the dictionary's enumeration order, so index 2 gives "castle_03" with
        // localization key "024000397".
        castleName = Localization.GetString(castleNameList.ElementAt(index).Value);
        castleKey = castleNameList.ElementAt(index).Key;
        status = GameAPI.Instance.GetSystem_Corps_War_City_List().corps_city_list[castleKey].button_status;

        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBackground("War_Intran_0" + (index + 1), castle_rawImage, null);
        castleIcon_image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("War_Badge_0" + (index + 1));
        guildName_text.text = Localization.GetString(GameAPI.Instance.GetSystem_Corps_War_City_List().corps_city_list[castleKey].corps_name);
        var iconID = GameAPI.Instance.GetSystem_Corps_War_City_List().corps_city_list[castleKey].corps_icon;
        guildIcon_image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("guild_icon_guild" + iconID);
        // "N0" adds group separators and drops decimals, so 1234567 shows as "1,234,567" under a
        // culture that uses commas.
        totalPower_text.text = Localization.GetString("024000119") + GameAPI.Instance.GetSystem_Corps_War_City_List().corps_city_list[castleKey].total_power.ToString("N0");
        guildLevel_text.text = "Lv." + GameAPI.Instance.GetSystem_Corps_War_City_List().corps_city_list[castleKey].corps_level;
        castleName_image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("War_Name_0" + (index + 1));

        //設置按鈕及狀態
        SetButton();

        // SetButton must run first because this branch reads startBattle_btn.activeSelf. Outside
        // stage 4 the GoToAttack case never turns startBattle_btn on, so the half-alpha mask and
        // fire appear whenever the status is GoToAttack. In every other case the mask is hidden.
        if (status != (int)AttackBtnStatus.GoToAttack || GameAPI.Instance.GetSystem_Corps_War_City_List().stage == 4) {
            attackingMask_image.transform.SetAlpha(0);
        } else if (status == (int)AttackBtnStatus.GoToAttack && !startBattle_btn.activeSelf) {
            attackingMask_image.transform.SetAlpha(0.5f);
            fire_particle.gameObject.SetActive(true);
            fire_particle.Play();
        }
    }
    #endregion

    private void SetButton() {
        //非進行中，按鈕關閉
        if (GameAPI.Instance.GetSystem_Corps_War_City_List().stage == 4) {
            startBattle_btn.SetActive(false);
            goGuildBattle_btn.SetActive(false);
            battleEffect_image.gameObject.SetActive(false);
            return;
        }

        // Both action buttons are turned off first so that the switch can turn on at most one of
        // them.
        startBattle_btn.SetActive(false);
        goGuildBattle_btn.SetActive(false);
        castleInfo_btn.SetActive(true);

        //決定按鈕種類
        switch (status) {
            //可占領
            case (int)AttackBtnStatus.SelectAttackTarget:
                // Occupying is offered only for positions up to 2; for example, position 3 with
                // SelectAttackTarget shows no start button.
                if (myPosition <= 2) {
                    startBattle_btn.SetActive(true);
                }

                break;
            //可參戰
            case (int)AttackBtnStatus.GoToDefance:
                startBattle_btn.SetActive(true);

                break;
            //可攻略
            case (int)AttackBtnStatus.GoToAttack:
                goGuildBattle_btn.SetActive(true);

                break;
        }

        // The labels are set even when the buttons stay hidden; the start button reads "024000120"
        // for occupy and "024000121" for join.
        Utility.GetComponent<Text>(startBattle_btn, "Btn_Text").text = Localization.GetString((status == (int)AttackBtnStatus.SelectAttackTarget) ? "024000120" : "024000121");
        Utility.GetComponent<Text>(goGuildBattle_btn, "Btn_Text").text = Localization.GetString("024000122");

        //決定顏色
        string attackBtn_flag = (status == (int)AttackBtnStatus.SelectAttackTarget)
                                ? CONST.COMMON_BUTTON_RED_TYPE_ONE
                                : CONST.COMMON_BUTTON_YELLOW_TYPE_ONE;

        Utility.GetComponent<Image>(startBattle_btn, "Btn_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(attackBtn_flag);

        //設置閃閃特效
        battleEffect_image.gameObject.SetActive(((status == (int)AttackBtnStatus.SelectAttackTarget) && startBattle_btn.activeSelf));
    }

    #region API Callback
    /// <summary>
    /// Wraps the single reward from the last Select_Attack_City response in a one-element array for
    /// the obtain popup.
    /// </summary>
    private void ShowCommonObtain() {
        CLASS.ItemInfo[] reward = new CLASS.ItemInfo[1];
        var receive = GameAPI.Instance.GetSystem_Select_Attack_City().receive_list;
        reward[0] = new CLASS.ItemInfo(receive.reward_id, (ENUM.ItemOneSlotType)receive.reward_type, receive.quantity, receive.reward_lv);

        MonoBehaviourSingleton<GameManager>.Instance.ShowCommonObtain(reward, true);
    }

    /// <summary>
    /// 占領攻城
    /// </summary>
    private void OnAttackCity() {
        // Runs only from the confirm dialog that OnClick opens.
        GameAPI.Instance.System_Select_Attack_City(castleKey, OnSystem_Select_Attack_City);
    }

    /// <summary>
    /// A failed call changes nothing. A successful one leaves this slot's cached status as it was
    /// and asks the lobby to refresh the castle status.
    /// </summary>
    private void OnSystem_Select_Attack_City(bool isSuccess, int errorCode, object userData) {
        if (isSuccess) {
            ShowCommonObtain();
            MonoBehaviourSingleton<PanelManager>.Instance.GetPopPanelScript<Popup_GuildLobby>(ENUM.PopPanelType.GuildLobby).UpdateCastleStatus();

            // Gives the same mask and fire look that SetCastleInfo uses for a castle under attack.
            attackingMask_image.transform.SetAlpha(0.5f);
            fire_particle.gameObject.SetActive(true);
            fire_particle.Play();
        }
    }
    #endregion

    #endregion

    #region OnClick Events
    private void OnClick(GameObject btn) {
        AudioManager.Instance.PlayEffect(CONST.SE_Common);

        if (btn == startBattle_btn) {

            // The position is checked again so a click can't occupy from a slot that is past
            // position 2.
            if (status == (int)AttackBtnStatus.SelectAttackTarget && myPosition <= 2) {

                MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("024000410", castleName), OnAttackCity, null);
            } else if (status == (int)AttackBtnStatus.GoToDefance) {
                MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.GuildLobby);

                // The last argument passed to the war panel is 0 (AttackBtnStatus.Null) when
                // joining, while the attack path below passes 1.
                MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(ENUM.GamePanelType.GuildWar, ENUM.PanelType.Main, castleKey, (int)AttackBtnStatus.Null);
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.GuildWar);
            }

        } else if (btn == goGuildBattle_btn) {
            if (status == (int)AttackBtnStatus.GoToAttack) {
                MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.GuildLobby);

                MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(ENUM.GamePanelType.GuildWar, ENUM.PanelType.Main, castleKey, 1);
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.GuildWar);
            }

        } else if (btn == castleInfo_btn || btn == gameObject) {
            // The index is passed along with the key so the lobby can show the detail for this
            // castle.
            MonoBehaviourSingleton<PanelManager>.Instance.GetPopPanelScript<Popup_GuildLobby>(ENUM.PopPanelType.GuildLobby).ShowCastleDetail(castleKey, index);
        }
    }
    #endregion

    #region IReset
    public void Reset() {
        //離開遊戲時[toTitle]需要空值
        castle_rawImage.texture = null;
        // Hides the fire so a reused slot does not carry the effect over; SetCastleInfo turns it
        // on again only in the attack case.
        fire_particle.gameObject.SetActive(false);
    }
    #endregion

    #region Class Variables

    /// <summary>
    /// The integer values must match the button_status numbers in the city list, because the code
    /// compares them as ints.
    /// </summary>
    private enum AttackBtnStatus {
        Null = 0,
        SelectAttackTarget = 1, // 占領
        GoToDefance = 2,        // 參戰
        GoToAttack = 3          // 攻略
    }

    #endregion
}
