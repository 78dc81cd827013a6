/*
 * Shows one character card: a portrait, a name image, voice-actor and position text, a talent
 * icon, and two buttons, with an optional Spine animation. SetInfo must run first, because it
 * stores unit_id and fills voiceList, and PlaySpine and both buttons read them. PlaySpine loops
 * "idle" and plays "attack" after 5 seconds. Each time the attack finishes it returns to idle and
 * schedules the next one, so the character attacks about every 5 seconds. Reset and SetInfo kill
 * the pending timer held in m_Sequence, so a scheduled attack never fires on a cleared or replaced
 * skeleton.
 */
using DG.Tweening;
using ElneRo;
using Spine.Unity;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MasterClass;

public class GachaUnit : MonoBehaviour
{
    public GameObject cv_btn;
    public GameObject unitInfo_btn;
    public RawImage name_rawImage;
    public RawImage unit_rawImage;
    public Image talent_Image;
    public SkeletonGraphic spine_Skeleton;
    /// <summary>
    /// Fetched again from master data on every SetInfo call and keyed by unit id; the cv and
    /// position fields read from it are localization keys.
    /// </summary>
    private Dictionary<string, Char_Info_Data> char_info_data;
    private Dictionary<string, Char_Intimacy_Data> char_intimacy_data;
    public Text cvTitle_Text;
    public Text cvValue_Text;
    public Text type_Text;
    /// <summary>
    /// Id of the unit last passed to SetInfo; SetInfo compares against it to decide whether the old
    /// portrait must be hidden.
    /// </summary>
    private string unit_id;
    /// <summary>
    /// Pending 5-second delay before the next "attack" clip; each PlayOtherSpine call replaces it
    /// with a new sequence.
    /// </summary>
    private Sequence m_Sequence;
    /// <summary>
    /// The unit's three battle voices in order, so index 0 is battle_voice_1; PlaySpine plays index
    /// 0 and the cv button picks one at random.
    /// </summary>
    private List<string> voiceList = new List<string>();

    private void Awake()
    {
        RegisterBtnEvent();
        SetUILocalizationLabel();
    }

    /// <summary>
    /// Returns the card to an empty state: stops the pending attack timer, drops the textures and
    /// skeleton data, and hides every widget and both buttons.
    /// </summary>
    public void Reset()
    {
        m_Sequence.Kill();
        unit_rawImage.texture = null;
        name_rawImage.texture = null;
        spine_Skeleton.Clear();

        unit_rawImage.gameObject.SetActive(false);
        name_rawImage.gameObject.SetActive(false);
        spine_Skeleton.gameObject.SetActive(false);

        cvTitle_Text.gameObject.SetActive(false);
        cvValue_Text.gameObject.SetActive(false);
        type_Text.gameObject.SetActive(false);
        talent_Image.gameObject.SetActive(false);

        cv_btn.SetActive(false);
        unitInfo_btn.SetActive(false);
    }

    private void RegisterBtnEvent()
    {
        // Both buttons share one handler, which tells them apart by comparing the sender.
        EventListener.Get(cv_btn).onClick = OnClickFunction;
        EventListener.Get(unitInfo_btn).onClick = OnClickFunction;
    }

    private void SetUILocalizationLabel()
    {
        cvTitle_Text.text = Localization.GetString("036000091");
    }

