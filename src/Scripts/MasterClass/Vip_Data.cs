using System; using System.Collections.Generic; namespace MasterClass {
/// <summary>
/// VIP等級
/// </summary>
public  class Vip_Data { public  string promote_text     ;//文本
public int next_exp     ;//升到下一級所需的累積金額
public int vip_package_count     ;//VIP包結算次數
public int ap_buy_count     ;//行動力購買次數
public int gold_buy_count     ;//金幣購買次數
public int shop_refresh_count     ;//商店刷新次數
public int friend_count     ;//英雄數量
public int sp_cd_time     ;//SP回復需要的時間
public int sp_buy_count     ;//SP購買次數
public int sp_max     ;//SP最大值
public bool stage_sweep_10     ;//一般關卡10回連續掃蕩
public int elite_refresh_count     ;//菁英關卡挑戰次數上限
public bool elite_sweep_3     ;//菁英關卡3回連續掃蕩
public int gold_stage_count     ;//金幣關卡挑戰次數
public int arena_point_guaranteed     ;//競技場聲望確保值使用
public int arena_cd_time     ;//競技場挑戰時間 判斷
public int arena_challenge_count     ;//競技場挑戰次數
public bool arena_skip_battle     ;//競技場跳過戰鬥
public int tower_point_bonus     ;//奇蹟之塔積分播報
public int mine_bonus     ;//探索獎勵
public int cave_count     ;//秘境探勘增加次數
public bool char_lv_btn     ;//角色升級按鈕可購買等級數
public int battle_ap     ; public int charstory_ap     ; }
}
