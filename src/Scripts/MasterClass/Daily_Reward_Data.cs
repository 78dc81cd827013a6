using System.Collections.Generic;
namespace MasterClass {
public  class Daily_Reward_Data {

public  Dictionary<string, Day> day   ;//哪一天
// 哪一天
public  class Day{
public  string reward_id   ;//獎勵mid

public int vip_lv   ;//VIP等級

public int vip_add   ;//VIP等級

public bool show_reward_effect   ;//顯示獎勵特效
public  string model_id   ;//演出立繪mid
public  string char_text   ;//演出文字
}
}
}