    public void SetInfo(string id)
    {
        char_info_data = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Char_Info_Data>>(ENUM.MasterData.char_info_data);
        char_intimacy_data = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Char_Intimacy_Data>>(ENUM.MasterData.char_intimacy_data);
        // Cleared before SetVoiceList appends; without this the list would grow by three per call
        // and indices 0 to 2 would still hold the first unit's voices.
        voiceList.Clear();
        m_Sequence.Kill();

        // The portrait is hidden and cleared only when the unit changes; reloading the same id
        // keeps the current image on screen while the load runs.
        if (unit_id != id)
        {
            unit_id = id;
            unit_rawImage.gameObject.SetActive(false);
            unit_rawImage.texture = null;
        }
        
        // The portrait stays hidden until this load callback runs, so the image appears only once
        // its texture has arrived.
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacter(id, unit_rawImage, delegate() {
            unit_rawImage.gameObject.SetActive(true);
        });

        unit_rawImage.transform.localPosition = new Vector3(28f, -48f, 0f);
        MonoBehaviourSingleton<GameManager>.Instance.SetCharTexture(ENUM.CharDisplayType.narrow, id, unit_rawImage);
        // Indexing the dictionary throws KeyNotFoundException if the id has no master-data entry,
        // so the id must exist in both char_info_data and char_intimacy_data.
        cvValue_Text.text = Localization.GetString(char_info_data[unit_id].cv);
        type_Text.text = Localization.GetString(char_info_data[unit_id].position);
        talent_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.GetTalentImage(unit_id);

        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterName(id, name_rawImage, delegate () {
            // Resized to the loaded texture's pixel size before it is shown, so names of different
            // lengths keep their own proportions.
            name_rawImage.SetNativeSize();
            name_rawImage.gameObject.SetActive(true);
        });

        cvTitle_Text.gameObject.SetActive(true);
        cvValue_Text.gameObject.SetActive(true);
        type_Text.gameObject.SetActive(true);
        talent_Image.gameObject.SetActive(true);

        cv_btn.SetActive(true);
        unitInfo_btn.SetActive(true);

        // Runs last because it reads char_intimacy_data with the unit_id set above.
        SetVoiceList();
    }

    public void PlaySpine(string id)
    {
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterSpine(id, spine_Skeleton, delegate () {
            spine_Skeleton.Initialize(true);
            // Removing before adding keeps exactly one subscription when PlaySpine is called again
            // for the same skeleton, so OnAnimationComplete runs once per finished clip.
            spine_Skeleton.AnimationState.Complete -= OnAnimationComplete;
            spine_Skeleton.AnimationState.Complete += OnAnimationComplete;
            spine_Skeleton.AnimationState.SetAnimation(0, "idle", true);
            spine_Skeleton.gameObject.SetActive(true);
            // Plays voiceList[0], so SetInfo must have filled the list before the spine finishes
            // loading.
            MonoBehaviourSingleton<AudioManager>.Instance.PlayVoice(voiceList[0]);
            PlayOtherSpine("attack");
        });
    }

    private void PlayOtherSpine(string clipName)
    {
        // Builds a new sequence that waits 5 seconds, then plays the clip once on track 0 and
        // replaces the looping idle.
        m_Sequence = DOTween.Sequence();
        float time = 5;
        m_Sequence.AppendInterval(time).AppendCallback(() => {
            spine_Skeleton.AnimationState.SetAnimation(0, clipName, false);
        });
    }

    private void OnAnimationComplete(Spine.TrackEntry entry)
    {
        // A looping idle also raises Complete at the end of each loop, but only "attack" matches a
        // case, so idle completions are ignored.
        switch (entry.Animation.Name)
        {
            case "attack":
                // Returns to looping idle and starts a new 5-second wait, which gives the cycle
                // idle, 5 s, attack, idle.
                spine_Skeleton.AnimationState.SetAnimation(0, "idle", true);
                PlayOtherSpine("attack");
                break;
        }
    }

    private void SetVoiceList()
    {
        voiceList.Add(char_intimacy_data[unit_id].battle_voice_1);
        voiceList.Add(char_intimacy_data[unit_id].battle_voice_2);
        voiceList.Add(char_intimacy_data[unit_id].battle_voice_3);
    }

    private void OnClickFunction(GameObject btn)
    {
        if (btn == cv_btn)
        {
            // The integer overload of Random.Range excludes the upper bound, so this picks index
            // 0, 1 or 2.
            var voiceOrder = UnityEngine.Random.Range(0, 3);
            var voiceName = voiceList[voiceOrder];
            MonoBehaviourSingleton<AudioManager>.Instance.PlayVoice(voiceName);
        }
        else if (btn == unitInfo_btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Common);
            // Passes unit_id to the party unit info panel before showing it, so the panel opens on
            // this character.
            MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(ENUM.GamePanelType.PartyUnitInfo, ENUM.PanelType.Main, unit_id);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.PartyUnitInfo);
        }
    }
}
