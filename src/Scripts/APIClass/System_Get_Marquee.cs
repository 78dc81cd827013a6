/*
 * Marquee data in two string-keyed tables. System entries carry an end time and a rotation
 * interval. Player entries carry a sender nickname and parameter flags.
 */
using System; using System.Collections.Generic; namespace APIClass {
/// <summary>
/// 取得玩家跑馬燈-dic格式
/// </summary>
public class System_Get_Marquee {
public System.Collections.Generic.Dictionary<string, System_Marquee> system_marquee; //系統跑馬燈
public class System_Marquee {
public string str_id; //系統跑馬燈訊息
public int end_at; //結尾時間
public int interval_sec; //輪播秒數
}
public System.Collections.Generic.Dictionary<string, Player_Marquee> player_marquee; //玩家跑馬燈
public class Player_Marquee {
public Nickname nickname;
public string str_id; //玩家跑馬燈訊息
/// <summary>
/// Each parameter key maps to a bool, not to a substitution string.
/// </summary>
public System.Collections.Generic.Dictionary<string, bool> param_list; //跑馬燈訊息參數
public class Nickname {
public bool is_default;
public string str;
public string sn_id;
}
}
}
}
