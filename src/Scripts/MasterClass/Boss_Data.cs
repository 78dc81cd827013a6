using System; using System.Collections.Generic; namespace MasterClass {
/// <summary>
/// Boss
/// </summary>
public class Boss_Data { public Boss_List[] boss_list;
/// <summary>
/// Boss清單
/// </summary>
public class Boss_List { public string id; public int type; //type0 = Enemy版Boss //type1 = NpcBoss
}
}
}
