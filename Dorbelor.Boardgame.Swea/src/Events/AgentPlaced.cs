using Dorbelor.Boardgame.Swea.State;

namespace Dorbelor.Boardgame.Swea.Events;

/// <summary>
/// A player placed an agent on a card's location and took an action.
/// </summary>
public sealed record AgentPlaced(
    string PlayerId,
    string CardId,
    string LocationId,
    string? RegionId,
    GameAction LocationAction,
    Resources ExtraCost = default,
    GameAction? ChosenAction = null,
    GameAction? CharacterAction = null
) : IGameEvent;
