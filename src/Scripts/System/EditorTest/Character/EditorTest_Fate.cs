/*
 * Shows and toggles the fate entries of one party character. SetInfo fills each row's ID from
 * master character data and its toggle from the party. It builds one stat text row per StatType
 * only once, then refreshes the stat values. Each toggle change is written to GameplayTestManager
 * and the stats are recomputed. Confirming notifies onConfirm, calls SetOther for the slot and
 * hides the panel.
 */
using ElneRo;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EditorTest_Fate : MonoBehaviour {
    public delegate void FateDelegate( GameObject obj );

    public FateDelegate onConfirm;

    public GameObject text_Obj;
    public GameObject confirm_Obj;

    public GameObject[] fate_Objs;

    private string m_ID;
    private int m_Index;

    private const string OBJ_NAME = "EditorTest_Fate_Obj";
    private List<GameObject> m_TextList = new List<GameObject>();

    public void SetInfo( string id, int index ) {
        m_ID = id;
        m_Index = index;

        GameplayTestManager.PartyTest.Character character = GameplayTestManager.Instance.Party.character[m_Index.ToString()];

        for ( int i = 0; i < fate_Objs.Length; i++ ) {
            SetFate( i, character.fate[i] );
        }

        // Rows are built only on the first open and reused afterwards, because m_TextList keeps
        // them between calls.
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
        RegisterToggle();
    }

    private void GenerateStat( ENUM.StatType type ) {
        GameObject obj = PoolManager.Instance.SpawnInList( OBJ_NAME, text_Obj, m_TextList );
        // The object name is the enum name, so UpdateStat can parse the stat type back with
        // Enum.Parse.
        obj.name = type.ToString();
        obj.transform.SetParent( text_Obj.transform.parent );
        obj.SetActive( true );
        m_TextList.Add( obj );
    }

    private void UpdateStat() {
        for ( int i = 0; i < m_TextList.Count; i++ ) {
            Text text = m_TextList[i].GetComponent<Text>();
            ENUM.StatType type = ( ENUM.StatType ) System.Enum.Parse( typeof( ENUM.StatType ), m_TextList[i].name );
            float value = DataManager.Instance.GetFakeFateStatValue( m_ID, type );

            // The label key is "0370000" plus the stat's enum value as two digits, e.g. value 3
            // gives "037000003".
            text.text = string.Format( "{0} : <color=#56f2a6> {1} </color>", Localization.GetString( "0370000" + ( ( int ) type ).ToString( "00" ) ), value );
        }
    }

    private void SetFate( int index, bool isOn ) {
        InputField idField = fate_Objs[index].GetComponent<InputField>( "ID/InputField/" );
        idField.text = GameAPI.Instance.GetMaster_Data_Char().char_fate_data[m_ID].fates[index];

        Toggle toggle = fate_Objs[index].GetComponent<Toggle>( "Toggle" );
        // Assigning isOn raises onValueChanged when the value changes. Once Start has registered
        // listeners, this also writes the same value back and refreshes the stats.
        toggle.isOn = isOn;
    }

    private void RegisterToggle() {
        for ( int i = 0; i < fate_Objs.Length; i++ ) {
            GameObject obj = fate_Objs[i];

            Toggle toggle = obj.GetComponent<Toggle>( "Toggle" );
            // Copies the loop variable so each listener keeps its own row index. A for-loop
            // variable is shared by all closures.
            int index = i;
            toggle.onValueChanged.AddListener( ( value ) => { OnValueChanged( toggle, index ); } );
        }
    }

    private void OnValueChanged( Toggle toggle, int index ) {
        GameplayTestManager.Instance.SetFate( m_Index.ToString(), index, toggle.isOn );
        UpdateStat();
    }

    private void OnClick( GameObject obj ) {
        if ( onConfirm != null ) {
            onConfirm( gameObject );
        }

        GameplayTestManager.Instance.SetOther( m_Index.ToString() );
        gameObject.SetActive( false );
    }
}
