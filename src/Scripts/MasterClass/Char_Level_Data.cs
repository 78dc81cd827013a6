namespace MasterClass {
/// <summary>
/// 等級Table
/// </summary>
public  class Char_Level_Data {
public int talent_11   ;//親密度練習培養度
public int talent_12   ;//親密度練習培養度
public int talent_13   ;//親密度練習培養度
public int talent_14   ;//親密度練習培養度
public int house_exp   ;//可獲得之親密度
}
}
