using System; using System.Collections.Generic; namespace APIClass { public class Story_Check_Point { public string[] story_id; public Story_Check_Point() { story_id=new string[]{};
}
}
}
