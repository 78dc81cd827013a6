using System; using System.Collections.Generic; namespace MasterClass {
/// <summary>
/// 技能強化(星魂)
/// </summary>
public class Soul_Weapon_Data{
public int value_type ;//數值運算類型 1=加法運算 2=乘法運算
public System.Collections.Generic.Dictionary<string,float> value_addition ;//各屬性加成
}

}
