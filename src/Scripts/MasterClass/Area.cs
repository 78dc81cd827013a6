using System; using System.Collections.Generic; namespace MasterClass {
public  class Area {
public  string name     ;//基本資料 包括領地名稱等
public  string area_img     ;//UI圖片名稱資料
public Dictionary<string, Dictionary<string, int>> area_box     ;//領地獎勵箱
public  string[] star_box     ;//星星箱
public Dictionary<string, string[]> conditions     ;//條件
public Dictionary<string, Dictionary<string, int>> stages     ;//stage資訊
public int group     ;//龍族
public int chapter     ;//書
}
}
