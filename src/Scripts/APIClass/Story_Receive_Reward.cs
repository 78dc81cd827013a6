/*
 * Reward response whose constructor sets receive_list to an empty array, so a new instance loops
 * over zero rewards instead of null.
 */
using System; using System.Collections.Generic; namespace APIClass { public class Story_Receive_Reward { public Receive_List[] receive_list; public Story_Receive_Reward() { receive_list=new Receive_List[]{};
}
public class Receive_List { public int reward_type; public string reward_id; public int quantity; public int reward_lv;
}
}
}
