/*
 * Edits the practice levels of one party character. SetInfo pairs each level from the party with a
 * stat type from the character's master practice data, shows them in rows and records them in
 * m_StatDict. It then builds stat text rows once and fills them. A finished level edit is bounded,
 * written to m_StatDict and passed with the whole dictionary to
 * GameplayTestManager.SetPracticeLevel, after which the stats are recomputed. Confirming notifies
 * onConfirm, calls SetOther and hides the panel.
 */
using ElneRo;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class EditorTest_Practice : MonoBehaviour {
    public delegate void PracticeDelegate( GameObject obj );

    public PracticeDelegate onConfirm;

    public GameObject text_Obj;
    public GameObject confirm_Obj;

    public GameObject[] practice_Objs;

    private string m_Index;
    private string m_ID;

    private const string OBJ_NAME = "EditorTest_Practice_Obj";
    /// <summary>
    /// Maps each practice stat key to its level in row order. It is cleared on every SetInfo and
    /// refilled by SetPractice, and ValueCheck finds a row's key by its position here.
    /// </summary>
    private Dictionary<string, int> m_StatDict = new Dictionary<string, int>();
    private List<GameObject> m_TextList = new List<GameObject>();

    public void SetInfo( string id, int index ) {
        m_StatDict.Clear();
        m_Index = index.ToString();
        m_ID = id;

        GameplayTestManager.PartyTest.Character character = GameplayTestManager.Instance.Party.character[m_Index.ToString()];

        // Rows are indexed by level position, so practice_lvs must not be longer than
        // practice_Objs.
        for ( int i = 0; i < character.practice_lvs.Length; i++ ) {
            SetPractice( i, character.practice_lvs[i] );
        }

        if ( m_TextList.Count == 0 ) {
            foreach ( ENUM.StatType t in System.Enum.GetValues( typeof( ENUM.StatType ) ) ) {
                if ( t != ENUM.StatType.NONE ) {
                    GenerateStat( t );
                }
            }
        }

        UpdateStat();

        gameObject.SetActive( true );
    }

    private void Start() {
        EventListener.Get( confirm_Obj ).onClick = OnClick;
        RegisterInputField();
    }

    private void RegisterInputField() {
        for ( int i = 0; i < practice_Objs.Length; i++ ) {
            GameObject obj = practice_Objs[i];

            InputField levelField = obj.GetComponent<InputField>( "Level/InputField" );
            int index = i;

            // The copied index ties each field to its row; the shared loop variable would give
            // every closure the final value.
            levelField.onEndEdit.AddListener( ( value ) => { ValueCheck( levelField, index ); } );
        }
    }

    private void ValueCheck( InputField target, int index ) {
        // Relies on m_StatDict enumerating in the order SetPractice added keys, so row index i
        // maps to the i-th stat key.
        string practiceID = m_StatDict.ElementAt( index ).Key;
        int practiceLevel = m_StatDict[practiceID];

        if ( target.transform.parent.name == "Level" ) {
            // Levels above 99 or at most 0 reset to 0, e.g. 120 becomes 0 while 45 stays 45.
            if ( target.text.LoadInt( 0 ) > 99 || target.text.LoadInt( 0 ) <= 0 ) {
                target.text = "0";
                practiceLevel = 0;
            } else {
                practiceLevel = target.text.LoadInt( 0 );
            }

            m_StatDict[practiceID] = practiceLevel;
            GameplayTestManager.Instance.SetPracticeLevel( m_Index.ToString(), index, practiceLevel, m_StatDict );
            UpdateStat();
        }
    }

    private void GenerateStat( ENUM.StatType type ) {
        GameObject obj = PoolManager.Instance.SpawnInList( OBJ_NAME, text_Obj, m_TextList );
        obj.name = type.ToString();
        obj.transform.SetParent( text_Obj.transform.parent );
        obj.SetActive( true );
        m_TextList.Add( obj );
    }

    private void SetPractice( int index, int level ) {
        Dictionary<string, APIClass.Master_Data_Char.Practice_Data> practice_Data = GameAPI.Instance.GetMaster_Data_Char().practice_data;
        InputField idField = practice_Objs[index].GetComponent<InputField>( "ID/InputField" );
        InputField levelField = practice_Objs[index].GetComponent<InputField>( "Level/InputField" );

        // Without master practice data for this character, the row and m_StatDict are left
        // untouched.
        if ( practice_Data.ContainsKey( m_ID ) ) {
            // The stat key is the index-th key of value_type. Parsed as a number, it also builds
            // the label key, e.g. key "5" gives "037000005".
            string statType = practice_Data[m_ID].value_type.ElementAt( index ).Key;
            m_StatDict[statType] = level;
            levelField.text = level.ToString();
            idField.text = Localization.GetString( "0370000" + ( statType.LoadInt( 0 ).ToString( "00" ) ) );
        }
    }

    private void UpdateStat() {
        for ( int i = 0; i < m_TextList.Count; i++ ) {
            Text text = m_TextList[i].GetComponent<Text>();
            ENUM.StatType type = ( ENUM.StatType ) System.Enum.Parse( typeof( ENUM.StatType ), m_TextList[i].name );
            float value = DataManager.Instance.GetPracticeStat( m_ID, type );

            text.text = string.Format( "{0} : <color=#56f2a6> {1} </color>", Localization.GetString( "0370000" + ( ( int ) type ).ToString( "00" ) ), value );
        }
    }

    private void OnClick( GameObject obj ) {
        if ( onConfirm != null ) {
            onConfirm( gameObject );
        }

        GameplayTestManager.Instance.SetOther( m_Index.ToString() );
        gameObject.SetActive( false );
    }
}
