using System; using System.Collections.Generic; namespace APIClass { public class System_Receive_Collectreward { public Reward_List[] reward_list; public class Reward_List { public int reward_type; public string reward_id; public int quantity; public int reward_lv;
}
}
}
