namespace MasterClass {
/// <summary>
/// 每日清單
/// </summary>
public  class Mission_Data {
public   string name   ;//任務名稱
public int refresh_type   ;//刷新類型

public int order   ;//排序
public bool show_volume   ;//顯示值
public int threshold   ;//門檻值
public string reward_id   ;//獎勵ID
public int movetype    ;//移動模式
public string movevalue   ;//移動目標或URL
}
}
