/*
 * Routes between the character test panels for one party slot: the character picker, the detail
 * menu and the sub-panels for equipment, skills, stats, relationship, fate, soul weapon, soul and
 * practice. Start hooks each panel's delegates to this object. Detail-menu buttons reopen a
 * sub-panel with the stored m_ID and m_Index, and a sub-panel's confirm brings back the detail
 * menu. Closing hides this object and shows top_Obj again.
 */
using UnityEngine;

public class EditorTest_Info : MonoBehaviour {
    public GameObject top_Obj;

    // info
    public EditorTest_Character characterInfo;
    public EditorTest_Detail detailInfo;
    public EditorTest_Equip equipInfo;
    public EditorTest_Skill skillInfo;
    public EditorTest_Stat statInfo;
    public EditorTest_Relationship relationshipInfo;
    public EditorTest_Fate fateInfo;
    public EditorTest_SoulWeapon soulWeaponInfo;
    public EditorTest_Soul soulInfo;
    public EditorTest_Practice practiceInfo;

    /// <summary>
    /// Character ID and party slot currently selected. The detail-menu handlers reuse them to open
    /// each sub-panel.
    /// </summary>
    private string m_ID;
    private int m_Index;

    public void SetIndex( int index ) {
        m_Index = index;
    }

    public void SetID( string id ) {
        m_ID = id;
    }

    public void ShowDetail() {
        gameObject.SetActive( true );
        detailInfo.SetInfo();
    }

    /// <summary>
    /// These setters record id and index before opening their sub-panel. The equip, skill and stat
    /// setters below only pass them through and leave the stored values as they are.
    /// </summary>
    public void SetRelationshipInfo( string id, int index ) {
        gameObject.SetActive( true );
        m_ID = id;
        m_Index = index;
        relationshipInfo.SetInfo( id, index );
    }

    public void SetPracticeInfo( string id, int index ) {
        gameObject.SetActive( true );
        m_ID = id;
        m_Index = index;
        practiceInfo.SetInfo( id, index );
    }

    public void SetFateInfo( string id, int index ) {
        gameObject.SetActive( true );
        m_ID = id;
        m_Index = index;
        fateInfo.SetInfo( id, index );
    }

    public void SetSoulWeaponInfo( string id, int index ) {
        gameObject.SetActive( true );
        m_ID = id;
        m_Index = index;
        soulWeaponInfo.SetInfo( id, index );
    }

    public void SetSoulInfo( string id, int index ) {
        gameObject.SetActive( true );
        m_ID = id;
        m_Index = index;
        soulInfo.SetInfo( id, index );
    }

    public void SetEquipInfo( string id, int index ) {
        gameObject.SetActive( true );
        equipInfo.SetInfo( id, index );
    }

    public void SetCharacterInfo( int index ) {
        gameObject.SetActive( true );
        m_Index = index;
        characterInfo.SetInfo( index );
    }

    public void SetSkillInfo( string id, int index ) {
        gameObject.SetActive( true );
        skillInfo.SetInfo( id, index );
    }

    public void SetStatInfo( string id, int index ) {
        gameObject.SetActive( true );
        statInfo.SetInfo( id, index );
    }

    public void Close() {
        top_Obj.SetActive( true );
        gameObject.SetActive( false );
    }

    /// <summary>
    /// Only the picker and the detail menu get an onCancel handler. The other sub-panels report
    /// back through onConfirm alone.
    /// </summary>
    private void Start() {
        characterInfo.onConfirm = OnConfirm;
        characterInfo.onCancel = OnCancel;

        detailInfo.onCancel = OnCancel;
        detailInfo.onCharacter = OnCharacter;
        detailInfo.onEquip = OnEquip;
        detailInfo.onSkill = OnSkill;
        detailInfo.onStat = OnStat;
        detailInfo.onRelationship = OnRelationship;
        detailInfo.onFate = OnFate;
        detailInfo.onSoulWeapon = OnSoulWeapon;
        detailInfo.onSoul = OnSoul;
        detailInfo.onPractice = OnPractice;

        equipInfo.onConfirm = OnConfirm;
        skillInfo.onConfirm = OnConfirm;
        statInfo.onConfirm = OnConfirm;
        relationshipInfo.onConfirm = OnConfirm;
        fateInfo.onConfirm = OnConfirm;
        soulWeaponInfo.onConfirm = OnConfirm;
        soulInfo.onConfirm = OnConfirm;
        practiceInfo.onConfirm = OnConfirm;
    }

    private void OnCharacter() {
        SetCharacterInfo( m_Index );
    }

    private void OnEquip() {
        SetEquipInfo( m_ID, m_Index );
    }

    private void OnSkill() {
        SetSkillInfo( m_ID, m_Index );
    }

    private void OnStat() {
        SetStatInfo( m_ID, m_Index );
    }

    private void OnRelationship() {
        SetRelationshipInfo( m_ID, m_Index );
    }

    private void OnFate() {
        SetFateInfo( m_ID, m_Index );
    }

    private void OnSoulWeapon() {
        SetSoulWeaponInfo( m_ID, m_Index );
    }

    private void OnSoul() {
        SetSoulInfo( m_ID, m_Index );
    }

    private void OnPractice() {
        SetPracticeInfo( m_ID, m_Index );
    }

    /// <summary>
    /// A confirm from the character picker adopts its chosen ID before showing the detail menu. A
    /// confirm from any listed sub-panel just returns to the detail menu, and other senders are
    /// ignored.
    /// </summary>
    private void OnConfirm( GameObject obj ) {
        if ( obj == characterInfo.gameObject ) {
            SetID( characterInfo.ID );
            ShowDetail();
        } else if ( obj == equipInfo.gameObject || obj == skillInfo.gameObject || obj == statInfo.gameObject
            || obj == soulInfo.gameObject || obj == relationshipInfo.gameObject || obj == fateInfo.gameObject
            || obj == soulWeaponInfo.gameObject || obj == practiceInfo.gameObject ) {
            ShowDetail();
        }
    }

    /// <summary>
    /// Cancelling the picker goes to the detail menu when its ID is not "0" and closes everything
    /// when it is "0". Cancel from the stats panel returns to the detail menu, cancel from the
    /// detail menu closes, and any other sender is ignored.
    /// </summary>
    private void OnCancel( GameObject obj ) {
        if ( obj == characterInfo.gameObject ) {
            if ( characterInfo.ID != "0" ) {
                SetID( characterInfo.ID );
                ShowDetail();
            } else {
                Close();
            }
        } else if ( obj == statInfo.gameObject ) {
            ShowDetail();
        } else if ( obj == detailInfo.gameObject ) {
            Close();
        }
    }
}
