using System; using System.Collections.Generic; namespace MasterClass {
/// <summary>
/// 兌換
/// </summary>
public  class Money_Charge_Data {
public int cost_dia     ;//鑽石消耗金額
public int money     ;//金幣取得量
}
}
