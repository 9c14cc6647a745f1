namespace Dorbelor.Boardgame.Swea.State;

/// <summary>
/// Static boardgame data: regions, locations, organizations, plus the
/// dynamic recruitment surfaces (pool, deck, event deck) and supply.
/// Everything else (VP tokens, deed ledger, temples, player standings)
/// lives on <see cref="GameState"/>.
/// </summary>
/// <param name="Regions">Nine regions in their printed order (see <see cref="Region.Order"/>...).</param>
/// <param name="Locations">All locations across all regions.</param>
/// <param name="Organizations">The four organizations.</param>
/// <param name="RecruitmentPool">Face-up cards drawn this game.</param>
/// <param name="RecruitmentDeck">The rest of the recruitment deck, top first.</param>
/// <param name="EventDeck">The not-yet-revealed year events, top first.</param>
/// <param name="CurrentEvent">The year event currently in progress, null before game start.</param>
/// <param name="Supply">Shared card supply piles.</param>
public sealed record BoardState(
    IReadOnlyList<Region> Regions,
    IReadOnlyList<Location> Locations,
    IReadOnlyList<Organization> Organizations,
    IReadOnlyList<Card> RecruitmentPool,
    IReadOnlyList<Card> RecruitmentDeck,
    IReadOnlyList<YearEvent> EventDeck,
    YearEvent? CurrentEvent,
    IReadOnlyList<SupplyPile> Supply
)
{
    /// <summary>
    /// Shared starting value with every list empty and no current event, matching the rule that the
    /// current event is null before the game starts; Array.Empty hands back cached instances, so
    /// reusing this allocates nothing.
    /// </summary>
    public static BoardState Empty { get; } = new BoardState(
        Array.Empty<Region>(),
        Array.Empty<Location>(),
        Array.Empty<Organization>(),
        Array.Empty<Card>(),
        Array.Empty<Card>(),
        Array.Empty<YearEvent>(),
        null,
        Array.Empty<SupplyPile>()
    );
}
