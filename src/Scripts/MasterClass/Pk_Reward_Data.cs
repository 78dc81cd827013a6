using System; using System.Collections.Generic; namespace MasterClass {
/// <summary>
/// Pk玩家排行
/// </summary>
public  class Pk_Reward_Data {
public Dictionary<string, Rank_Data> rank_data      ;//PKTable資訊
// PKTable資訊
public class Rank_Data{
public string reward_id       ;//獎勵ID
public int rank_max       ;//排行期間的最後排名
public int rank_min       ;//排行期間的最低排名

}
}
}
