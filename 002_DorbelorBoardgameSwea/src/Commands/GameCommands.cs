using System.Text.Json.Serialization;

namespace Dorbelor.Boardgame.Swea.Commands;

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
