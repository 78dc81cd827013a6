using System; using System.Collections.Generic; namespace APIClass { public class System_Spot_List { public Spot_List spot_list; public class Spot_List { public bool mission; public bool signin; public bool beast; public bool shop; public bool shop_mystic; public bool guardian; public bool practice; public bool soul; public bool dungeon_coin; public bool dungeon_exp; public bool dungeon_frag; public bool arena; public bool explore; public bool cave; public bool gacha; public bool event_stage; public bool sevenday; public System.Collections.Generic.Dictionary<string, bool> activity;
}
}
}
