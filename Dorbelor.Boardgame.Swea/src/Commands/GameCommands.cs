using System.Text.Json.Serialization;
using Dorbelor.Boardgame.Swea.State;

namespace Dorbelor.Boardgame.Swea.Commands;

/// <summary>
/// A player's or the table's request to the engine; GameDecider turns it into events.
/// </summary>
public interface IGameCommand;

/// <summary>
/// A null Config plays with <see cref="GameConfig.Default"/>.
/// </summary>
public sealed record InitializeGame(
    int Seed,
    IReadOnlyList<string> PlayerIds,
    GameConfig? Config = null) : IGameCommand;

public sealed record StartYear : IGameCommand;

public sealed record EndYear : IGameCommand;

/// <summary>
/// Like EndTurn, DrawCards carries no PlayerId: every player draws.
/// </summary>
public sealed record DrawCards : IGameCommand;

public sealed record GainInfluence(
    string PlayerId,
    string RegionId,
    int Amount) : IGameCommand;

public sealed record MoveTroops(
    string PlayerId,
    string RegionId,
    int Amount,
    string? FromRegionId = null) : IGameCommand;

/// <summary>
/// Omitted action indexes default to 0, and the character action stays off.
/// </summary>
public sealed record PlaceAgent(
    string PlayerId,
    string CardId,
    string LocationId,
    int LocationActionIndex = 0,
    int CardActionIndex = 0,
    bool UseCharacterAction = false) : IGameCommand;

public sealed record AdjustStanding(
    string PlayerId,
    string RegionId,
    int Amount) : IGameCommand;

/// <summary>
/// ActionChoices may be null rather than empty.
/// </summary>
public sealed record RevealCards(
    string PlayerId,
    IReadOnlyDictionary<string, int>? ActionChoices = null) : IGameCommand;

public sealed record BuyCard(
    string PlayerId,
    string CardId) : IGameCommand;

/// <summary>
/// Unlike the other commands, EndTurn carries no PlayerId.
/// </summary>
public sealed record EndTurn : IGameCommand;

public sealed record RepelInvaders(
    string PlayerId,
    int Amount) : IGameCommand;
