using System; using System.Collections.Generic; namespace MasterClass {
/// <summary>
/// VIP文字顯示
/// </summary>
public  class Vip_Info_Data {
public  string id     ;//vip特典的 顯示ID
//id 是text 描述

public  string text     ;//內容
public  string param_id     ;//對應的VIP特典
}
}
