using System; using System.Collections.Generic; namespace APIClass { public class System_Corps_War_City_Info { public string stage; public float remaining_count; public int corps_type; public int embrave_count; public int end_time; public System.Collections.Generic.Dictionary<string, City_Info> city_info; public class City_Info { public int lv; public int hp; public int maxhp;
}
}
}
