/*
 * One gacha result shown as an egg that the player opens. SetInfo stores the reward, adds item
 * rewards to the player's items, detects a fragment that is turned into its whole character,
 * chooses the egg sprite and rarity index, and fills either the item icon or the character frame.
 * OpenEgg then runs a DOTween sequence that plays the open effect, shrinks the egg, grows and
 * fades in the icon, may pop up the new-unit panel, and tells the GachaShow main panel this slot
 * is finished. Init, also run by Reset, restores scales, hides texts and clears the flags before a
 * slot is filled again.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using APIClass;
using ElneRo;
using ENUM;

public class Egg_Slot : MonoBehaviour, IReset
{
    public GameObject egg_obj;
    public GameObject icon_obj;
    public GameObject UnitIcon_obj;
    public GameObject itemIcon_obj;
    public GameObject changeTip_obj;
    public Transform detailDescription_transform;
    public Transform info_transform;
    public Image Egg_image;
    public Text eggName_text;
    public Text universalAmount_text;

    readonly string EGG_SPRITE_NAME = "img_ui_Jinja_Magatama";
    readonly string STORYDATA_CHECK_KEY = "newbie008";

    Gacha_Draw.Draw_List eggData;

    /// <summary>
    /// Both particle arrays are indexed by talentIndex, which CheckEggColor keeps in the range 0 to
    /// 2.
    /// </summary>
    public ParticleSystem[] bg_Particle = new ParticleSystem[3];
    public ParticleSystem wholeChar_Particle;
    public ParticleSystem[] open_Particle = new ParticleSystem[3];

    /// <summary>
    /// Target scale the icon grows to when the egg opens; Init starts it at zero.
    /// </summary>
    Vector3 iconSize = new Vector3(0.8f, 0.8f, 1);
    int talentIndex = 0;
    /// <summary>
    /// isChange marks a fragment reward replaced by the full character; isOpen stops a second click
    /// from replaying the open sequence.
    /// </summary>
    bool isChange = false, isOpen = false;
    /// <summary>
    /// Set for non-item rewards and replaced fragments; it makes the whole-character particle play
    /// at the end of OpenEgg.
    /// </summary>
    bool isWhole = false;
    string reward_id = string.Empty;

    private void Awake()
    {
        // Clicks on this object open the egg, and the info panel starts in its downward
        // orientation.
        EventListener.Get(gameObject).onClick = OnClickFunction;
        ChangeItemInfoDirection(1);
    }

    public void Reset()
    {
        // Besides Init, this clears the character frame's rarity sprite and head texture under its
        // "Character" child and resets the item icon.
        Init();
        Transform rootTrans = UnitIcon_obj.transform.Find("Character");
        Utility.GetComponent<Image>(rootTrans.gameObject, "Rarity").sprite = null;
        Utility.GetComponent<RawImage>(rootTrans.gameObject, "CharHead_RawImage").texture = null;

        itemIcon_obj.GetComponent<Item_OneSlot>().Reset();
    }

    public void SetInfo(Gacha_Draw.Draw_List data)
    {
        eggData = data;
        reward_id = eggData.reward_id;

        // Item rewards are added to the player's items here, with the original reward_id, before
        // any fragment replacement is checked.
        if (MonoBehaviourSingleton<DataManager>.Instance.GetRewardType(eggData.reward_type) == GACHA_REWARD_TYPE.Item)
        {
            MonoBehaviourSingleton<DataManager>.Instance.AddPlayerItem(reward_id, data.reward_qty);
        }

        //check gacha orign item for fragment
        if (MonoBehaviourSingleton<DataManager>.Instance.CheckRePlaceFrag(eggData))
        {
            isChange = true;
            Utility.GetComponent<Text>(changeTip_obj, "Msg_Text").text = Localization.GetString("023000032");
            // Stripping the prefix turns an id such as "frag_x" into "x", so all later character
            // lookups use the whole character's id.
            reward_id = data.reward_id.Replace("frag_", string.Empty);
            isWhole = true;
        }

        // Units and replaced fragments are coloured by rarity; for a plain item isUnit is false
        // and the universal egg sprite is used.
        CheckEggColor(GetRewardTalent(), MonoBehaviourSingleton<DataManager>.Instance.GetRewardType(eggData.reward_type) == GACHA_REWARD_TYPE.Unit || isChange);

        if (MonoBehaviourSingleton<DataManager>.Instance.GetRewardType(eggData.reward_type) == GACHA_REWARD_TYPE.Item && !isChange)
        {
            itemIcon_obj.GetComponent<Item_OneSlot>().SetInfoRoot("Info/");

            // Card_Material and Decomposition items also pass reward_lv; other items use the
            // overload without a level.
            if (MonoBehaviourSingleton<DataManager>.Instance.GetItemType(reward_id) == (int)ItemType.Card_Material
                || MonoBehaviourSingleton<DataManager>.Instance.GetItemType(reward_id) == (int)ItemType.Decomposition)
                itemIcon_obj.GetComponent<Item_OneSlot>().SetInfo(reward_id, eggData.reward_qty, eggData.reward_lv, ItemOneSlotType.Item).EnableLongPressShowItemDetail();
            else
                itemIcon_obj.GetComponent<Item_OneSlot>().SetInfo(reward_id, eggData.reward_qty, ItemOneSlotType.Item).EnableLongPressShowItemDetail();
            // Item eggs show a smaller egg image; Init puts it back to full scale.
            Egg_image.transform.localScale = new Vector3(0.7f, 0.7f, 1);
        }
        else
        {
            // Any reward that is not a plain item lands here, not only units: the main panel is
            // told to update units and the frame shows the character at level, star and quality 1.
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<GachaShow_Main>(GamePanelType.GachaShow, PanelType.Main).SetUpdateUnit(true);
            isWhole = true;
            universalAmount_text.text = Utility.LoadString(MonoBehaviourSingleton<DataManager>.Instance.GetCharacterData(reward_id).frag_replace);
            UnitIcon_obj.GetComponent<CharacterFrame>().SetInfo(reward_id, lv:1, star_lv: 1, quality_lv: 1);
        }

        // The two icons use the same condition negated, so exactly one of them is active.
        itemIcon_obj.SetActive(MonoBehaviourSingleton<DataManager>.Instance.GetRewardType(eggData.reward_type) == GACHA_REWARD_TYPE.Item && !isChange);
        UnitIcon_obj.SetActive(MonoBehaviourSingleton<DataManager>.Instance.GetRewardType(eggData.reward_type) != GACHA_REWARD_TYPE.Item || isChange);
        eggName_text.text = (MonoBehaviourSingleton<DataManager>.Instance.GetRewardType(eggData.reward_type) == GACHA_REWARD_TYPE.Item && !isChange) ? MonoBehaviourSingleton<DataManager>.Instance.GetItemName(reward_id) : MonoBehaviourSingleton<DataManager>.Instance.GetCharacterName(reward_id);
    }

    /// <summary>
    /// Plain items return their item talent plus 10 (item talent 3 gives 13); units and replaced
    /// fragments return the character's talent.
    /// </summary>
    private int GetRewardTalent()
    {
        return (MonoBehaviourSingleton<DataManager>.Instance.GetRewardType(eggData.reward_type) == GACHA_REWARD_TYPE.Item && !isChange) ?
            MonoBehaviourSingleton<DataManager>.Instance.GetItemTalent(reward_id) + 10 : MonoBehaviourSingleton<DataManager>.Instance.GetCharacterData(reward_id).talent;
    }

    /// <summary>
    /// R gives sprite 1 and index 0, SR sprite 2 and index 1, SSR and UR share sprite 3 and index
    /// 2, and any other talent falls back to sprite 1 and index 0. For non-units talentIndex keeps
    /// its earlier value, because Init does not reset it.
    /// </summary>
    private void CheckEggColor(int talent,bool isUnit)
    {
        string eggColorSpriteName = "icon_universal";
        if (isUnit)
        {
            switch ((CharacterTalent)talent)
            {
                case CharacterTalent.R:
                    eggColorSpriteName = EGG_SPRITE_NAME + "1";
                    talentIndex = 0;
                    break;
                case CharacterTalent.SR:
                    eggColorSpriteName = EGG_SPRITE_NAME + "2";
                    talentIndex = 1;
                    break;
                case CharacterTalent.SSR:
                case CharacterTalent.UR:
                    eggColorSpriteName = EGG_SPRITE_NAME + "3";
                    talentIndex = 2;
                    break;
                default:
                    eggColorSpriteName = EGG_SPRITE_NAME + "1";
                    talentIndex = 0;
                    break;
            }
        }

        Egg_image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(eggColorSpriteName);
    }

    /// <summary>
    /// &amp;&amp; binds tighter than ||, so this is true for every egg while the story event is
    /// unfinished, and afterwards only for a unit or replaced fragment whose talent is UR or
    /// higher.
    /// </summary>
    private bool CheckSpAnimation()
    {
        if (!MonoBehaviourSingleton<EventManager>.Instance.IsEventFinished(STORYDATA_CHECK_KEY) ||
            (MonoBehaviourSingleton<DataManager>.Instance.GetRewardType(eggData.reward_type) == GACHA_REWARD_TYPE.Unit || isChange) &&
            MonoBehaviourSingleton<DataManager>.Instance.GetCharacterData(reward_id).talent >= (int)CharacterTalent.UR)
            return true;

        return false;
    }

    private void OnClickFunction(GameObject btn)
    {
        if (!isOpen)
            OpenEgg(false);
    }

    public void ChangeItemInfoDirection(int dir)
    {
        // dir 1 forces y to positive, so repeating it changes nothing (y -40 becomes 40 and stays
        // 40).
        if (dir == 1)//down
        {
            Vector3 _pos = detailDescription_transform.localPosition;
            _pos.y = System.Math.Abs(_pos.y);
            detailDescription_transform.localPosition = _pos;

            Vector3 _scale = detailDescription_transform.localScale;
            _scale.y = System.Math.Abs(_scale.y);
            detailDescription_transform.localScale = _scale;

            _scale = info_transform.localScale;
            _scale.y = System.Math.Abs(_scale.y);
            info_transform.localScale = _scale;
        }
        else//up
        {
            Vector3 _pos = detailDescription_transform.localPosition;
            _pos.y = -_pos.y;
            detailDescription_transform.localPosition = _pos;

            Vector3 _scale = detailDescription_transform.localScale;
            _scale.y = -_scale.y;
            detailDescription_transform.localScale = _scale;

            _scale = info_transform.localScale;
            _scale.y = -_scale.y;
            info_transform.localScale = _scale;
        }
    }

    /// <summary>
    /// Timeline: the first callback runs at once, then a 0.5 s wait, the egg scales to zero, and
    /// over 1 s the icon grows to iconSize while its alpha tweens from 0 to 1; the last callback
    /// runs at about 1.5 s. isOpen is set at the start, so clicks during the sequence are ignored,
    /// but direct calls are not guarded.
    /// </summary>
    public void OpenEgg(bool skip)
    {
        var sequence = DOTween.Sequence();
        float alpha = 0;

        sequence.PrependCallback(()=> {
            isOpen = true;
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("gacha_open");
            open_Particle[talentIndex].Play();
            StopAnima();
            // Puts the "Animation" child back at the origin once the egg animation is stopped.
            Utility.GetGameObject(gameObject, "Animation").transform.localPosition = Vector3.zero;
        }).AppendInterval(0.5f).AppendCallback(()=> {
            egg_obj.GetComponent<RectTransform>().localScale = Vector2.zero;
        }).Append(icon_obj.GetComponent<RectTransform>().DOScale(iconSize, 1).SetEase(Ease.OutElastic))
            .Join(DOTween.To(() => alpha, x => alpha = x, 1, 1).SetEase(Ease.OutBack)
            .OnUpdate(()=>{
                // The tween only writes the local alpha, so each update copies it onto the icon's
                // graphics.
                Utility.SetAlpha(icon_obj.transform, alpha);
            })).AppendCallback(() =>{
                // skip only suppresses the new-unit popup; the name, change tip, list removal and
                // particle still happen.
                if (CheckSpAnimation() && !skip)
                {
                    MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(PopPanelType.GetNewUnit, new object[] { reward_id });
                    MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(PopPanelType.GetNewUnit);
                }
                eggName_text.gameObject.SetActive(true);
                changeTip_obj.SetActive(isChange);

                // Removing this slot from the main panel's list lets that panel check whether
                // every egg has been opened.
                MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<GachaShow_Main>(GamePanelType.GachaShow, PanelType.Main).RemoveFormListAndCheckEnd(gameObject);
                if(isWhole)
                    wholeChar_Particle.Play();
            });
    }

    public void PlayBgParticle()
    {
        // Uses the talentIndex chosen in SetInfo, so it should run after SetInfo.
        bg_Particle[talentIndex].Play();
    }

    public void PlayAnima()
    {
        // Needs an Animation component on this object that holds an "eggmove" clip.
        gameObject.GetComponent<Animation>().Play("eggmove");
    }
    public void StopAnima()
    {
        gameObject.GetComponent<Animation>().Stop();
    }

    public void Init()
    {
        StopAnima();
        ChangeItemInfoDirection(1);
        Egg_image.transform.localScale = Vector3.one;
        egg_obj.transform.localScale = Vector3.one;
        icon_obj.transform.localScale = Vector3.zero;
        eggName_text.gameObject.SetActive(false);
        changeTip_obj.SetActive(false);
        isOpen = false;
        isChange = false;
        isWhole = false;
        // Init leaves talentIndex and eggData untouched; only the flags, reward id and visuals are
        // reset.
        Egg_image.raycastTarget = false;
        reward_id = string.Empty;
    }
}
