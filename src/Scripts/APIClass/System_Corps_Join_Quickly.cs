using System; using System.Collections.Generic; namespace APIClass { public class System_Corps_Join_Quickly { public string guild_name;
}
}
