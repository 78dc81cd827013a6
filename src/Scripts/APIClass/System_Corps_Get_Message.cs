/*
 * Message table keyed by string, each entry carrying corps id, type, text, an int create_date and
 * the sender's nickname. Nothing is initialized.
 */
using System; using System.Collections.Generic; namespace APIClass { public class System_Corps_Get_Message { public System.Collections.Generic.Dictionary<string, message_data> corps_get_message_data; public class message_data { public int corps_id; public int type; public string corps_message; public int create_date; public Nickname nickname; }
/// <summary>
/// Nickname type local to this class.
/// </summary>
public class Nickname { public bool is_default; public string str; public string sn_id; }
}
}
