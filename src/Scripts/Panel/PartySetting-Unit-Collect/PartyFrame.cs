/*
 * Shows one character card in the party and collection grids and handles taps on it. SetFromPanel
 * records the opening panel and the party slot. SetUnitInfo then fills the name, stars and level
 * and switches between the owned page (power, party stamp) and the unowned page (fragment bar,
 * lock). Textures load lazily: OnBecameVisible calls SetUnitTexture once per ID, and after three
 * seconds off-screen Update, or Reset, frees them through CleanUnitTexture. OnClicked sends taps
 * to the PartyUnitSelect_Main panel, to fragment merging through GameAPI, or to placing this
 * character in the active party. A successful merge plays the LockOnShow unlock sequence.
 */
using UnityEngine;
using System.Collections.Generic;
using ENUM;
using DG.Tweening;
using ElneRo;
public class PartyFrame : MonoBehaviourExtend, IReset
{
    public UnityEngine.UI.RawImage character_Texture;
    public GameObject uncollected_Obj;
    public GameObject character_Obj;
    public GameObject noCharacter_Obj;
    public GameObject use_Obj;
    public GameObject unused_Obj;
    public UnityEngine.UI.Image grade_Image;
    public UnityEngine.UI.Image fragBar_Image;
    public UnityEngine.UI.Image crewStamp_Image;
    public UnityEngine.UI.Text name_Text;
    GamePanelType fromPanel;
    /// <summary>
    /// The party slot that the use button fills. See OnClicked for when another empty slot replaces
    /// it.
    /// </summary>
    int select_index;
    string m_ID;
    public string CharacterID { get { return m_ID; } }
    public StarControl mStarControl;
    public StarControl mQualityControl;
    public UnityEngine.UI.Text level_Text;
    public UnityEngine.UI.RawImage characterName_Texture;
    public GameObject powerRect_Obj;
    public GameObject gotPage_Obj;
    public GameObject collectPage_Obj;
    public UnityEngine.UI.Image charBg_Image;
    public GameObject lock_Obj;
    public UnityEngine.UI.Image lockWord_Image;
    public GameObject particle_obj;
    public GameObject charDetail_Btn;
    public GameObject redPoint_Obj;

    /// <summary>
    /// Quality display rows, keyed by the unit's quality level as a string. Reloaded on every
    /// SetUnitInfo; the name colour and SetTalent depend on it.
    /// </summary>
    Dictionary<string, MasterClass.Quality_Disp_Data> master_qualityDisp;

    /// <summary>
    /// The position the character texture returns to before each load.
    /// </summary>
    Vector2 defualtPosi = new Vector2(-60, -105);

    void Start()
    {
        EventListener.Get(use_Obj).onClick = OnClicked;
        EventListenerScroll.Get(charDetail_Btn).onClick = OnClicked;
        EventListener.Get(lock_Obj).onClick = OnClicked;
        EventListener.Get(charDetail_Btn).onDrag = OnDrag;
    }

    #region reset and lazy loading
    public void Reset()
    {
        CleanUnitTexture();
    }

    /// <summary>
    /// Seconds a card may stay off-screen before its textures are freed.
    /// </summary>
    const float cleanTime = 3f;
    float countTime;
    bool startCountInvisible = false;
    /// <summary>
    /// countTime grows only while the card is off-screen. CleanUnitTexture clears
    /// startCountInvisible, so the release runs once, and countTime is zeroed again only in
    /// OnBecameVisible.
    /// </summary>
    void Update()
    {
        if (startCountInvisible)
        {
            countTime += Time.deltaTime;
            if (countTime >= cleanTime)
            {
                CleanUnitTexture();
            }
        }
    }
    #endregion

    public void SetFromPanel(GamePanelType type, int index)
    {
        select_index = index;
        fromPanel = type;
    }

    public void SetEmpty()
    {
        noCharacter_Obj.SetActive(true);
        redPoint_Obj.SetActive(false);
        character_Obj.SetActive(false);
        m_ID = string.Empty;
    }

    bool isInCollectTab;

