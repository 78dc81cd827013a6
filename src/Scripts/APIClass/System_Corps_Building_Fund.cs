/*
 * Fund result holding per-building level and experience keyed by string, the granted rewards and
 * power_after. Only receive_list gets a default, an empty array. The dictionary starts null.
 */
using System; using System.Collections.Generic; namespace APIClass { public class System_Corps_Building_Fund { public System.Collections.Generic.Dictionary<string, Corps_Building_Fund_List> corps_building_fund_list; public Receive_List[] receive_list; public int power_after; public System_Corps_Building_Fund() { receive_list=new Receive_List[]{};
}
/// <summary>
/// Same three fields as System_Corps_Building_List's entry, but a distinct type.
/// </summary>
public class Corps_Building_Fund_List { public int level; public int exp; public int total_exp;
}
public class Receive_List { public int reward_type; public string reward_id; public int quantity; public int reward_lv;
}
}
}
