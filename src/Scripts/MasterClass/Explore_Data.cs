using System; using System.Collections.Generic; namespace MasterClass {
/// <summary>
/// 探索
/// </summary>
public  class Explore_Data {
public  string name     ;//基本資料 包括

public  string blessing_name     ;//blessing()的名稱
public  string blessing_img     ;//blessing的圖片名稱
public int act_lv     ;//解鎖使用者的等級
public int act_quartz_cost     ;//解鎖的花費金額
public  string place_img     ;//地點圖片
public Dictionary<string, Difficulty_Type> difficulty_type     ;//難易度

public class Difficulty_Type{
public int power_limit       ;//戰力需求
public  string place_img       ;//地點圖片
public  string reward_id       ;//獎勵
}
}
}
