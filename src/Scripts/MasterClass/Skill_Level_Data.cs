namespace MasterClass {
/// <summary>
/// Skill強化 Table
/// </summary>
public class Skill_Level_Data{
public int gold_cost_sk0 ;//sk0的強化費用
public int gold_cost_sk1 ;//sk1的強化費用
public int gold_cost_sk2 ;//sk2的強化費用
public int gold_cost_sk3 ;//sk3的強化費用
public int gold_cost_sk4 ;//sk4的強化費用
}
}
