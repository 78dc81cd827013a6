using System; using System.Collections.Generic; namespace APIClass { public class System_Mend_Building { public long repair_hp; public Dictionary<string, City_Info> city_info; public class City_Info { public bool isdamage; public int lv; public long hp; public long maxhp;
}
}
}
