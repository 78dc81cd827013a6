using System; using System.Collections.Generic; namespace MasterClass {
/// <summary>
/// 品質顯示
/// </summary>
public  class Quality_Disp_Data {
public  string quality_tag     ;//tag名稱
public  string name     ;//名稱
public  string color     ;//通用晶片色 (暫不使用)
public int equip_frame     ;//裝備框인美術prefab추가
public int quality_star     ;//品階星星數量
}
}
