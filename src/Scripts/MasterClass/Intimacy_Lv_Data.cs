using System; using System.Collections.Generic; namespace MasterClass {
/// <summary>
/// 親密度等級
/// </summary>
public  class Intimacy_Lv_Data {
public int exp     ;//升級經驗
public int grade     ;//等級
public  string grade_name     ;//等級名稱
}
}
