namespace MasterClass {
/// <summary>
/// 守護靈等級
/// </summary>
public  class Guardian_Lv_Data {
public int cost_gold   ;//学习进度所需的金币
public int material_1   ;//菁華學習進度所需的物資1
public int material_2   ;//菁華學習進度所需的物資2
public int material_3   ;//菁華學習進度所需的物資3
public float hp   ;//增加等級數值
public float p_atk   ;//增加等級數值
public float m_atk   ;//增加等級數值
public float p_def   ;//增加等級數值
public float m_def   ;//增加等級數值
public float crit_rate   ;//增加等級數值
public float crit_resist_rate   ;//增加等級數值
public float hit_rate   ;//增加等級數值
public float dodge_rate   ;//增加等級數值
public float heal_rate   ;//增加等級數值
public float healed_rate   ;//增加等級數值
public float p_dmg_reduction_rate   ;//增加等級數值
public float m_dmg_reduction_rate   ;//增加等級數值
public float all_dmg_reduction_rate   ;//增加等級數值
public float crit_dmg_rate   ;//增加等級數值
public float crit_dmg_reduction_rate   ;//增加等級數值
public float shield_rate   ;//增加等級數值
public float penetration   ;//增加等級數值
public float cd_reduction_rate   ;//增加等級數值
public float energy_regen_rate   ;//增加等級數值
public float reflect_dmg_reduction_rate   ;//增加等級數值
public float hp_rate   ;//增加等級數值
public float max_hp_regen_rate   ;//増加等級數值
public float p_atk_rate   ;//増加等級數值
public float m_atk_rate   ;//増加等級數值
public float p_def_rate   ;//増加等級數値
public float m_def_rate   ;//増加等級數値
public float pm_atk_rate   ;//増加等級數値
public float pm_def_rate   ;//増加等級數値
public float pm_atk   ;//増加等級數値
public float pm_def   ;//増加等級數値
public float all_dmg_rate   ;//増加等級数値
public float p_dmg_rate   ;//増加等級数値
public float m_dmg_rate   ;//増加等級数値
}
}
