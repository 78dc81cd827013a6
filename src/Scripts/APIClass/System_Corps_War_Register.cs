using System; using System.Collections.Generic; namespace APIClass { public class System_Corps_War_Register { public RegisterReward_Data receive_list; public class RegisterReward_Data { public int reward_type; public string reward_id; public int quantity; public int reward_lv;
}
}
}
