using System; using System.Collections.Generic; namespace MasterClass {
/// <summary>
/// 等級
/// </summary>
public  class Equip_Level_Data {
public int gold_cost     ;//等級上升所需的金幣
public int medal_exp     ;//勳章等級上升消耗經驗
public int seal_exp     ;//雕紋等級上升消耗經驗
}
}
