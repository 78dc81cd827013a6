/*
 * Plays scripted story sequences (dialog, titles, forced taps, tutor text and videos) and tracks
 * which stories the player has finished, syncing that list between local prefs and the server. A
 * lookup such as GetStoryID or CheckEvent picks a story id from story master data. PlayEvent waits
 * for any running story to end, and StartEvent queues one step per script id. NextQueue then
 * starts the steps one at a time; each step's finish handler returns to NextQueue through
 * TransitionCheck, and an empty queue leads to SaveCheckPoint and then Finish, which tears down
 * and runs the completion action. GetEventMasterData must run before any lookup, and
 * LoadCheckPoint fills the finished list that every lookup filters against.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Video;
using DG.Tweening;
using CodeStage.AntiCheat.ObscuredTypes;
using Spine.Unity;
using ElneRo;
using MasterClass;
using APIClass;

/// <summary>
/// Singleton kept across scene loads (OnAwake calls DontDestroyOnLoad); every prefab it loads is
/// instantiated as its child, and its fields hold the state of the one story that is playing.
/// </summary>
public class EventManager : MonoBehaviourSingleton<EventManager>
{
    #region Enum

    /// <summary>
    /// The integer value of each member, turned into a string, is the key of its bucket in
    /// m_StoryData (ForceTutorial is 3, so its stories are read from key "3"). Reordering or
    /// inserting members changes which bucket every lookup reads.
    /// </summary>
    public enum StoryType
    {
        Area = 0,           // 區域 Story_First Story_Second ...
        Stage,              // 關卡 Story_ID
        Gameplay,           // 戰鬥過程 Story_ID
        ForceTutorial,      // 戰鬥強制性新手教學
        LevelTutorial,      // 關卡等級限制新手教學
        SystemTutorial,     // 系統功能新手教學
        EventTutorial,      // 活動週期性新手教學
        Video,              // 影片
        Prologue,           // 角色序章
        Room,
        GameplayForce       // 強制性戰鬥劇情
    }

    /// <summary>
    /// Count is a sentinel: CheckCharacter and CheckCharacterEntry wait until their counters reach
    /// (int)Count, which is 3 slots.
    /// </summary>
    public enum Model
    {
        Left = 0,
        Mid,
        Right,
        Count
    }

    /// <summary>
    /// Script rows store script_type as an int that is cast to this enum. StartEvent starts the
    /// coroutine whose name matches the member name, LoadPrefab loads "Events/Event_" plus the
    /// name, and FinishCheck dispatches on it.
    /// </summary>
    public enum ScriptType
    {
        Dialog = 0,
        Title,
        Force,
        Tutor,
        Video,
        Transition,
        Mask
    }

    /// <summary>
    /// Read from text_show_type; CheckTitle picks the text animation with it.
    /// </summary>
    public enum TitleType
    {
        Typewriter = 0,
        Scroll,
        FadeIn,
        MultiFadeIn,
        MultiScroll,
        MutiTypewriter,
    }

    /// <summary>
    /// Read from speaker_type. Left, Right and Mid map to a character slot through GetSpeakerRect.
    /// Self shows the player nickname. None, Self and Other highlight no slot.
    /// </summary>
    public enum SpeakerType
    {
        None = 0,
        Left,
        Right,
        Mid,
        Self,
        Other
    }

    /// <summary>
    /// Read from char_enter_type; CheckCharacterEntry uses it to bring the slots onto their
    /// positions.
    /// </summary>
    public enum EntryType
    {
        Direct = 0,
        Slide,
        FadeIn
    }

    /// <summary>
    /// None (-1) means the line has no emote. Any other member's name is passed as the Spine
    /// animation name in PlayEmoteAnimation.
    /// </summary>
    public enum EmoteType
    {
        None = -1,
        Exclamation = 0,
        Confused,
        Silent,
        Sweat,
        Happy,
        Surprised,
        Angry,
        Low
    }

    /// <summary>
    /// Read from char_start_moving before a dialog line and from char_end_moving after it;
    /// CheckCharacterMovement plays the matching tween.
    /// </summary>
    public enum MovementType
    {
        None = 0,
        ShakeHorizontal,
        LeftHitRight,
        RightHitLeft,
        BothHit,
        ShakeVertical,
        LeaveRight,
        LeaveLeft
    }

    /// <summary>
    /// Read from touch_indicator_position; chooses the corner of the highlight that the pointing
    /// hand in Force is anchored to.
    /// </summary>
    public enum HandType
    {
        None = 0,
        UpperLeft,
        UpperRight,
        BottomLeft,
        BottomRight
    }

    #endregion

    #region Var

    /// <summary>
    /// The step most recently dequeued. NextQueue compares its id with m_CheckPoint to decide
    /// whether to save progress before the next step.
    /// </summary>
    QueueInfo m_CurrentQueueInfo = null;
    /// <summary>
    /// Pending steps in script order. StartEvent fills it, NextQueue drains it and Finish clears
    /// it.
    /// </summary>
    Queue<QueueInfo> m_QueueInfo = new Queue<QueueInfo>();
    
    string m_StoryID;                                   // 現在劇情ID
    /// <summary>
    /// Id of the step that is running, set when the step is dequeued; TitleFinish compares it with
    /// FIRST_INPUT_POINT.
    /// </summary>
    string m_CurrentScriptID;
    string m_StoryReward;                               // 劇情獎勵
    /// <summary>
    /// When the step with this id finishes, NextQueue saves the story as finished before the next
    /// step starts.
    /// </summary>
    string m_CheckPoint;                                // 劇情斷點

    /// <summary>
    /// Set true by NextQueue and false by Finish. PlayEvent waits on it, so only one story runs at
    /// a time.
    /// </summary>
    bool m_IsPlaying;
    /// <summary>
    /// Set true when a step is ready for input; every handled click sets it back to false, so one
    /// ready state takes one click.
    /// </summary>
    bool m_CanClick;                                    // 可以點擊
    /// <summary>
    /// Persisted per login uid under AUTO. When true, DialogFinish schedules its own second call
    /// one second after a line is shown.
    /// </summary>
    bool m_IsAuto;
    bool m_HasBackground;
    /// <summary>
    /// Set by the skip button and cleared by PlayEvent; while set, DialogFinish and TutorFinish
    /// return early so a skip in progress does not re-open the next button.
    /// </summary>
    bool m_IsProcessing;

    /// <summary>
    /// Prefabs are loaded from Resources at this prefix plus the ScriptType name, for example
    /// "Events/Event_Dialog".
    /// </summary>
    readonly string PATH = "Events/Event_";             // 路徑
    /// <summary>
    /// The login uid is appended, so each account keeps its own finished list; the stored value is
    /// JSON of the form {"story_id": [...]}.
    /// </summary>
    readonly string SAVE = "Event_CheckPoint_";         // 劇情存檔
    /// <summary>
    /// The login uid is appended, so the auto setting is kept per account.
    /// </summary>
    readonly string AUTO = "Event_Auto_";               // 劇情是否為自動模式
    /// <summary>
    /// Script id at which TitleFinish opens the name entry popup before the story goes on.
    /// </summary>
    readonly string FIRST_INPUT_POINT = "newbie004_change_name";

    /// <summary>
    /// Finish invokes it when the story ends; PlayEvent invokes it at once when the story id is not
    /// found.
    /// </summary>
    UnityAction m_Action;                               // 完成時Action

    /// <summary>
    /// Index into m_CurrentScripts of the running step. It starts at -1 and is incremented as each
    /// step is dequeued. StartEvent enqueues exactly one step per script in order, so the index and
    /// the queue stay aligned.
    /// </summary>
    int m_Index;

    /// <summary>
    /// False while a dialog line offers a branch choice. Dialog waits for it to become true before
    /// it ends the line, and the default click path acts only while it is true.
    /// </summary>
    bool m_Choice = true;
    ScriptType m_ScriptType;                            // 劇情類型
    /// <summary>
    /// Filled by StartEvent in script order; m_Index points into it.
    /// </summary>
    Story_Script_Data[] m_CurrentScripts;               // 當前劇情資料集合

    /// <summary>
    /// PlayEvent waits for this to be null, so a new story starts only after the previous object is
    /// destroyed.
    /// </summary>
    GameObject m_CurrentObj;                            // 當前劇情物件
    /// <summary>
    /// Name of the loaded particle; CheckParticle skips reloading when the next step asks for the
    /// same name and the object still exists.
    /// </summary>
    string m_CurrentParticle = string.Empty;
    GameObject m_CurrentParticleObj;                    // 當前粒子物件
    GameObject m_TargetLockObj;                         // Force目標物件
    GameObject m_TransitionObj;                         // 轉場物件
    GameObject m_MaskObj;                               // 遮罩物件

    /// <summary>
    /// Holds only the latest sequence assigned. A click completes it while it plays, and the skip
    /// button kills it.
    /// </summary>
    Sequence m_CurrentSequence;                         // 當前序列
    SkeletonGraphic m_SkeletonGraphic;                  // 當前骨架動畫

    /// <summary>
    /// Maps a script id to its script row; StartEvent resolves every id of a story through it.
    /// </summary>
    Dictionary<string, Story_Script_Data> m_StoryScriptData;
    /// <summary>
    /// White with zero alpha; used as the start and end color of text fades.
    /// </summary>
    readonly Color ALPHA = new Color(1, 1, 1, 0);
    #endregion

    #region Property
    public bool IsPlaying
    {
        get { return m_IsPlaying; }
    }

    public string CurrentScriptID
    {
        get
        {
            return m_CurrentScriptID;
        }

    }
    #endregion

    /// <summary>
    /// Releases the master data tables that GetEventMasterData recorded in m_ResetList, unless the
    /// application is quitting.
    /// </summary>
    protected override void OnDestroy()
    {
        if (!GameManager.IsQuitting)
        {
            MasterDataManager.Instance.ResetMasterData(m_ResetList);
        }

        base.OnDestroy();
    }

    #region StoryData
    /// <summary>
    /// Ids of finished stories. IsEventFinished tests membership, and the list is merged from local
    /// prefs and the server list.
    /// </summary>
    List<string> m_CheckPointList = new List<string>();                 // 故事存檔列表
    /// <summary>
    /// Master data types requested in GetEventMasterData, passed back to MasterDataManager on
    /// destroy.
    /// </summary>
    List<ENUM.MasterData> m_ResetList = new List<ENUM.MasterData>();

    /// <summary>
    /// Outer key is a StoryType value as a string; each entry holds that type's stories by id.
    /// </summary>
    Dictionary<string, Story_Data> m_StoryData;
    /// <summary>
    /// Stage id to stage row; CheckOpening reads drama_start, name and sub_title from it.
    /// </summary>
    Dictionary<string, Stage_Data> m_StageData;
    /// <summary>
    /// Loads the local list first, then requests the server list; OnStory_List receives the action
    /// as user data and runs it after merging. On a failed request OnStory_List does nothing, so
    /// only the locally loaded ids remain.
    /// </summary>
    public void LoadCheckPoint(UnityAction action)
    {
        LoadLocalSave();
        GameAPI.Instance.Story_List(OnStory_List, true, action);
    }

    public bool IsEventFinished(string id)
    {
        return m_CheckPointList.Contains(id);
    }

    /// <summary>
    /// Returns the first unfinished story in the type's bucket whose type_para_1 equals condition
    /// exactly, in the dictionary's enumeration order. Returns string.Empty when the bucket is
    /// missing or every match is finished.
    /// </summary>
    public string GetStoryID(StoryType type, string condition)
    {
        string key = ((int)type).ToString();

        if (m_StoryData.ContainsKey(key))
        {
            foreach (var id in m_StoryData[key].story.Keys)
            {
                if (m_StoryData[key].story[id].type_para_1 == condition && !IsEventFinished(id))
                {
                    return id;
                }
            }
        }

        return string.Empty;
    }

    // Only Applicable to Tutorial Gameplay
    public string GetForceStoryID()
    {
        string key = ((int)StoryType.ForceTutorial).ToString();

        if (m_StoryData.ContainsKey(key))
        {
            foreach (var id in m_StoryData[key].story.Keys)
            {
                if (!IsEventFinished(id))
                {
                    return id;
                }
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// type_para_1 is read as a minimum level, defaulting to 0. For example, at level 12 a story
    /// with "10" matches if unfinished and one with "15" does not; the first match wins.
    /// </summary>
    public string GetLevelStoryID(int level)
    {
        string key = ((int)StoryType.LevelTutorial).ToString();

        if (m_StoryData.ContainsKey(key))
        {
            foreach (var id in m_StoryData[key].story.Keys)
            {
                int condition = Utility.LoadInt(m_StoryData[key].story[id].type_para_1, 0);
                if (level >= condition && !IsEventFinished(id))
                {
                    return id;
                }
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// type_para_1 is read as a deadline timestamp and compared with the current timestamp as
    /// longs, so stories whose deadline has passed are skipped. An unparsable value gives 0, which
    /// is never ahead of now.
    /// </summary>
    public string GetEventStoryID()
    {
        string key = ((int)StoryType.EventTutorial).ToString();

        if (m_StoryData.ContainsKey(key))
        {
            foreach (var id in m_StoryData[key].story.Keys)
            {
                long now = Utility.GetTimestamp(System.DateTime.Now);
                long deadline = Utility.LoadLong(m_StoryData[key].story[id].type_para_1, 0);

                if (now < deadline && !IsEventFinished(id))
                {
                    return id;
                }
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// type_para_1 must equal the enum member name of the panel type exactly, since the comparison
    /// uses type.ToString().
    /// </summary>
    public string GetGamePanelStoryID(ENUM.GamePanelType type)
    {
        string key = ((int)StoryType.SystemTutorial).ToString();

        if (m_StoryData.ContainsKey(key))
        {
            foreach (var id in m_StoryData[key].story.Keys)
            {
                string condition = Utility.LoadString(m_StoryData[key].story[id].type_para_1, string.Empty);

                if (condition.Equals(type.ToString()) && !IsEventFinished(id))
                {
                    return id;
                }
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Searches the GameplayForce bucket and needs both type_para_1 to equal the stage id and
    /// type_para_2 to equal the character id.
    /// </summary>
    public string GetPrologueStoryID(string stageID, string charID)
    {
        string key = ((int)StoryType.GameplayForce).ToString();

        if (m_StoryData.ContainsKey(key))
        {
            foreach (var id in m_StoryData[key].story.Keys)
            {
                string stageId = Utility.LoadString(m_StoryData[key].story[id].type_para_1, string.Empty);
                string characterId = Utility.LoadString(m_StoryData[key].story[id].type_para_2, string.Empty);

                if (stageID.Equals(stageId) && characterId.Equals(charID) && !IsEventFinished(id))
                {
                    return id;
                }
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Searches the same GameplayForce bucket, matching the stage id in type_para_1 and the literal
    /// "friend" in type_para_2.
    /// </summary>
    public string GetSupportStoryID(string stageID)
    {
        string key = ((int)StoryType.GameplayForce).ToString();

        if (m_StoryData.ContainsKey(key))
        {
            foreach (var id in m_StoryData[key].story.Keys)
            {
                string stageId = Utility.LoadString(m_StoryData[key].story[id].type_para_1, string.Empty);
                string sid = Utility.LoadString(m_StoryData[key].story[id].type_para_2, string.Empty);

                if (stageID.Equals(stageId) && sid.Equals("friend") && !IsEventFinished(id))
                {
                    return id;
                }
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// True only when every Prologue story is finished, and also when the bucket exists but is
    /// empty. A missing bucket logs an error and returns false.
    /// </summary>
    public bool HasFinishedPrologue()
    {
        string key = ((int)StoryType.Prologue).ToString();

        if (m_StoryData.ContainsKey(key))
        {
            foreach (var id in m_StoryData[key].story.Keys)
            {
                if (!IsEventFinished(id))
                {
                    return false;
                }
            }

            return true;
        }
        else
        {
            Debug.LogError("Unknown Error");
            return false;
        }
    }

    /// <summary>
    /// Refers to the story most recently started by PlayEvent, whose reward string is stored in
    /// m_StoryReward.
    /// </summary>
    public bool HasStoryReward()
    {
        return Utility.StringCheck(m_StoryReward);
    }

    /// <summary>
    /// Ignored while a story plays once the tutorial is finished. Before that, calls still go
    /// through and PlayEvent's wait queues them behind the running story. A Prologue id replays
    /// even when finished if any prologue story is unfinished. Otherwise the action runs at once.
    /// </summary>
    public void CheckEvent(StoryType type, string id, UnityAction action = null)
    {
        if (m_IsPlaying && GameplayManager.Instance.HasFinishedTutorial)
            return;

        if (!IsEventFinished(id) || (type == StoryType.Prologue && !HasFinishedPrologue()))
        {
            StartCoroutine(PlayEvent(type, id, action));
        }
        else
        {
            if (action != null)
            {
                action.Invoke();
            }
        }
    }

    /// <summary>
    /// Ignored entirely while a story plays, and has no finished check, so room stories can play
    /// again.
    /// </summary>
    public void PlayRoomEvent(string id, UnityAction action = null)
    {
        if (m_IsPlaying)
            return;

        StartCoroutine(PlayEvent(StoryType.Room, id, action));
    }

    /// <summary>
    /// Waits until no story plays and the previous object is destroyed, then resets per-story
    /// state. An unknown type or id only invokes the action. For a known story it locks buttons,
    /// and NextQueue unlocks them once the first step begins.
    /// </summary>
    public IEnumerator PlayEvent(StoryType type, string id, UnityAction action = null)
    {
        yield return new WaitUntil(() => !m_IsPlaying && m_CurrentObj == null);

        m_IsProcessing = false;
        m_Action = action;
        m_Index = -1;

        string key = ((int)type).ToString();

        if (m_StoryData.ContainsKey(key) && m_StoryData[key].story.ContainsKey(id))
        {
            GameManager.Instance.SetButtonLock(true);

            m_StoryID = id;
            // type_para_2 of the story row names the script step after which progress is saved.
            m_CheckPoint = m_StoryData[key].story[id].type_para_2;
            m_StoryReward = m_StoryData[key].story[id].story_reward;

            StartEvent(m_StoryData[key].story[id].script);
        }
        else
        {
            if (action != null)
            {
                action.Invoke();
            }
        }
    }
    #endregion

    /// <summary>
    /// Re-targets the story canvas to the current main camera after a camera change and reapplies
    /// the Event sorting layer and the 1920x1080 Expand scaling.
    /// </summary>
    public void RefreshCamera()
    {
        if (m_CurrentObj != null)
        {
            Canvas tempCanvas = m_CurrentObj.GetComponent<Canvas>();

            if (tempCanvas.renderMode == RenderMode.ScreenSpaceCamera)
            {
                tempCanvas.worldCamera = Camera.main;
            }

            tempCanvas.overrideSorting = true;
            tempCanvas.sortingLayerName = "Event";

            CanvasScaler tempScaler = m_CurrentObj.GetComponent<CanvasScaler>();
            tempScaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            tempScaler.referenceResolution = new Vector2(1920, 1080);
            tempScaler.screenMatchMode = CanvasScaler.ScreenMatchMode.Expand;
        }
    }

    #region Video
    /// <summary>
    /// Plays the script's video full screen. Audio is routed through the prefab's AudioSource, and
    /// the step ends by itself when playback stops. A click stops this coroutine and goes through
    /// FinishCheck to MovieFinish.
    /// </summary>
    IEnumerator Video()
    {
        yield return StartCoroutine(InitPrefab(ScriptType.Video));

        EventListener.Get(m_CurrentObj).onClick = OnClick;
        string file = m_CurrentScripts[m_Index].video_filename;
        RawImage tempImage = Utility.GetComponent<RawImage>(m_CurrentObj, "VideoPlayer");
        VideoPlayer tempPlayer = Utility.GetComponent<VideoPlayer>(m_CurrentObj, "VideoPlayer");
        AudioSource tempAudio = Utility.GetComponent<AudioSource>(m_CurrentObj, "VideoPlayer");

        // The asset bundle manager sets the clip on the player; Prepare must finish before the
        // player's texture exists to assign.
        AssetBundleManager.Instance.LoadVideo(file, tempPlayer);

        tempPlayer.audioOutputMode = VideoAudioOutputMode.AudioSource;
        tempPlayer.EnableAudioTrack(0, true);
        tempPlayer.SetTargetAudioSource(0, tempAudio);
        tempPlayer.Prepare();

        yield return new WaitUntil(() => tempPlayer.isPrepared);

        tempImage.texture = tempPlayer.texture;

        tempPlayer.Play();
        tempAudio.Play();

        // Clicks are accepted only after one second, so the start of the video cannot be skipped
        // by a stray tap.
        yield return new WaitForSeconds(1);

        m_CanClick = true;

        // Also returns when the player was destroyed, since the null check is part of the
        // condition.
        yield return new WaitUntil(() => tempPlayer != null && !tempPlayer.isPlaying);

        MovieFinish();
    }

    /// <summary>
    /// Stops playback before moving on, so a clicked video does not keep running under the next
    /// step.
    /// </summary>
    void MovieFinish()
    {
        VideoPlayer tempPlayer = Utility.GetComponent<VideoPlayer>(m_CurrentObj, "VideoPlayer");
        tempPlayer.Stop();

        StartCoroutine(TransitionCheck());
    }
    #endregion

    #region Title
    /// <summary>
    /// Shows a title text animation. Clicks are enabled from the start, so the animation can be
    /// completed early; once it ends, clicks are disabled and TitleFinish continues.
    /// </summary>
    IEnumerator Title()
    {
        yield return StartCoroutine(InitPrefab(ScriptType.Title));

        GameObject touchObj = Utility.GetGameObject(m_CurrentObj, "Touch_Obj");
        EventListener.Get(touchObj).onClick = OnClick;
        ResetTitle();

        yield return StartCoroutine(CheckTitle());

        m_CanClick = false;

        TitleFinish();
    }
    /// <summary>
    /// Skips any running typewriter effect so it cannot write into the cleared texts. At the
    /// name-entry script it opens the popup and continues only after a name is set; otherwise it
    /// moves on.
    /// </summary>
    void TitleFinish()
    {
        Text defaultText = Utility.GetComponent<Text>(m_CurrentObj, "Single/Text");
        Text multiText = Utility.GetComponent<Text>(m_CurrentObj, "Multi/Viewport/Text");

        if (TypeTextComponentUtility.IsSkippable(defaultText))
        {
            TypeTextComponentUtility.SkipTypeText(defaultText);
        }

        if (TypeTextComponentUtility.IsSkippable(multiText))
        {
            TypeTextComponentUtility.SkipTypeText(multiText);
        }

        defaultText.text = string.Empty;
        multiText.text = string.Empty;

        if (m_StoryScriptData.ContainsKey(FIRST_INPUT_POINT) && m_CurrentScriptID == FIRST_INPUT_POINT)
        {
            // disable chat button
            ChatManager.Instance.SetChatBtnActive(false);

            StartCoroutine(InputName());
        }
        else
        {
            StartCoroutine(TransitionCheck());
        }
    }
    #endregion

    #region Dialog
    /// <summary>
    /// InputName waits for this to become true; this class only reads it.
    /// </summary>
    public bool isFirstSetName = false;

    /// <summary>
    /// Shows one dialog line in a fixed order: opening, background, audio, particle, characters,
    /// entry and start movement, dialog box, emote, speaker, then typing. It then offers an
    /// optional A/B choice and ends with the end movement and FinishCheck. A click during typing
    /// stops this coroutine, so the trailing FinishCheck runs only when the line finished without a
    /// click.
    /// </summary>
    IEnumerator Dialog()
    {
        yield return StartCoroutine(InitPrefab(ScriptType.Dialog));

        ResetEmote();
        SetAuto();

        GameObject touchObj = Utility.GetGameObject(m_CurrentObj, "Touch_Obj");
        EventListener.Get(touchObj).onClick = OnClick;

        GameObject skipObj = Utility.GetGameObject(m_CurrentObj, "Button/Skip_Button");

        // The skip button is hidden for the whole story if any of its lines has a branch, so
        // choices cannot be skipped past.
        bool m_active = true;
        foreach (var item in m_CurrentScripts)
        {
            if (Utility.StringCheck(item.routeA_string))
                m_active = false;
        }
        

        // Blocks the default click path during typing when this line has a branch.
        if (Utility.StringCheck(m_CurrentScripts[m_Index].routeA_string))
            m_Choice = false;

        EventListener.Get(skipObj).onClick = OnClick;
        skipObj.SetActive(m_active);

        GameObject autoObj = Utility.GetGameObject(m_CurrentObj, "Button/Auto_Button");
        EventListener.Get(autoObj).onClick = OnClick;

        yield return StartCoroutine(CheckOpening());
        yield return StartCoroutine(CheckBackground());
        CheckBGM();
        CheckSound();
        yield return StartCoroutine(CheckParticle());

        yield return StartCoroutine(CheckCharacter());
        yield return StartCoroutine(CheckCharacterEntry());
        yield return StartCoroutine(CheckCharacterMovement(true));

        RectTransform dialogRect = Utility.GetComponent<RectTransform>(m_CurrentObj, "Dialog");
        Image dialogLeftFrame = Utility.GetComponent<Image>(m_CurrentObj, "Dialog/Background/Left_Image");
        Image dialogRightFrame = Utility.GetComponent<Image>(m_CurrentObj, "Dialog/Background/Right_Image");

        // The frame named "story_bg_frame_05" uses a larger 810x423 size; every other frame uses
        // 710x320.
        Vector2 tmpSize = m_CurrentScripts[m_Index].text_bg_filename == "story_bg_frame_05" ? new Vector2(810, 423f) : new Vector2(710, 320f);

        dialogLeftFrame.rectTransform.sizeDelta = tmpSize;
        dialogRightFrame.rectTransform.sizeDelta = tmpSize;

        dialogLeftFrame.sprite = SpriteManager.Instance.LoadSprite(m_CurrentScripts[m_Index].text_bg_filename);
        dialogRightFrame.sprite = SpriteManager.Instance.LoadSprite(m_CurrentScripts[m_Index].text_bg_filename);
        Text tempText = Utility.GetComponent<Text>(m_CurrentObj, "Dialog/Text");

        tempText.text = string.Empty;
        // The box rests at y 130. If it is elsewhere, it slides up over 0.25 seconds, and the wait
        // below holds until the slide callback runs.
        bool dialogIn = dialogRect.anchoredPosition.y == 130f;
        if (!dialogIn)
        {
            m_CurrentSequence = DOTween.Sequence();
            m_CurrentSequence.Append(dialogRect.DOAnchorPosY(130, 0.25f).SetEase(Ease.Linear)).AppendCallback(() =>
            {
                dialogIn = true;
            });
        }

        yield return new WaitUntil(() => dialogIn == true);

        yield return StartCoroutine(CheckEmote());
        CheckSpeaker();

        bool hasFinishedTyping = false;
        // The player nickname is passed to the localization lookup, so lines can include it.
        string text = Localization.GetString(m_CurrentScripts[m_Index].text, DataManager.Instance.GetPlayerNickname());
        TypeTextComponentUtility.TypeText(tempText, text, 0.05f, () => { hasFinishedTyping = true; });
        // Cleared so a click during typing takes the FinishCheck path instead of completing the
        // finished slide sequence.
        m_CurrentSequence = null;

        yield return null;

        m_CanClick = true;

        yield return new WaitUntil(() => hasFinishedTyping == true);
        // Set false until it is known whether this line shows choices; the no-branch case sets it
        // true again below.
        m_Choice = false;

        GameObject button2 = Utility.GetGameObject(m_CurrentObj, "Button2");
        button2.SetActive(Utility.StringCheck(m_CurrentScripts[m_Index].routeA_string));
        if (Utility.StringCheck(m_CurrentScripts[m_Index].routeA_string))
        {
            Text textA = Utility.GetGameObject(m_CurrentObj, "Button2/A_Button/Text").GetComponent<Text>();
            Text textB = Utility.GetGameObject(m_CurrentObj, "Button2/B_Button/Text").GetComponent<Text>();

            textA.text = Localization.GetString(m_CurrentScripts[m_Index].routeA_string);
            textB.text = Localization.GetString(m_CurrentScripts[m_Index].routeB_string);

            GameObject A_Button = Utility.GetGameObject(m_CurrentObj, "Button2/A_Button");
            EventListener.Get(A_Button).onClick = OnClick;

            GameObject B_Button = Utility.GetGameObject(m_CurrentObj, "Button2/B_Button");
            EventListener.Get(B_Button).onClick = OnClick;
            // Started by name so the A and B buttons can stop it with StopCoroutine("CountDown").
            StartCoroutine("CountDown");
        }
        else
        {
            m_Choice = true;
        }

        yield return new WaitUntil(() => m_Choice == true);
        
        // Plays the end movement, then calls FinishCheck; DialogFinish on that first call shows
        // the next button and waits for a click.
        StartCoroutine(CheckCharacterMovement(false, new UnityAction(FinishCheck)));
    }

    /// <summary>
    /// Counts from 10 to 0 over ten seconds and shows the integer part. If no choice has been made
    /// by then, it takes route A: it reports the route's checkpoint and queues that story, which
    /// starts after the current one ends. It then closes the line.
    /// </summary>
    IEnumerator CountDown()
    {
        GameObject objTime = Utility.GetGameObject(m_CurrentObj, "Button2/Time/Text");
        Text textTime = objTime.GetComponent<Text>();

        float limit = 10;
        // The getter and setter lambdas capture the local limit, so the tween drives the value
        // that the wait below polls.
        DOTween.To(() => limit, (x) => limit = x, 0, 10).OnUpdate(() =>
        {
            if (textTime != null)
            {
                textTime.text = ((int)limit).ToString();
            }
        });

        yield return new WaitUntil(() => limit <= 0);

        if (!m_Choice)
        {
            GameAPI.Instance.Story_Unit_Story_Check_Point(DataManager.Instance.GetLastEnteredStageInfo().stageId, m_CurrentScripts[m_Index].routeA_story);
            StartCoroutine(PlayEvent(StoryType.Gameplay, m_CurrentScripts[m_Index].routeA_story));
            m_Choice = true;
        }

        DialogFinish();
        yield break;
    }

    /// <summary>
    /// Hides the emote object of all three slots so an emote from a previous line does not linger.
    /// </summary>
    void ResetEmote()
    {
        Utility.GetGameObject(m_CurrentObj, "Mid_Char/Emote_Spine").SetActive(false);
        Utility.GetGameObject(m_CurrentObj, "Left_Char/Emote_Spine").SetActive(false);
        Utility.GetGameObject(m_CurrentObj, "Right_Char/Emote_Spine").SetActive(false);
    }

    /// <summary>
    /// Works in two phases keyed on the next button. The first call completes the typing and shows
    /// the button, and in auto mode schedules the second call after one second. The second call
    /// clears the text and emote, plays the end movement and moves to the next step. A missing
    /// story object goes straight to TransitionCheck.
    /// </summary>
    void DialogFinish()
    {
        if (m_CurrentObj == null)
        {
            StartCoroutine(TransitionCheck());
            return;
        }

        RectTransform nextBtn = Utility.GetComponent<RectTransform>(m_CurrentObj, "Dialog/Next_Button");
        Text tempText = Utility.GetComponent<Text>(m_CurrentObj, "Dialog/Text");

        if (nextBtn.gameObject.activeSelf)
        {
            tempText.text = string.Empty;
            nextBtn.gameObject.SetActive(false);

            if (m_SkeletonGraphic != null)
            {
                m_SkeletonGraphic.gameObject.SetActive(false);
                m_SkeletonGraphic.Clear();
                m_SkeletonGraphic = null;
            }

            ResetEmote();
            StartCoroutine(CheckCharacterMovement(false, () => StartCoroutine(TransitionCheck())));
        }
        else
        {
            if (m_IsProcessing)
                return;

            try
            {
                if (TypeTextComponentUtility.IsSkippable(tempText))
                {
                    TypeTextComponentUtility.SkipTypeText(tempText);
                }

                nextBtn.gameObject.SetActive(true);
                m_CanClick = true;

                if (m_IsAuto)
                {
                    m_CurrentSequence = DOTween.Sequence();
                    // Kept in m_CurrentSequence, so a click completes it at once and runs the
                    // second phase without waiting.
                    m_CurrentSequence.AppendInterval(1.0f).AppendCallback(() => DialogFinish());
                }
            }
            catch
            {
                Utility.DebugLog("Already skipping");
            }
        }
    }
    #endregion

    #region Force
    /// <summary>
    /// Darkens the screen except a hole over a named UI target and bobs a pointing hand at it. A
    /// tap anywhere on the mask goes through FinishCheck to ForceFinish, which forwards the tap to
    /// the target.
    /// </summary>
    IEnumerator Force()
    {
        yield return StartCoroutine(InitPrefab(ScriptType.Force));

        GameObject backgroundObj = Utility.GetGameObject(m_CurrentObj, "Background_Image");
        backgroundObj.SetActive(false);

        RectTransform maskRect = Utility.GetComponent<RectTransform>(m_CurrentObj, "Mask");
        // Starts large enough to cover the screen, so nothing behind it can be tapped while the
        // target is being found.
        maskRect.sizeDelta = new Vector2(5000, 5000);
        EventListener.Get(maskRect.gameObject).onClick = OnClick;
        maskRect.gameObject.SetActive(true);

        HandType tip_hand = (HandType)m_CurrentScripts[m_Index].touch_indicator_position;

        Utility.GetComponent<Image>(m_CurrentObj, "Mask").sprite = SpriteManager.Instance.LoadForceSprite(m_CurrentScripts[m_Index].focus_area);

        yield return StartCoroutine(FindTarget());

        backgroundObj.SetActive(true);
        Vector3 targetPos = m_TargetLockObj.transform.position;
        // The hole is 1.25 times the target size. For a 200x100 target, size is 250x125 and the
        // hand offsets are 31.25 and 15.625.
        Vector2 size = m_TargetLockObj.GetComponent<RectTransform>().sizeDelta * 1.25f;

        RectTransform tipRect = Utility.GetComponent<RectTransform>(m_CurrentObj, "Mask/Tip_Obj");
        Vector2 anchorPos = Vector2.zero;
        Vector2 animPos = Vector2.zero;
        Vector3 scale = Vector3.zero;
        // The hand bobs by an eighth of the hole size, toward the hole's centre from the chosen
        // corner.
        float targetX = size.x * 0.125f;        float targetY = size.y * 0.125f;
        bool shouldActive = true;

        switch (tip_hand)
        {
            // Scale stays zero here, so the hand is drawn at zero size even though its alpha is
            // set to 1 later.
            case HandType.None:
                {
                    shouldActive = false;
                }
                break;
            case HandType.UpperLeft:
                {
                    anchorPos = new Vector2(0, 1);
                    animPos = new Vector2(targetX, -targetY);
                    scale = new Vector3(1, -1, 1);
                }
                break;
            case HandType.UpperRight:
                {
                    anchorPos = new Vector2(1, 1);
                    animPos = new Vector2(-targetX, -targetY);
                    scale = new Vector3(-1, -1, 1);
                }
                break;
            case HandType.BottomLeft:
                {
                    anchorPos = new Vector2(0, 0);
                    animPos = new Vector2(targetX, targetY);
                    scale = new Vector3(1, 1, 1);
                }
                break;
            case HandType.BottomRight:
                {
                    anchorPos = new Vector2(1, 0);
                    animPos = new Vector2(-targetX, targetY);
                    scale = new Vector3(-1, 1, 1);
                }
                break;
        }

        bool isDone = false;
        m_CurrentSequence = DOTween.Sequence();
        // Jumps the mask to the target at once, then shrinks it to the hole size over 0.5 seconds;
        // the hand is placed only after that.
        m_CurrentSequence.Append(maskRect.DOMove(targetPos, 0).SetEase(Ease.Linear)).Append(maskRect.DOSizeDelta(size, 0.5f).SetEase(Ease.Linear)).AppendCallback(() =>
        {
            isDone = true;
        });

        yield return new WaitUntil(() => isDone == true);

        tipRect.anchorMin = anchorPos;
        tipRect.anchorMax = anchorPos;
        tipRect.localScale = scale;
        tipRect.anchoredPosition = Vector2.zero;

        if (shouldActive)
        {
            // Loops forever; ForceFinish stops it by killing tweens on the tip transform.
            tipRect.DOAnchorPos(animPos, 0.25f).SetEase(Ease.OutBack).SetLoops(-1, LoopType.Yoyo);
        }

        Utility.SetAlpha(tipRect, 1);
        m_CanClick = true;
    }

    /// <summary>
    /// Polls each frame until an active object exists at the script's touch_target path. The path
    /// is under "Canvas/" in the Room scene and under "MainCamera/Canvas/" elsewhere. The hole is
    /// then placed only after the target is active in the hierarchy and no panel transition runs.
    /// </summary>
    IEnumerator FindTarget()
    {
        m_TargetLockObj = null;
        while (m_TargetLockObj == null || (m_TargetLockObj != null && !m_TargetLockObj.activeSelf))
        {
            var scene = UnityEngine.SceneManagement.SceneManager.GetActiveScene();
            var targetCanvas = scene.name.Equals("Room") ? "Canvas/" : "MainCamera/Canvas/";
            m_TargetLockObj = GameObject.Find(targetCanvas + m_CurrentScripts[m_Index].touch_target);
            yield return null;
        }

        ResetCamera();
        yield return new WaitUntil(() => m_TargetLockObj.activeInHierarchy == true);
        yield return new WaitUntil(() => !GamePanelManager.Instance.InTransition);
        yield return new WaitUntil(() => m_TargetLockObj != null);
    }

    /// <summary>
    /// Acts only once a target was found. It stops the hand and calls the target's own
    /// EventListener or EventListenerScroll click handler with the target, so tapping the hole
    /// behaves like tapping the button beneath. Then it moves on.
    /// </summary>
    void ForceFinish()
    {
        if (m_TargetLockObj != null)
        {
            RectTransform tipRect = Utility.GetComponent<RectTransform>(m_CurrentObj, "Mask/Tip_Obj");
            DOTween.Kill(tipRect);
            Utility.SetAlpha(tipRect, 0);

            if (m_TargetLockObj.GetComponent<EventListener>() != null &&
                m_TargetLockObj.GetComponent<EventListener>().onClick != null)
            {
                m_TargetLockObj.GetComponent<EventListener>().onClick(m_TargetLockObj);
            }
            else if (m_TargetLockObj.GetComponent<EventListenerScroll>() != null &&
                    m_TargetLockObj.GetComponent<EventListenerScroll>().onClick != null)
            {
                m_TargetLockObj.GetComponent<EventListenerScroll>().onClick(m_TargetLockObj);
            }

            m_TargetLockObj = null;

            StartCoroutine(TransitionCheck());
        }
    }
    #endregion

    #region Tutor
    /// <summary>
    /// Shows a tutor text box with a typed line and, once typing ends, a bobbing tip arrow. It
    /// waits for any panel transition so the box does not appear over a changing panel.
    /// </summary>
    IEnumerator Tutor()
    {
        yield return new WaitUntil(() => !GamePanelManager.Instance.InTransition);
        yield return StartCoroutine(InitPrefab(ScriptType.Tutor));
        yield return StartCoroutine(CheckBackground());

        GameObject touchObj = Utility.GetGameObject(m_CurrentObj, "Touch_Obj");
        EventListener.Get(touchObj).onClick = OnClick;

        CheckBGM();
        CheckSound();

        Text tempText = Utility.GetComponent<Text>(m_CurrentObj, "Dialog/Text");
        string text = Localization.GetString(m_CurrentScripts[m_Index].text);

        bool isDone = false;
        TypeTextComponentUtility.TypeText(tempText, text, 0.05f, () => { isDone = true; });

        m_CanClick = true;

        yield return new WaitUntil(() => isDone == true);

        RectTransform tipRect = Utility.GetComponent<RectTransform>(m_CurrentObj, "Dialog/Background_Image/Tip_Obj");
        tipRect.gameObject.SetActive(true);

        tipRect.DOAnchorPos(new Vector2(-100, 100), 0.25f).SetEase(Ease.OutBack).SetLoops(-1, LoopType.Yoyo);
    }

    /// <summary>
    /// Two-phase like DialogFinish: when the arrow is hidden, a click completes the typing and
    /// shows the arrow; when it is shown, the click clears the box and moves on.
    /// </summary>
    void TutorFinish()
    {
        RectTransform tipRect = Utility.GetComponent<RectTransform>(m_CurrentObj, "Dialog/Background_Image/Tip_Obj");
        Text tempText = Utility.GetComponent<Text>(m_CurrentObj, "Dialog/Text");
        if (tipRect.gameObject.activeSelf)
        {
            tempText.text = string.Empty;

            DOTween.Kill(tipRect);

            tipRect.gameObject.SetActive(false);

            StartCoroutine(TransitionCheck());
        }
        else
        {
            if (m_IsProcessing)
                return;

            if (TypeTextComponentUtility.IsSkippable(tempText))
            {
                TypeTextComponentUtility.SkipTypeText(tempText);
            }

            tipRect.gameObject.SetActive(true);
            tipRect.DOAnchorPos(new Vector2(-100, 100), 0.25f).SetEase(Ease.OutBack).SetLoops(-1, LoopType.Yoyo);

            m_CanClick = true;
        }
    }
    #endregion

    /// <summary>
    /// The dictionary indexer throws when the type has no bucket.
    /// </summary>
    Story_Data GetStoryData(StoryType type)
    {
        int index = (int)type;
        return m_StoryData[index.ToString()];
    }

    /// <summary>
    /// Builds the script array and one queue step per id, then starts the first step. A null or
    /// empty id list returns without starting anything. An id missing from script data throws from
    /// the dictionary lookup.
    /// </summary>
    void StartEvent(string[] ids)
    {
        if (ids == null || ids.Length <= 0)
            return;

        m_CurrentScripts = new Story_Script_Data[ids.Length];

        for (int i = 0; i < m_CurrentScripts.Length; ++i)
        {
            m_CurrentScripts[i] = GetSingleStoryScriptData(ids[i]);

            // Captured per iteration, so each step starts the coroutine named after its own script
            // type. Starting by name lets OnClick and Finish stop it by name.
            string tempAction = ((ScriptType)m_CurrentScripts[i].script_type).ToString();
            SetQueue(ids[i], () => StartCoroutine(tempAction));
        }

        m_IsAuto = ObscuredPrefs.GetBool(AUTO + GameAPI.Instance.GetLogin().uid, false);
        NextQueue();
    }

    /// <summary>
    /// The dictionary indexer throws on an unknown script id.
    /// </summary>
    public Story_Script_Data GetSingleStoryScriptData(string id)
    {
        return m_StoryScriptData[id];
    }

    /// <summary>
    /// When the finished script has transition 1, fades a black overlay in over one second, starts
    /// the next step, then hides the overlay at once. Otherwise it starts the next step directly.
    /// The overlay object is loaded once and reused.
    /// </summary>
    IEnumerator TransitionCheck()
    {
        bool isTransition = m_CurrentScripts[m_Index].transition == 1;
        if (isTransition)
        {
            if (m_TransitionObj == null)
            {
                StartCoroutine(LoadPrefab(ScriptType.Transition));
                yield return new WaitUntil(() => m_TransitionObj != null);
                yield return new WaitUntil(() => m_TransitionObj.GetComponent<Canvas>() != null);

                Canvas tempCanvas = m_TransitionObj.GetComponent<Canvas>();
                tempCanvas.renderMode = RenderMode.ScreenSpaceCamera;
                tempCanvas.overrideSorting = true;
                tempCanvas.sortingLayerName = "Event";

                CanvasScaler tempScaler = m_CurrentObj.GetComponent<CanvasScaler>();
                tempScaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
                tempScaler.referenceResolution = new Vector2(1920, 1080);
                tempScaler.screenMatchMode = CanvasScaler.ScreenMatchMode.Expand;
            }

            Image transitionImage = Utility.GetComponent<Image>(m_TransitionObj, "Background_Image");
            transitionImage.color = new Color(0, 0, 0, 0);
            transitionImage.gameObject.SetActive(true);

            m_CurrentSequence = DOTween.Sequence();
            // Held in m_CurrentSequence, so a click during the fade completes it and starts the
            // next step at once.
            m_CurrentSequence.Append(DOTween.To(() => transitionImage.color, (x) => transitionImage.color = x, Color.black, 1).SetOptions(true)).AppendCallback(() =>
            {
                NextQueue();
                transitionImage.color = ALPHA;
                transitionImage.gameObject.SetActive(false);
            });
        }
        else
        {
            NextQueue();
        }
    }

    #region Opening

    /// <summary>
    /// Hides the title step's object, found by its hierarchy path under this singleton, while the
    /// change-name popup is open. It waits for isFirstSetName, then restores the object and chat
    /// button, moves on and hides the lobby's black mask.
    /// </summary>
    IEnumerator InputName()
    {
        PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.ChangeName, ENUM.ChangeNameType.Player, true);
        PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.ChangeName);
        GameObject eventObj = GameObject.Find("_Singleton EventManager/Event_Title(Clone)");
        eventObj.SetActive(false);

        yield return new WaitUntil(() => isFirstSetName == true);

        eventObj.SetActive(true);


        // enable chat button
        ChatManager.Instance.SetChatBtnActive(true);

        StartCoroutine(TransitionCheck());
        GameObject.Find("MainCamera/Canvas/GameLobby_Top/Animation/BlackMask_Image").SetActive(false);

    }

    #endregion

    #region CheckPrefab
    /// <summary>
    /// Records the step type for FinishCheck and OnClick, and loads the prefab only when its slot
    /// is empty. NextQueue keeps the object between consecutive steps of the same type, so they
    /// reuse it. The canvas is then pointed at the main camera on the Event layer.
    /// </summary>
    IEnumerator InitPrefab(ScriptType type)
    {
        m_ScriptType = type;
        GameObject targetObj = (type == ScriptType.Mask) ? m_MaskObj : (type == ScriptType.Transition) ? m_TransitionObj : m_CurrentObj;

        if (targetObj == null)
        {
            yield return StartCoroutine(LoadPrefab(type));
        }

        // Read again after loading, because the local still holds the value from before LoadPrefab
        // filled the slot.
        targetObj = type == ScriptType.Mask ? m_MaskObj : type == ScriptType.Transition ? m_TransitionObj : m_CurrentObj;

        yield return new WaitUntil(() => targetObj != null);
        yield return new WaitUntil(() => targetObj.GetComponent<Canvas>() != null);

        Canvas tempCanvas = targetObj.GetComponent<Canvas>();
        tempCanvas.renderMode = RenderMode.ScreenSpaceCamera;
        tempCanvas.worldCamera = Camera.main;
        tempCanvas.sortingLayerName = "Event";
        // The mask canvas sorts at -1 so it draws beneath other canvases on the Event layer.
        tempCanvas.sortingOrder = type == ScriptType.Mask ? -1 : tempCanvas.sortingOrder;
    }

    /// <summary>
    /// Dialog canvases use overlay mode; other step types render through the main camera so they
    /// line up with the scene's UI.
    /// </summary>
    void ResetCamera()
    {
        Canvas tempCanvas = m_CurrentObj.GetComponent<Canvas>();

        if (m_ScriptType != ScriptType.Dialog)
        {
            tempCanvas.renderMode = RenderMode.ScreenSpaceCamera;
            tempCanvas.worldCamera = Camera.main;
        }
        else
        {
            tempCanvas.renderMode = RenderMode.ScreenSpaceOverlay;
        }

        tempCanvas.overrideSorting = true;
        tempCanvas.sortingLayerName = "Event";
    }

    /// <summary>
    /// Destroys the previous object of the same slot (the mask slot is never destroyed here), loads
    /// the prefab asynchronously and instantiates it under this object. A missing asset makes
    /// instantiation throw, which is caught and logged with the path.
    /// </summary>
    IEnumerator LoadPrefab(ScriptType type)
    {
        string path = PATH + type.ToString();

        if (type == ScriptType.Transition)
        {
            if (m_TransitionObj != null)
            {
                Destroy(m_TransitionObj);
                m_TransitionObj = null;
            }
        }
        else if (type == ScriptType.Mask)
        {

        }
        else
        {
            if (m_CurrentObj != null)
            {
                Destroy(m_CurrentObj);
                m_CurrentObj = null;
            }
        }

        ResourceRequest request = Resources.LoadAsync(path);
        while (!request.isDone)
        {
            yield return null;
        }

        try
        {
            if (type == ScriptType.Transition)
            {
                m_TransitionObj = Instantiate(request.asset, transform) as GameObject;
            }
            else if (type == ScriptType.Mask)
            {
                m_MaskObj = Instantiate(request.asset, transform) as GameObject;
            }
            else
            {
                m_CurrentObj = Instantiate(request.asset, transform) as GameObject;

            }
        }
        catch
        {
            Debug.LogError("Event Prefab Not Found at : " + path);
        }
    }

    /// <summary>
    /// True when the next script has the given type; false at the last script. NextQueue keeps the
    /// shared object alive only in that case.
    /// </summary>
    bool IsSameType(int type)
    {
        if (m_Index + 1 < m_CurrentScripts.Length)
        {
            return m_CurrentScripts[m_Index + 1].script_type == type;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// True when the next script is a Dialog or Title; otherwise NextQueue destroys the mask
    /// object.
    /// </summary>
    bool IsMaskType()
    {
        if (m_Index + 1 < m_CurrentScripts.Length)
        {
            int type = m_CurrentScripts[m_Index + 1].script_type;
            return type == (int)ScriptType.Dialog || type == (int)ScriptType.Title;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Dispatches a click or an end-of-line call to the finish handler of the running step type.
    /// Transition and Mask have no handler, so nothing happens for them.
    /// </summary>
    void FinishCheck()
    {
        switch (m_ScriptType)
        {
            case ScriptType.Video:
                MovieFinish();
                break;
            case ScriptType.Title:
                TitleFinish();
                break;
            case ScriptType.Dialog:
                DialogFinish();
                break;
            case ScriptType.Force:
                ForceFinish();
                break;
            case ScriptType.Tutor:
                TutorFinish();
                break;
        }
    }

    /// <summary>
    /// Acts only while a story object exists. It empties the queue, stops the running step
    /// coroutine, destroys the story and mask objects, fades out story music, clears m_IsPlaying
    /// and runs the completion action. The transition object and particle are kept.
    /// </summary>
    void Finish()
    {
        if (m_CurrentObj != null)
        {
            m_QueueInfo.Clear();

            StopCoroutine(m_ScriptType.ToString());
            Destroy(m_CurrentObj);

            if (m_MaskObj != null)
            {
                Destroy(m_MaskObj);
                m_MaskObj = null;
            }

            m_CurrentObj = null;
            AudioManager.Instance.FadeOutEventBGM();
            m_IsPlaying = false;

            if (m_Action != null)
            {
                m_Action.Invoke();
            }
        }
    }
    #endregion

    #region CheckCharacter
    /// <summary>
    /// Puts both title texts back at their origin and empties them, so a reused prefab starts
    /// clean.
    /// </summary>
    void ResetTitle()
    {
        RectTransform single = Utility.GetComponent<RectTransform>(m_CurrentObj, "Single/Text");
        single.anchoredPosition = Vector2.zero;
        RectTransform multi = Utility.GetComponent<RectTransform>(m_CurrentObj, "Multi/Viewport/Text");
        multi.anchoredPosition = Vector2.zero;

        Utility.GetComponent<Text>(m_CurrentObj, "Single/Text").text = string.Empty;
        Utility.GetComponent<Text>(m_CurrentObj, "Multi/Viewport/Text").text = string.Empty;
    }

    /// <summary>
    /// Starts the animation chosen by text_show_type and waits until its completion flag is set.
    /// Typewriter types at 0.25 seconds per character. FadeIn takes 1 second in, a 2 second hold
    /// and 1 second out. MultiFadeIn holds 3 seconds instead. A click completes a running sequence,
    /// which fires the final callback at once.
    /// </summary>
    IEnumerator CheckTitle()
    {
        TitleType type = (TitleType)m_CurrentScripts[m_Index].text_show_type;
        string text = Localization.GetString(m_CurrentScripts[m_Index].text);
        bool isDone = false;
        switch (type)
        {
            case TitleType.Typewriter:
                {
                    RectTransform single = Utility.GetComponent<RectTransform>(m_CurrentObj, "Single");
                    single.gameObject.SetActive(true);

                    Text defaultText = Utility.GetComponent<Text>(m_CurrentObj, "Single/Text");
                    defaultText.color = Color.white;

                    TypeTextComponentUtility.TypeText(defaultText, text, 0.25f, () => { isDone = true; });
                }
                break;
            case TitleType.Scroll:
                {
                    RectTransform single = Utility.GetComponent<RectTransform>(m_CurrentObj, "Single/Text");
                    Text tempText = Utility.GetComponent<Text>(m_CurrentObj, "Single/Text");
                    tempText.color = ALPHA;
                    single.anchoredPosition = new Vector2(0, -200);
                    tempText.text = text;

                    m_CurrentSequence = DOTween.Sequence();
                    m_CurrentSequence.Append(DOTween.To(() => tempText.color, (x) => tempText.color = x, Color.white, 1).SetOptions(true)).Join(single.DOAnchorPosY(0, 1f)).AppendInterval(2).Join(DOTween.To(() => tempText.color, (x) => tempText.color = x, ALPHA, 1).SetOptions(true)).Join(single.DOAnchorPosY(200, 1)).AppendCallback(() =>
                    {
                        isDone = true;
                    });
                }
                break;
            case TitleType.FadeIn:
                {
                    Text tempText = Utility.GetComponent<Text>(m_CurrentObj, "Single/Text");
                    tempText.color = ALPHA;
                    tempText.text = text;

                    m_CurrentSequence = DOTween.Sequence();
                    m_CurrentSequence.Append(DOTween.To(() => tempText.color, (x) => tempText.color = x, Color.white, 1).SetOptions(true)).AppendInterval(2).Append(DOTween.To(() => tempText.color, (x) => tempText.color = x, ALPHA, 1).SetOptions(true)).AppendCallback(() =>
                    {
                        isDone = true;
                    });
                }
                break;
            case TitleType.MultiFadeIn:
                {
                    RectTransform multi = Utility.GetComponent<RectTransform>(m_CurrentObj, "Multi/Viewport/Text");
                    multi.anchoredPosition = new Vector2(0, 800);

                    Text tempText = Utility.GetComponent<Text>(m_CurrentObj, "Multi/Viewport/Text");
                    tempText.color = ALPHA;
                    tempText.text = text;

                    m_CurrentSequence = DOTween.Sequence();
                    m_CurrentSequence.Append(DOTween.To(() => tempText.color, (x) => tempText.color = x, Color.white, 1).SetOptions(true)).AppendInterval(3).Append(DOTween.To(() => tempText.color, (x) => tempText.color = x, ALPHA, 1).SetOptions(true)).AppendCallback(() =>
                    {
                        isDone = true;
                    });
                }
                break;
            case TitleType.MultiScroll:
                {
                    RectTransform multi = Utility.GetComponent<RectTransform>(m_CurrentObj, "Multi/Viewport/Text");
                    multi.anchoredPosition = Vector2.zero;

                    Text tempText = Utility.GetComponent<Text>(m_CurrentObj, "Multi/Viewport/Text");
                    tempText.color = Color.white;
                    tempText.text = text;
                    
                    // Forces a layout pass so sizeDelta reflects the new text height before the
                    // scroll distance is computed.
                    Canvas.ForceUpdateCanvases();
                    float toValue = multi.sizeDelta.y + 860;
                    // Speed is fixed at 860 units per 8 seconds. A text 860 high scrolls 1720
                    // units over 16 seconds, followed by a 5 second hold.
                    float time = (toValue / 860f) * 8f;

                    m_CurrentSequence = DOTween.Sequence();
                    m_CurrentSequence.Append(multi.DOAnchorPosY(toValue, time).SetEase(Ease.Linear)).AppendInterval(5).AppendCallback(() =>
                    {
                        isDone = true;
                    });
                }
                break;
            case TitleType.MutiTypewriter:
                {
                    RectTransform multi = Utility.GetComponent<RectTransform>(m_CurrentObj, "Multi/Viewport/Text");
                    multi.anchoredPosition = new Vector2(0, 800);

                    Text tempText = Utility.GetComponent<Text>(m_CurrentObj, "Multi/Viewport/Text");
                    tempText.color = Color.white;

                    TypeTextComponentUtility.TypeText(tempText, text, 0.25f, () => { isDone = true; });
                }
                break;
        }

        m_CanClick = true;

        yield return new WaitUntil(() => isDone == true);
    }

    /// <summary>
    /// Plays a stage opening only on the first step of a story that is the drama_start of the last
    /// entered stage and whose id starts with "char_". The second id segment picks the effect; for
    /// example "char_love_03" uses "char_love_instage". It waits until the stage name and subtitle
    /// have faded in and out.
    /// </summary>
    IEnumerator CheckOpening()
    {
        bool isDone = false;
        string particle_name = string.Empty;
        string[] spilt = m_StoryID.Split('_');
        if (m_Index == 0 && DataManager.Instance.GetLastEnteredStageInfo() != null && 
            m_StageData.ContainsKey(DataManager.Instance.GetLastEnteredStageInfo().stageId) &&
            m_StageData[DataManager.Instance.GetLastEnteredStageInfo().stageId].drama_start == m_StoryID && spilt[0] == "char")
        {
            switch (spilt[1])
            {
                case "main":
                        particle_name = "char_main_instage";
                        break;
                case "love":
                        particle_name = "char_love_instage";
                        break;
                case "secret":
                        particle_name = "char_secret_instage";
                        break;
                default:
                    break;
            }
        }

        if (Utility.StringCheck(particle_name))
        {
            GameObject tempObject = new GameObject(particle_name);
            tempObject.AddComponent<RectTransform>();
            tempObject.SetActive(false);
            tempObject.transform.SetParent(m_CurrentObj.transform);
            
            Text textsub = Utility.GetGameObject(m_CurrentObj, "Opening/Textsub").GetComponent<Text>();
            Text textMain = Utility.GetGameObject(m_CurrentObj, "Opening/TextMain").GetComponent<Text>();

            textsub.text = Localization.GetString(m_StageData[DataManager.Instance.GetLastEnteredStageInfo().stageId].sub_title);
            textMain.text = Localization.GetString(m_StageData[DataManager.Instance.GetLastEnteredStageInfo().stageId].name);

            textsub.color = new Color(1, 1, 1, 0);
            textMain.color = new Color(1, 1, 1, 0);

            GameObject canvas = GameObject.Find("MainCamera/Canvas");
            tempObject.transform.SetParent(canvas.transform);
            Renderer[] tempRen = tempObject.GetComponentsInChildren<Renderer>();
            foreach (Renderer item in tempRen)
            {
                item.sortingLayerName = "Event";
                item.sortingOrder = 300;
            }

            AssetBundleManager.Instance.LoadEventParticle(particle_name, tempObject, () =>
             {
                 m_CurrentSequence = DOTween.Sequence();
                 m_CurrentSequence.PrependCallback(() =>
                 {
                     tempObject.SetActive(true);
                     tempObject.transform.localScale = new Vector3(1, 1, 1);
                 }).AppendInterval(1.2f).Append(textMain.DOFade(spilt[1] == "secret" ? 1 : 180f/255, 1)).Join(textsub.DOFade(spilt[1] == "secret" ? 1 : 180f / 255, 1)).AppendInterval(3).Append(textMain.DOFade(0, 1)).Join(textsub.DOFade(0, 1)).AppendCallback(() =>
                 {
                     textsub.text = string.Empty;
                     textMain.text = string.Empty;

                     textsub.color = new Color(1, 1, 1, 0);
                     textMain.color = new Color(1, 1, 1, 0);

                     Destroy(tempObject);
                     isDone = true;
                 });
             });
        }
        else
        {
            isDone = true;
        }

        yield return new WaitUntil(() => isDone == true);
    }

    /// <summary>
    /// Loads the named background, or shows black at half alpha when none is named. A prefab
    /// without Background_RawImage continues at once. The wait ends only when the load callback
    /// runs.
    /// </summary>
    IEnumerator CheckBackground()
    {
        m_HasBackground = false;
        bool isDone = false;
        RawImage background = Utility.GetComponent<RawImage>(m_CurrentObj, "Background_RawImage");

        if (background != null)
        {
            string path = m_CurrentScripts[m_Index].story_bg_filename;

            if (Utility.StringCheck(path))
            {
                AssetBundleManager.Instance.LoadBackground(path, background, () =>
                {
                    background.color = Color.white;
                    background.gameObject.SetActive(true);
                    isDone = true;
                    m_HasBackground = true;
                });
            }
            else
            {
                background.texture = null;
                background.color = Color.black;
                Utility.SetAlpha(background.transform, 0.5f);
                background.gameObject.SetActive(true);
                isDone = true;
            }
        }
        else
        {
            isDone = true;
        }

        yield return new WaitUntil(() => isDone == true);
    }

    /// <summary>
    /// The value "0" pauses music, an empty value keeps whatever plays, and any other value plays
    /// that story track.
    /// </summary>
    void CheckBGM()
    {
        string path = m_CurrentScripts[m_Index].bgm;

        if (Utility.StringCheck(path) && !path.Equals("0"))
        {
            AudioManager.Instance.PlayEventBGM(path, true);
        }
        else if ("0".Equals(path))
        {
            AudioManager.Instance.PauseBGM(true);
        }
    }

    void CheckSound()
    {
        string path = m_CurrentScripts[m_Index].sound;

        if (Utility.StringCheck(path))
        {
            AudioManager.Instance.PlayEffect(path);
        }
    }

    /// <summary>
    /// Loads the image of every filled slot and places it from character_data picture_big_x,
    /// picture_big_y and picture_big_scale_xy. It waits until all three slots report done, then
    /// releases the character table it fetched. The mid slot is scaled 1.2 and mirrored when
    /// model_mid_mirroring is nonzero.
    /// </summary>
    IEnumerator CheckCharacter()
    {
        int count = 0;
        List<ENUM.MasterData> tempList = new List<ENUM.MasterData>();
        Dictionary<string, Character_Data> character_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Character_Data>>(ENUM.MasterData.character_data, tempList);

        foreach (Model type in System.Enum.GetValues(typeof(Model)))
        {
            if (type == Model.Count)
                continue;

            string CharName = type == Model.Left ? "Left_Char" : type == Model.Right ? "Right_Char" : "Mid_Char";
            string ID = type == Model.Left ? m_CurrentScripts[m_Index].model_id_left : type == Model.Right ? m_CurrentScripts[m_Index].model_id_right : m_CurrentScripts[m_Index].model_id_mid;
            RectTransform charRect = Utility.GetComponent<RectTransform>(m_CurrentObj, CharName);
            RawImage charRaw = Utility.GetComponent<RawImage>(m_CurrentObj, CharName + "/Char_RawImage");

            if (Utility.StringCheck(ID))
            {
                // Hidden only if no texture is loaded yet, so a previous character stays visible
                // while the new one loads.
                if (charRaw.texture == null)
                {
                    charRaw.gameObject.SetActive(false);
                }

                AssetBundleManager.Instance.LoadCharacter(ID, charRaw, () =>
                {
                    RectTransform locali = charRaw.GetComponent<RectTransform>();
                    Character_Data tempData = character_data[ID];
                    locali.anchoredPosition = new Vector2(tempData.picture_big_x, tempData.picture_big_y);
                    locali.localScale = new Vector3(tempData.picture_big_scale_xy, tempData.picture_big_scale_xy, 1);
                    charRaw.gameObject.SetActive(true);

                    if (type == Model.Mid)
                    {
                        float tempMirror = m_CurrentScripts[m_Index].model_mid_mirroring == 0 ? 1.2f : -1.2f;
                        charRect.localScale = new Vector3(tempMirror, 1.2f, 1);
                    }

                    count++;
                });
            }
            else
            {
                charRaw.gameObject.SetActive(false);
                count++;
            }
        }

        yield return new WaitUntil(() => count >= (int)Model.Count);

        MasterDataManager.Instance.ResetMasterData(tempList);
    }

    /// <summary>
    /// Moves filled slots to their positions: left (-704,-128), right (542,-128) and mid (-52,-60).
    /// Direct snaps, Slide comes from x ±2500 with an overshoot, and FadeIn tweens the color to
    /// white. The loop also visits Count, which resolves to the mid slot names and adds to the
    /// counter.
    /// </summary>
    IEnumerator CheckCharacterEntry()
    {
        int count = 0;
        EntryType entryType = (EntryType)m_CurrentScripts[m_Index].char_enter_type;

        foreach (Model type in System.Enum.GetValues(typeof(Model)))
        {
            string CharName = type == Model.Left ? "Left_Char" : type == Model.Right ? "Right_Char" : "Mid_Char";
            string ID = type == Model.Left ? m_CurrentScripts[m_Index].model_id_left : type == Model.Right ? m_CurrentScripts[m_Index].model_id_right : m_CurrentScripts[m_Index].model_id_mid;
            Vector2 modelPos = type == Model.Left ? new Vector2(-704, -128) : type == Model.Right ? new Vector2(542, -128) : new Vector2(-52, -60);
            RectTransform charRect = Utility.GetComponent<RectTransform>(m_CurrentObj, CharName);
            RawImage charRaw = Utility.GetComponent<RawImage>(m_CurrentObj, CharName + "/Char_RawImage");

            if (Utility.StringCheck(ID))
            {
                charRect.gameObject.SetActive(true);
                switch (entryType)
                {
                    case EntryType.Direct:
                        {
                            charRect.anchoredPosition = modelPos;
                            charRaw.color = Color.white;
                            count++;
                        }
                        break;
                    case EntryType.Slide:
                        {
                            // The mid slot has no off-screen start, so under Slide it stays in
                            // place.
                            Vector2 oldPos = type == Model.Left ? new Vector2(-2500, -128) : type == Model.Right ? new Vector2(2500, -128) : new Vector2(-52, -60);

                            Sequence tempSeq = DOTween.Sequence();
                            tempSeq.PrependCallback(() =>
                            {
                                charRect.anchoredPosition = oldPos;
                                charRaw.color = Color.white;
                            }).AppendInterval(0.1f).Append(charRect.DOAnchorPos(modelPos, 0.5f).SetEase(Ease.OutBack)).AppendCallback(() =>
                            {
                                count++;
                            });
                        }
                        break;
                    case EntryType.FadeIn:
                        {
                            Sequence tempSeq = DOTween.Sequence();
                            tempSeq.PrependCallback(() =>
                            {
                                charRect.anchoredPosition = modelPos;
                            }).AppendInterval(0.1f).Append(DOTween.To(() => charRaw.color, (x) => charRaw.color = x, Color.white, 0.5f).SetOptions(true)).AppendCallback(() =>
                            {
                                count++;
                            });
                        }
                        break;
                    default:
                        break;
                }
            }
            else
            {
                count++;
            }
        }

        yield return new WaitUntil(() => count >= (int)Model.Count);
    }

    /// <summary>
    /// Plays the start or end movement of the line and then runs the optional action. The hit types
    /// slide one side to x 0, show the hit effect at the other side, shake it, and return the
    /// attacker to its entry x (-704 or 542). The shake and leave types act on the speaker slot.
    /// </summary>
    IEnumerator CheckCharacterMovement(bool isStart, UnityAction action = null)
    {
        MovementType type = (MovementType)(isStart ? m_CurrentScripts[m_Index].char_start_moving : m_CurrentScripts[m_Index].char_end_moving);

        bool isDone = false;
        switch (type)
        {
            case MovementType.None:
                {
                    isDone = true;
                }
                break;
            case MovementType.ShakeHorizontal:
                {
                    RectTransform speakerRect = GetSpeakerRect();

                    m_CurrentSequence = DOTween.Sequence();
                    m_CurrentSequence.Append(speakerRect.DOShakeAnchorPos(0.5f, new Vector2(0, 100), 30, 50, false, true)).AppendCallback(() =>
                    {
                        isDone = true;
                    });
                }
                break;
            case MovementType.LeftHitRight:
                {
                    RectTransform leftRect = Utility.GetComponent<RectTransform>(m_CurrentObj, "Left_Char");
                    RectTransform rightRect = Utility.GetComponent<RectTransform>(m_CurrentObj, "Right_Char");

                    m_CurrentSequence = DOTween.Sequence();
                    m_CurrentSequence.Append(leftRect.DOAnchorPosX(0, 0.25f).SetEase(Ease.OutBack)).AppendCallback(() => PlayHitParticle(rightRect.anchoredPosition)).Append(rightRect.DOShakeAnchorPos(0.5f, 100, 30, 50, false, true)).Append(leftRect.DOAnchorPosX(-704, 0.25f)).AppendCallback(() =>
                    {
                        isDone = true;
                    });
                }
                break;
            case MovementType.RightHitLeft:
                {
                    RectTransform leftRect = Utility.GetComponent<RectTransform>(m_CurrentObj, "Left_Char");
                    RectTransform rightRect = Utility.GetComponent<RectTransform>(m_CurrentObj, "Right_Char");

                    m_CurrentSequence = DOTween.Sequence();
                    m_CurrentSequence.Append(rightRect.DOAnchorPosX(0, 0.25f).SetEase(Ease.OutBack)).AppendCallback(() => PlayHitParticle(leftRect.anchoredPosition)).Append(leftRect.DOShakeAnchorPos(0.5f, 100, 30, 50, false, true)).Append(rightRect.DOAnchorPosX(542, 0.25f)).AppendCallback(() =>
                    {
                        isDone = true;
                    });
                }
                break;
            case MovementType.BothHit:
                {
                    RectTransform leftRect = Utility.GetComponent<RectTransform>(m_CurrentObj, "Left_Char");
                    RectTransform rightRect = Utility.GetComponent<RectTransform>(m_CurrentObj, "Right_Char");

                    m_CurrentSequence = DOTween.Sequence();
                    m_CurrentSequence.Append(rightRect.DOAnchorPosX(0, 0.25f).SetEase(Ease.OutBack)).Join(leftRect.DOAnchorPosX(0, 0.25f).SetEase(Ease.OutBack)).AppendCallback(() => { PlayHitParticle(rightRect.anchoredPosition); }).Append(leftRect.DOShakeAnchorPos(0.5f, 100, 30, 50, false, true)).Join(rightRect.DOShakeAnchorPos(0.5f, 100, 30, 50, false, true)).Append(leftRect.DOAnchorPosX(-704, 0.25f)).Join(rightRect.DOAnchorPosX(542, 0.25f)).AppendCallback(() =>
                    {
                        isDone = true;
                    });
                }
                break;
            case MovementType.ShakeVertical:
                {
                    RectTransform speakerRect = GetSpeakerRect();

                    m_CurrentSequence = DOTween.Sequence();
                    m_CurrentSequence.Append(speakerRect.DOShakeAnchorPos(0.5f, new Vector2(100, 0), 30, 50, false, true)).AppendCallback(() =>
                    {
                        isDone = true;
                    });
                }
                break;
            case MovementType.LeaveRight:
                {
                    RectTransform speakerRect = GetSpeakerRect();

                    m_CurrentSequence = DOTween.Sequence();
                    m_CurrentSequence.Append(speakerRect.DOAnchorPosX(2500, 0.25f).SetEase(Ease.InBack)).AppendCallback(() =>
                    {
                        isDone = true;
                    });
                }
                break;
            case MovementType.LeaveLeft:
                {
                    RectTransform speakerRect = GetSpeakerRect();
                    m_CurrentSequence = DOTween.Sequence();
                    m_CurrentSequence.Append(speakerRect.DOAnchorPosX(-2500, 0.25f).SetEase(Ease.InBack)).AppendCallback(() =>
                    {
                        isDone = true;
                    });

                }
                break;
        }

        yield return new WaitUntil(() => isDone == true);

        if (action != null)
            action.Invoke();
    }

    /// <summary>
    /// Reuses the loaded particle when the name matches and it still exists; otherwise it destroys
    /// it and loads the new one under ParticleAnchor. A looping effect stays and the step goes on
    /// at once. A non-looping one blocks the step for its longest duration and is then destroyed.
    /// </summary>
    IEnumerator CheckParticle()
    {
        bool isDone = false;
        string particle_name = m_CurrentScripts[m_Index].particle_name;
        // After a non-looping effect destroys itself the object is null, so a later step naming
        // the same effect loads it again.
        if (m_CurrentParticle.Equals(particle_name) && m_CurrentParticleObj != null)
            yield break;

        if (m_CurrentParticleObj != null)
        {
            Destroy(m_CurrentParticleObj);
            m_CurrentParticleObj = null;
        }

        Transform anchorTransform = Utility.GetComponent<Transform>(m_CurrentObj, "ParticleAnchor");

        if (anchorTransform == null)
            yield break;

        if (Utility.StringCheck(particle_name))
        {
            AssetBundleManager.Instance.LoadParticleEffectByPath(particle_name, (obj) =>
            {
                m_CurrentParticle = particle_name;
                m_CurrentParticleObj = obj;
                m_CurrentParticleObj.SetActive(false);
                m_CurrentParticleObj.transform.SetParent(anchorTransform);
                m_CurrentParticleObj.transform.localPosition = Vector3.zero;
                m_CurrentParticleObj.transform.localScale = Vector3.one;

                Renderer[] areas = m_CurrentParticleObj.GetComponentsInChildren<Renderer>();
                foreach (Renderer render in areas)
                {
                    render.sortingLayerName = "Event";
                    render.sortingOrder = 300;
                }

                if (m_CurrentParticleObj.GetComponent<ParticleSystem>() != null)
                {
                    bool isLoop = IsParticleLoop(m_CurrentParticleObj.transform);
                    if (isLoop)
                    {
                        m_CurrentParticleObj.SetActive(true);
                        isDone = true;
                    }
                    else
                    {
                        float time = ParticleTime(m_CurrentParticleObj.transform);

                        m_CurrentSequence = DOTween.Sequence();
                        m_CurrentSequence.PrependCallback(() =>
                        {
                            m_CurrentParticleObj.SetActive(true);
                        }).AppendInterval(time).AppendCallback(() =>
                        {
                            Destroy(m_CurrentParticleObj);
                            m_CurrentParticleObj = null;
                            isDone = true;
                        });
                    }
                }
                else
                {
                    m_CurrentParticleObj.SetActive(true);
                    isDone = true;
                }
            });
        }
        else
        {
            isDone = true;
        }

        yield return new WaitUntil(() => isDone == true);
    }

    /// <summary>
    /// Returns the largest main.duration among the root and its direct children only. For a root of
    /// 1.5 with children of 2.0 and 0.5, it returns 2.0. Deeper descendants are not checked.
    /// </summary>
    float ParticleTime(Transform target)
    {
        float maxTime = float.MinValue;
        if (target.GetComponent<ParticleSystem>() != null)
        {
            maxTime = target.GetComponent<ParticleSystem>().main.duration;
        }
        foreach (Transform particle in target)
        {
            if (particle.GetComponent<ParticleSystem>() != null)
            {
                if (maxTime < particle.GetComponent<ParticleSystem>().main.duration)
                {
                    maxTime = particle.GetComponent<ParticleSystem>().main.duration;
                }
            }
        }

        return maxTime;
    }

    /// <summary>
    /// True if the root or any direct child loops; a loop deeper in the hierarchy is not seen.
    /// </summary>
    bool IsParticleLoop(Transform target)
    {
        if (target.GetComponent<ParticleSystem>() != null && target.GetComponent<ParticleSystem>().main.loop)
        {
            return true;
        }
        foreach (Transform particle in target)
        {
            if (particle.GetComponent<ParticleSystem>() != null)
            {
                if (particle.GetComponent<ParticleSystem>().main.loop == true)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Moves the prefab's hit effect to the position and shows it for 0.4 seconds.
    /// </summary>
    void PlayHitParticle(Vector2 pos)
    {
        RectTransform particleRect = Utility.GetComponent<RectTransform>(m_CurrentObj, "story_moving_effect");
        particleRect.anchoredPosition = pos;
        GameObject particle = Utility.GetGameObject(m_CurrentObj, "story_moving_effect");
        particle.SetActive(true);
        Sequence tempSeq = DOTween.Sequence();
        tempSeq.AppendInterval(0.4f).AppendCallback(() =>
        {
            particle.SetActive(false);
        });
    }

    /// <summary>
    /// Plays an emote only when the speaker is a slot and mood_spine_type is not -1. Skeleton data
    /// is loaded once per slot and reused later. The graphic is kept in m_SkeletonGraphic so
    /// DialogFinish can hide and clear it.
    /// </summary>
    IEnumerator CheckEmote()
    {
        bool isDone = false;

        RectTransform speakerRect = GetSpeakerRect();
        if (speakerRect != null)
        {
            if (m_CurrentScripts[m_Index].mood_spine_type != (int)EmoteType.None)
            {
                EmoteType emoteType = (EmoteType)m_CurrentScripts[m_Index].mood_spine_type;

                m_SkeletonGraphic = Utility.GetComponent<SkeletonGraphic>(speakerRect.gameObject, "Emote_Spine");

                if (m_SkeletonGraphic.skeletonDataAsset == null)
                {
                    AssetBundleManager.Instance.LoadSpineEffect("Emote", m_SkeletonGraphic, () =>
                    {
                        m_SkeletonGraphic.Initialize(true);
                        m_SkeletonGraphic.color = Color.white;
                        PlayEmoteAnimation(emoteType.ToString());

                        isDone = true;
                    });
                }
                else
                {
                    PlayEmoteAnimation(emoteType.ToString());
                    isDone = true;
                }
            }
            else
            {
                isDone = true;
            }
        }
        else
        {
            isDone = true;
        }

        yield return new WaitUntil(() => isDone == true);
    }

    void PlayEmoteAnimation(string name)
    {
        m_SkeletonGraphic.color = Color.white;
        m_SkeletonGraphic.gameObject.SetActive(true);
        // Track 0 with looping on, so the emote repeats until DialogFinish hides it.
        m_SkeletonGraphic.AnimationState.SetAnimation(0, name, true);
    }

    /// <summary>
    /// Places the name plate at x -375 (Left, Other and Self), 375 (Right) or 0 (Mid) and fills in
    /// the name; Self shows the nickname without a localization lookup. It then tints the speaking
    /// slot white and the others grey, and every slot grey when the speaker has no slot.
    /// </summary>
    void CheckSpeaker()
    {
        SpeakerType type = (SpeakerType)m_CurrentScripts[m_Index].speaker_type;
        string originalName = m_CurrentScripts[m_Index].speaker_name;

        GameObject nameObj = Utility.GetGameObject(m_CurrentObj, "Dialog/Name_Obj");

        RectTransform nameRect = nameObj.GetComponent<RectTransform>();
        Text nameText = Utility.GetComponent<Text>(nameObj, "Name_Text");

        switch (type)
        {
            case SpeakerType.None:
                nameObj.SetActive(false);
                break;
            case SpeakerType.Left:
            case SpeakerType.Other:
                {
                    nameObj.SetActive(true);
                    nameRect.anchoredPosition = new Vector2(-375, 195);
                    nameText.text = Localization.GetString(originalName);
                }
                break;
            case SpeakerType.Right:
                {
                    nameObj.SetActive(true);
                    nameRect.anchoredPosition = new Vector2(375, 195);
                    nameText.text = Localization.GetString(originalName);
                }
                break;
            case SpeakerType.Mid:
                {
                    nameObj.SetActive(true);
                    nameRect.anchoredPosition = new Vector2(0, 195);
                    nameText.text = Localization.GetString(originalName);
                }
                break;
            case SpeakerType.Self:
                {
                    nameObj.SetActive(true);
                    nameRect.anchoredPosition = new Vector2(-375, 195);
                    nameText.text = DataManager.Instance.GetPlayerNickname();
                }
                break;
        }

        RectTransform speakerRect = GetSpeakerRect();

        foreach (Model item in System.Enum.GetValues(typeof(Model)))
        {
            if (item == Model.Count)
                continue;

            string charName = item == Model.Left ? "Left_Char" : item == Model.Right ? "Right_Char" : "Mid_Char";
            RectTransform itemRect = Utility.GetComponent<RectTransform>(m_CurrentObj, charName);
            RawImage charRaw = Utility.GetComponent<RawImage>(m_CurrentObj, charName + "/Char_RawImage");
            charRaw.color = (speakerRect == null || (speakerRect != null && speakerRect != itemRect)) ? Color.grey : Color.white;
        }
    }

    /// <summary>
    /// Returns null for None, Self, Other and any unknown value, since those speakers have no
    /// character slot.
    /// </summary>
    RectTransform GetSpeakerRect()
    {
        switch ((SpeakerType)m_CurrentScripts[m_Index].speaker_type)
        {
            case SpeakerType.Left:
                return Utility.GetComponent<RectTransform>(m_CurrentObj, "Left_Char"); ;
            case SpeakerType.Right:
                return Utility.GetComponent<RectTransform>(m_CurrentObj, "Right_Char"); ;
            case SpeakerType.Mid:
                return Utility.GetComponent<RectTransform>(m_CurrentObj, "Mid_Char");
            default:
            case SpeakerType.None:
            case SpeakerType.Self:
            case SpeakerType.Other:
                return null;
        }
    }
    #endregion

    #region BtnEvent
    /// <summary>
    /// Routes by the clicked object's name, so the prefab object names must match these cases;
    /// every other name takes the default path.
    /// </summary>
    void OnClick(GameObject go)
    {
        switch (go.name)
        {
            case "Skip_Button":
                {
                    if (m_IsPlaying && m_CanClick)
                    {
                        try
                        {
                            m_IsProcessing = true;
                            m_CanClick = false;
                            if (m_CurrentSequence != null && m_CurrentSequence.IsPlaying())
                            {
                                m_CurrentSequence.Kill();
                            }

                            bool isReward = Utility.StringCheck(m_StoryReward);
                            // Marks the whole story finished, claiming its reward if it has one;
                            // Finish runs only after the server reports success.
                            SaveCheckPoint(isReward, Finish);
                        }
                        catch
                        {
                            Utility.DebugLog("Auto skipping is in progress");
                        }
                    }
                }
                break;
            case "Auto_Button":
                {
                    m_IsAuto = !m_IsAuto;
                    // Persisted per uid so the next story starts in the same mode; SetAuto updates
                    // the icon and may advance the current line.
                    ObscuredPrefs.SetBool(AUTO + GameAPI.Instance.GetLogin().uid, m_IsAuto);
                    SetAuto();
                }
                break;
            case "A_Button":
                {
                    if (m_Choice)
                        return;

                    // Reports the chosen route to the server and queues its story, which starts
                    // after the current story ends because PlayEvent waits on m_IsPlaying.
                    GameAPI.Instance.Story_Unit_Story_Check_Point(DataManager.Instance.GetLastEnteredStageInfo().stageId, m_CurrentScripts[m_Index].routeA_story);
                    StartCoroutine(PlayEvent(StoryType.Gameplay, m_CurrentScripts[m_Index].routeA_story));
                    m_Choice = true;
                    StopCoroutine("CountDown");
                    DialogFinish();
                }
                break;
            case "B_Button":
                {
                    if (m_Choice)
                        return;

                    GameAPI.Instance.Story_Unit_Story_Check_Point(DataManager.Instance.GetLastEnteredStageInfo().stageId, m_CurrentScripts[m_Index].routeB_story);
                    StartCoroutine(PlayEvent(StoryType.Gameplay, m_CurrentScripts[m_Index].routeB_story));
                    m_Choice = true;
                    StopCoroutine("CountDown");
                    DialogFinish();
                }
                break;
            default:
                {
                    if (m_CanClick && m_Choice)
                    {
                        m_CanClick = false;

                        // Completes the running sequence so its callbacks advance the step; with
                        // no sequence running it stops the step coroutine by name and calls the
                        // finish handler.
                        if (m_CurrentSequence != null && m_CurrentSequence.IsPlaying())
                        {
                            m_CurrentSequence.Complete(true);
                        }
                        else
                        {
                            StopCoroutine(m_ScriptType.ToString());
                            FinishCheck();
                        }
                    }
                }
                break;
        }
    }
    #endregion

    #region QueueInfo

    /// <summary>
    /// When auto is on and a line already shows the next button, it advances at once. It then turns
    /// the icon -90 degrees when on and sets the label from one of two localization ids.
    /// </summary>
    void SetAuto()
    {
        if (m_IsAuto)
        {
            RectTransform nextBtn = Utility.GetComponent<RectTransform>(m_CurrentObj, "Dialog/Next_Button");
            if (nextBtn.gameObject.activeSelf)
            {
                DialogFinish();
            }
        }

        RectTransform autoBtn = Utility.GetComponent<RectTransform>(m_CurrentObj, "Button/Auto_Button/Icon_Image");
        Text autoText = Utility.GetComponent<Text>(m_CurrentObj, "Button/Auto_Button/Text");
        float targetRotate = m_IsAuto ? - 90 : 0;
        autoBtn.localRotation = Quaternion.Euler(new Vector3(0, 0, targetRotate));

        string id = m_IsAuto ? "009000004" : "009000005";
        autoText.text = Localization.GetString(id);
    }

    /// <summary>
    /// One queued step: the script id and the action that starts its coroutine.
    /// </summary>
    public class QueueInfo
    {
        public string id = null;
        public UnityAction action = null;

        public QueueInfo(string _id, UnityAction _action)
        {
            this.id = _id;
            this.action = _action;
        }
    }

    void SetQueue(string id, UnityAction action)
    {
        m_QueueInfo.Enqueue(new QueueInfo(id, action));
    }

    /// <summary>
    /// Starts the next step, or saves and finishes the story when none remains. It destroys the
    /// shared object when the next step's type differs and the mask unless the next step is Dialog
    /// or Title. When the step that just finished is the checkpoint, progress is saved first and
    /// the next step starts only after the server reports success.
    /// </summary>
    void NextQueue()
    {
        m_IsPlaying = true;
        m_CanClick = false;

        GameManager.Instance.SetButtonLock(false);

        if (m_QueueInfo.Count <= 0)
        {
            bool isReward = Utility.StringCheck(m_StoryReward);
            SaveCheckPoint(isReward, Finish);

            return;
        }

        if (m_Index != -1)
        {
            if (!IsSameType(m_CurrentScripts[m_Index].script_type))
            {
                if (m_CurrentObj != null)
                {
                    Destroy(m_CurrentObj);
                    m_CurrentObj = null;
                }
            }

            // Dialog and Title steps keep the mask object; the mask is destroyed before any other
            // kind of step.
            if (!IsMaskType())
            {
                if (m_MaskObj != null)
                {
                    Destroy(m_MaskObj);
                    m_MaskObj = null;
                }
            }

        }

        bool isReward2 = false;
        // Increments the index and dequeues together so m_Index keeps matching the dequeued step.
        UnityAction startQueue = () =>
        {
            ++m_Index;
            m_CurrentQueueInfo = m_QueueInfo.Dequeue();
            m_CurrentScriptID = m_CurrentQueueInfo.id;

            m_CurrentQueueInfo.action.Invoke();
        };

        // With scripts s1, s2, s3 and checkpoint s2, this is true when s2 has just finished, so
        // progress is saved before s3 starts.
        if (m_CurrentQueueInfo != null && Utility.StringCheck(m_CheckPoint) && m_CurrentQueueInfo.id == m_CheckPoint)
        {
            isReward2 = Utility.StringCheck(m_StoryReward);
            SaveCheckPoint(isReward2, startQueue);
        }
        else
        {
            startQueue.Invoke();
        }
    }
    #endregion

    #region Save

    /// <summary>
    /// Without a reward it reports the story id; with one it claims the reward and adds items of
    /// reward_type 2 to the player. The action runs only on success. The local list and prefs are
    /// updated at once whatever the server answers, so IsEventFinished is true immediately.
    /// </summary>
    void SaveCheckPoint(bool isReward = false, UnityAction action = null)
    {
        if (!isReward)
        {
            GameAPI.Instance.Story_Check_Point(new string[] { m_StoryID }, (isSuccess, errorCode, userData) =>
            {
                if (isSuccess && action != null)
                {
                    action.Invoke();
                }
            });
        }
        else
        {
            GameAPI.Instance.Story_Receive_Reward(m_StoryID, (isSuccess, errorCode, userData) =>
            {
                if (isSuccess)
                {
                    foreach (var item in GameAPI.Instance.GetStory_Receive_Reward().receive_list)
                    {
                        if (item.reward_type == 2)
                        {
                            DataManager.Instance.AddPlayerItem(item.reward_id, item.quantity);
                        }
                    }

                    if (action != null)
                    {
                        action.Invoke();
                    }
                }
            });
        }

        if (!m_CheckPointList.Contains(m_StoryID))
        {
            m_CheckPointList.Add(m_StoryID);
        }

        Save();
    }

    /// <summary>
    /// Writes the full finished list as {"story_id": [...]} under the uid-specific key.
    /// </summary>
    void Save()
    {
        Hashtable temp = new Hashtable();
        temp.Add("story_id", m_CheckPointList.ToArray());

        ObscuredPrefs.SetString(SAVE + GameAPI.Instance.GetLogin().uid, MiniJSON.jsonEncode(temp));
    }

    /// <summary>
    /// Rebuilds the finished list from local and server data. When local has more ids than the
    /// server (5 against 3), it uploads the local list and keeps it. Otherwise a non-empty server
    /// list replaces and saves the local one. Otherwise local stays. Without a local save the
    /// server list is taken.
    /// </summary>
    void OnStory_List(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            UnityAction action = (UnityAction)userData;

            // Cleared first, so ids LoadLocalSave added are replaced by this merge.
            m_CheckPointList.Clear();

            string[] serverSave = GameAPI.Instance.GetStory_List().story_id;
            string localSave = ObscuredPrefs.GetString(SAVE + GameAPI.Instance.GetLogin().uid, string.Empty);

            if (Utility.StringCheck(localSave))
            {
                Story_List localList = ApiGenerator.Instance.JSONPopulate<Story_List>(localSave, typeof(Story_List)) as Story_List;

                m_CheckPointList.AddRange(localList.story_id);

                if (localList.story_id != null && serverSave != null && localList.story_id.Length > serverSave.Length)
                {
                    GameAPI.Instance.Story_Check_Point(localList.story_id, OnStory_Check_Point, true, action);
                }
                else if (serverSave != null && serverSave.Length > 0)
                {
                    m_CheckPointList.Clear();
                    m_CheckPointList.AddRange(serverSave);
                    Save();
                    if (action != null)
                    {
                        action.Invoke();
                    }
                }
                else
                {
                    if (action != null)
                    {
                        action.Invoke();
                    }
                }
            }
            else
            {
                if (serverSave != null)
                {
                    m_CheckPointList.AddRange(serverSave);
                    Save();
                }

                if (action != null)
                {
                    action.Invoke();
                }
            }
        }
    }

    /// <summary>
    /// Runs the action whether or not the upload succeeded, so loading always continues.
    /// </summary>
    void OnStory_Check_Point(bool isSuccess, int errorCode, object userData)
    {
        UnityAction action = (UnityAction)userData;
        if (action != null)
        {
            action.Invoke();
        }
    }

    /// <summary>
    /// Appends to the current list without clearing it; OnStory_List later replaces the list when
    /// the server call succeeds.
    /// </summary>
    void LoadLocalSave()
    {
        string localSave = ObscuredPrefs.GetString(SAVE + GameAPI.Instance.GetLogin().uid, string.Empty);

        if (Utility.StringCheck(localSave))
        {
            Story_List localList = ApiGenerator.Instance.JSONPopulate<Story_List>(localSave, typeof(Story_List)) as Story_List;

            if (localList.story_id != null)
            {
                m_CheckPointList.AddRange(localList.story_id);
            }
        }
    }
    #endregion

    #region Init

    protected override void OnAwake()
    {
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Must run before any story lookup; each table requested here is recorded in m_ResetList so
    /// OnDestroy can release it.
    /// </summary>
    public void GetEventMasterData()
    {
        m_StageData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Stage_Data>>(ENUM.MasterData.stage_data, m_ResetList);
        m_StoryData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Story_Data>>(ENUM.MasterData.story_data, m_ResetList);
        m_StoryScriptData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Story_Script_Data>>(ENUM.MasterData.story_script_data, m_ResetList);
    }
    #endregion

    #region Restart
    /// <summary>
    /// Ends a playing story through Finish, which also runs its completion action; does nothing
    /// when no story object exists.
    /// </summary>
    public void RestartGame()
    {
        Finish();
    }
    #endregion
}
