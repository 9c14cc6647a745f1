using Dorbelor.Boardgame.Swea.Content;
using Dorbelor.Boardgame.Swea.Events;
using Dorbelor.Boardgame.Swea.State;

namespace Dorbelor.Boardgame.Swea.Engine;

/// <summary>
/// The single point through which <see cref="GameState"/> changes:
/// <c>Apply</c> folds one event into a state. Pure and deterministic; the reducer contains
/// NO business rules — it copies what the event carries.
/// Rule <i>resolution</i> (what a card gives, whether a move/attack/influence is allowed)
/// lives in the handlers, which compute event payloads; <see cref="Replay"/> reproduces any
/// game from its genesis by folding this reducer.
/// </summary>
public static class GameReducer
{
    /// <summary>Influence at or above which a player becomes the ally of a region.</summary>
    private const int AllyInfluenceThreshold = 2;

    /// <summary>Standing when a region's influence turns from positive to zero.</summary>
    private const int StandingHated = -1;

    /// <summary>
    /// Support-point needed in one region before the player receives a victory point
    /// for ruling it.
    /// </summary>
    public const int InfluenceVictoryPointThreshold = 2;

    /// <summary>
    /// Applies one event to <paramref name="state"/> and returns the resulting state.
    /// <paramref name="state"/> is <see langword="null"/> only for the genesis
    /// <see cref="GameInitialized"/> event. The previous instance is never modified.
    ///
    /// <para>Events carry copies of card definitions but not the zones they came from: a placed
    /// card is taken from the player's hand, a bought card from the recruitment market or,
    /// failing that, the supply.</para>
    /// </summary>
    public static GameState Apply(GameState? state, IGameEvent @event)
    {
        switch (@event)
        {
            case GameInitialized e:
                return Init(e);

            case YearStarted e:
                return Require(state) with { Year = e.Year, Phase = GamePhase.Draw };

            case YearEnded:
            {
                var prior = Require(state);
                return prior with
                {
                    FirstPlayerId = NextInSeatingOrder(prior, prior.FirstPlayerId),
                    ActivePlayerId = null,
                    AgentPlacedThisTurn = false,
                    LocationOccupants = new Dictionary<string, string>(),
                    InvasionTroops = new Dictionary<string, int>(),
                    Board = WithoutCurrentEvent(prior.Board),
                    Players = prior.Players.Select(p => p with
                    {
                        DiscardPile = [.. p.DiscardPile, .. p.Hand, .. p.PlayArea],
                        Hand = [],
                        PlayArea = [],
                        AgentsAvailable = prior.Config.AgentsPerPlayer,
                        HasRevealed = false,
                        IsDoneForYear = false,
                        Resources = p.Resources with { Influence = 0 }
                    }).ToList()
                };
            }

            case PlayerDeckPrepared e:
                // The random state is taken from the event rather than advanced here, so replay
                // reproduces shuffles without rolling again.
                return WithPlayer(Require(state) with { Rng = e.Rng }, e.PlayerId, p => p with { DrawPile = e.DrawPile });

            case RecruitmentDeckPrepared e:
                return ApplyRecruitmentDeckPrepared(Require(state), e);

            case CharactersDealt e:
            {
                var prior = Require(state) with { Rng = e.Rng };
                return prior with
                {
                    Players = prior.Players.Select(p => p with { Character = e.ByPlayer[p.Id] }).ToList()
                };
            }

            case EventDeckPrepared e:
                return Require(state) with { Rng = e.Rng, Board = Require(state).Board with { EventDeck = e.Deck } };

            case EventRevealed e:
                return Require(state) with { Board = WithRevealedEvent(Require(state).Board, e.Event) };

            case InvadersOpposed e:
                // Troops opposing invaders leave the player's reserve and are counted per player
                // in InvasionTroops until the year ends.
                return WithPlayer(Require(state), e.PlayerId, p => p with { Resources = p.Resources - new Resources(Troops: e.Amount) })
                    with
                    {
                        InvasionTroops = WithCounter(Require(state).InvasionTroops, e.PlayerId, e.Amount)
                    };

            case ResourcesGathered e:
            {
                var prior = Require(state);
                return prior with
                {
                    Players = prior.Players
                        .Select(p => p with { Resources = p.Resources + (e.GainByPlayer.TryGetValue(p.Id, out var gain) ? gain : Resources.Zero) })
                        .ToList()
                };
            }

            case InvasionResolved e:
                return ApplyInvasionResolved(Require(state), e);

            case GameEnded:
                // The game-ended event leaves the state as it is but still requires an initialized
                // game.
                return Require(state);

            case CardsDrawn e:
                return WithPlayer(Require(state) with { Rng = e.Rng }, e.PlayerId, p => p with
                {
                    Hand = [.. p.Hand, .. e.Drawn],
                    DrawPile = e.DrawPile,
                    DiscardPile = e.DiscardPile
                });

            case PhaseChanged e:
                return Require(state) with { Phase = e.Phase };

            case TurnStarted e:
                // Each turn starts with no agent placed and no troop moves left.
                return Require(state) with { ActivePlayerId = e.PlayerId, AgentPlacedThisTurn = false, TroopMovesLeft = 0 };

            case TurnEnded e:
                // A player is finished for the year only after revealing. Ending a turn without
                // revealing leaves the player in the turn rotation.
                return WithPlayer(Require(state), e.PlayerId, p => p.HasRevealed ? p with { IsDoneForYear = true } : p)
                    with
                    {
                        ActivePlayerId = null,
                        TroopMovesLeft = 0
                    };

            case InfluenceGained e:
                return ApplyInfluenceGained(Require(state), e);

            case TroopsMoved e:
                return ApplyTroopsMoved(Require(state), e);

            case AgentPlaced e:
                return ApplyAgentPlacedEvent(Require(state), e);

            case CardBought e:
                return ApplyCardBought(Require(state), e);

            case StandingChanged e:
                return WithPlayer(Require(state), e.PlayerId, p => p with
                {
                    StandingByRegion = WithCounter(p.StandingByRegion, e.RegionId, e.Amount)
                });

            case CardsRevealed e:
                return WithPlayer(Require(state), e.PlayerId, p => ApplyCardsRevealed(p, e));

            default:
                // Every event type must be handled here, or replaying a log containing it throws.
                throw new ArgumentOutOfRangeException(nameof(@event), @event, "Unhandled event type.");
        }
    }

