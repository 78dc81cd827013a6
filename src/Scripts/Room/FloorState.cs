namespace Room
{
	/// <summary>
	/// 樓層的狀態: 未解鎖、可建造、已解鎖
	/// </summary>
	public enum FloorState
	{
		Locked,
		CanBuild,
		Unlocked
	}
}
