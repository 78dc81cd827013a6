namespace Room
{
	/// <summary>
	/// 房間內角色與家具的方向 (家具的方向以數字存在伺服器)
	/// </summary>
	public enum CharacterDirection
	{
		Top,
		Down,
		Right,
		Left
	}
}
