/*
 * Scrolls queued text messages across a UI strip, using one pooled text slot per message. StartUp
 * clears earlier state and asks GameAPI for marquee data; the callback queues messages only while
 * the lobby panel is current. Player messages are queued once, and system messages are queued once
 * or repeatedly on a coroutine. Update takes the next string whenever couldShowNextMarquee is set.
 * That flag is cleared when a message is spawned and set again by a tween callback once that
 * message has moved far enough. Reset kills the tweens, stops the tracked coroutines and returns
 * the slots to the pool.
 */
using APIClass;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

public class Marquee : MonoBehaviour
{
    public GameObject marqueeTextOneSlot;
    const string MARQUEE_ONE_SLOT_TAG = "MARQUEE_ONE_SLOT_TAG";
    Queue<string> marqueeQueues = new Queue<string>();
    List<IEnumerator> marqueeIEnumeratorList = new List<IEnumerator>();
    IEnumerator moveIEnumerator;
    bool couldShowNextMarquee;
    List<Sequence> marqueeMoveSequenceList = new List<Sequence>();
    List<GameObject> marqueeTextObjList = new List<GameObject>();
    float picTextGap = 35.5f;
    int textGap = 790;

    public void StartUp()
    {
        Reset();
        MonoBehaviourSingleton<GameAPI>.Instance.System_Get_Marquee((bool isSuccess, int errorCode, object userData) =>
        {
            try
            {
                if (isSuccess)
                {
                    if (MonoBehaviourSingleton<GamePanelManager>.Instance.CurrentPanel.type != ENUM.GamePanelType.GameLobby)
                    {
                        return;
                    }

                    foreach (string identifier in MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Get_Marquee().player_marquee.Keys)
                    {
                        APIClass.System_Get_Marquee.Player_Marquee p = MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Get_Marquee().player_marquee[identifier];
                        // Slot 0 holds the nickname and each parameter follows in key order, so
                        // two params give a 3-element array.
                        string[] Params = new string[1 + p.param_list.Count];
                        int length = 0;
                        Params[length] = MonoBehaviourSingleton<DataManager>.Instance.GetNickName(p.nickname);
                        string str = string.Empty;
                        foreach (string key in p.param_list.Keys)
                        {
                            length++;
                            // A true flag treats the key as a localization id; false inserts the
                            // key text unchanged.
                            Params[length] = p.param_list[key] ? Localization.GetString(key) : key;
                        }
                        str = Localization.GetString(p.str_id, Params);
                        AddMarqueeQueue(str);
                    }

                    foreach (string system_identifier in MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Get_Marquee().system_marquee.Keys)
                    {
                        APIClass.System_Get_Marquee.System_Marquee s = MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Get_Marquee().system_marquee[system_identifier];
                        string str = Localization.GetString(s.str_id);
                        // A non-zero interval repeats the message, and its coroutine is kept in
                        // marqueeIEnumeratorList so Reset can stop it.
                        if (s.interval_sec == 0)
                        {
                            AddMarqueeQueue(str);
                        }
                        else
                        {
                            var IEnumeratorReference = LoopAddMarqueeQueue(str, s.interval_sec);
                            marqueeIEnumeratorList.Add(IEnumeratorReference);
                            StartCoroutine(IEnumeratorReference);
                        }
                    }
                    // Set only after every message is queued; Update starts showing them from the
                    // next frame.
                    couldShowNextMarquee = true;
                }
            }
            catch
            {
                // An exception before the flag is set leaves it false, so nothing scrolls.
                Utility.DebugLog("System_Get_Marquee error!");
            }
        }, true);
    }

    void Update()
    {
        if (couldShowNextMarquee)
        {
            NextMarqueeQueue();
        }

    }

    public void Stop()
    {
        Reset();
    }

    void Reset()
    {
        marqueeQueues.Clear();

        foreach (Sequence tweenSequence in marqueeMoveSequenceList)
        {
            tweenSequence.Kill();
        }
        marqueeMoveSequenceList.Clear();

        foreach (IEnumerator ie in marqueeIEnumeratorList)
        {
            if (ie != null)
            {
                StopCoroutine(ie);
            }
        }
        marqueeIEnumeratorList.Clear();
        // The list is refilled with the current moveIEnumerator for a later Reset to stop; before
        // any message it is null, which the check above skips.
        marqueeIEnumeratorList.Add(moveIEnumerator);

        foreach (GameObject go in marqueeTextObjList)
        {
            MonoBehaviourSingleton<PoolManager>.Instance.Despawn(MARQUEE_ONE_SLOT_TAG, go);
        }
        marqueeTextObjList.Clear();
        couldShowNextMarquee = false;
    }

    IEnumerator LoopAddMarqueeQueue(string str, int loopSeconds)
    {
        while (true)
        {
            AddMarqueeQueue(str);
            // The first copy is queued at once, then one more every loopSeconds.
            yield return new WaitForSeconds(loopSeconds);
        }
    }

    void AddMarqueeQueue(string str)
    {
        marqueeQueues.Enqueue(str);
    }

    void NextMarqueeQueue()
    {
        // With an empty queue the flag stays true, so Update retries every frame.
        if (marqueeQueues.Count <= 0)
        {
            return;
        }

        // Blocks further spawns until the tween's insert callback sets the flag again.
        couldShowNextMarquee = false;
        string str = marqueeQueues.Dequeue();

        GameObject obj = MonoBehaviourSingleton<PoolManager>.Instance.Spawn(MARQUEE_ONE_SLOT_TAG, marqueeTextOneSlot);
        obj.transform.localPosition = Vector3.zero;
        obj.GetComponent<Text>().text = str;
        obj.SetActive(true);
        marqueeTextObjList.Add(obj);
        moveIEnumerator = MoveMarqueeNextFrame(obj, str);
        StartCoroutine(moveIEnumerator);
    }

    IEnumerator MoveMarqueeNextFrame(GameObject obj, string str)
    {
        // Waits one frame, so the width below is read a frame after the text was assigned.
        yield return 0;

        int showNextDistance = (int)(obj.GetComponent<RectTransform>().sizeDelta.x + picTextGap);
        // The speed is 3 units per frame at 60 fps, which is 180 units per second; a 200-wide text
        // gives (int)235.5 = 235 and about 1.31 s before the next message may start.
        float showNextMarqueeTime = showNextDistance / 3f / 60f;
        Sequence tweenSequence = DOTween.Sequence();
        marqueeMoveSequenceList.Add(tweenSequence);
        // The slot moves at the same speed to x = -(235 + 790) = -1025, which takes about 5.69 s.
        tweenSequence.Append(obj.transform.DOLocalMoveX(-(showNextDistance + textGap), (showNextDistance + textGap) / 3f / 60f).SetEase(Ease.Linear))
        .InsertCallback(showNextMarqueeTime, () =>
        {
            couldShowNextMarquee = true;
        })
        .AppendCallback(() => 
        {
            // Removed first, so a later Reset does not Kill an already finished sequence.
            marqueeMoveSequenceList.Remove(tweenSequence);
            DespawnMarquee(obj);
        });
    }

    void DespawnMarquee(GameObject obj)
    {
        // Skips objects that Reset has already despawned and cleared from the list.
        if (marqueeTextObjList.Count > 0 && marqueeTextObjList.Contains(obj))
        {
            MonoBehaviourSingleton<PoolManager>.Instance.Despawn(MARQUEE_ONE_SLOT_TAG, obj);
            marqueeTextObjList.Remove(obj);
        }
    }
}
