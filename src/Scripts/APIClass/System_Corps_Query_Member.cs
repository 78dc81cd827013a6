/*
 * One corps' details plus its members keyed by string. Each member entry repeats persons,
 * max_persons and corps_level next to its own position, level, unit stats and power.
 */
using System; using System.Collections.Generic; namespace APIClass { public class System_Corps_Query_Member { public System.Collections.Generic.Dictionary<string, Corps_Member_Data> corps_member; public string corps_name; public int persons; public int corps_type; public string corps_icon; public string corps_info; public class Corps_Member_Data { public int id; public int position; public Nickname nickname; public int level; public int vip_level; public int unit_id; public int unit_lv; public int unit_quality_lv; public int unit_star_lv; public int team_power; public int last_login; public int persons; public int max_persons; public int corps_level; }
/// <summary>
/// Nickname type for member entries, distinct from the other classes' Nickname types.
/// </summary>
public class Nickname { public bool is_default; public string str; public string sn_id; }
}
}
