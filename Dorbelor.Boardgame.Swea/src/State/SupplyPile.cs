namespace Dorbelor.Boardgame.Swea.State;

/// <summary>
/// A pile of cards in the shared supply, from which players buy new
/// cards during the upkeep phase.
/// </summary>
/// <param name="Card">The card in this pile.</param>
/// <param name="Count">How many copies remain. Zero means the pile is
/// still on the board but none may be bought; cards that became
/// unavailable removed their pile entirely.</param>
public sealed record SupplyPile(
    Card Card,
    int Count
);
