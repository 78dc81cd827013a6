using System; using System.Collections.Generic; namespace APIClass { public class System_Select_Attack_City { public AttackCityReward_Data receive_list; public class AttackCityReward_Data { public int reward_type; public string reward_id; public int quantity; public int reward_lv;
}
}
}
