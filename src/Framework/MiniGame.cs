namespace MiniGame
{
    /// <summary>
    /// 小遊戲編號: 房間抽到的場景 "Game_" + N 為 N - 1 (House_Game_Start, House_Game_Result 的 game_type)
    /// </summary>
    public enum GameType
    {
        Game_1 = 0,
        Game_2 = 1,
        Game_3 = 2,
    }

    /// <summary>
    /// 依剩餘時間變化的難度
    /// </summary>
    public enum Difficulty
    {
        Easy,
        Normal,
        Hard,
    }

    /// <summary>
    /// Game_2 地洞冒出的角色 (1~2 隨機, 3 金幣)
    /// </summary>
    public enum HoleType
    {
        Fire = 1,
        Ghost = 2,
        Gold = 3,
    }

    /// <summary>
    /// Game_3 敵人體型
    /// </summary>
    public enum AIType
    {
        Small,
        Normal,
        Big,
    }
}
