using System.Collections.Generic;
using Dorbelor.Boardgame.Swea.Determinism;
using Dorbelor.Boardgame.Swea.State;

namespace Dorbelor.Boardgame.Swea.Events;

/// <summary>The annual event deck was prepared for the year.</summary>
public sealed record EventDeckPrepared(IReadOnlyList<YearEvent> Deck, DeterministicRandom Rng) : IGameEvent;

/// <summary>An event was revealed.</summary>
public sealed record EventRevealed(YearEvent Event) : IGameEvent;

/// <summary>A player opposed invaders with the given amount.</summary>
public sealed record InvadersOpposed(string PlayerId, int Amount) : IGameEvent;

/// <summary>Gather step of a resource event was completed.</summary>
public sealed record ResourcesGathered(string EventId, IReadOnlyDictionary<string, Resources> GainByPlayer) : IGameEvent;

/// <summary>An invasion or deluge event was resolved.</summary>
public sealed record InvasionResolved(
    string EventId,
    IReadOnlyList<string> RegionIds,
    bool Repelled,
    IReadOnlyDictionary<string, int> InfluenceDeltaByPlayer) : IGameEvent;

/// <summary>The game ended.</summary>
public sealed record GameEnded(
    IReadOnlyList<string> Winners,
    IReadOnlyDictionary<string, int> VictoryPoints) : IGameEvent;
