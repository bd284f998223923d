/// <summary>
/// The runner's heading; a right turn steps to the next value and a left turn to the previous one.
/// </summary>
public enum PlayerDirection { FrontZ, FrontX, BackwardZ, BackwardX }
