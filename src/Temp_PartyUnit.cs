using ElneRo;

/// <summary>
/// 玩家資訊的隊伍成員: 自己取使用中隊伍的第index格, 他人取 Player_User_Teaminfo 的第index筆; 空格的 id 為 string.Empty
/// </summary>
public class Temp_PartyUnit
{
    public string id = string.Empty;
    public int lv;
    public int star_lv;
    public int quality_lv;

    public Temp_PartyUnit(bool isSelf, int index)
    {
        if (isSelf)
        {
            APIClass.Player_Party party = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party();
            int[] units = party.party_data[party.use_party.ToString()];
            if (index < units.Length && units[index] != 0)
            {
                id = units[index].ToString();
                APIClass.Player_Unit.Unit_Data unit = MonoBehaviourSingleton<DataManager>.Instance.GetUnitData(id);
                lv = unit.lv;
                star_lv = unit.star_lv;
                quality_lv = unit.quality_lv;
            }
        }
        else
        {
            APIClass.Player_User_Teaminfo.Teaminfo_Data[] team = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_User_Teaminfo().teaminfo_data;
            if (index < team.Length)
            {
                id = team[index].unit_id;
                lv = team[index].lv;
                star_lv = team[index].star_lv;
                quality_lv = team[index].quality_lv;
            }
        }
    }
}