    /// <summary>Deterministically folds an event log from its genesis into the resulting state.</summary>
    public static GameState Replay(IEnumerable<IGameEvent> events)
    {
        // The first event must be GameInitialized. Any other event applied to a null state throws,
        // and an empty log throws below.
        GameState? state = null;
        foreach (var e in events)
        {
            state = Apply(state, e);
        }
        return state ?? throw new ArgumentException("Event log is empty.", nameof(events));
    }

    private static GameState Init(GameInitialized e)
    {
        var players = e.PlayerIds
            .Select(id => PlayerState.New(id, e.Config.StartingResources, Regions.Ids, e.Config.AgentsPerPlayer))
            .ToList();
        var board = new BoardState(
            Regions: Regions.All,
            Locations: Locations.All,
            Organizations: Organizations.All,
            RecruitmentPool: [],
            RecruitmentDeck: [],
            EventDeck: [],
            CurrentEvent: null,
            Supply: RecruitmentPool.Supply);
        return new GameState(
            Seed: e.Seed,
            Config: e.Config,
            Year: 0,
            Phase: GamePhase.Setup,
            Rng: e.InitialRng,
            Players: players,
            Board: board,
            FirstPlayerId: e.PlayerIds[0],
            ActivePlayerId: null,
            AgentPlacedThisTurn: false,
            LocationOccupants: new Dictionary<string, string>(),
            RegionAllies: new Dictionary<string, string>(),
            InvasionTroops: new Dictionary<string, int>(),
            TroopMovesLeft: 0);
    }

    /// <summary>The player who plays next in turn order (seating order, wrapping).</summary>
    private static string NextInSeatingOrder(GameState state, string playerId)
    {
        // An id that is not found gives index -1, which wraps to seat 0. For example, with 4
        // players seat 3 is followed by seat 0.
        var index = state.Players.ToList().FindIndex(p => p.Id == playerId);
        return state.Players[(index + 1) % state.Players.Count].Id;
    }

