using System; using System.Collections.Generic; namespace APIClass { public class Story_List { public string[] story_id; public Story_List() { story_id=new string[]{};
}
}
}
