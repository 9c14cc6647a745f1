using Dorbelor.Boardgame.Swea.State;

namespace Dorbelor.Boardgame.Swea.Events;

/// <summary>
/// A player bought a card.
/// </summary>
public sealed record CardBought(
    string PlayerId,
    Card Card,
    Resources Cost
) : IGameEvent;
