using System; using System.Collections.Generic; namespace APIClass { public class System_Attack_Building { public double atk_hp; public Dictionary<string, City_Info> city_info; public class City_Info { public bool isdamage; public int lv; public double hp; public double maxhp;
}
}
}
