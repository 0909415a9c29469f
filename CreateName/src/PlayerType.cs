/// <summary>
/// 对手类型: 玩家, 关主, 电脑
/// </summary>
public enum PlayerType
{
    /// <summary>
    /// In a rematch this picks the channel: Player 4, Boss 6, AI 7.
    /// </summary>
    Player,
    Boss,
    AI
}
