/*
 * Confirms releasing a guardian by showing its lock item and running an action supplied by the
 * caller. SetInfo must run first to store the guardian id and that action. Confirm marks every
 * unit for a power recheck, runs the action and closes the popup, while cancel only closes it.
 */
using System.Collections.Generic;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

public class Popup_GuardianReleaseConfirm : GamePanel {
    #region Member Variables
    #region Inspector
    public GameObject item_Obj;
    #endregion
    private int mGuardian_Id;
    #endregion

    #region Text Variables
    public Text title_Text;
    public Text main_Text;
    public GameObject confirm_Btn;
    public GameObject cancel_Btn;
    #endregion

    #region Action Variables
    /// <summary>
    /// Supplied by the caller in SetInfo and run only on confirm.
    /// </summary>
    private UnityEngine.Events.UnityAction m_ConfirmAction;
    #endregion

    #region MasterData
    private Dictionary<string, MasterClass.Guardian_Data> m_GuardianData;

    private List<ENUM.MasterData> m_ResetList = new List<ENUM.MasterData>();
    #endregion

    #region Member Function

    #region override GamePanel Function
    /// <summary>
    /// The button wiring and fixed labels are set once, when the popup first starts.
    /// </summary>
    private void Start() {
        EventListener.Get(confirm_Btn).onClick = OnClick;
        EventListener.Get(cancel_Btn).onClick = OnClick;

        Utility.GetComponent<Text>(confirm_Btn, "Text").text = Localization.GetString("016000005");
        Utility.GetComponent<Text>(cancel_Btn, "Text").text = Localization.GetString("016000006");

        title_Text.text = Localization.GetString("038000044");
        main_Text.text = Localization.GetString("038000043");
    }

    public override void SetInfo(params object[] _data) {
        #region Get MasterData
        m_GuardianData = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Guardian_Data>>(ENUM.MasterData.guardian_data, m_ResetList);
        #endregion

        // The id is read as an int and turned back into a string for the dictionary and item
        // lookups below.
        mGuardian_Id = Utility.LoadInt(_data[0], 0);
        m_ConfirmAction = (UnityEngine.Events.UnityAction)_data[1];

        // The slot shows the guardian's lock_item with the count text hidden; a missing id in
        // guardian_data throws here.
        item_Obj.GetComponent<Item_OneSlot>().SetInfo(m_GuardianData[mGuardian_Id.ToString()].lock_item, DataManager.Instance.GetPlayerItem(mGuardian_Id.ToString()), ENUM.ItemOneSlotType.Item, null).HideCountText();
    }

    public override void Out(UnityEngine.Events.UnityAction action) {
        MonoBehaviourSingleton<MasterDataManager>.Instance.ResetMasterData(m_ResetList);

        base.Out(action);
    }
    #endregion

    private void OnClick(GameObject btn) {
        string SE = (btn == cancel_Btn) ? CONST.SE_Close : CONST.SE_Common;

        AudioManager.Instance.PlayEffect(SE);

        if (btn == confirm_Btn) {
            // Every owned unit is flagged, because releasing a guardian can change each unit's
            // power.
            foreach (string unitId in GameAPI.Instance.GetPlayer_Unit().unit_data.Keys) {
                //重新計算隊伍
                MonoBehaviourSingleton<CharacterStatManager>.Instance.ShouldCheckPower(unitId);
            }
            // Marking the units happens before the caller's action, so that action already sees
            // them flagged.
            DoAction(m_ConfirmAction);
        } else if (btn == cancel_Btn) {
            DoAction(null);
        }
    }

    /// <summary>
    /// Runs the action if one was given and then always closes this popup, so cancel passes null
    /// just to close.
    /// </summary>
    private void DoAction(UnityEngine.Events.UnityAction maction) {
        if (maction != null) maction.Invoke();
        MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.GuardianReleaseConfirm);
    }
    #endregion
}
