/*
 * Edits the equipment of one party slot in the gameplay test party. SetInfo copies each equipment
 * entry's level, star and quality into a row of input fields. Every finished edit is
 * range-checked, written back through GameplayTestManager.SetEquipment and redrawn from the stored
 * party. SetEquip derives the shown equipment ID and one stat line from the character ID, the
 * slot's equipment type and those numbers. Confirming saves the party, notifies onConfirm and
 * hides the panel.
 */
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

public class EditorTest_Equip : MonoBehaviour {
    public delegate void EquipDelegate( GameObject obj );

    public EquipDelegate onConfirm;

    public GameObject confirm_Obj;
    /// <summary>
    /// One row per equipment slot. The array position is cast to ENUM.EquipType and also used as
    /// the equipment key, so rows must be ordered like that enum.
    /// </summary>
    public GameObject[] equip_Objs;

    private string m_ID;
    /// <summary>
    /// Party slot of the character being edited. Party dictionaries are keyed by its string form,
    /// e.g. slot 2 is "2".
    /// </summary>
    private int m_Index;

    public void SetInfo( string id, int index ) {
        m_ID = id;
        m_Index = index;

        GameplayTestManager.PartyTest party = GameplayTestManager.Instance.Party;
        for ( int i = 0; i < equip_Objs.Length; i++ ) {
            // Equipment is read by the row number's string ("0", "1", ...), so the character's
            // equipment dictionary needs a key for every row index.
            SetEquip( i, party.character[m_Index.ToString()].equipment[i.ToString()] );
        }

        gameObject.SetActive( true );
    }

    private void Start() {
        EventListener.Get( confirm_Obj ).onClick = OnClick;
        RegisterInputField();
    }

    private void RegisterInputField() {
        for ( int i = 0; i < equip_Objs.Length; i++ ) {
            GameObject obj = equip_Objs[i];

            InputField levelField = obj.GetComponent<InputField>( "Level/InputField" );
            InputField starField = obj.GetComponent<InputField>( "Star/InputField" );
            InputField qualityField = obj.GetComponent<InputField>( "Quality/InputField" );

            levelField.onEndEdit.AddListener( ( value ) => { ValueCheck( levelField ); } );
            starField.onEndEdit.AddListener( ( value ) => { ValueCheck( starField ); } );
            qualityField.onEndEdit.AddListener( ( value ) => { ValueCheck( qualityField ); } );
        }
    }

    /// <summary>
    /// Runs after any level, star or quality field finishes editing. Only level fields are bounded:
    /// a value above 99 or at most 0, such as 150 or 0, is replaced with "1". Star and quality go
    /// through as typed.
    /// </summary>
    private void ValueCheck( InputField target ) {
        if ( target.transform.parent.name == "Level" ) {
            int levelValue = target.text.LoadInt( 0 );
            if ( levelValue > 99 || levelValue <= 0 ) {
                target.text = "1";
            }
        }

        // Every row, not just the edited one, is read back and stored, then redrawn from the
        // stored party. The display thus shows what GameplayTestManager holds, including a new
        // equipment ID after a star change.
        for ( int i = 0; i < equip_Objs.Length; i++ ) {
            GameObject obj = equip_Objs[i];

            InputField levelField = obj.GetComponent<InputField>( "Level/InputField" );
            InputField starField = obj.GetComponent<InputField>( "Star/InputField" );
            InputField qualityField = obj.GetComponent<InputField>( "Quality/InputField" );

            int level = levelField.text.LoadInt( 0 );
            int star = starField.text.LoadInt( 0 );
            int quality = qualityField.text.LoadInt( 0 );

            GameplayTestManager.Instance.SetEquipment( m_Index.ToString(), i.ToString(), level, star, quality );

            GameplayTestManager.PartyTest party = GameplayTestManager.Instance.Party;
            SetEquip( i, party.character[m_Index.ToString()].equipment[i.ToString()] );
        }
    }

    private void SetEquip( int index, GameplayTestManager.PartyTest.Equipment equipment ) {
        GameObject obj = equip_Objs[index];
        ENUM.EquipType type = ( ENUM.EquipType ) index;

        InputField idField = obj.GetComponent<InputField>( "ID/InputField" );
        InputField levelField = obj.GetComponent<InputField>( "Level/InputField" );
        InputField starField = obj.GetComponent<InputField>( "Star/InputField" );
        InputField qualityField = obj.GetComponent<InputField>( "Quality/InputField" );

        int level = equipment.level;
        int star = equipment.star_lv;
        int quality = equipment.quality_lv;
        // The equipment ID is looked up from character, slot type and star level. Changing the
        // star can therefore change the ID shown and the data the stat line is based on.
        string equipID = DataManager.Instance.GetEquipName( m_ID, type, star );

        levelField.text = level.ToString();
        starField.text = star.ToString();
        qualityField.text = quality.ToString();
        idField.text = equipID;

        MasterClass.Equip_Data data = DataManager.Instance.GetEquipData( equipID );
        ENUM.StatType statType = ( ENUM.StatType ) data.value_type;

        Text statText = obj.GetComponent<Text>( "Stat/Stat_Text" );
        string statContent = string.Empty;

        // The equipment's value_type picks one stat line. The five flat stats print StatValue, the
        // three rate stats print RateValue with a percent sign, and any other type leaves the line
        // empty.
        switch ( statType ) {
        case ENUM.StatType.p_atk:
            statContent = "物攻 : ";
            statContent += EquipStatManager.Instance.StatValue( equipID, level, star, quality, statType );
            break;
        case ENUM.StatType.m_atk:
            statContent = "魔攻 : ";
            statContent += EquipStatManager.Instance.StatValue( equipID, level, star, quality, statType );
            break;
        case ENUM.StatType.hp:
            statContent = "生命 : ";
            statContent += EquipStatManager.Instance.StatValue( equipID, level, star, quality, statType );
            break;
        case ENUM.StatType.p_def:
            statContent = "物防 : ";
            statContent += EquipStatManager.Instance.StatValue( equipID, level, star, quality, statType );
            break;
        case ENUM.StatType.m_def:
            statContent = "魔防 : ";
            statContent += EquipStatManager.Instance.StatValue( equipID, level, star, quality, statType );
            break;
        case ENUM.StatType.p_atk_rate:
            statContent = "物攻率 : ";
            statContent += EquipStatManager.Instance.RateValue( equipID, level, star, quality, statType ) + "%";
            break;
        case ENUM.StatType.m_atk_rate:
            statContent = "魔攻率 : ";
            statContent += EquipStatManager.Instance.RateValue( equipID, level, star, quality, statType ) + "%";
            break;
        case ENUM.StatType.hp_rate:
            statContent = "生命上限 : ";
            statContent += EquipStatManager.Instance.RateValue( equipID, level, star, quality, statType ) + "%";
            break;
        }

        statText.text = statContent;
    }

    private void OnClick( GameObject obj ) {
        if ( obj == confirm_Obj ) {
            // The party is saved before onConfirm runs, so the listener sees saved data. The panel
            // hides itself after the listener returns.
            GameplayTestManager.Instance.SaveParty();

            if ( onConfirm != null ) {
                onConfirm( gameObject );
            }

            gameObject.SetActive( false );
        }
    }
}
