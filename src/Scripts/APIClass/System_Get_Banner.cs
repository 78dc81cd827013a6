using System; using System.Collections.Generic; namespace APIClass
{
public class System_Get_Banner
{
/// <summary>
/// 取得廣告圖資料區塊
/// </summary>
public System.Collections.Generic.Dictionary<string, Banner_Data> banner_data;
/// <summary>
/// 廣告區塊資料
/// </summary>
public class Banner_Data
{
/// <summary>
/// Banner類型
/// </summary>
public int type;
/// <summary>
/// 各類型的順位
/// </summary>
public int index;
/// <summary>
/// Banner圖片的移動方式
/// </summary>
public int move;
/// <summary>
/// Banner圖片的基本來源
/// </summary>
public string url;
/// <summary>
/// Banner 語系資料
/// </summary>
public string language;
/// <summary>
/// Banner的開始時間
/// </summary>
public long start_time;
/// <summary>
/// Banner的結束時間
/// </summary>
public long end_time;
}
}
}
