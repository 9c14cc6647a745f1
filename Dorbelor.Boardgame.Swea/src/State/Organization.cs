namespace Dorbelor.Boardgame.Swea.State;

/// <summary>
/// One of the four factions. Each organization has a signature colour
/// that scores deeds and acts as a wild deed symbol.
/// </summary>
/// <param name="Id">Stable identifier (e.g. "org_sensei").</param>
/// <param name="Name">Display name.</param>
/// <param name="Color">Signature deed colour.</param>
public sealed record Organization(
    string Id,
    string Name,
    CardColor Color
);
