/// <summary>
/// 小遊戲面板 (Game_1_Main, Game_2_Main, Game_3_Main), 由MiniGameManager控制流程
/// </summary>
public interface IMiniGame
{
    /// <summary>
    /// Lets the controlling manager tell which mini-game a given panel implements.
    /// </summary>
    MiniGame.GameType Type { get; }

    void CountDown(int count);
    void StartGame();
    void Timer(float timer);
    void Score(int score);
    void Fever(float value);
    void StartFever();
    void EndFever();
    /// <summary>
    /// One method covers both directions, and the flag gives the new paused state.
    /// </summary>
    void Pause(bool isPaused);
    void TimeUp();
    void EndGame();
}
