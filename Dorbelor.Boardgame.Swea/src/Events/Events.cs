/*
 * Defines the records for recorded game progress: year ends, deck preparation, character dealing,
 * card draws, phase changes and turn boundaries, several of them carrying a DeterministicRandom
 * next to their result.
 */
using Dorbelor.Boardgame.Swea.Determinism;
using Dorbelor.Boardgame.Swea.State;

namespace Dorbelor.Boardgame.Swea.Events;

/// <summary>
/// A fact the game recorded; GameReducer folds it into the state.
/// </summary>
public interface IGameEvent;

public sealed record YearEnded(int Year) : IGameEvent;

public sealed record PlayerDeckPrepared(string PlayerId, IReadOnlyList<Card> DrawPile, DeterministicRandom Rng) : IGameEvent;
public sealed record RecruitmentDeckPrepared(IReadOnlyList<Card> Deck, DeterministicRandom Rng) : IGameEvent;
public sealed record CharactersDealt(IReadOnlyDictionary<string, Character> ByPlayer, DeterministicRandom Rng) : IGameEvent;
/// <summary>
/// Holds the drawn cards plus the full draw and discard piles, not just a count of cards taken.
/// </summary>
public sealed record CardsDrawn(string PlayerId, IReadOnlyList<Card> Drawn, IReadOnlyList<Card> DrawPile, IReadOnlyList<Card> DiscardPile, DeterministicRandom Rng) : IGameEvent;
public sealed record PhaseChanged(GamePhase Phase) : IGameEvent;
public sealed record TurnStarted(string PlayerId) : IGameEvent;
public sealed record TurnEnded(string PlayerId) : IGameEvent;
