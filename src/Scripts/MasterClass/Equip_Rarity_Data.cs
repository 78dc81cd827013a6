using System; using System.Collections.Generic; namespace MasterClass {
/// <summary>
/// 稀有度
/// </summary>
public  class Equip_Rarity_Data {
public int stone_cost     ;//稀有度上升所需的石頭
public int w_material_cost     ;//武器 稀有度上升所需的材料
public int ts_material_cost     ;//盔甲/飾品稀有度上升所需的材料
public int quartz_cost     ;//共享稀有度上升所需的石英數量
public float cmn_coef     ;//共享稀有度上升系數
public float token_coef     ;//勳章稀有度上升系數
public float seal_coef     ;//雕紋稀有度上升系數
public float p_atk_grow     ;//設備所提升的成長率
public float m_atk_grow     ;//設備所提升的成長率
public float hp_grow     ;//設備所提升的成長率
public float p_def_grow     ;//設備所提升的成長率
public float m_def_grow     ;//設備所提升的成長率
public float p_atk_rate_grow     ;//設備所提升的成長率
public float m_atk_rate_grow     ;//設備所提升的成長率
public float hp_rate_grow     ;//設備所提升的成長率
}
}
