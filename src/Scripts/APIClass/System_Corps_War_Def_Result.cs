/*
 * Defense result with the city, win flag, occupant and a list of attack/defense pairs. Nothing is
 * initialized, so the list and both sides of each pair start null.
 */
using System; using System.Collections.Generic; namespace APIClass { public class System_Corps_War_Def_Result { public string city_id; public bool is_win; public string occupied_name; public int guild_integral; public string atk_char_id; public string def_char_id; public bool is_data; public resultData[] list; public class resultData { public guildData atk_data; public guildData def_data; }
/// <summary>
/// name is a plain string here, not a Nickname.
/// </summary>
public class guildData { public string name; public int score; public int power; public int status; public string corps_icon; }
}
}
