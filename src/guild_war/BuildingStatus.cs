/// <summary>
/// 公會戰建築狀態 (WarBuildingControl)
/// </summary>
public enum BuildingStatus
{
    Normal,
    Broken,
}
