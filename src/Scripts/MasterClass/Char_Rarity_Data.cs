namespace MasterClass {
/// <summary>
/// 稀有度 Table
/// </summary>
public  class Char_Rarity_Data {
public int frag_cost   ;//稀有度上升所需的碎片
public int gold_cost   ;//稀有度上升所需的金幣
public int quality_limit   ;//稀有度上升所使用的稀有度上限
public float hp_grow   ;//角色所提升的成長率(會用於EXL計算)
public float p_atk_grow   ;//角色所提升的成長率
public float p_def_grow   ;//角色所提升的成長率
public float m_atk_grow   ;//角色所提升的成長率
public float m_def_grow   ;//角色所提升的成長率


}
}
