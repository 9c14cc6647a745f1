/// <summary>
/// Seat occupants; values must stay contiguous from zero for menu cycling.
/// </summary>
internal enum SeatKind
{
    Human = 0,
    GreedyBot = 1,
    RandomBot = 2,
}
