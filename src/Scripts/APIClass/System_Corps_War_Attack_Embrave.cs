using System; using System.Collections.Generic; namespace APIClass { public class System_Corps_War_Attack_Embrave { public int embrave_count;
}
}
