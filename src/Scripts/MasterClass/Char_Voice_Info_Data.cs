/*
 * Voice table keyed by string. Each entry names a text id plus a word field and a voice field, all
 * of them strings.
 */
using System; using System.Collections.Generic; namespace MasterClass {
/// <summary>
/// 角色語音
/// </summary>
public class Char_Voice_Info_Data { public Dictionary<string, Voice_Data> voice_data; public class Voice_Data { public string text_id     ;//對話文字
public string target_word_field     ;//代對話文字
public string target_voice_field     ;//代表聲音
}
}
}
