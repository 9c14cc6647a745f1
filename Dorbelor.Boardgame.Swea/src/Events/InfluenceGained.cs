using Dorbelor.Boardgame.Swea.State;

namespace Dorbelor.Boardgame.Swea.Events;

/// <summary>
/// A player gained influence in a region.
/// </summary>
public sealed record InfluenceGained(
    string PlayerId,
    string RegionId,
    int Amount,
    Resources Cost = default
) : IGameEvent;
