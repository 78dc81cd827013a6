using System; using System.Collections.Generic; namespace MasterClass {
/// <summary>
/// 裝備
/// </summary>
public  class Equip_Data {
public  string name     ;
public  string icon_resource     ;//圖標檔名
public int equip_type     ;//1為武器，2為飾品，3為盔甲
public int value_type     ;//稀有度顯示 1: 小數 2: 百分比 3: 整數
public float default_value     ;//装备說明中显示的值
public  string rarity_material     ;//雕文 依照裝備稀有度消耗
public float p_atk_grow     ;//装备所提升的成长率
public float m_atk_grow     ;//装备所提升的成长率
public float hp_grow     ;//装备所提升的成长率
public float p_def_grow     ;//装备所提升的成长率
public float m_def_grow     ;//装备所提升的成长率
public float p_atk_rate_grow     ;//装备所提升的成长率
public float m_atk_rate_grow     ;//装备所提升的成长率
public float hp_rate_grow     ;//装备所提升的成长率
}
}
