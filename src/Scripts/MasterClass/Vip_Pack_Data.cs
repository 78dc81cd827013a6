using System; using System.Collections.Generic; namespace MasterClass {
/// <summary>
/// VIP 包(多種禮包)
/// </summary>
public class Vip_Pack_Data{
public int o_price ;//原購買價格
public int price ;//正式購買價格
public Vip_Pack[] vip_pack ;//可購買的禮包
 //vip0는 결제 처리를 하지 않으며，
//도달하지못한 레벨구간을 늘릴 때 사용합니다．
           
//英雄數量 만족하지 않으면 구매 불가
//각 해당조건을 처리해야 합니다．
           
public string[] v_func_id ;

public class Vip_Pack{
public int type       ;//種類
public  string id       ;//獎勵mid
public int lv       ;//等級
public int quantity       ;//數量
public bool reward_sp       ;//獲取特效
}
}
}
