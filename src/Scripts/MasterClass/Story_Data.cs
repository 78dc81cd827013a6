using System; using System.Collections.Generic;

namespace MasterClass {
/// <summary>
/// 劇情
/// </summary>
public class Story_Data {
public System.Collections.Generic.Dictionary<string,Story> story;
// 劇情內容
public class Story{
public  string story_id     ;//劇情id
public  string type_para_1     ;//劇情類型參數
public  string type_para_2     ;//劇情類型參數
public int priority     ;//劇情優先度
public  string[] script;//劇情所包含的劇本
public  string story_reward     ;//劇情獎勵
}
}
}
