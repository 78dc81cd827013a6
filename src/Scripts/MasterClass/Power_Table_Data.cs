using System; using System.Collections.Generic; namespace MasterClass {
/// <summary>
/// 各功能戰力設定
/// </summary>
public  class Power_Table_Data { public int value_type     ;//係數 1:小數 2:整數(會與項目1的值相乘)
public int value_power     ;//各項目戰力值
public float power     ;//角色各自的數值與其他數值進行乘算
}
}
