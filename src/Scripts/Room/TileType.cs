namespace Room
{
	/// <summary>
	/// 格子(與家具所佔格子)的種類: 地板、左牆、右牆
	/// </summary>
	public enum TileType
	{
		None,
		Floor,
		LeftWall,
		RightWall
	}
}
