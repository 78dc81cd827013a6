using System; using System.Collections.Generic; namespace MasterClass {
/// <summary>
/// 五芒星
/// </summary>
public  class Practice_Star_Data {
public int practice_stars     ;//所有修習+5星滿星全
public int value_type     ;//1:小數 2:%
public float value_addition     ;//所有修習+5星滿星的ALL
}
}
