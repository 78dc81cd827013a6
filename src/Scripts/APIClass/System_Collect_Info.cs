using System; using System.Collections.Generic; namespace APIClass { public class System_Collect_Info { public string[] collect_reward_receive;
}
}
