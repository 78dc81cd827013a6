/*
 * Picks the guardian used in gameplay tests and its level, keeping both in PlayerPrefs between
 * sessions. SetInfo restores the saved choice and per-guardian levels into the player guardian
 * data and marks every guardian unlocked. It then rebuilds the dropdown and shows the combined
 * guardian stats. Dropdown and level edits update DataManager and PlayerPrefs and refresh the
 * stats. Confirming reapplies SetOther to party slots and closes back to top_Obj.
 */
using ElneRo;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EditorTest_Guardian : MonoBehaviour {
    public GameObject top_Obj;
    public GameObject confirm_Obj;
    public GameObject text_Obj;

    public Dropdown dropDown;
    public InputField levelField;

    private const string OBJ_NAME = "EditorTest_Guardian_Obj";

    private List<GameObject> m_TextList = new List<GameObject>();
    public void SetInfo() {
        string currGuardian = PlayerPrefs.GetString( "EditorTest_Guardian", string.Empty );
        if ( currGuardian.StringCheck() ) {
            DataManager.Instance.SetFakeGuardianUsing( currGuardian );
        }

        List<string> guardianList = new List<string>();
        APIClass.Player_Guardian player_Guardian = GameAPI.Instance.GetPlayer_Guardian();
        foreach ( string id in player_Guardian.guardian_data.Keys ) {
            guardianList.Add( id );

            // Levels come from PlayerPrefs, defaulting to 1 for a guardian never edited, and
            // overwrite the fetched player data.
            player_Guardian.guardian_data[id].guardian_lv = PlayerPrefs.GetInt( "EditorTest_Guardian_" + id, 1 );
            player_Guardian.guardian_data[id].guardian_unlock = 1;
        }

        dropDown.ClearOptions();
        dropDown.AddOptions( guardianList );

        // Selects the option matching the guardian in use. If none matches, dropDown.value is left
        // as it was, and the following line makes that option the one in use.
        for ( int i = 0; i < dropDown.options.Count; i++ ) {
            if ( dropDown.options[i].text == DataManager.Instance.GetUsingGuardian() ) {
                dropDown.value = i;
                break;
            }
        }

        DataManager.Instance.SetFakeGuardianUsing( dropDown.options[dropDown.value].text );
        levelField.text = player_Guardian.guardian_data[DataManager.Instance.GetUsingGuardian()].guardian_lv.ToString();

        if ( m_TextList.Count == 0 ) {
            foreach ( ENUM.StatType t in System.Enum.GetValues( typeof( ENUM.StatType ) ) ) {
                if ( t != ENUM.StatType.NONE ) {
                    GenerateStat( t );
                }
            }
        }

        UpdateStat();
    }

    private void Start() {
        EventListener.Get( confirm_Obj ).onClick = OnClick;

        dropDown.onValueChanged.AddListener( ( value ) => { OnValueChanged( dropDown ); } );
        levelField.onEndEdit.AddListener( ( value ) => { ValueCheck( levelField ); } );
    }

    private void Close() {
        top_Obj.SetActive( true );
        gameObject.SetActive( false );
    }

    private void GenerateStat( ENUM.StatType type ) {
        GameObject obj = PoolManager.Instance.SpawnInList( OBJ_NAME, text_Obj, m_TextList );
        obj.name = type.ToString();
        obj.transform.SetParent( text_Obj.transform.parent );
        obj.SetActive( true );
        m_TextList.Add( obj );
    }

    private void UpdateStat() {
        // Recalculates guardian stats first, so the values read below reflect the latest guardian
        // choice and level.
        DataManager.Instance.SetGuardianStat();

        for ( int i = 0; i < m_TextList.Count; i++ ) {
            Text text = m_TextList[i].GetComponent<Text>();
            ENUM.StatType type = ( ENUM.StatType ) System.Enum.Parse( typeof( ENUM.StatType ), m_TextList[i].name );
            float value = DataManager.Instance.GetAllGuardianStat( type );

            text.text = string.Format( "{0} : <color=#56f2a6> {1} </color>", Localization.GetString( "0370000" + ( ( int ) type ).ToString( "00" ) ), value );
        }
    }

    private void OnValueChanged( Dropdown change ) {
        DataManager.Instance.SetFakeGuardianUsing( change.options[change.value].text );
        PlayerPrefs.SetString( "EditorTest_Guardian", change.options[change.value].text );
        levelField.text = GameAPI.Instance.GetPlayer_Guardian().guardian_data[DataManager.Instance.GetUsingGuardian()].guardian_lv.ToString();
        UpdateStat();
    }

    private void ValueCheck( InputField target ) {
        int value = target.text.LoadInt( 0 );
        // Negative input is stored as 0, e.g. "-5" becomes 0. There is no upper bound.
        value = ( value < 0 ) ? 0 : value;

        DataManager.Instance.SetFakeGuardianLevel( DataManager.Instance.GetUsingGuardian(), value );
        // Saved per guardian ID, under the same key SetInfo reads back.
        PlayerPrefs.SetInt( "EditorTest_Guardian_" + DataManager.Instance.GetUsingGuardian(), value );
        UpdateStat();
    }

    private void OnClick( GameObject obj ) {
        foreach ( string s in GameplayTestManager.Instance.Party.character.Keys ) {
            // Slots whose character id is "0" are skipped. Every other slot is refreshed with
            // SetOther.
            if ( GameplayTestManager.Instance.Party.character[s].id != "0" ) {
                GameplayTestManager.Instance.SetOther( s );
            }
        }

        Close();
    }
}
