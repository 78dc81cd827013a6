/*
 * Defense-side war state, like the attack version but with challenge_corps_quantity and without
 * embrave_count. Cities are keyed by string.
 */
using System; using System.Collections.Generic; namespace APIClass { public class System_Corps_War_Def_City_Info { public int stage; public int corps_type; public int challenge_corps_quantity; public int remaining_count; public long end_time; public War_Main war_main; public System.Collections.Generic.Dictionary<string, City_Info> city_info; public Test_Data test_data; public class War_Main { public int apply_total_power; public int apply_persons; public int corps_persons; }
/// <summary>
/// hp and maxhp are long, so values beyond int range fit.
/// </summary>
public class City_Info { public bool isdamage; public int lv; public long hp; public long maxhp; }
/// <summary>
/// Same fields as the attack-side Test_Data, but a separate type.
/// </summary>
public class Test_Data { public string server_datatime; public long server_ts; public bool is_change; public int change_value; public int position; }
}
}
