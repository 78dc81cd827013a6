using System; using System.Collections.Generic; namespace APIClass { public class System_Setting_Corps_War_Type { public int setting_type;
}
}
