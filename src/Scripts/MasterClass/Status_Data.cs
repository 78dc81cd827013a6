using System; using System.Collections.Generic; namespace MasterClass {
/// <summary>
/// 状態table(buff/debuff)
/// </summary>
public  class Status_Data {
public  string status_name   ;//状態名稱
public int status_type   ;//1 = Buff, -1 = Debuff, 6 = combat Buff
 //[SERVER] DisplayText用
//
//type
//100: 某位角色受到buff效果時，ui跳出k_heal_crit
//101: 某位角色受到DEBUFF效果時，ui跳出k_dot_crit
           

public  string status_effect   ;//数据说明
public  string status_icon   ;//圖示
public  string buff_tip   ;//提示詞
public  string status_change   ;//状態效果變化
public  string status_effect_ere   ;//TyperText數據說明
public int status_count   ;//數量
public  string gradient_top   ;//漸層顏色1
public  string gradient_bot   ;//漸層顏色2
}
}
