using System; using System.Collections.Generic; namespace MasterClass {
/// <summary>
/// 角色資料-dic格式
/// </summary>
public class M_Creature_Data {
public string name; //角色名稱
public string name_pic;//角色背景名稱2
public int rarity; //稀有度
public string story; //故事ID
public string unlock_item; //數據解鎖物品ID
public float[][] addition_ability; //法陣效果
public string name_pic_bg;//角色背景名稱
public bool is_valid;//解鎖角色是否顯示於總數計算
public Dictionary<string,Fate> fate;//宿命等級資訊
// 宿命等級資訊
public class Fate{
public string fate_name  ;//宿命角色名稱
public float[] fate_addition_ability  ;//宿命法陣效果
}
}
}
