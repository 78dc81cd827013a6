using System; using System.Collections.Generic; namespace MasterClass {
/// <summary>
/// 修正式Table
/// </summary>
public  class Formula_Table_Data {
//光染布在戰鬥時獎勵的數值
public float formula_value     ;//獎勵數值
}
}
