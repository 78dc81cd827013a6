using System; using System.Collections.Generic; namespace MasterClass {
/// <summary>
/// UI關卡封鎖table
/// </summary>
public  class UI_Activate_Data {


public  string text   ;// 按鈕內的文字

public int type   ;// 控制類型，1為強化ＵＩＳＥＲ，2為強化角色，3為強化秘寶

public int act_lv   ;// 解除鎖定餐數
}
}
