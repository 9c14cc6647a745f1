namespace Dorbelor.Boardgame.Swea.State;

/// <summary>
/// One thing a location, card or character lets a player do: pay Cost, receive Gain, raise
/// Troops into the pool and pooled Influence, get Move troop moves (🐎) for the turn, and draw
/// DrawCards cards.
/// </summary>
public sealed record GameAction(
    string Description,
    Resources Cost,
    Resources Gain,
    int Troops = 0,
    int Move = 0,
    int Influence = 0,
    int DrawCards = 0)
{
    /// <summary>
    /// Raises <paramref name="troops"/> troops into the pool and gives as many troop moves.
    /// </summary>
    public static GameAction Muster(int troops) => new($"Mönstra {troops} trupper, 🐎{troops}", default, default, troops, troops);
}
