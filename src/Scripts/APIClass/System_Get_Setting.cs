/*
 * Wraps one Setting_Data block holding language, push flag and last update time.
 */
using System; using System.Collections.Generic; namespace APIClass
{
public class System_Get_Setting
{
//設定資料
public Setting_Data setting_data;
public class Setting_Data
{
public string language;//語系
/// <summary>
/// Stored as int, not bool.
/// </summary>
public int push_notification_on;//推播
public int updated_at;//最後一次執行的時間
}
}
}
