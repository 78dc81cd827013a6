using System; using System.Collections.Generic; namespace APIClass { public class Story_Get_Unit_Story_Choose_List { public System.Collections.Generic.Dictionary<string, int> story_choose;
}
}