    public void SetUnitInfo(string id, bool isCollect, bool redpoint = false)
    {
        master_qualityDisp = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Quality_Disp_Data>>(MasterData.quality_disp_data);
        isInCollectTab = isCollect;
        // A new ID clears isAlreadySet, so the next OnBecameVisible loads that character's
        // textures. The same ID keeps what is already loaded.
        if (id != m_ID)
        {
            m_ID = id;
            isAlreadySet = false;
        }
        // The quality tag is added only for units in the player's unit_data. Otherwise name_Text
        // keeps its previous text.
        if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.ContainsKey(id))
        {
            string pre_name = Localization.GetString((MonoBehaviourSingleton<DataManager>.Instance.GetCharacterData(id).name).ToString());
            string quility_name = master_qualityDisp[MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data[id].quality_lv.ToString()].quality_tag;
            name_Text.text = pre_name + (Utility.StringCheck(quility_name) ? (quility_name) : string.Empty);
        }

        bool hasUnit = MonoBehaviourSingleton<DataManager>.Instance.HasCharacter(id);
        redPoint_Obj.SetActive(redpoint);
        uncollected_Obj.SetActive(!hasUnit);
        character_Obj.SetActive(true);


        gotPage_Obj.SetActive(isCollect);
        collectPage_Obj.SetActive(!isCollect);

