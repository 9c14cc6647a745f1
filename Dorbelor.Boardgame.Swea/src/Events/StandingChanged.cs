namespace Dorbelor.Boardgame.Swea.Events;

/// <summary>
/// A player's standing in a region changed.
/// </summary>
public sealed record StandingChanged(
    string PlayerId,
    string RegionId,
    int Amount
) : IGameEvent;
