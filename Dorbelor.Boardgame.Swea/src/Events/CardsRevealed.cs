using Dorbelor.Boardgame.Swea.State;

namespace Dorbelor.Boardgame.Swea.Events;

/// <summary>
/// Fired when a player reveals cards for resources.
/// </summary>
public sealed record CardsRevealed(
    string PlayerId,
    Resources Gained
) : IGameEvent;
