namespace MasterClass {
/// <summary>
/// 遺跡搗毀 Buff
/// </summary>
public  class Cave_Buff_Data {
public  string buff_name     ;//buff名
public  string buff_info     ;//buff說明
public  string status_icon     ;//圖示
}
}
