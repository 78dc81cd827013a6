using System; using System.Collections.Generic; namespace APIClass { public class System_Myth_List { public int max_myth_count; public bool position; public System.Collections.Generic.Dictionary<string, Myth_List> myth_list; public class Myth_List { public int lv; public int exp; public string token_id; public string myth_effect; public int token_values; public float effect_values; public float next_effect_values; public bool unlock;
}
}
}
