/*
 * Event table keyed by string. Each entry holds a reward id, two pattern/background color pairs,
 * an int array and a string array.
 */
using System.Collections.Generic;
namespace MasterClass {
public  class Event_Data {
public  Dictionary<string, Illustration> illustration   ;//奇蹟之塔事件表資料
// 奇蹟之塔事件表資料
public  class Illustration{
public  string cmn_reward_id   ;//獎勵ID

public  string PatternColor1   ;//事件背景顏色1
public  string BackgroundColor1   ;//事件背景顏色2
public  string PatternColor2   ;//事件背景顏色1(右側用於雙背景時)
public  string BackgroundColor2   ;//事件背景顏色2(右側用於雙背景時)
/// <summary>
/// Neither array is initialized, so both can be null.
/// </summary>
public int[] unit_array   ;//上陣或下陣角色編號
public  string[] string_array   ;//上陣或下陣角色編號
}
}
}
