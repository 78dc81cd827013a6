/*
 * Lists the player's units in a folding scroll for placing characters in a room, with sorting and
 * long-press selection. Init copies the units from GameAPI into a list plus a reverse map from
 * unit data to unique ID, and Activate then sorts and fills the scroll using pooled frames.
 * Holding a frame for 0.5s passes its ID to the callback given to Activate; the finished button
 * passes an empty string to that same callback. Characters already placed in the room are marked
 * and cannot be picked.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;
using UnityEngine.UI;
using ElneRo;

public class Room_Character : MonoBehaviour
{
    #region enum
    /// <summary>
    /// The order of these values must match sortButtons: the button at index i highlights and
    /// selects (SortType)i.
    /// </summary>
    public enum SortType
    {
        Use,
        Power,
        Rarity,//稀有度
        Lv,
        Star,
        Quality
    }
    #endregion
    #region field
    public FoldScroll foldScroll;
    public Text tipText;
    public GameObject finishedButton;
    public GameObject characterObj;
    public GameObject sortButton;
    public Transform sortTransform;
    public GameObject[] sortButtons;

    private List<GameObject> m_CharacterList = new List<GameObject>();
    /// <summary>
    /// Pool key shared by the spawn and despawn calls, so frames are reused between repopulations.
    /// </summary>
    private const string OBJ_NAME = "Room_Character_Obj";
    /// <summary>
    /// Long-press state: m_Timer counts how long the current press has lasted, m_IsReady is set
    /// once it reaches 0.5s, and m_IsPressed tracks whether a frame is held.
    /// </summary>
    private float m_Timer;
    private bool m_IsReady;
    private bool m_IsSorting;
    private bool m_IsPressed;
    private string m_ID;
    private UnityEngine.Events.UnityAction<string> m_Action;
    private SortType m_SortType;
    private Sequence m_Sequence;

    private List<APIClass.Player_Unit.Unit_Data> m_UnitList = new List<APIClass.Player_Unit.Unit_Data>();
    /// <summary>
    /// Reverse lookup from a unit's data object to the key it had in GameAPI's unit dictionary,
    /// used by every sort and by PopulateCharacter.
    /// </summary>
    private Dictionary<APIClass.Player_Unit.Unit_Data, string> m_UnitIDDict = new Dictionary<APIClass.Player_Unit.Unit_Data, string>();
    #endregion

    #region mono
    void Start()
    {
        EventListener.Get(finishedButton).onClick = OnClick;
        EventListener.Get(sortButton).onClick = OnClick;
        foreach (var item in sortButtons)
        {
            EventListener.Get(item).onClick = OnClick;
        }
        tipText.text = Localization.GetString("805020267");
    }

    private void OnEnable()
    {
        m_Sequence = DOTween.Sequence();
        // Blinks the tip text in a loop that never ends: 0.25s fade out, 0.25s fade in, then a 1s
        // pause. OnDisable kills it.
        m_Sequence.Append(tipText.DOFade(0, 0.25f)).Append(tipText.DOFade(1, 0.25f)).AppendInterval(1.0f).SetLoops(-1);
    }

    private void OnDisable()
    {
        if (m_Sequence != null && m_Sequence.IsPlaying())
            m_Sequence.Kill(false);
    }
    #endregion

    #region function
    /// <summary>
    /// Dictionary.Add throws on a key it already has, so a second Init call fails on the first
    /// unit. Units added to GameAPI after Init are not listed.
    /// </summary>
    public void Init()
    {
        var data = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data;
        foreach (var key in data.Keys)
        {
            m_UnitList.Add(data[key]);
            m_UnitIDDict.Add(data[key], key);
        }
    }

    public void Activate(UnityAction<string> action, UnityAction finishedAction)
    {
        m_Action = action;
        // m_SortType keeps the last choice, so reactivation reuses it; before any choice it is
        // Use, the enum's zero value.
        Sort(m_SortType);
        PopulateCharacter();

        if (finishedAction != null)
            finishedAction();
    }

    private void SetSortState()
    {
        for (int i = 0; i < sortButtons.Length; i++)
        {
            var item = sortButtons[i];
            var light = Utility.GetGameObject(item, "Light_Image");
            light.SetActive(i == (int)m_SortType);
        }
    }

    private void Sort(SortType type)
    {
        // Recorded before sorting so SetSortState highlights the right button and the next
        // Activate reuses this order.
        m_SortType = type;
        switch (type)
        {
            case SortType.Use:
                {
                    APIClass.Player_Party partyData = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party();
                    int[] democrats = partyData.party_data[partyData.use_party.ToString()];
                    var tempList = new List<string>();
                    foreach (var item in democrats)
                    {
                        tempList.Add(item.ToString());
                    }
                    // Puts units in the current party first. bool compares false before true, so
                    // comparing b's membership with a's reverses that order. For a in the party
                    // and b not, false.CompareTo(true) is -1, placing a first.
                    m_UnitList.Sort((APIClass.Player_Unit.Unit_Data a, APIClass.Player_Unit.Unit_Data b) =>
                    {
                        return tempList.Contains(m_UnitIDDict[b]).CompareTo(tempList.Contains(m_UnitIDDict[a]));
                    });
                    break;
                }
            case SortType.Power:
                {
                    // This and the cases below sort in descending order by comparing b with a.
                    // List.Sort is not stable, so units with equal keys may change places between
                    // sorts.
                    m_UnitList.Sort((APIClass.Player_Unit.Unit_Data a, APIClass.Player_Unit.Unit_Data b) =>
                     {
                         return b.power.CompareTo(a.power);
                     }
                    );
                    break;
                }
            case SortType.Rarity:
                {
                    m_UnitList.Sort((APIClass.Player_Unit.Unit_Data a, APIClass.Player_Unit.Unit_Data b) =>
                    {
                        return MonoBehaviourSingleton<DataManager>.Instance.GetCharacterTalent(m_UnitIDDict[b]).CompareTo(
                                MonoBehaviourSingleton<DataManager>.Instance.GetCharacterTalent(m_UnitIDDict[a])
                            );
                    });
                    break;
                }
            case SortType.Lv:
                {
                    m_UnitList.Sort((APIClass.Player_Unit.Unit_Data a, APIClass.Player_Unit.Unit_Data b) =>
                    {
                        return b.lv.CompareTo(a.lv);
                    });
                    break;
                }
            case SortType.Star:
                {
                    m_UnitList.Sort((APIClass.Player_Unit.Unit_Data a, APIClass.Player_Unit.Unit_Data b) =>
                    {
                        return b.star_lv.CompareTo(a.star_lv);
                    });
                    break;
                }
            case SortType.Quality:
                {
                    m_UnitList.Sort((APIClass.Player_Unit.Unit_Data a, APIClass.Player_Unit.Unit_Data b) =>
                    {
                        return b.quality_lv.CompareTo(a.quality_lv);
                    });
                    break;
                }
        }
        SetSortState();
        PopulateCharacter();
    }

    public void PopulateCharacter()
    {
        // Returns all previous frames to the pool and empties the scroll before rebuilding, so a
        // repeat call does not duplicate entries.
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(OBJ_NAME, m_CharacterList);
        foldScroll.Clear();
        for (int i = 0; i < m_UnitList.Count; ++i)
        {
            var obj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(OBJ_NAME, characterObj, m_CharacterList);
            var unique_id = m_UnitIDDict[m_UnitList[i]];
            // The frame is named after the unit's unique ID, and its CharacterFrame holds the same
            // ID for OnPress and UpdateCharacterState.
            obj.name = unique_id;
            obj.GetComponent<CharacterFrame>().SetInfo(unique_id);
            EventListenerScroll.Get(obj).onPress = OnPress;
            UpdateCharacterState(obj);
        }
        foldScroll.Populate(m_CharacterList, null);
    }

    private void UpdateCharacterState(GameObject obj)
    {
        string id = obj.GetComponent<CharacterFrame>().ID;
        GameObject occupyObj = Utility.GetGameObject(obj, "Character/Occupant");
        // The Occupant marker shows on units the room's AI manager already has placed.
        occupyObj.SetActive(MonoBehaviourSingleton<Room.AIManager>.Instance.IsCharacterIn(id));
    }

    /// <summary>
    /// Refreshes only the occupancy markers without rebuilding the list, for use after characters
    /// enter or leave the room.
    /// </summary>
    public void UpdateAllCharacterState()
    {
        foreach (var characterObj in m_CharacterList)
        {
            UpdateCharacterState(characterObj);
        }
    }

    private void Update()
    {
        if (m_IsPressed)
        {
            if (!m_IsReady)
            {
                // While a frame is held, time builds up; at 0.5s the callback gets the pressed ID.
                // The flags are then cleared so one hold fires only once.
                m_Timer += Time.deltaTime;
                if (m_Timer >= 0.5f)
                {
                    m_Timer = 0.0f;
                    m_IsReady = true;
                    if (m_Action != null)
                    {
                        m_Action(m_ID);
                        m_IsPressed = false;
                        m_IsReady = false;
                    }
                }
            }
        }
    }

    private void OnPress(GameObject obj, bool isPressed)
    {
        m_ID = obj.GetComponent<CharacterFrame>().ID;
        // 是在房间里的人无法移动
        if (MonoBehaviourSingleton<Room.AIManager>.Instance.IsCharacterIn(m_ID))
        {
            return;
        }
        m_IsPressed = isPressed;

        if (!m_IsPressed)
        {
            // Releasing early clears the timer so separate short presses never add up to a long
            // press.
            m_Timer = 0.0f;
        }
    }

    private void OpenSort()
    {
        // Killing tweens on sortTransform first stops a half-finished open or close from fighting
        // the new one. The panel scales to 1 to open and to 0 to close.
        DOTween.Kill(sortTransform);
        var scale = m_IsSorting ? 0 : 1;
        sortTransform.DOScale(scale, 0.25f).SetEase(Ease.OutBack);
        m_IsSorting = !m_IsSorting;

    }

    private void OnClickSE(GameObject btn)
    {
        if (btn == sortButton)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_bo");
        }
        else
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
        }
    }

    private void OnClick(GameObject obj)
    {
        OnClickSE(obj);
        if (obj == finishedButton)
        {
            // An empty string reaches the same callback that otherwise gets a unit ID, which is
            // how the caller is told selection is finished.
            m_Action(string.Empty);
        }
        else if (obj == sortButton)
        {
            OpenSort();
        }
        else
        {
            // Sort buttons are ignored while the panel is closed; choosing one closes the panel
            // and then applies that sort.
            if (!m_IsSorting) return;
            for (int i = 0; i < sortButtons.Length; i++)
            {
                var item = sortButtons[i];
                if (obj == item)
                {
                    OpenSort();
                    Sort((SortType)i);
                    break;
                }
            }
        }
    }
    #endregion
}
