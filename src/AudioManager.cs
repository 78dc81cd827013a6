/*
 * Plays sound effects, voice lines, background music and event music through AudioSource
 * components that it adds to its own GameObject on demand, keeping them in one list per category.
 * Effects and people effects draw from pools that reuse any idle source and grow when every source
 * is busy. BGM, event BGM and voice each use a single source that is created the first time it is
 * needed. Clips are loaded through AssetBundleManager with a callback that sets looping and starts
 * AudioCheck, which calls Play once the clip data is ready. The two on/off settings live in
 * ObscuredPrefs and are read again at every play, and DOTween sequences fade volumes over half a
 * second.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using ElneRo;
using DG.Tweening;
using System.Collections.Generic;
using System.Collections;

public class AudioManager : MonoBehaviourSingleton<AudioManager>
{
    /// <summary>
    /// Key for the BGM on/off setting in ObscuredPrefs; a key that was never written reads as on,
    /// because every read passes true as the default.
    /// </summary>
    private readonly string BGM = "BGM";
    private readonly string EFFECT = "Effect";

    /// <summary>
    /// Pool of effect sources. GetAudioSource adds to it when all sources are busy, and nothing in
    /// this class removes entries, so the pool only grows.
    /// </summary>
    private List<AudioSource> m_EffectList = new List<AudioSource>();
    /// <summary>
    /// Separate pool for people effects. EnableEffect does not touch these sources; they get the
    /// effect setting only when PlayPeopleEffect assigns their volume.
    /// </summary>
    private List<AudioSource> m_PeopleEffectList = new List<AudioSource>();
    /// <summary>
    /// In practice holds one source, created by GetBGMAudioSource and always read at index 0.
    /// </summary>
    private List<AudioSource> m_BGMList = new List<AudioSource>();
    private List<AudioSource> m_VoiceList = new List<AudioSource>();
    private List<AudioSource> m_EventBGMList = new List<AudioSource>();

    public bool IsBGMOn
    {
        get { return ObscuredPrefs.GetBool(BGM, true); }
    }
    public bool IsEffectOn
    {
        get { return ObscuredPrefs.GetBool(EFFECT, true); }
    }

    /// <summary>
    /// Sets volume of BGM.
    /// </summary>
    public void EnableBGM(bool isOn)
    {
        // Stored first so that later play calls, which read the prefs rather than this argument,
        // pick up the new value.
        ObscuredPrefs.SetBool(BGM, isOn);

        // Applies the change at once to the existing source, so a playing track is muted, or set
        // back to full volume 1 even if it had been faded in to 0.75.
        foreach (AudioSource source in m_BGMList)
            source.volume = isOn ? 1 : 0;
    }
    /// <summary>
    /// Sets volume of Effect.
    /// </summary>
    public void EnableEffect(bool isOn)
    {
        ObscuredPrefs.SetBool(EFFECT, isOn);

        // Effect and voice sources share the single effect setting.
        foreach (AudioSource source in m_EffectList)
            source.volume = isOn ? 1 : 0;

        foreach (AudioSource source in m_VoiceList)
            source.volume = isOn ? 1 : 0;
    }
    /// <summary>
    /// Play specific effect clip using id.
    /// </summary>
    public void PlayEffect(string id)
    {
        // Takes an idle pooled source with its clip cleared, or a new one, so overlapping effects
        // each play on their own source.
        AudioSource source = GetAudioSource(m_EffectList);

        source.volume = ObscuredPrefs.GetBool(EFFECT, true) ? 1 : 0;

        try
        {
            // AudioCheck reads source.clip, so the loader is expected to assign the clip to source
            // before it calls this callback; the callback forces one-shot playback.
            MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadSound(id, source, () =>
            {
                source.loop = false;
                StartCoroutine(AudioCheck(source));
            });
        }
        catch
        {
            // An exception thrown synchronously by LoadSound is logged and the effect is skipped.
            Debug.Log("Released Resources before using");
        }

    }
    /// <summary>
    /// Play specific people effect clip using id.
    /// </summary>
    public void PlayPeopleEffect(string id)
    {
        AudioSource source = GetAudioSource(m_PeopleEffectList);

        source.volume = ObscuredPrefs.GetBool(EFFECT, true) ? 1 : 0;

        try
        {
            MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadSound(id, source, () =>
            {
                source.loop = false;
                StartCoroutine(AudioCheck(source));
            });
        }
        catch
        {
            Debug.Log("Released Resources before using");
        }

    }
    /// <summary>
    /// Play specific voice clip using id.
    /// </summary>
    public void PlayVoice(string id)
    {
        // Voice uses one shared source, so a new line stops the previous one at once instead of
        // overlapping it.
        AudioSource source = GetVoiceAudioSource();
        if (source.isPlaying)
        {
            source.Stop();
            source.clip = null;
        }

        source.volume = ObscuredPrefs.GetBool(EFFECT, true) ? 1 : 0;

        try
        {
            MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadVoice(id, source, () =>
            {
                source.loop = false;
                StartCoroutine(AudioCheck(source));
            });
        }
        catch
        {
            Debug.Log("Released Resources before using");
        }



    }
    /// <summary>
    /// Fades the voice source from its current volume to 0 over 0.5 s, then stops it and clears its
    /// clip; it does nothing if no voice is playing. The volume stays at 0 until PlayVoice sets it
    /// again.
    /// </summary>
    public void StopVoice()
    {
        AudioSource source = GetVoiceAudioSource();
        if (source.isPlaying)
        {
            Sequence sequence = DOTween.Sequence();
            sequence.Append(DOTween.To(() => { return source.volume; }, x => source.volume = x, 0, 0.5f))
                .AppendCallback(() =>
                {
                    source.Stop();
                    source.clip = null;
                });
        }
    }
    /// <summary>
    /// Play specific BGM clip using id.
    /// </summary>
    public void PlayBGM(string id, bool isLoop)
    {
        AudioSource source = GetBGMAudioSource();
        // Asking for the track that is already playing does nothing, so the music does not
        // restart; the check compares the clip's name with id.
        if (source.isPlaying && source.clip.name == id)
        {
            return;
        }

        source.volume = ObscuredPrefs.GetBool(BGM, true) ? 1 : 0;

        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBGM(id, source, () =>
        {
            source.loop = isLoop;
            StartCoroutine(AudioCheck(source));
        });
    }
    /// <summary>
    /// Play specific BGM clip using id, and fade it in.
    /// </summary>
    private void PlayBGMFadeIn(string id, bool isLoop, bool lowerVolume = false)
    {
        // Loads by id and fades in; PlayBGMSmooth is the caller.
        AudioSource source = GetBGMAudioSource();

        // Starts silent so the tween in the callback can fade it up after loading.
        source.volume = 0;

        // Nested conditional: setting off gives 0; setting on with lowerVolume gives 0.75; setting
        // on otherwise gives 1.
        float targetVolume = ObscuredPrefs.GetBool(BGM, true) ? (lowerVolume == true) ? 0.75f : 1 : 0;

        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBGM(id, source, () =>
        {
            source.loop = isLoop;
            StartCoroutine(AudioCheck(source));

            Sequence sequence = DOTween.Sequence();
            sequence.Append(DOTween.To(() => { return source.volume; }, x => source.volume = x, targetVolume, 0.5f));
        });
    }
    /// <summary>
    /// Play BGM clip, and fade it in.
    /// </summary>
    public void PlayBGMFadeIn(AudioClip clip, bool isLoop,bool lowerVolume = false)
    {
        // Plays a clip that is already in memory right away, with no loader and no AudioCheck,
        // then fades it from 0 to the target volume over 0.5 s.
        AudioSource source = GetBGMAudioSource();

        source.clip = clip;
        source.volume = 0;
        source.loop = isLoop;

        float targetVolume = ObscuredPrefs.GetBool(BGM, true) ? (lowerVolume == true) ? 0.75f : 1 : 0;


        source.Play();
        Sequence sequence = DOTween.Sequence();
        sequence.Append(DOTween.To(() => { return source.volume; }, x => source.volume = x, targetVolume, 0.5f));
    }


    /// <summary>
    /// Switches tracks in two stages: if another track is playing, it fades to 0 over 0.5 s and
    /// only then is the new id loaded and faded in over another 0.5 s. Requesting the track already
    /// playing does nothing, and with nothing playing the fade-in starts at once.
    /// </summary>
    public void PlayBGMSmooth(string id, bool isLoop = true, bool lowerVolume = false)
    {
        AudioSource source = GetBGMAudioSource();
        if (source.isPlaying)
        {
            if (source.clip.name == id)
            {
                return;
            }

            Sequence sequence = DOTween.Sequence();
            sequence.Append(DOTween.To(() => { return source.volume; }, x => source.volume = x, 0, 0.5f))
                .AppendCallback(() =>
                {
                    // Clears the old clip before the new load assigns one.
                    source.clip = null;
                    PlayBGMFadeIn(id, isLoop, lowerVolume);
                });
        }
        else
        {
            PlayBGMFadeIn(id, isLoop, lowerVolume);
        }

    }

    /// <summary>
    /// Plays on its own source and pauses the main BGM, so the main track keeps its position and
    /// resumes when FadeOutEventBGM calls PauseBGM(false).
    /// </summary>
    public void PlayEventBGM(string id, bool isLoop)
    {
        AudioSource source = GetEventAudioSource();
        if (source.isPlaying)
        {
            if (id == source.clip.name)
            {
                return;
            }
        }

        PauseBGM(true);

        source.volume = 0;

        // Event music ignores lowerVolume and uses only 1 or 0.
        float targetVolume = ObscuredPrefs.GetBool(BGM, true) ? 1 : 0;
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBGM(id, source, () =>
        {
            source.loop = isLoop;
            StartCoroutine(AudioCheck(source));

            Sequence sequence = DOTween.Sequence();
            sequence.Append(DOTween.To(() => { return source.volume; }, x => source.volume = x, targetVolume, 0.5f));
        });
    }
    /// <summary>
    /// Pause or resume BGM.
    /// </summary>
    /// <param name="isPaused"></param>
    public void PauseBGM(bool isPaused)
    {
        // Pause and UnPause keep the playback position, unlike Stop.
        if (isPaused)
            GetBGMAudioSource().Pause();
        else
            GetBGMAudioSource().UnPause();
    }
    /// <summary>
    /// Fade out playing BGM clip.
    /// </summary>
    public void FadeOutBGM(UnityEngine.Events.UnityAction action = null)
    {
        AudioSource source = GetBGMAudioSource();
        // Tweens a local copy of the volume and writes it to the source on each update, checking
        // the source against null each time, so a source destroyed during the fade is not touched.
        float volume = source.volume;

        Sequence sequence = DOTween.Sequence();
        sequence.Append(DOTween.To(() => { return volume; }, x => volume = x, 0, 0.5f).OnUpdate(() =>
        {

            if (source != null) source.volume = volume;

        }))
            .AppendCallback(() =>
            {
                if (source != null)
                {
                    source.Stop();

                    if (source.clip != null)
                    {
                        source.clip = null;
                    }
                }
                // The callback runs after the stop whether or not the source still exists.
                action?.Invoke();
            });
    }

    public void FadeOutEventBGM()
    {
        AudioSource source = GetEventAudioSource();

        // If no event music is playing, the main BGM is resumed at once, with no fade.
        if (source.isPlaying)
        {
            Sequence sequence = DOTween.Sequence();
            sequence.Append(DOTween.To(() => { return source.volume; }, x => source.volume = x, 0, 0.5f))
                .AppendCallback(() =>
                {
                    source.Stop();
                    source.clip = null;
                    PauseBGM(false);
                });
        }
        else
        {
            PauseBGM(false);
        }
    }
    /// <summary>
    /// Get & return BGM audiosource.
    /// </summary>
    private AudioSource GetBGMAudioSource()
    {
        // Created on first use and marked not to play on awake, so it stays silent until a clip is
        // assigned and played.
        if (m_BGMList.Count <= 0)
        {
            AudioSource source = gameObject.AddComponent<AudioSource>();
            source.playOnAwake = false;
            m_BGMList.Add(source);
        }
        return m_BGMList[0];
    }
    /// <summary>
    /// Get & return event BGM audiosource.
    /// </summary>
    private AudioSource GetEventAudioSource()
    {
        if (m_EventBGMList.Count <= 0)
        {
            AudioSource source = gameObject.AddComponent<AudioSource>();
            source.playOnAwake = false;
            m_EventBGMList.Add(source);
        }
        return m_EventBGMList[0];
    }
    private AudioSource GetVoiceAudioSource()
    {
        if (m_VoiceList.Count <= 0)
        {
            AudioSource source = gameObject.AddComponent<AudioSource>();
            source.playOnAwake = false;
            m_VoiceList.Add(source);
        }
        return m_VoiceList[0];
    }
    /// <summary>
    /// Return an idle audiosource from the list, adding one if none is free.
    /// </summary>
    private AudioSource GetAudioSource(List<AudioSource> targetList)
    {
        // Returns the first idle source in list order. Example: three sources with the first two
        // playing returns the third; with all three playing, a fourth is added and returned. An
        // empty list first gets a source, which is then found idle.
        if (targetList.Count <= 0)
        {
            AudioSource source = gameObject.AddComponent<AudioSource>();
            source.playOnAwake = false;
            targetList.Add(source);
        }

        foreach (AudioSource source in targetList)
        {
            if (!source.isPlaying)
            {
                // A reused source may still hold its last clip; clearing it lets the loader assign
                // a fresh one.
                if (source.clip != null)
                {
                    source.clip = null;
                }

                return source;
            }
        }
        AudioSource temp = gameObject.AddComponent<AudioSource>();
        temp.playOnAwake = false;
        targetList.Add(temp);

        return temp;
    }
    /// <summary>
    /// Plays the clip once it has finished loading.
    /// </summary>
    IEnumerator AudioCheck(AudioSource source)
    {
        // Plays at once if the clip is loaded, and waits if it is loading; any other state, such
        // as Unloaded or Failed, is logged and the clip is not played.
        if (source.clip.loadState == AudioDataLoadState.Loaded)
        {
            source.Play();
        }
        else if (source.clip.loadState == AudioDataLoadState.Loading)
        {

            // Polls once per frame until the load state becomes Loaded.
            yield return new WaitUntil(() => { return source.clip.loadState == AudioDataLoadState.Loaded; });
            source.Play();
        }
        else
        {
            Debug.Log("Clip Error");
        }
    }

    /// <summary>
    /// Override for MonoBehaviourSingleton DontDestoryonLoad.
    /// </summary>
    protected override void OnAwake()
    {
        // Keeps the manager and every AudioSource added to it across scene loads.
        DontDestroyOnLoad(gameObject);
    }
}
