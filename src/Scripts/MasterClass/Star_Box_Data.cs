using System; using System.Collections.Generic; namespace MasterClass {
/// <summary>
/// 星星箱
/// </summary>
public  class Star_Box_Data {
public  string area_id     ;//星星箱的區塊ID
public int sequence     ;//星星箱的順序
public  string drop_id     ;//掉落物品對應的ID,d+number
public int star_cost     ;//直正消耗的星星枚數
}
}
