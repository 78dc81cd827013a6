/*
 * Loads UI panels from Resources, creates them inactive under a scene canvas and caches them,
 * sending each load, show and set-info request through one first-in first-out queue so requests
 * run one at a time in call order. A game panel type maps through CONST.PanelInfoDict to several
 * prefab names; each instance is cached by name in m_AllPanelDict and grouped into a
 * CLASS.GamePanelInfo. A pop panel loads from "PopPanels/Popup_<type>" and is cached by type. Each
 * queued action starts a coroutine that loads the panel or finds it cached, runs its callback,
 * then calls NextQueue to start the next entry. Showing panels, history and closing popups are
 * left to GamePanelManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using DG.Tweening;
using System.Linq;
using ElneRo;
using UnityEngine.UI;

/// <summary>
/// PanelManager class, responsible for loading panel.
/// </summary>
public class PanelManager : MonoBehaviourSingleton<PanelManager>
{
    /// <summary>
    /// Requests waiting to run, in the order they were added.
    /// </summary>
    private Queue<CLASS.QueueInfo> m_QueueInfo;
    /// <summary>
    /// Entry that is running now; null means the queue is idle, and SetQueue uses that to decide
    /// whether to start it.
    /// </summary>
    private CLASS.QueueInfo m_CurrentQueueInfo;
    private Transform m_CameraTransform;

    private Dictionary<ENUM.GamePanelType, CLASS.GamePanelInfo> m_PanelManagerDict;
    private Dictionary<ENUM.PopPanelType, GamePanel> m_PopPanelManagerDict;
    /// <summary>
    /// Every instance created here, keyed by prefab name for game panels or "Popup_&lt;type&gt;"
    /// for pop panels; Clear destroys everything in it.
    /// </summary>
    private Dictionary<string, GamePanel> m_AllPanelDict;

    /// <summary>
    /// Number of game panel types added to m_PanelManagerDict since the last PreloadPanel or Clear,
    /// used for preload progress.
    /// </summary>
    private int m_Count;
    private int m_ExcludeCount;

    private bool m_IsExitPop;

    public bool IsExitPop { get { return m_IsExitPop; } }

    public PanelManager()
    {
        m_QueueInfo = new Queue<CLASS.QueueInfo>();
        m_PanelManagerDict = new Dictionary<ENUM.GamePanelType, CLASS.GamePanelInfo>();
        m_PopPanelManagerDict = new Dictionary<ENUM.PopPanelType, GamePanel>();
        m_AllPanelDict = new Dictionary<string, GamePanel>();
    }

    /// <summary>
    /// Loads every type in CONST.PanelInfoDict except excludeTypes, one after another. It runs
    /// LoadPanel directly rather than through SetQueue, and the NextQueue call at the end of each
    /// load can start any request already queued.
    /// </summary>
    public IEnumerator PreloadPanel(params ENUM.GamePanelType[] excludeTypes)
    {
        m_Count = 0;
        m_ExcludeCount = excludeTypes == null ? 0 : excludeTypes.Length;

        foreach (var type in CONST.PanelInfoDict.Keys)
        {
            List<ENUM.GamePanelType> tempList = new();
            tempList.AddRange(excludeTypes);

            if (!tempList.Contains(type))
            {
                yield return StartCoroutine(LoadPanel(type));
            }
        }
    }
    /// <summary>
    /// Example: 10 types with 2 excluded and 4 loaded gives 4 / 8 = 0.5; temp is a float, so the
    /// division is not integer division.
    /// </summary>
    public float PreloadProgress() 
    {
        float temp = CONST.PanelInfoDict.Count - m_ExcludeCount;

        return m_Count / temp;
    }
    public int PreloadCount() 
    {
        return (CONST.PanelInfoDict.Count - m_ExcludeCount);
    }
    public int PreloadCurrentCount()
    {
        return m_Count;
    }
    public void AddPastPanel(ENUM.GamePanelType type) 
    {
        GamePanelManager.Instance.AddPastPanel(m_PanelManagerDict[type]);
    }
    /// <summary>
    /// Destroys every instance and resets the caches and counters; the canvas reference is dropped
    /// so the next GetCamera searches the scene again.
    /// </summary>
    public void Clear()
    {
        foreach (var key in m_AllPanelDict.Keys)
        {
            Destroy(m_AllPanelDict[key].gameObject);
        }
        m_Count = 0;
        m_ExcludeCount = 0;
        m_CameraTransform = null;
        m_AllPanelDict.Clear();
        m_PanelManagerDict.Clear();
        m_PopPanelManagerDict.Clear();
        m_QueueInfo.Clear();
    }

    public void LoadPanelOnly(ENUM.GamePanelType type, UnityEngine.Events.UnityAction action = null)
    {
        SetQueue(() =>
        {
            StartCoroutine(LoadPanel(type, action));
        });
    }
    /// <summary>
    /// Loads the type if needed, then passes its GamePanelInfo and fade duration to
    /// GamePanelManager.Play.
    /// </summary>
    public void ShowPanel(ENUM.GamePanelType type, float fadeDuration = 0.0f)
    {
        SetQueue(() =>
        {
            StartCoroutine(LoadPanel(type, () =>
            {
                GamePanelManager.Instance.Play(m_PanelManagerDict[type], fadeDuration);
            }));
        });
    }
    public void LoadPopPanelOnly(ENUM.PopPanelType type, UnityEngine.Events.UnityAction action = null)
    {
        SetQueue(() =>
        {
            StartCoroutine(LoadPopPanel(type, action));
        });
    }
    public void ShowPopPanel(ENUM.PopPanelType type)
    {
        SetQueue(() =>
        {
            StartCoroutine(LoadPopPanel(type, () =>
            {
                GamePanelManager.Instance.PlayPopup(type, m_PopPanelManagerDict[type]);
            }));
        });
    }
    /// <summary>
    /// Back navigation. Away from the lobby and logo, it removes the last history entry and plays
    /// it, which needs PastPanelList to be non-empty. On the lobby or logo, it clears history and
    /// shows the exit prompt, marking it as an exit pop.
    /// </summary>
    public void ShowPreviousPanel()
    {
        if (GamePanelManager.Instance.CurrentPanel.type != ENUM.GamePanelType.GameLobby &&
            GamePanelManager.Instance.CurrentPanel.type != ENUM.GamePanelType.GameLogo)
        {
            CLASS.GamePanelInfo lastInfo = GamePanelManager.Instance.PastPanelList.Last();

            GamePanelManager.Instance.RemovePastPanel(lastInfo);

            GamePanelManager.Instance.CheckExcludeList(GamePanelManager.Instance.CurrentPanel);
            GamePanelManager.Instance.Play(lastInfo);

            // Going back to the lobby also clears GamePanelManager's exclude list.
            if (lastInfo.type == ENUM.GamePanelType.GameLobby)
                GamePanelManager.Instance.ClearExcludePanel();
        }
        else
        {
            GamePanelManager.Instance.ClearPastPanel();
            m_IsExitPop = true;
            ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("015000054"), MessageType.ExitGame);
        }
    }
    /// <summary>
    /// Queues two entries: the first loads the toast and sets its info, the second shows it, so the
    /// info is always in place before display.
    /// </summary>
    public void ShowToastMessage(string message, float duration = 1.0f)
    {
        SetPopPanelInfo(ENUM.PopPanelType.ToastMessage, message, duration);
        ShowPopPanel(ENUM.PopPanelType.ToastMessage);
    }
    public void ShowCommonMessage(string title, string message, MessageType type)
    {
        SetPopPanelInfo(ENUM.PopPanelType.CommonMessage, title, message, type);
        ShowPopPanel(ENUM.PopPanelType.CommonMessage);
    }
    public void ShowCommonMessage(string title, string message, params UnityEngine.Events.UnityAction[] actions)
    {
        SetPopPanelInfo(ENUM.PopPanelType.CommonMessage, title, message, actions);
        ShowPopPanel(ENUM.PopPanelType.CommonMessage);
    }
    public void ShowCommonMessage(string title, string message, MessageType type, params UnityEngine.Events.UnityAction[] actions)
    {
        SetPopPanelInfo(ENUM.PopPanelType.CommonMessage, title, message, type, actions);
        ShowPopPanel(ENUM.PopPanelType.CommonMessage);
    }
    /// <summary>
    /// Flags the asset-update prompt as an exit pop, as ShowPreviousPanel does for the exit prompt.
    /// </summary>
    public void ShowAssetMessage(string title, string message, params UnityEngine.Events.UnityAction[] actions)
    {
        m_IsExitPop = true;
        SetPopPanelInfo(ENUM.PopPanelType.CommonMessage, title, message, MessageType.AssetUpdate, actions);
        ShowPopPanel(ENUM.PopPanelType.CommonMessage);
    }
    public bool HasPopPanel(ENUM.PopPanelType type) 
    {
        return m_PopPanelManagerDict.ContainsKey(type);
    }
    public bool HasPanel(ENUM.GamePanelType type) 
    {
        return m_PanelManagerDict.ContainsKey(type);
    }

    public void SetIsExitPop(bool value)
    {
        m_IsExitPop = value;
    }
    /// <summary>
    /// An exception from the lookup, such as a type or targetType that has not been loaded, is
    /// caught, logged, and answered with default, which is null for reference types.
    /// </summary>
    public T GetPanelScript<T>(ENUM.GamePanelType type, ENUM.PanelType targetType = ENUM.PanelType.Main)
    {
        try
        {
            return m_PanelManagerDict[type].panels[targetType].GetComponent<T>();
        }
        catch
        {
            Debug.LogError("Make sure the panel you are trying to get is present in the scene and has the script you are trying to access");
            return default;
        }
    }
    /// <summary>
    /// Loads panel of given type
    /// </summary>
    /// <param name="type">Type.</param>
    /// <param name="action">Action.</param>
    public void Load(ENUM.GamePanelType type, UnityEngine.Events.UnityAction action = null)
    {
        SetQueue(() =>
        {
            StartCoroutine(LoadPanel(type, action));
        });
    }
    /// <summary>
    /// Getting the panel's script of the given type
    /// </summary>
    /// <returns>The panel script.</returns>
    /// <param name="type">Type.</param>
    /// <typeparam name="T">The script you want to get from gameobject</typeparam>
    public T GetPopPanelScript<T>(ENUM.PopPanelType type)
    {
        try
        {
            return m_PopPanelManagerDict[type].GetComponent<T>();
        }
        catch
        {
            Debug.Log("Make sure the Pop panel you are trying to get is present in the scene and has the script you are trying to access");
            return default;
        }
    }

    /// <summary>
    /// Close the given Pop panel type ( if it is not null)
    /// </summary>
    /// <param name="type">Type</param>
    public void ClosePopPanel(ENUM.PopPanelType type)
    {
        GamePanelManager.Instance.ClosePopup(type);
    }
    /// <summary>
    /// Close all Pop panels
    /// </summary>
    public void CloseAllPopPanel() 
    {
        GamePanelManager.Instance.CloseAllPopup();
    }

    /// <summary>
    /// Set panel info that is en-queued to be executed later.
    /// </summary>
    /// <param name="type">GamePanelType</param>
    /// <param name="targetType">PanelType</param>
    public void SetPanelInfo(ENUM.GamePanelType type, ENUM.PanelType targetType, params object[] data)
    {
        SetQueue(() =>
        {
            StartCoroutine(LoadPanel(type, () =>
            {
                m_PanelManagerDict[type].SetInfo(targetType, data);
            }));
        });
    }

    /// <summary>
    /// Set Pop panel info that is en-queued to be executed later.
    /// </summary>
    /// <param name="type">PopPanelType</param>
    public void SetPopPanelInfo(ENUM.PopPanelType type, params object[] data)
    {
        SetQueue(() =>
        {
            StartCoroutine(LoadPopPanel(type, () =>
            {
                m_PopPanelManagerDict[type].SetInfo(data);
            }));
        });
    }

    /// <summary>
    /// Destroy the panels of the given type and remove them from the dictionaries.
    /// </summary>
    public void RemovePanel(ENUM.GamePanelType type)
    {
        // Destroys each cached instance listed for the type and removes the type. Instances are
        // cached by prefab name, so a prefab also listed under another loaded type is the same
        // object and is destroyed too.
        if (m_PanelManagerDict.ContainsKey(type))
        {
            string[] tempType = CONST.PanelInfoDict[type];
            var tempPanels = new GamePanel[tempType.Length];

            for (int i = 0; i < tempPanels.Length; i++)
            {
                if (m_AllPanelDict.ContainsKey(tempType[i]))
                {
                    Destroy(m_AllPanelDict[tempType[i]].gameObject);                    
                    m_AllPanelDict.Remove(tempType[i]);
                }
            }
            m_PanelManagerDict.Remove(type);
           
            // Lets Unity release prefab assets that nothing references after the destroys.
            Resources.UnloadUnusedAssets();
        }
    }

    public bool ContainsPanel(ENUM.GamePanelType type, ENUM.PanelType targetType)
    {
        // True only when a cached prefab name equals "<GamePanelType>_<PanelType>"; names from
        // CONST.PanelInfoDict in another form never match.
        return m_AllPanelDict.ContainsKey(type.ToString() + "_" + targetType.ToString());
    }



    /// <summary>
    /// Panel loading method. Everything gets saved in dictionaries 
    /// </summary>
    /// <param name="type">Panel's type</param>
    /// <param name="action">Action invoked after loading</param>
    private IEnumerator LoadPanel(ENUM.GamePanelType type, UnityEngine.Events.UnityAction action = null)
    {
        // A type that is already loaded skips straight to the callback.
        if (!m_PanelManagerDict.ContainsKey(type))
        {
            var tempType = CONST.PanelInfoDict[type];
            var tempPanels = new GamePanel[tempType.Length];
            string path = string.Empty;

            for (int i = 0; i < tempPanels.Length; i++)
            {
                // Reuses instances cached by name, so a prefab shared by two types is created only
                // once.
                if (!m_AllPanelDict.ContainsKey(tempType[i]))
                {
                    path = tempType[i];
                }
                else
                {
                    tempPanels[i] = m_AllPanelDict[tempType[i]];
                }

                if (tempPanels[i] == null)
                {
                    // Waits one frame at a time until the asynchronous load finishes.
                    ResourceRequest request = Resources.LoadAsync("Panels/" + path);

                    while (!request.isDone)
                    {
                        yield return null;
                    }

                    try
                    {
                        // A missing asset makes the cast give null and go.name throw, which the
                        // catch handles: the type is abandoned, instances already created stay
                        // cached, and the queue moves on without running action.
                        GameObject go = Instantiate(request.asset, GetCamera()) as GameObject;
                        go.name = path;
                        tempPanels[i] = go.GetComponent<GamePanel>();
                        // Stays inactive until GamePanelManager shows it.
                        go.SetActive(false);
                        if (!m_AllPanelDict.ContainsKey(path))
                        {
                            m_AllPanelDict.Add(path, tempPanels[i]);
                        }
                    }
                    catch
                    {
                        Debug.LogError("Panel Not Found at : Panels/" + path);
                        NextQueue();
                        yield break;
                    }
                }
            }

            // Reached only after every prefab for the type exists, so a GamePanelInfo is never
            // partly built.
            CLASS.GamePanelInfo targetInfo = new CLASS.GamePanelInfo(type, tempPanels);
            m_PanelManagerDict.Add(type, targetInfo);
            m_Count++;
        }
        // The callback runs before NextQueue, so it finishes before the next queued request
        // starts; anything it queues goes behind the existing entries.
        action?.Invoke();
        NextQueue();
    }
    /// <summary>
    /// PopPanel loading method. Everything gets saved in dictionaries 
    /// </summary>
    /// <param name="type">Panel's type</param>
    /// <param name="action">Action invoked after loading</param>
    private IEnumerator LoadPopPanel(ENUM.PopPanelType type, UnityEngine.Events.UnityAction action = null)
    {
        if (!m_PopPanelManagerDict.ContainsKey(type))
        {
            GamePanel tempPanel = null;
            // Example: PopPanelType.ToastMessage loads "PopPanels/Popup_ToastMessage" and is
            // cached under "Popup_ToastMessage".
            string path = "Popup_" + type.ToString();

            ResourceRequest request = Resources.LoadAsync("PopPanels/" + path);

            while (!request.isDone)
            {
                yield return null;
            }

            try
            {
                // Chat goes under the object named Canvas_Chat; if GameObject.Find returns null,
                // reading .transform throws and the catch logs it and moves the queue on.
                Transform transform = (type == ENUM.PopPanelType.Chat) ? GameObject.Find("Canvas_Chat").transform : GetCamera();

                GameObject go = Instantiate(request.asset, transform) as GameObject;
                go.name = path;
                tempPanel = go.GetComponent<GamePanel>();
                go.SetActive(false);
                if (!m_AllPanelDict.ContainsKey(path))
                {
                    m_AllPanelDict.Add(path, tempPanel);
                }
                m_PopPanelManagerDict.Add(type, tempPanel);
            }
            catch
            {
                Debug.LogError("PopPanel Not Found at : PopPanels/" + path);
                NextQueue();
                yield break;
            }
        }
        action?.Invoke();
        NextQueue();
    }

    /// <summary>
    /// Retrieves the canvas transform that panels are placed under
    /// </summary>
    /// <returns>The canvas transform</returns>
    public Transform GetCamera() 
    {
        // Prefers "MainCamera/Canvas", then "Canvas"; if neither exists, it returns the last
        // transform found, which is null after Clear or before any match.
        if (GameObject.Find("MainCamera/Canvas") != null)
        {
            m_CameraTransform = GameObject.Find("MainCamera/Canvas").transform;
        }
        else if (GameObject.Find("Canvas") != null) 
        {
            m_CameraTransform = GameObject.Find("Canvas").transform;
        }
        return m_CameraTransform;
    }

    /// <summary>
    /// Setter for the UnityAction queue
    /// </summary>
    /// <param name="action">UnityAction to save</param>
    private void SetQueue(UnityEngine.Events.UnityAction action)
    {
        // Starts the queue only when it is idle; otherwise the entry waits for the running one to
        // call NextQueue.
        m_QueueInfo.Enqueue(new CLASS.QueueInfo(action));
        if(m_CurrentQueueInfo == null)
        {
            NextQueue();
        }
    }

    /// <summary>
    /// Execute the UnityAction queue
    /// </summary>
    private void NextQueue()
    {
        // Runs one entry. m_CurrentQueueInfo is set before the action runs, so a SetQueue call
        // made during the action only enqueues. Each action must lead to NextQueue, or the queue
        // stops; LoadPanel and LoadPopPanel call it on every path.
        if(m_QueueInfo.Count <= 0)
        {
            m_CurrentQueueInfo = null;
            return;
        }
        m_CurrentQueueInfo = m_QueueInfo.Dequeue();
        m_CurrentQueueInfo.action();
    }
}
