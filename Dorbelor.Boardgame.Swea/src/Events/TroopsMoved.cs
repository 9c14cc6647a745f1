namespace Dorbelor.Boardgame.Swea.Events;

/// <summary>
/// Troops were moved into a region, potentially losing influence.
/// </summary>
public sealed record TroopsMoved(
    string PlayerId,
    string RegionId,
    int Amount,
    int InfluenceLost = 0,
    string? FromRegionId = null
) : IGameEvent;
