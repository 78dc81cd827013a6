using System; using System.Collections.Generic; namespace APIClass { public class System_Corps_Building_List { public int corps_building_fund_times_today; public bool corps_treasure_visible; public bool corps_treasure_received_today; public System.Collections.Generic.Dictionary<string, Corps_Building_List> corps_building_list; public class Corps_Building_List { public int level; public int exp; public int total_exp;
}
}
}
