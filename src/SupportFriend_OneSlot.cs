/*
 * Fills one support-friend card from master data and from the friend's stage-support record, and
 * handles clicks on the card and on its add-friend button. SetSupportFriendInfo must run before
 * anything reads supportData, because it stores the friend key that the lookup uses. Clicking the
 * card enters the stage with the current party and this friend, and it goes to battle only on
 * success. Clicking the add-friend button sends a friend request unless the friend list is full.
 * Reset clears only the loaded images.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Events;
using ElneRo;
using ENUM;
using APIClass;
using MasterClass;

public class SupportFriend_OneSlot : MonoBehaviour, IReset
{
    public GameObject usedMask_obj;
    public GameObject used_obj;
    public GameObject addFriend_btn;

    public Image friendIcon_image;
    public Image rarity_image;

    public RawImage unitName_rawImage;
    public RawImage unit_rawImage;

    public Text friendName_text;
    public Text lv_text;
    public Text unitName_text;
    public Text power_text;
    public TextGradient bg_gradient;

    public StarControl mStarControl;

    private string stage_key;
    private string friend_key;

    /// <summary>
    /// Looked up again on every access instead of cached, so a write such as is_friend_applied
    /// lands on the shared API record. Reading it before friend_key is set fails at the keyed
    /// lookup.
    /// </summary>
    private Player_Stage_Support.Support_Data supportData => GameAPI.Instance.GetPlayer_Stage_Support().support_data[friend_key];
    private void Awake()
    {
        RegisterBtnEvent();
    }
    private void RegisterBtnEvent()
    {
        // The whole card is clickable; OnClick tells the card apart from the add-friend button by
        // comparing the clicked object.
        EventListenerScroll.Get(this.gameObject).onClick = OnClick;
    }

    public void SetLocalization()
    {
        Utility.GetComponent<Text>(used_obj, "Tip_Text").text = Localization.GetString("010000063");
    }

    /// <summary>
    /// 設定朋友資訊
    /// </summary>
    public void SetSupportFriendInfo(string _stageKey,string _friendKey)
    {
        
        stage_key = _stageKey;
        friend_key = _friendKey;

        SetSupportFriendUI();

        // 未申請過為朋友才註冊加為好友事件
        if (!supportData.is_friend_applied)
        {
            // An already-applied friend gets no handler from here. OnClick still re-checks the
            // flag, because a handler set earlier on this button stays attached.
            EventListenerScroll.Get(addFriend_btn).onClick = OnClick;
        }
        
    }

    /// <summary>
    /// 設定朋友UI
    /// </summary>
    private void SetSupportFriendUI()
    {
        // Both tables are keyed by string: quality data by the quality level turned into text, and
        // character data by the leader unit key.
        Dictionary<string, Quality_Disp_Data> dic_qualityData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Quality_Disp_Data>>(ENUM.MasterData.quality_disp_data);
        Dictionary<string, Character_Data> dic_characterData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Character_Data>>(ENUM.MasterData.character_data);

        // 角色偏移值
        Vector2 offset = new Vector2(-60, -105);

        friendName_text.text = DataManager.Instance.GetNickName(supportData.nickname);//朋友姓名
        friendIcon_image.sprite = supportData.is_friend ? SpriteManager.Instance.LoadSprite("story_icon_friends") : SpriteManager.Instance.LoadSprite("story_icon_notfriends");
        friendIcon_image.SetNativeSize();
        lv_text.text = "Lv." + supportData.lv;
        rarity_image.sprite = SpriteManager.Instance.GetTalentImage(supportData.leader_unit);//熟練度
        mStarControl.SetAmount(supportData.unit_star_lv);//星未等級
        // The quality level picks a row whose equip_frame is cast to CharacterQuality to choose a
        // two-colour gradient; index 0 is the top colour and index 1 is the bottom.
        bg_gradient.topColor = CONST.characterQualityGradientDic[(CharacterQuality)dic_qualityData[supportData.unit_quality_lv.ToString()].equip_frame] [0];
        bg_gradient.bottomColor = CONST.characterQualityGradientDic[(CharacterQuality)dic_qualityData[supportData.unit_quality_lv.ToString()].equip_frame] [1];
        AssetBundleManager.Instance.LoadCharacter(supportData.leader_unit, unit_rawImage, null);
        // Moves the character texture by (-60, -105) inside the card, right after its load is
        // started.
        unit_rawImage.GetComponent<RectTransform>().anchoredPosition = offset;
        GameManager.Instance.SetCharTexture(CharDisplayType.narrow, supportData.leader_unit, unit_rawImage);
        AssetBundleManager.Instance.LoadCharacterName(supportData.leader_unit, unitName_rawImage, () =>
        {
            // The size is set inside the load callback so it follows the name image once that
            // image has loaded.
            unitName_rawImage.SetNativeSize();
        });

        unitName_text.text = Localization.GetString(dic_characterData[supportData.leader_unit].name.ToString());//使用角色名稱
        unitName_text.color = CONST.characterQualityDic[(CharacterQuality)dic_qualityData[supportData.unit_quality_lv.ToString()].equip_frame];//使用角色名稱顏色
        power_text.text = Localization.GetString("010000062") + supportData.unit_power.ToString();//角色戰力值
        //設定控制顯示
        unitName_text.gameObject.SetActive(supportData.is_friend);
        // Non-friends see the add-friend button and have the character name text hidden; friends
        // see the reverse.
        addFriend_btn.gameObject.SetActive(!supportData.is_friend);
        // 設置是否已申請
        UpdateButtonState(supportData.is_friend_applied);
        //顯示特定UI
        usedMask_obj.SetActive(supportData.is_today_used);
        // A friend already used today shows both the mask and the used tip.
        used_obj.SetActive(supportData.is_today_used);
    }

    // 設置是否已申請
    private void UpdateButtonState(bool isApplied)
    {
        // An applied request shows a grey button that says it is waiting for confirmation;
        // otherwise the button is white and offers to add the friend.
        string btn_text = isApplied ? "等待確認中" : "加為好友";
        Color color = isApplied? Color.gray: Color.white;
        Utility.SetColor(addFriend_btn.transform, color);
        Utility.GetComponent<Text>(addFriend_btn, "Btn_Text").text = btn_text;        
    }

    private void OnClick(GameObject btn)
    {
        // audio
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Common);

        if (btn == this.gameObject)
        {
            // A failed enter-stage call is ignored here; only success moves on to battle.
            GameAPI.Instance.Player_Enter_Stage(stage_key, GameAPI.Instance.GetPlayer_Party().use_party, friend_key,
            (bool isSuccess, int errorCode, object userData) =>
            {
                if (isSuccess)
                {
                    GameManager.Instance.SetLastEnterStageInfoAndGotoBattle(stage_key);
                }
            });
        }
        else if (btn == addFriend_btn && supportData.is_friend_applied == false)
        {
            // 檢查是否超過好友數量上限
            if (GameAPI.Instance.GetFriend_List().friend_count >= GameAPI.Instance.GetFriend_List().friend_max_count)
            {
                // With friend_count 50 and friend_max_count 50, the request is refused with a
                // message and no API call is made.
                PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("005000019"), MessageType.Confirm);
                return;
            }

            GameAPI.Instance.Friend_Apply(friend_key, (bool isSuccess, int errorCode, object userData) =>
            {
                if (isSuccess)
                {
                    PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("005000021"), MessageType.Confirm);
                    // Setting the flag on the shared record makes later clicks skip this branch,
                    // even though the button's handler stays registered.
                    supportData.is_friend_applied = true;
                    UpdateButtonState(supportData.is_friend_applied);
                }
            });
        }
    }

    /// <summary>
    /// Only the sprite and textures are cleared; texts, colours and keys keep their values until
    /// SetSupportFriendInfo runs again.
    /// </summary>
    public void Reset()
    {
        friendIcon_image.sprite = null;
        unitName_rawImage.texture = null;
        unit_rawImage.texture = null;
    }
}
