using System; using System.Collections.Generic; namespace MasterClass {
/// <summary>
/// 屬性・種類
/// </summary>
public  class Attributes_Data {
public int target_attribute     ;//屬性
public int bonus_value     ;//獎勵加成
}
}
