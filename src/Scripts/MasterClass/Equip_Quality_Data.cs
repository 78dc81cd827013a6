/*
 * Equipment quality row: level cap, gold and honor costs, materials keyed by string with int
 * counts, and eight float growth values. Nothing is defaulted.
 */
using System;using System.Collections.Generic;
namespace MasterClass{
public  class Equip_Quality_Data{
public int max_lv;
public int gold_consumpt;
public int honor_gold;
public int honor_silver;
public Dictionary<string,int> materials;
public float p_atk_grow;
public float m_atk_grow;
public float hp_grow;
public float p_def_grow;
public float m_def_grow;
public float p_atk_rate_grow;
public float m_atk_rate_grow;
public float hp_rate_grow;
}
}