        // The collected branch looks up unit_data[id] directly, which requires the unit to be in
        // the player's unit_data.
        if (isCollect)
        {
            name_Text.color = CONST.characterQualityDic[(CharacterQuality)master_qualityDisp[MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data[id].quality_lv.ToString()].equip_frame];
            var unitData = MonoBehaviourSingleton<DataManager>.Instance.GetUnitData(m_ID);
            mStarControl.SetAmount(unitData.star_lv);
            level_Text.text = "Lv." + unitData.lv;
            lock_Obj.SetActive(false);
            SetCollectedInfo();
        }
        else
        {
            mStarControl.SetAmount(0);
            level_Text.text = string.Empty;
            lock_Obj.SetActive(true);

            SetUncollectedInfo();
        }
    }

    public void SetUnitTexture(string id)
    {
        // The texture stays hidden and fully transparent until the load callback gives it a
        // colour.
        character_Texture.gameObject.SetActive(false);
        character_Texture.color = new Color(0, 0, 0, 0);
        character_Texture.transform.localPosition = defualtPosi;
        characterName_Texture.gameObject.SetActive(false);
        grade_Image.gameObject.SetActive(true);
        // The callback reads m_ID and isInCollectTab when loading finishes, not the id passed in,
        // so it tints for whatever the card shows at that time. Unowned cards get the same dim
        // grey as in SetUncollectedInfo: alpha 178/255 once enough fragments are held, and 200/255
        // otherwise.
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacter(id, character_Texture, delegate
        {
            if (!isInCollectTab)
            {
                int nCurrentFragment = MonoBehaviourSingleton<DataManager>.Instance.GetCharacterFrag(m_ID);
                int nWantFragment = MonoBehaviourSingleton<DataManager>.Instance.GetCharacterData(m_ID).frag_replace;
                if (nCurrentFragment >= nWantFragment)
                {
                    characterName_Texture.color = new Color(1f, 1f, 1f, 1f);
                    character_Texture.color = new Color(80f / 255, 80f / 255, 80f / 255, 178f / 255);
                }
                else
                {
                    characterName_Texture.color = new Color(1f, 1f, 1f, 0.5f);
                    character_Texture.color = new Color(80f / 255, 80f / 255, 80f / 255, 200f / 255);
                }
            }
            else
            {
                character_Texture.color = Color.white;
            }
        });
        MonoBehaviourSingleton<GameManager>.Instance.SetCharTexture(CharDisplayType.narrow, id, character_Texture);
        // Name art is shown at native size, scaled to 70%.
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterName(id, characterName_Texture, delegate
        {
            characterName_Texture.SetNativeSize();
            characterName_Texture.transform.localScale = new Vector3(0.7f, 0.7f, 1);
        }
        );

        // Marked as set right after the requests, before the loads finish, so OnBecameVisible does
        // not request again while they are in flight.
        isAlreadySet = true;
    }
    /// <summary>
    /// Drops both texture references and clears the timer and isAlreadySet, so the next
    /// OnBecameVisible reloads them.
    /// </summary>
    public void CleanUnitTexture()
    {
        character_Texture.gameObject.SetActive(false);
        characterName_Texture.gameObject.SetActive(false);
        grade_Image.gameObject.SetActive(false);
        characterName_Texture.texture = null;
        character_Texture.texture = null;
        startCountInvisible = false;
        isAlreadySet = false;
    }

    /// <summary>
    /// Sets the grade sprite and a two-colour background gradient from the quality's equip_frame,
    /// read from CONST by CharacterQuality. Needs master_qualityDisp loaded and mid present in
    /// unit_data.
    /// </summary>
    void SetTalent(string mid)
    {
        grade_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.GetTalentImage(mid);
        charBg_Image.gameObject.GetComponent<UnityEngine.UI.Extensions.Gradient>().vertex1 = CONST.characterQualityGradientDic[(CharacterQuality)master_qualityDisp[MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data[mid].quality_lv.ToString()].equip_frame][0];
        charBg_Image.gameObject.GetComponent<UnityEngine.UI.Extensions.Gradient>().vertex2 = CONST.characterQualityGradientDic[(CharacterQuality)master_qualityDisp[MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data[mid].quality_lv.ToString()].equip_frame][1];
    }
    /// <summary>
    /// Refreshes the power readout from the current unit_data entry for m_ID and sets the red
    /// point.
    /// </summary>
    public void UpdataPower(bool red)
    {
        MonoBehaviourSingleton<ObjValueManager>.Instance.SetText(powerRect_Obj, Localization.GetString("036000033"), MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data[m_ID].power.ToString());
 
        redPoint_Obj.SetActive(red);
    }

    void SetCollectedInfo()
    {
        MonoBehaviourSingleton<ObjValueManager>.Instance.SetText(powerRect_Obj, Localization.GetString("036000033"), MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data[m_ID].power.ToString());
        bool isInParty = MonoBehaviourSingleton<DataManager>.Instance.IsCharacterInParty(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().use_party.ToString(), m_ID);
        SetTalent(m_ID);
        charBg_Image.sprite = null;

        characterName_Texture.color = Color.white;
        character_Texture.color = Color.white;

        // The not-in-party marker appears only when the card was opened from the Party panel and
        // this character is not in the active party. The active party is the one keyed by
        // use_party as a string.
        if (fromPanel == GamePanelType.Party)
        {
            if (isInParty)
            {
                unused_Obj.SetActive(false);
            }
            else
            {
                unused_Obj.SetActive(true);
            }
        }
        else
        {
            unused_Obj.SetActive(false);
        }

        crewStamp_Image.gameObject.SetActive(isInParty);
    }

    void SetUncollectedInfo()
    {
        int nCurrentFragment = MonoBehaviourSingleton<DataManager>.Instance.GetCharacterFrag(m_ID);
        int nWantFragment = MonoBehaviourSingleton<DataManager>.Instance.GetCharacterData(m_ID).frag_replace;
        crewStamp_Image.gameObject.SetActive(false);

        Utility.GetComponent<UnityEngine.UI.Text>(uncollected_Obj, "FragmentBar/Amount_Text").text = nCurrentFragment + "/" + nWantFragment;
        // Fill is held divided by needed. For example, 3 of 10 fragments gives 0.3, and Image
        // clamps fill to the 0..1 range, so 12 of 10 shows full. When zero fragments are held, the
        // division is skipped.
        fragBar_Image.fillAmount = nCurrentFragment > 0 ? (float)nCurrentFragment / nWantFragment : 0;
        unused_Obj.SetActive(false);

        grade_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.GetTalentImage(m_ID);
        // Having enough fragments to merge switches the card to the unlock look with particles.
        // Otherwise it gets a darker gradient and the lock icon.
        if (nCurrentFragment >= nWantFragment)
        {
            characterName_Texture.color = new Color(1f, 1f, 1f, 1f);
            character_Texture.color = new Color(80f / 255, 80f / 255, 80f / 255, 178f / 255);
            charBg_Image.color = Color.white;
            charBg_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("member_chr_unlock_bottom");
            charBg_Image.gameObject.GetComponent<UnityEngine.UI.Extensions.Gradient>().vertex1 = new Color(1, 1, 1);
            charBg_Image.gameObject.GetComponent<UnityEngine.UI.Extensions.Gradient>().vertex2 = new Color(1, 1, 1);
            particle_obj.SetActive(true);
            lockWord_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("member_chr_unlock");
        }
        else
        {
            characterName_Texture.color = new Color(1f, 1f, 1f, 0.5f);
            character_Texture.color = new Color(80f / 255, 80f / 255, 80f / 255, 200f / 255);
            charBg_Image.color = Color.white;
            charBg_Image.sprite = null;
            charBg_Image.gameObject.GetComponent<UnityEngine.UI.Extensions.Gradient>().vertex1 = new Color(70f / 255, 70f / 255, 55f / 255, 1f);
            charBg_Image.gameObject.GetComponent<UnityEngine.UI.Extensions.Gradient>().vertex2 = new Color(195f / 255, 170f / 255, 165f / 255, 1f);
            particle_obj.SetActive(false);
            lockWord_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("equipment_icon_lock");
        }

    }

    /// <summary>
    /// Dragging the detail button while the selection panel shows its detail frame calls
    /// ShowDetailFrame with 0 and an empty ID.
    /// </summary>
    void OnDrag(GameObject go, Vector2 delta)
    {
        if (MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<PartyUnitSelect_Main>(GamePanelType.PartyUnitSelect, PanelType.Main).isShowDetail)
        {
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<PartyUnitSelect_Main>(GamePanelType.PartyUnitSelect, PanelType.Main).ShowDetailFrame(0, string.Empty);
        }
    }
    void OnClicked(GameObject go)
    {
        // Taps are ignored while the selection panel's isShowing is set. LockOnShow sets it for
        // the unlock sequence.
        if (!MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<PartyUnitSelect_Main>(GamePanelType.PartyUnitSelect, PanelType.Main).isShowing)
        {
            if (go != lock_Obj)
            {
                MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Common);
            }
            if (go == charDetail_Btn)
            {
                // gotPage_Obj is active only for collected cards, so this tests ownership as
                // SetUnitInfo left it.
                if (gotPage_Obj.activeSelf)
                {
                    if (fromPanel == GamePanelType.Party)
                    {
                    }
                    else
                    {
                        // From any other panel, the detail frame opens at the card's x position.
                        // The use button state matches whether the unit is already in the active
                        // party.
                        bool isInParty = MonoBehaviourSingleton<DataManager>.Instance.IsCharacterInParty(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().use_party.ToString(), m_ID);
                        MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<PartyUnitSelect_Main>(GamePanelType.PartyUnitSelect, PanelType.Main).ChangeUseBtnState(isInParty);
                        MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<PartyUnitSelect_Main>(GamePanelType.PartyUnitSelect, PanelType.Main).ShowDetailFrame(gameObject.transform.position.x, m_ID);
                    }
                }
                else
                {
                    //玩家尚未獲得
                    int nCurrentFragment = MonoBehaviourSingleton<DataManager>.Instance.GetCharacterFrag(m_ID);
                    int nWantFragment = MonoBehaviourSingleton<DataManager>.Instance.GetCharacterData(m_ID).frag_replace;
                    // For an unowned unit, enough fragments merges them through GameAPI; otherwise
                    // the unit info panel opens.
                    if (nCurrentFragment >= nWantFragment)
                    {
                        MonoBehaviourSingleton<GameAPI>.Instance.Player_Unit_Merge_Fragment(int.Parse(m_ID), OnPlayerUnitMergeFragment);
                    }
                    else
                    {
                        MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(GamePanelType.PartyUnitInfo, PanelType.Main, new object[] { m_ID });
                        MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(GamePanelType.PartyUnitInfo);
                    }
                }

                // From the Party panel, every detail tap also opens the unit info panel, after
                // whatever the branch above did.
                if (fromPanel == GamePanelType.Party)
                {
                    MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(GamePanelType.PartyUnitInfo, PanelType.Main, new object[] { m_ID });
                    MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(GamePanelType.PartyUnitInfo);
                }
            }
            else if (go == use_Obj)
            {
                // A value of 0 marks an empty slot. If the chosen slot is empty, the first empty
                // slot is used instead, and an occupied chosen slot is overwritten. For example,
                // party [5,0,0] with select_index 2 writes to slot 1, and with select_index 0 it
                // replaces the 5.
                if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().party_data[MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().use_party.ToString()][select_index] == 0)
                {
                    for (int i = 0; i < MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().party_data[MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().use_party.ToString()].Length; i++)
                    {
                        if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().party_data[MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().use_party.ToString()][i] == 0)
                        {
                            select_index = i;
                            break;
                        }
                    }
                }
                // The ID is parsed as an int and written into the active party's slot. Then both
                // panels are refreshed and the Party panel is shown.
                MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().party_data[MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().use_party.ToString()][select_index] = int.Parse(m_ID);
                MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<PartyUnitSelect_Main>(GamePanelType.PartyUnitSelect, PanelType.Main).ResetCharObj();
                MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Party_Main>(GamePanelType.Party, PanelType.Main).SetAllInfo(m_ID, select_index);
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(GamePanelType.Party);
            }
            else if (go == lock_Obj)
            {
                // The lock merges when there are enough fragments; otherwise it shows a toast for
                // 1 second.
                int nCurrentFragment = MonoBehaviourSingleton<DataManager>.Instance.GetCharacterFrag(m_ID);
                int nWantFragment = MonoBehaviourSingleton<DataManager>.Instance.GetCharacterData(m_ID).frag_replace;
                if (nCurrentFragment >= nWantFragment)
                {
                    MonoBehaviourSingleton<GameAPI>.Instance.Player_Unit_Merge_Fragment(int.Parse(m_ID), OnPlayerUnitMergeFragment);
                }
                else
                {
                    MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("016000048"), 1.0f);
                }

            }
        }
    }

    /// <summary>
    /// Only a successful merge plays the unlock sequence. A failure leaves the card as it was.
    /// </summary>
    void OnPlayerUnitMergeFragment(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            LockOnShow();
        }
    }

    public UnityEngine.UI.Image whiteBack_Image;
    public UnityEngine.UI.Image white_Image;
    public UnityEngine.UI.Image yellow_Image;
    public ParticleSystem explosion_Particle;
    /// <summary>
    /// Sets isShowing first so OnClicked ignores taps while this runs. The white overlay fades in
    /// over 1 s, then the lock and particles hide with a sound, the overlay snaps clear and the
    /// explosion plays. 1.5 s later the yellow layer hides, frag_replace fragments are deducted,
    /// and the panel switches to the got page for this ID.
    /// </summary>
    void LockOnShow()
    {
        MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<PartyUnitSelect_Main>(GamePanelType.PartyUnitSelect, PanelType.Main).isShowing = true;
        yellow_Image.gameObject.SetActive(true);
        whiteBack_Image.gameObject.SetActive(true);
        Sequence s = DOTween.Sequence();
        s.Append(white_Image.DOColor(new Color(1, 1, 1, 1), 1f))
            .AppendCallback(() =>
            {
                lock_Obj.SetActive(false);
                particle_obj.SetActive(false);
                MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_sh_un01");
            })
            .Append(white_Image.DOColor(new Color(1, 1, 1, 0), 0f))
            .AppendCallback(() => explosion_Particle.Play())
            .AppendInterval(1.5f)
            .AppendCallback(() =>
            {
                yellow_Image.gameObject.SetActive(false);
                MonoBehaviourSingleton<DataManager>.Instance.DeductCharacterFrag(m_ID, MonoBehaviourSingleton<DataManager>.Instance.GetCharacterData(m_ID).frag_replace);
                MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<PartyUnitSelect_Main>(GamePanelType.PartyUnitSelect, PanelType.Main).turnToGetPage(m_ID);
            });
    }

    /// <summary>
    /// True once textures have been requested for m_ID. Cleared by a new ID or by CleanUnitTexture.
    /// </summary>
    bool isAlreadySet;
    /// <summary>
    /// Unity calls this and OnBecameInvisible as the object's renderer enters or leaves a camera's
    /// view. Coming back into view cancels the release timer. Textures load only if none are set
    /// and Utility.StringCheck accepts m_ID.
    /// </summary>
    void OnBecameVisible()
    {
        startCountInvisible = false;
        countTime = 0;
        if (!isAlreadySet && Utility.StringCheck(m_ID))
        {
            SetUnitTexture(m_ID);
        }
    }

    void OnBecameInvisible()
    {
        startCountInvisible = true;
    }
}
