/*
 * Applicant table keyed by string, with each entry holding level, VIP level, lead unit stats, team
 * power and last_login. No field is initialized, so the dictionary starts null.
 */
using System; using System.Collections.Generic; namespace APIClass { public class System_Corps_Application_Query { public System.Collections.Generic.Dictionary<string, WaitingList_Data> corps_application_query; public class WaitingList_Data { public string id; public Nickname nickname; public int level; public int vip_level; public int unit_id; public int unit_lv; public int unit_quality_lv; public int unit_star_lv; public int team_power; public int last_login; }
/// <summary>
/// Nickname type used only by this class's entries.
/// </summary>
public class Nickname { public bool is_default; public string str; public string sn_id; }
}
}
