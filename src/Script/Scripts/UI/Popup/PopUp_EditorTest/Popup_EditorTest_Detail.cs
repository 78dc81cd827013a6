/*
 * Shows a menu of section buttons for the editor test popup. Start sends clicks from all ten
 * button objects to one OnClick handler. OnClick finds the clicked object by reference, invokes
 * its callback if one is assigned, then hides the panel. SetInfo only shows the panel, and the
 * owner decides what each button opens by assigning the delegates.
 */
using UnityEngine;

public class EditorTest_Detail : MonoBehaviour
{
    /// <summary>
    /// This delegate receives the panel's own game object; only the cancel button uses it.
    /// </summary>
    public delegate void DetailDelegate(GameObject obj);
    /// <summary>
    /// This is the parameterless callback shape used by the nine section buttons.
    /// </summary>
    public delegate void EmptyDelegate();
    public GameObject character_Obj;
    public GameObject equip_Obj;
    public GameObject skill_Obj;
    public GameObject stat_Obj;
    public GameObject relationship_Obj;
    public GameObject fate_Obj;
    public GameObject soulWeapon_Obj;
    public GameObject soul_Obj;
    public GameObject practice_Obj;
    public GameObject cancel_Obj;

    /// <summary>
    /// A callback left null is skipped, so its button only closes the panel.
    /// </summary>
    public EmptyDelegate onCharacter;
    public EmptyDelegate onEquip;
    public EmptyDelegate onSkill;
    public EmptyDelegate onStat;
    public EmptyDelegate onRelationship;
    public EmptyDelegate onFate;
    public EmptyDelegate onSoulWeapon;
    public EmptyDelegate onSoul;
    public EmptyDelegate onPractice;
    public DetailDelegate onCancel;

    public void SetInfo()
    {
        gameObject.SetActive(true);
    }

    void Start()
    {
        EventListener.Get(character_Obj).onClick = OnClick;
        EventListener.Get(equip_Obj).onClick = OnClick;
        EventListener.Get(skill_Obj).onClick = OnClick;
        EventListener.Get(stat_Obj).onClick = OnClick;
        EventListener.Get(relationship_Obj).onClick = OnClick;
        EventListener.Get(fate_Obj).onClick = OnClick;
        EventListener.Get(soulWeapon_Obj).onClick = OnClick;
        EventListener.Get(soul_Obj).onClick = OnClick;
        EventListener.Get(practice_Obj).onClick = OnClick;
        EventListener.Get(cancel_Obj).onClick = OnClick;
    }

    /// <summary>
    /// Objects are compared by reference and the first match wins. The order of the chain only
    /// matters if two fields point at the same object.
    /// </summary>
    void OnClick(GameObject obj)
    {
        if (obj == character_Obj)
        {
            if (onCharacter != null)
            {
                onCharacter();
            }
        }
        else if (obj == equip_Obj)
        {
            if (onEquip != null)
            {
                onEquip();
            }
        }
        else if (obj == skill_Obj)
        {
            if (onSkill != null)
            {
                onSkill();
            }
        }
        else if (obj == stat_Obj)
        {
            if (onStat != null)
            {
                onStat();
            }
        }
        else if (obj == cancel_Obj)
        {
            if (onCancel != null)
            {
                onCancel(gameObject);
            }
        }
        else if (obj == relationship_Obj)
        {
            if (onRelationship != null)
            {
                onRelationship();
            }
        }
        else if (obj == fate_Obj)
        {
            if (onFate != null)
            {
                onFate();
            }
        }
        else if (obj == soulWeapon_Obj)
        {
            if (onSoulWeapon != null)
            {
                onSoulWeapon();
            }
        }
        else if (obj == soul_Obj)
        {
            if (onSoul != null)
            {
                onSoul();
            }
        }
        else if (obj == practice_Obj)
        {
            if (onPractice != null)
            {
                onPractice();
            }
        }

        // The panel is hidden after the callback runs. If a callback calls SetInfo on this same
        // panel, the panel is activated and then immediately hidden again.
        this.gameObject.SetActive(false);
    }
}
