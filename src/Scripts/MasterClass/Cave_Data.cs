using System;using System.Collections.Generic;
namespace MasterClass
{
public  class Cave_Data
{
public  string stage_id   ;//關卡mid
public  string reward_id   ;//mid
public  string special_reward_id   ;//特殊獎勵mid
public int role_type   ;//令人不安的角色種類
public int role_value1   ;//角色value_1
public int role_value2   ;//角色value_2
public int condition_type   ;//出现條件
public int condition_value   ;//條件値
public  string role_info   ;//将角色價值1和2匹配到text進行顯示
public  string condition_info   ;// 進入最底層的話
}
}
