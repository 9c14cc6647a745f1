namespace Dorbelor.Boardgame.Swea.Reporting;

/// <summary>
/// Per-player VP breakdown for the analysis run.
/// </summary>
/// <param name="PlayerId">Player id.</param>
/// <param name="Seat">One-based seat index.</param>
/// <param name="VictoryPoints">Total VP at game end.</param>
/// <param name="Won">True if this player (possibly sharing) won.</param>
/// <param name="LocationsUsed">All location ids this player placed agents on, in order.</param>
/// <param name="CardsBought">Card ids bought, in order.</param>
/// <param name="Reveals">Treasure cards revealed.</param>
/// <param name="InfluenceRaised">Influence raised at the Royal Court.</param>
/// <param name="TroopsMoved">Troops moved (Warrior Hall).</param>
/// <param name="TroopsVsInvaders">Troops committed against invasions.</param>
public sealed record PlayerSummary(
    string PlayerId,
    int Seat,
    int VictoryPoints,
    bool Won,
    IReadOnlyList<string> LocationsUsed,
    IReadOnlyList<string> CardsBought,
    int Reveals,
    int InfluenceRaised,
    int TroopsMoved,
    int TroopsVsInvaders);
