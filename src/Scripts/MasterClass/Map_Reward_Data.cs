using System; using System.Collections.Generic; namespace MasterClass {
/// <summary>
/// 過關獎勵Table(事件id用於killall)
/// </summary>
public  class Map_Reward_Data {

public  string area_id   ;//事件id

public  string model_id   ;//獎勵立繪mid
public  string lobby_word   ;//須知文
public  string title_word   ;//劇情標題
public  string content_word   ;//劇情內容
public int reward_star   ;//解鎖閃石
public int reward_level   ;//突破guardian亮
public int reward_quality   ;//女神像亮度
public  string reward_btn   ;//按鈕icon
public  string previous_area   ;//前一個領地
}
}