    /// <summary>
    /// Puts the revealed event (always the next card off the event deck) on the map: off the deck, into its
    /// current slot, adding its temporary location if it has one.
    /// </summary>
    private static BoardState WithRevealedEvent(BoardState board, YearEvent revealed)
    {
        // Only the top card of the event deck may be revealed; anything else throws.
        if (board.EventDeck.Count == 0 || board.EventDeck[0].Id != revealed.Id)
        {
            throw new InvalidOperationException($"Event '{revealed.Id}' is not on top of the event deck.");
        }
        var next = board with { EventDeck = board.EventDeck.Skip(1).ToList(), CurrentEvent = revealed };
        var temporary = revealed.TemporaryLocation;
        return next with
        {
            Locations = temporary is null
                ? board.Locations
                : board.Locations.Append(temporary).ToList()
        };
    }

    private static BoardState WithoutCurrentEvent(BoardState board)
    {
        // The temporary location is removed by id, matching the one appended when the event was
        // revealed.
        var location = board.CurrentEvent?.TemporaryLocation;
        return board with
        {
            CurrentEvent = null,
            Locations = location is null
                ? board.Locations
                : board.Locations.Where(l => l.Id != location.Id).ToList()
        };
    }

    /// <summary>
    /// Applies an invasion's result: adds every involved player's influence delta in every
    /// affected region (<paramref name="e"/>.<see cref="InvasionResolved.RegionIds"/>), never
    /// below zero, updates the region allies, and recomputes victory points.
    /// </summary>
    private static GameState ApplyInvasionResolved(GameState state, InvasionResolved e)
    {
        var next = state;
        foreach (var (playerId, delta) in e.InfluenceDeltaByPlayer)
        {
            foreach (var regionId in e.RegionIds)
            {
                // The clamp keeps influence from going below zero. For example, influence 1 with a
                // delta of -3 applies -1 and lands on 0, which also marks the region hated. The
                // ally check for each player sees the influence already applied for players
                // enumerated earlier.
                next = WithPlayer(next, playerId, player => ApplyRegionInfluenceDelta(player, regionId, Math.Max(delta, -player.InfluenceByRegion.GetValueOrDefault(regionId))));
                next = next with { RegionAllies = UpdateRegionAlly(next, regionId, playerId) };
            }
        }
        return RecomputeVictoryPoints(next);
    }

    private static GameState ApplyTroopsMoved(GameState state, TroopsMoved e)
    {
        // A null FromRegionId means the troops come from the player's reserve resources. Otherwise
        // they are shifted between regions and the reserve is untouched. Remaining moves are
        // clamped so they never drop below zero.
        var next = WithPlayer(state, e.PlayerId, p => p with
        {
            Resources = e.FromRegionId is null
                ? p.Resources - new Resources(Troops: e.Amount)
                : p.Resources,
            TroopsByRegion = WithCounter(
                e.FromRegionId is null ? p.TroopsByRegion : WithCounter(p.TroopsByRegion, e.FromRegionId, -e.Amount),
                e.RegionId,
                e.Amount)
        }) with { TroopMovesLeft = Math.Max(0, state.TroopMovesLeft - e.Amount) };
        if (e.InfluenceLost > 0)
        {
            next = WithPlayer(next, e.PlayerId, p => ApplyRegionInfluenceDelta(p, e.RegionId, -e.InfluenceLost));
            next = next with { RegionAllies = UpdateRegionAlly(next, e.RegionId, e.PlayerId) };
        }
        return RecomputeVictoryPoints(next);
    }

    /// <summary>Stores the shuffled recruitment deck and fills the market slots from its top.</summary>
    private static GameState ApplyRecruitmentDeckPrepared(GameState state, RecruitmentDeckPrepared e)
    {
        // The market cannot hold more cards than the deck has. For example, market size 5 and a
        // deck of 3 put all three cards in the market and leave the deck empty.
        var marketSize = Math.Min(state.Config.RecruitmentMarketSize, e.Deck.Count);
        return state with
        {
            Rng = e.Rng,
            Board = state.Board with
            {
                RecruitmentPool = [.. e.Deck.Take(marketSize)],
                RecruitmentDeck = [.. e.Deck.Skip(marketSize)]
            }
        };
    }

