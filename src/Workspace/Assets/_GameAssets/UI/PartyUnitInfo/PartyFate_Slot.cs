/*
 * Fills one fate row of the unit info screen with a name, a bonus value and a description whose
 * partner or equipment names are white when met and gray when not. For an owned unit the row reads
 * the cached fate query, or requests it and finishes in OnPlayer_Query_Fate. For an unowned unit
 * it builds the same record from the master tables with every condition set to 0. CheckFate then
 * formats the text by fate type, and SetFate writes it out.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ElneRo;
using ENUM;
using MasterClass;
using UnityEngine.UI;

public class PartyFate_Slot : MonoBehaviour {

    PartyUnitInfo_Main mPartyUnitInfo_Main;
    public Text name_text;
    public Text value_text;
    public Text info_text;

    APIClass.Player_Query_Fate.Fate_Data data;
    Fate_Data fateData;

    bool isHaveUnit;

    /// <summary>
    /// Hex strings include alpha and serve both HexToColor and rich-text color tags.
    /// </summary>
    string whiteColor = "FFFFFFFF";
    string grayColor = "969696FF";

    string unitID = string.Empty;
    string fateKey = string.Empty;

    /// <summary>
    /// index is the fate's position for that unit.
    /// </summary>
    public void SetInfo(string id, int index) {

        mPartyUnitInfo_Main = PanelManager.Instance.GetPanelScript<PartyUnitInfo_Main>(ENUM.GamePanelType.PartyUnitInfo, ENUM.PanelType.Main);

        unitID = id;

        isHaveUnit = DataManager.Instance.CheckHaveUnit(unitID);

        if (isHaveUnit) {

            if (GameAPI.Instance.GetPlayer_Query_Fate() == null) {
                // The index rides along as userData so the callback knows which fate to show;
                // returns because data is not ready yet.
                GameAPI.Instance.Player_Query_Fate(int.Parse(unitID), OnPlayer_Query_Fate, true, index);
                return;
            }
            else {
                SetFateData(index);
            }
        }
        else {

            data = new APIClass.Player_Query_Fate.Fate_Data();

            // For an unowned unit the fate key comes from that unit's fates list in the character
            // fate table.
            fateKey = mPartyUnitInfo_Main.master_CharFate[unitID].fates[index];
            fateData = mPartyUnitInfo_Main.master_Fate[fateKey];

            data.type = fateData.type.ToString();
            data.property = fateData.property;
            data.prop_value = fateData.prop_value;
            data.fate_list = new System.Collections.Generic.Dictionary<string, int>();

            // Type 1 gets one entry per nonzero partner id, the others one entry for para_list[0];
            // all values are 0, so every name shows gray.
            if (data.type == "1") {

                for (int i = 0; i < fateData.para_list.Length; i++) {

                    if (fateData.para_list[i] != "0") {

                        data.fate_list.Add(fateData.para_list[i], 0);
                    }
                }
            }
            else {
                data.fate_list.Add(fateData.para_list[0], 0);
            }
        }

        CheckFate();
    }

    void SetFateData(int index) {
        // The index selects by fate_data's enumeration order.
        data = GameAPI.Instance.GetPlayer_Query_Fate().fate_data.ElementAt(index).Value;

        fateKey = GameAPI.Instance.GetPlayer_Query_Fate().fate_data.ElementAt(index).Key;

        fateData = mPartyUnitInfo_Main.master_Fate[fateKey];
    }

    string GetValue(float value) {

        // Gives e.g. "<type + value>" from the property's type and value strings.
        string valueString = "<{0} + {1}>";

        return string.Format(
            valueString,
            DataManager.Instance.GetValueTypeString(data.property),
            DataManager.Instance.GetValueString(data.property, value)
        );
    }

    void SetFate(string type, bool isHaveFate, string name, string info) {
        float value = 0f;

        value = data.prop_value;

        name_text.color = Utility.HexToColor(isHaveFate ? whiteColor : grayColor);
        // Type 2 fates show no value line.
        value_text.gameObject.SetActive(type != "2");
        name_text.text = name;
        value_text.text = GetValue(value);
        info_text.text = info;
    }

    void CheckFate() {

        bool isHaveFate = true;
        string nowColor = string.Empty;
        string stringCutOut = "<color=#{0}>{1}</color>";

        string[] parameter = new string[data.fate_list.Count];

        int i = 0;

        if (data.type == "1") {

            foreach (string key in data.fate_list.Keys) {
                // Any zero entry marks the fate as not met.
                if (data.fate_list[key] == 0) {
                    isHaveFate = false;
                    nowColor = grayColor;
                }
                else {
                    nowColor = whiteColor;
                }

                parameter[i] = string.Format(stringCutOut, nowColor, Localization.GetString(DataManager.Instance.GetCharacterData(key).name));

                i++;
            }

            string showInfo = string.Empty;

            // The first three partners fill the description; a fourth is appended after "、".
            showInfo = Localization.GetString(fateData.description, parameter[0], parameter[1], parameter[2]);

            if (parameter.Length >= 4) {
                showInfo += "、" + parameter[3];
            }

            SetFate(data.type, isHaveFate, Localization.GetString(fateData.name), showInfo);
        }
        else if (data.type == "2" || data.type == "3") {

            string keyString = string.Empty;
            string equipID = string.Empty;
            EquipType equipType = EquipType.Weapon;

            // Ends on the last key; these types carry a single entry.
            foreach (string key in data.fate_list.Keys) {
                keyString = key;
            }

            if (data.type == "3") {
                // For type 3, key "4" selects Acc_1 and any other key Acc_2; type 2 stays on
                // Weapon.
                equipType = keyString == "4" ? EquipType.Acc_1 : EquipType.Acc_2;
            }

            // The fate_list value is passed to GetEquipName, and a value of 0 shows the name in
            // gray.
            equipID = DataManager.Instance.GetEquipName(unitID, equipType, data.fate_list[keyString]);

            string equipName = mPartyUnitInfo_Main.master_Equip[equipID].name;

            if (data.fate_list[keyString] == 0) {
                isHaveFate = false;
                nowColor = grayColor;
            }
            else {
                nowColor = whiteColor;
            }

            parameter[i] = string.Format(stringCutOut, nowColor, Localization.GetString(equipName));

            SetFate(data.type, isHaveFate, Localization.GetString(fateData.name), Localization.GetString(fateData.description, parameter[0]));
        }
    }

    void OnPlayer_Query_Fate(bool isSuccess, int errorCode, object userData) {

        if (isSuccess) {
            // userData is the index passed in SetInfo.
            SetFateData(Utility.LoadInt(userData));
            CheckFate();
        }
    }
}
