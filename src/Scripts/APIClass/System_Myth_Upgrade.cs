using System; using System.Collections.Generic; namespace APIClass { public class System_Myth_Upgrade { public int actual_amount; public int lv; public int exp; public string token_id; public string myth_effect; public int token_values; public float effect_values; public float next_effect_values;
}
}