    /// <summary>
    /// Acquires <see cref="CardBought"/>.<see cref="CardBought.Card"/> for the player, paying its cost, into their
    /// discard pile. The acquired card is located in the recruitment market (→ the market
    /// refills from the deck) or, failing that, the supply (→ its pile decreases, possibly to empty).
    /// </summary>
    private static GameState ApplyCardBought(GameState state, CardBought e)
    {
        var next = WithPlayer(state, e.PlayerId, p => p with
        {
            Resources = p.Resources - e.Cost,
            DiscardPile = [.. p.DiscardPile, e.Card]
        });
        return next with
        {
            Board = next.Board.RecruitmentPool.Any(c => c.Id == e.Card.Id)
                ? RefillMarket(next.Board, e.Card.Id)
                : TakeFromSupply(next.Board, e.Card.Id)
        };
    }

    /// <summary>
    /// Shifts one copy of card <paramref name="cardId"/> out of the supply (when it was not in the market): that
    /// pile's <c>Count</c> decreases by one, so it may reach zero — an empty pile remains in the supply.
    /// Acquisition only draws from piles that still have a copy, so one exists in the supply.
    /// </summary>
    private static BoardState TakeFromSupply(BoardState board, string cardId)
    {
        // A pile must still hold at least one copy. An emptied pile stays in the supply with a
        // count of 0.
        if (!board.Supply.Any(s => s.Card.Id == cardId && s.Count > 0))
        {
            throw new InvalidOperationException($"Card '{cardId}' is neither in the recruitment market nor in the supply.");
        }
        return board with
        {
            Supply = board.Supply
                .Select(s => s.Card.Id == cardId ? s with { Count = s.Count - 1 } : s)
                .ToList()
        };
    }

    /// <summary>
    /// Shifts one copy of card <paramref name="cardId"/> out of the market and, when the deck still holds at
    /// least one card, takes the top of the deck into that slot (the market stays filled; if the deck is empty
    /// the slot is left empty).
    /// </summary>
    private static BoardState RefillMarket(BoardState board, string cardId)
    {
        var slot = -1;
        for (var i = 0; i < board.RecruitmentPool.Count; i++)
        {
            if (board.RecruitmentPool[i].Id == cardId) { slot = i; break; }
        }
        if (slot < 0)
        {
            throw new InvalidOperationException($"Card '{cardId}' is not in the recruitment market.");
        }
        // With an empty deck the bought slot is removed, so the market shrinks by one and later
        // cards shift left. Otherwise the top deck card takes the same slot position.
        if (board.RecruitmentDeck.Count == 0)
        {
            return board with
            {
                RecruitmentPool = board.RecruitmentPool.Where((_, i) => i != slot).ToList()
            };
        }
        var next = board.RecruitmentDeck[0];
        return board with
        {
            RecruitmentPool = board.RecruitmentPool
                .Select((card, i) => i == slot ? next : card)
                .ToList(),
            RecruitmentDeck = board.RecruitmentDeck.Skip(1).ToList()
        };
    }

    private static GameState WithPlayer(GameState state, string playerId, Func<PlayerState, PlayerState> update)
    {
        return state with
        {
            Players = state.Players.Select(p => p.Id == playerId ? update(p) : p).ToList()
        };
    }

    private static IReadOnlyDictionary<string, string> WithOccupant(IReadOnlyDictionary<string, string> occupants, string locationId, string playerId)
    {
        return new Dictionary<string, string>(occupants) { [locationId] = playerId };
    }

    /// <summary>
    /// Applies a resolved influence gain: +<c>Amount</c> influence in <c>RegionId</c>,
    /// victory-point recomputation for all players, and ally marking.
    /// </summary>
    private static GameState ApplyInfluenceGained(GameState state, InfluenceGained e)
    {
        var next = RecomputeVictoryPoints(WithPlayer(
            state,
            e.PlayerId,
            p => ApplyRegionInfluenceDelta(
                p with { Resources = p.Resources - e.Cost },
                e.RegionId,
                e.Amount)));
        // Victory points read only influence and troops, not RegionAllies, so scoring before the
        // ally update gives the same result.
        return next with { RegionAllies = UpdateRegionAlly(next, e.RegionId, e.PlayerId) };
    }

