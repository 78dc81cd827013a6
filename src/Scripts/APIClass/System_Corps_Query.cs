/*
 * Corps search results keyed by string, each with name, member count and cap, level limit, type,
 * icon, description, application type, level and the master's nickname.
 */
using System; using System.Collections.Generic; namespace APIClass { public class System_Corps_Query { public System.Collections.Generic.Dictionary<string, CorpsList_Data> corps_query_data; public class CorpsList_Data { public string corps_name; public int persons; public int level_limit; public int corps_type; public string corps_icon; public string corps_info; public int application_type; public Nickname corpsmaster_nickname; public int max_persons; public int corps_level; }
/// <summary>
/// Distinct Nickname type backing corpsmaster_nickname.
/// </summary>
public class Nickname { public bool is_default; public string str; public string sn_id; }
}
}
