/*
 * Records hold one game snapshot: GameState carries the seed, year, phase, random source, board,
 * turn flags and a PlayerState per player. PlayerState.New builds a player's starting record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorbelor.Boardgame.Swea.Determinism;

namespace Dorbelor.Boardgame.Swea.State;

/// <summary>
/// ActivePlayerId may be null, and TroopMovesLeft is 0 unless a value is passed.
/// </summary>
public sealed record GameState(
    int Seed,
    GameConfig Config,
    int Year,
    GamePhase Phase,
    DeterministicRandom Rng,
    IReadOnlyList<PlayerState> Players,
    BoardState Board,
    string FirstPlayerId,
    string? ActivePlayerId,
    bool AgentPlacedThisTurn,
    IReadOnlyDictionary<string, string> LocationOccupants,
    IReadOnlyDictionary<string, string> RegionAllies,
    IReadOnlyDictionary<string, int> InvasionTroops,
    int TroopMovesLeft = 0);

/// <summary>
/// Character stays null unless set, as New leaves it.
/// </summary>
public sealed record PlayerState(
    string Id,
    IReadOnlyList<Card> Hand,
    IReadOnlyList<Card> DrawPile,
    IReadOnlyList<Card> DiscardPile,
    IReadOnlyList<Card> PlayArea,
    Resources Resources,
    IReadOnlyDictionary<string, int> InfluenceByRegion,
    IReadOnlyDictionary<string, int> TroopsByRegion,
    IReadOnlyDictionary<string, int> StandingByRegion,
    int AgentsAvailable,
    bool HasRevealed,
    bool IsDoneForYear,
    int VictoryPoints,
    Character? Character = null)
{
    /// <summary>
    /// Each of the three region maps is built separately with every region at zero. For example,
    /// ["a","b"] gives {a:0,b:0} three times. Duplicate region ids make ToDictionary throw.
    /// </summary>
    public static PlayerState New(string id, Resources startingResources, IReadOnlyCollection<string> regionIds, int agents)
        => new(
            id,
            Array.Empty<Card>(),
            Array.Empty<Card>(),
            Array.Empty<Card>(),
            Array.Empty<Card>(),
            startingResources,
            regionIds.ToDictionary(r => r, _ => 0),
            regionIds.ToDictionary(r => r, _ => 0),
            regionIds.ToDictionary(r => r, _ => 0),
            agents,
            false,
            false,
            0);
}