    /// <summary>
    /// Applies a resolved placement: hand→play area, yield, character action,
    /// occupant mark, and the per-turn markers.
    /// </summary>
    private static GameState ApplyAgentPlacedEvent(GameState state, AgentPlaced e)
    {
        var next = WithPlayer(state, e.PlayerId, p => ApplyAgentPlaced(p, e));
        return RecomputeVictoryPoints(next) with
        {
            AgentPlacedThisTurn = true,
            LocationOccupants = WithOccupant(state.LocationOccupants, e.LocationId, e.PlayerId),
            TroopMovesLeft = e.LocationAction.Move
                             + (e.ChosenAction?.Move ?? 0)
                             + (e.CharacterAction?.Move ?? 0)
        };
    }

    /// <summary>
    /// Updates the declared ally of a region: set when a player reaches
    /// <code>InfluenceByRegion >= 2</code> and nobody holds it, taken over by a player
    /// whose influence exceeds the holder's (not while the holder leads or ties).
    /// </summary>
    private static IReadOnlyDictionary<string, string> UpdateRegionAlly(GameState state, string regionId, string changedPlayerId)
    {
        // A holder is never removed here, only replaced. Once a region has a holder, a challenger
        // needs only strictly more influence than the holder, not the threshold. For example, a
        // holder who fell to 0 loses the region to a player with 1, while a tie at 3–3 keeps the
        // holder.
        var changedInfluence = state.Players.First(p => p.Id == changedPlayerId).InfluenceByRegion.GetValueOrDefault(regionId);
        if (!state.RegionAllies.TryGetValue(regionId, out var holderId))
        {
            return changedInfluence >= AllyInfluenceThreshold
                ? WithRegionAlly(state.RegionAllies, regionId, changedPlayerId)
                : state.RegionAllies;
        }
        if (holderId == changedPlayerId)
        {
            return state.RegionAllies;
        }
        var holderInfluence = state.Players.First(p => p.Id == holderId).InfluenceByRegion.GetValueOrDefault(regionId);
        return changedInfluence > holderInfluence
            ? WithRegionAlly(state.RegionAllies, regionId, changedPlayerId)
            : state.RegionAllies;
    }

    private static IReadOnlyDictionary<string, string> WithRegionAlly(IReadOnlyDictionary<string, string> regionAllies, string regionId, string playerId)
    {
        return new Dictionary<string, string>(regionAllies) { [regionId] = playerId };
    }

    private static PlayerState ApplyRegionInfluenceDelta(PlayerState player, string regionId, int amount)
    {
        var before = player.InfluenceByRegion.GetValueOrDefault(regionId);
        var next = player with { InfluenceByRegion = WithCounter(player.InfluenceByRegion, regionId, amount) };
        var after = next.InfluenceByRegion.GetValueOrDefault(regionId);
        // Hated standing is set only on the step from positive to zero, and it overwrites any
        // earlier standing rather than adding to it. A region that was already at zero is left
        // alone.
        if (before > 0 && after == 0)
        {
            var standing = new Dictionary<string, int>(next.StandingByRegion) { [regionId] = StandingHated };
            next = next with { StandingByRegion = standing };
        }
        return next;
    }

    private static PlayerState ApplyAgentPlaced(PlayerState player, AgentPlaced e)
    {
        // Only the first matching copy leaves the hand, so duplicates of the same card stay
        // behind. A missing card throws.
        var cardIndex = IndexOfCard(player.Hand, e.CardId);
        var playedCard = player.Hand[cardIndex];
        return player with
        {
            Hand = player.Hand.Where((_, i) => i != cardIndex).ToList(),
            // The played agent card stays in the play area (still part of the player's
            // total deck) until the year ends and it is discarded.
            PlayArea = [.. player.PlayArea, playedCard],
            Resources = player.Resources
                        - e.LocationAction.Cost
                        - e.ExtraCost
                        + e.LocationAction.Gain
                        - (e.ChosenAction?.Cost ?? Resources.Zero)
                        + (e.ChosenAction?.Gain ?? Resources.Zero)
                        + new Resources(Influence: e.LocationAction.Influence, Troops: e.LocationAction.Troops)
                        + new Resources(Influence: e.ChosenAction?.Influence ?? 0, Troops: e.ChosenAction?.Troops ?? 0)
                        - (e.CharacterAction?.Cost ?? Resources.Zero)
                        + (e.CharacterAction?.Gain ?? Resources.Zero)
                        + new Resources(Influence: e.CharacterAction?.Influence ?? 0, Troops: e.CharacterAction?.Troops ?? 0),
            AgentsAvailable = player.AgentsAvailable - 1
        };
    }

