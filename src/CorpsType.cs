/// <summary>
/// 公會戰設定類型 (system/setting_corps_war_type 的 setting_type)
/// 0攻城方轉國家/1防守方轉國家/2發起者退出申請/3允許申請/4攻城方轉發起者
/// </summary>
public enum CorpsType
{
    Atk_Country,
    Def_Country,
    LeaderQuit,
    LeaderAllow,
    AtkLeader,
}
