/*
 * Card and Character records describe game cards; the Available properties read null action lists
 * as empty, and Matches treats colors as bit flags.
 */
using Dorbelor.Boardgame.Swea.State;

namespace Dorbelor.Boardgame.Swea.State;

public sealed record Card(
    string Id,
    string Name,
    CardColor Color,
    Resources Cost,
    Resources RevealResources = default,
    string Description = "",
    IReadOnlyList<GameAction>? Actions = null,
    IReadOnlyList<GameAction>? RevealActions = null,
    bool ActivatesCharacter = false
)
{
    public IReadOnlyList<GameAction> AvailableActions => Actions ?? [];
    public IReadOnlyList<GameAction> AvailableRevealActions => RevealActions ?? [];
    /// <summary>
    /// Any shared bit is enough, so a required mask naming several colors accepts a card of any one
    /// of them.
    /// </summary>
    public bool Matches(CardColor required) => (Color & required) != 0;
}

public sealed record Character(string Id, string Name, GameAction Action);