    private static PlayerState ApplyCardsRevealed(PlayerState player, CardsRevealed e)
    {
        // The remaining hand goes to the discard pile; the revealed gain is added.
        return player with
        {
            DiscardPile = [.. player.DiscardPile, .. player.Hand],
            Hand = [],
            Resources = player.Resources + e.Gained,
            HasRevealed = true
        };
    }

    private static int IndexOfCard(IReadOnlyList<Card> hand, string cardId)
    {
        for (var i = 0; i < hand.Count; i++)
        {
            if (hand[i].Id == cardId)
            {
                return i;
            }
        }
        throw new InvalidOperationException($"Card '{cardId}' is not in hand.");
    }

    private static IReadOnlyDictionary<string, int> WithCounter(IReadOnlyDictionary<string, int> counters, string targetId, int delta)
    {
        var copy = new Dictionary<string, int>(counters);
        // A missing key counts as 0. The input map is copied, so earlier states keep their
        // counters.
        copy[targetId] = copy.GetValueOrDefault(targetId) + delta;
        return copy;
    }

    private static GameState RecomputeVictoryPoints(GameState state)
    {
        // Points are rebuilt from scratch on every call, never adjusted incrementally. Each region
        // gives at most one point for the sole strength leader, plus one to every player whose
        // influence there is at least 2. For example, influence 2 and troops 1 as the sole leader
        // earns 2 points in that region.
        var scored = state.Players.ToDictionary(p => p.Id, _ => 0);
        foreach (var region in state.Board.Regions)
        {
            var holder = VictoryPointHolder(state, region.Id);
            if (holder is not null)
            {
                scored[holder]++;
            }
            foreach (var player in state.Players.Where(p => ScoresInfluenceVictoryPoint(p, region.Id)))
            {
                scored[player.Id]++;
            }
        }
        return state with
        {
            Players = state.Players.Select(p => p with { VictoryPoints = scored[p.Id] }).ToList()
        };
    }

    /// <summary>
    /// The unique player with the highest region strength (influence plus troops), or null when
    /// that strength is below the threshold or shared.
    /// </summary>
    public static string? VictoryPointHolder(GameState state, string regionId)
    {
        if (state.Players.Count == 0)
        {
            return null;
        }
        // Strength is compared, not influence alone. Strengths 3 and 3 tie and give nobody the
        // point; 2 and 1 give it to the first player; a maximum of 1 gives nobody the point.
        var max = state.Players.Max(p => RegionStrength(p, regionId));
        if (max < InfluenceVictoryPointThreshold)
        {
            return null;
        }
        var top = state.Players.Where(p => RegionStrength(p, regionId) == max).ToList();
        return top.Count == 1 ? top[0].Id : null;
    }

    /// <summary>
    /// True when <paramref name="player"/>'s influence in the region has reached the victory-point threshold.
    /// </summary>
    public static bool ScoresInfluenceVictoryPoint(PlayerState player, string regionId)
    {
        return player.InfluenceByRegion.GetValueOrDefault(regionId) >= InfluenceVictoryPointThreshold;
    }

    /// <summary>
    /// Influence plus troops in a region — the region strength both the majority
    /// holder (VP) and the dominant (control) are computed from.
    /// </summary>
    private static int RegionStrength(PlayerState player, string regionId)
    {
        return player.InfluenceByRegion.GetValueOrDefault(regionId) + player.TroopsByRegion.GetValueOrDefault(regionId);
    }

    private static GameState Require(GameState? state)
    {
        return state ?? throw new InvalidOperationException("Event applied before the game was initialized.");
    }
}
