using System.Collections.Generic;
namespace MasterClass {
/// <summary>
/// 品質 Table
/// </summary>
public  class Char_Quality_Data {
public int gold_cost   ;//品階提升所需的金幣
public int breath_cost   ;//品階提升所需的呼吸
public Dictionary<string, int> material   ;//品階提升所需的材料
public int lv_limit   ;//品階提升所使用的等級上限
public float hp_grow   ;//角色所提升的成長率(會用於EXL計算)
public float p_atk_grow   ;//角色所提升的成長率
public float p_def_grow   ;//角色所提升的成長率
public float m_atk_grow   ;//角色所提升的成長率
public float m_def_grow   ;//角色所提升的成長率
}
}
