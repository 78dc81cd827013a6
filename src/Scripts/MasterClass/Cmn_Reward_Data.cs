namespace MasterClass {
public  class Cmn_Reward_Data {
public  Reward_List_Data[] reward_list ;//獎勵mid

public class Reward_List_Data{
public int type   ;//獎勵種類
public string item_id   ;//獎勵id
 //如果是「碎片」，「裝備」，「高級裝備」，「守護靈」，需要紀錄等級。
 //如果是 Event Stage，需要存紀錄角色位置，
 //如果是NPC類型，需要發布功能。
 //道具類型就不會有此欄位
             

public int count   ;//數量
 //道具類型會有此欄位
             

public int lv   ;//等級

}
}
}
