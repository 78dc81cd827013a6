using System; using System.Collections.Generic; namespace MasterClass {
/// <summary>
/// 升級探索天賦等級
/// </summary>
public  class Explore_Level_Data {
public int item_cost     ;//升級花費道具
public int quartz_cost     ;// 升級花費石英
public int addition_value     ;//增加的Luck比例
}
}
