namespace Room
{
	/// <summary>
	/// 家具的分類 (商店/倉庫的分頁, 以分頁順序排列; Floor/Wall與Furniture_Data.f_type相同)
	/// </summary>
	public enum FurnitureType
	{
		All,
		Floor,
		Wall,
		Cute,
		Style,
		Resource,
		Hot,
		None
	}
}
