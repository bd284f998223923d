/// <summary>
/// The kinds of level that LevelGenerator chains through its levelSequence.
/// </summary>
public enum GameLevelTag { OUTDOORS, HOTEL, OFFICE, MOTEL }
