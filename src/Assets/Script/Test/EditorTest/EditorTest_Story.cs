/*
 * Picks a story type and a story ID for testing and plays that story event. SetInfo fills the
 * dropdown with one "value : name" option per StoryType and clears the ID field. The dropdown
 * position is kept in m_Index and cast back to StoryType when playing, so the option order must
 * match the enum's numeric values. Confirm shows top_Obj and hides this panel.
 */
using ElneRo;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EditorTest_Story : MonoBehaviour
{
    public GameObject top_Obj;
    public GameObject play_Obj;
    public GameObject confirm_Obj;

    public Dropdown dropDown;
    public InputField storyField;

    private int m_Index;

    public void SetInfo()
    {
        List<string> optionList = new List<string>();
        foreach (EventManager.StoryType storyType in System.Enum.GetValues(typeof(EventManager.StoryType)))
        {
            int index = (int)storyType;
            string stringStoryType = storyType.ToString();

            string option = string.Format("{0} : {1}", index, stringStoryType);

            optionList.Add(option);
        }

        dropDown.ClearOptions();
        dropDown.AddOptions(optionList);

        m_Index = dropDown.value;
        storyField.text = string.Empty;
    }

    private void Start()
    {
        EventListener.Get(confirm_Obj).onClick = OnClick;
        EventListener.Get(play_Obj).onClick = OnClick;
        dropDown.onValueChanged.AddListener((int a) => { OnValueChanged(dropDown); });
        storyField.onEndEdit.AddListener((string value) => { ValueCheck(storyField); });
    }

    private void Close()
    {
        top_Obj.SetActive(true);
        gameObject.SetActive(false);
    }

    private void OnValueChanged(Dropdown change)
    {
        m_Index = change.value;
        // Changing the type clears the ID, since IDs are looked up only within one story type.
        storyField.text = string.Empty;
    }

    private void ValueCheck(InputField target)
    {
        // The ID must exist under story_data for the current type; if it does not, the field shows
        // an error message, which then fails the check in OnClick.
        if (!MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Month().story_data.ContainsKey(m_Index.ToString()) ||
            !MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Month().story_data[m_Index.ToString()].story.ContainsKey(target.text))
        {
            target.text = "劇情ID輸入錯誤";
        }
    }

    private void OnClick(GameObject obj)
    {
        if (obj == confirm_Obj)
        {
            Close();
        }

        else if (obj == play_Obj)
        {
            // Checked again because the field may hold unchecked or error text; the event runs as
            // a coroutine on this component.
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Month().story_data.ContainsKey(m_Index.ToString()) &&
                MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Month().story_data[m_Index.ToString()].story.ContainsKey(storyField.text))
            {
                StartCoroutine(MonoBehaviourSingleton<EventManager>.Instance.PlayEvent((EventManager.StoryType)m_Index, storyField.text));
            }
        }
    }
}
