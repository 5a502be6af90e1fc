/// <summary>
/// The mini-games that keep a leaderboard; the first is the default.
/// </summary>
public enum GameType {
    Game_1010,
    PopStar,
    Tetris,
    Jump,
    Boing,
    GravityBall
}

/// <summary>
/// A map's "Mode N", numbered as Config.CurrentMode.
/// </summary>
public enum GameMode {
    Easy = 1,
    Classic = 2,
    Challenge = 3,
    Endless = 4
}

/// <summary>
/// A map's "MOVE" by name; SequenceAdd gives the level a sequence.
/// </summary>
public enum MoveType {
    None,
    SequenceAdd
}
