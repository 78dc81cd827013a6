using System; using System.Collections.Generic; namespace MasterClass {
/// <summary>
/// 角色等級-技能戰力的Table
/// </summary>
public class Skill_Power_Table_Data{
public int power     ;//角色等級
public int skill_power     ;//角色技能戰力
}
}
