namespace Dorbelor.Boardgame.Swea.State;

public enum GamePhase
{
    Setup,
    Draw,
    Placement,
    Resolution,
    Scoring,
    Ended,
}

public enum YearEventKind
{
    GatherResources,
    Invasion,
    TemporaryLocation,
}

/// <summary>
/// Each colour is its own bit, so one value can combine several colours; None is zero.
/// </summary>
[Flags]
public enum CardColor
{
    None = 0,
    Green = 1 << 0,
    Blue = 1 << 1,
    White = 1 << 2,
    Red = 1 << 3,
    Grey = 1 << 4,
    PapalGold = 1 << 5,
    FolkungarBlue = 1 << 6,
    Black = 1 << 7,
}

/// <summary>
/// A player's standing in a region; a region's <see cref="Region.HighStandingMinimum"/> or better
/// enters it for free (see <see cref="Region.CostAtStanding"/>).
/// </summary>
public enum Standing
{
    High = 3,
}
