using System; using System.Collections.Generic; namespace MasterClass {
/// <summary>
/// 星髓值上限值
/// </summary>
public  class Soul_Number_Data {
public int user_lv     ;//玩家等級
public int paid_quartz     ;//累積總計付費額(石英)
}
}
