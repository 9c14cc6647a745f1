using Dorbelor.Boardgame.Swea.Commands;
using Dorbelor.Boardgame.Swea.Content;
using Dorbelor.Boardgame.Swea.Determinism;
using Dorbelor.Boardgame.Swea.Events;
using Dorbelor.Boardgame.Swea.State;

namespace Dorbelor.Boardgame.Swea.Engine;

/// <summary>
/// The pure decision step of the engine: given the current state (if any) and a command, produce
/// the events that would result — without applying them.
/// </summary>
/// <remarks>
/// The decide→evolve split is what keeps everything testable and reproducible:
/// <list type="bullet">
///   <item><description>
///     No I/O and no hidden global state. The decider is a function of its inputs; all randomness
///     is derived from <see cref="GameInitialized.Seed"/> by threading
///     <see cref="DeterministicRandom"/> through here. The same (seed, command sequence) always
///     produces the same events and final state.
///   </description></item>
///   <item><description>
///     No mutation of <paramref name="state"/>. State changes happen only in
///     <see cref="GameReducer.Apply"/>. This decider reads state (legality checks, etc.) and
///     hands that context to the events it emits.
///   </description></item>
///   <item><description>
///     Illegal moves are rejected here — by throwing — so no rules-check is left to the UI. The
///     same principle gives us a single source of truth for the rules.
///   </description></item>
/// </list>
/// </remarks>
public static class GameDecider
{
    /// <summary>
    /// The events produced by applying <paramref name="command"/> to <paramref name="state"/>.
    /// <paramref name="state"/> is <c>null</c> only while the game hasn't been
    /// <see cref="InitializeGame">initialized</see>.
    /// </summary>
    public static IReadOnlyList<IGameEvent> Decide(GameState? state, IGameCommand command) =>
        command switch
        {
            InitializeGame c                   => DecideInitialize(state, c),
            StartYear                          => DecideStartYear(Require(state)),
            EndYear                            => DecideEndYear(Require(state)),
            DrawCards                          => DecideDrawCards(Require(state)),
            GainInfluence c                    => DecideGainInfluence(Require(state), c),
            MoveTroops c                       => DecideMoveTroops(Require(state), c),
            RepelInvaders c                    => DecideRepelInvaders(Require(state), c),
            PlaceAgent c                       => DecidePlaceAgent(Require(state), c),
            AdjustStanding c                   => DecideAdjustStanding(Require(state), c),
            RevealCards c                      => DecideRevealCards(Require(state), c),
            BuyCard c                          => DecideBuyCard(Require(state), c),
            EndTurn                            => DecideEndTurn(Require(state)),
            _ => throw new ArgumentOutOfRangeException(nameof(command), command, "Unhandled command type."),
        };

    /// <summary>
    /// Sets up a new session. Valid only when there is no current state.
    ///
    /// Shuffles a starter deck for every player, then the recruitment deck and the event deck, and
    /// deals one character per player — advancing the seeded RNG with each shuffle so the whole
    /// initialization is deterministic, derived from <see cref="GameInitialized.Seed"/>.
    /// </summary>
    private static IReadOnlyList<IGameEvent> DecideInitialize(GameState? state, InitializeGame c)
    {
        if (state is not null)
        {
            throw new InvalidOperationException("The game is already initialized.");
        }
        // Winners takes a Max over the players, which throws on an empty list.
        if (c.PlayerIds.Count == 0)
        {
            throw new ArgumentException("At least one player is required.", nameof(c));
        }
        // Ids become dictionary keys when characters are dealt, and ToDictionary throws on a
        // duplicate key.
        if (c.PlayerIds.Distinct().Count() != c.PlayerIds.Count)
        {
            throw new ArgumentException("Player ids must be distinct.", nameof(c));
        }
        // Characters are dealt by seat index from the shuffled list, so more players than
        // characters would have no character to index.
        if (c.PlayerIds.Count > Content.Characters.All.Count)
        {
            throw new ArgumentException($"At most {Content.Characters.All.Count} players (one character each).", nameof(c));
        }

        // Every event below carries the RNG as it stands after its own shuffle, so the reducer can
        // keep the advanced generator. The shuffle order is fixed: starter decks by seat, then
        // recruitment, events and characters. Reordering it changes every deal for a given seed.
        DeterministicRandom rng = DeterministicRandom.FromSeed(c.Seed);
        var events = new List<IGameEvent> { new GameInitialized(
            c.Seed,
            c.PlayerIds,
            c.Config ?? GameConfig.Default,
            rng) };

        for (int seat = 0; seat < c.PlayerIds.Count; seat++)
        {
            (rng, IReadOnlyList<Card> deck) = rng.Shuffle(StartingDeck.Cards);
            events.Add(new PlayerDeckPrepared(
                c.PlayerIds[seat],
                deck,
                rng));
        }
        (rng, IReadOnlyList<Card> recruitmentDeck) = rng.Shuffle(RecruitmentPool.Deck);
        events.Add(new RecruitmentDeckPrepared(recruitmentDeck, rng));

        (rng, IReadOnlyList<YearEvent> eventCards) = rng.Shuffle(EventDeck.All);
        events.Add(new EventDeckPrepared(eventCards, rng));

        (rng, IReadOnlyList<Character> characters) = rng.Shuffle(Content.Characters.All);
        events.Add(new CharactersDealt(
            c.PlayerIds
                .Select((string id, int seat) => (id, seat))
                .ToDictionary(x => x.id, x => characters[x.seat]),
            rng));

        return events;
    }

    /// <summary>Opens the next year and reveals the top card of the event deck, if there is one.
    /// Allowed during setup or once the previous year's scoring is reached.</summary>
    private static IReadOnlyList<IGameEvent> DecideStartYear(GameState state)
    {
        // Setup precedes the first year; Scoring follows each year that didn't end the game.
        if (state.Phase is not GamePhase.Setup and not GamePhase.Scoring)
        {
            throw new InvalidOperationException($"Cannot start a year from phase {state.Phase}.");
        }

        // With the event deck used up the year still starts, just without an event.
        if (state.Board.EventDeck.Count <= 0)
        { 
            return [new YearStarted(state.Year + 1)];
        }

        return [
            new YearStarted(state.Year + 1),
            new EventRevealed(state.Board.EventDeck[0]),
        ];
    }

    /// <summary>Closes the current year: resolves the current event (gather / invasion), then either
    /// moves on to scoring or, if the game is over, ends it.</summary>
    private static IReadOnlyList<IGameEvent> DecideEndYear(GameState state)
    {
        if (state.Phase is not (GamePhase.Draw or GamePhase.Placement))
        {
            throw new InvalidOperationException($"Cannot end the year from phase {state.Phase}.");
        }
        if (!state.Players.All(p => p.IsDoneForYear))
        {
            throw new InvalidOperationException("Every player must reveal and end their turn before the year can end.");
        }

        var events = new List<IGameEvent>();

        // This year's card sits in CurrentEvent — its end-effect resolves here.
        YearEvent? ev = state.Board.CurrentEvent;
        if (ev is not null)
        {
            switch (ev.Kind)
            {
                case YearEventKind.GatherResources:
                    events.Add(ResolveGatherResources(state, ev));
                    break;
                case YearEventKind.Invasion:
                    events.Add(ResolveInvasion(state, ev));
                    break;
            }
        }

        events.Add(new YearEnded(state.Year));

        // The end condition is checked against the state after the year's events.
        GameState ended = events.Aggregate(state, GameReducer.Apply);

        // The game ends after the last configured year, or as soon as someone reaches the victory threshold.
        if (ended.Year >= ended.Config.YearsPerGame || ended.Players.Any(p => p.VictoryPoints >= ended.Config.VictoryPointEndThreshold))
        {
            events.Add(new GameEnded(Winners(ended), ended.Players.ToDictionary(
                p => p.Id, 
                p => p.VictoryPoints)));
            events.Add(new PhaseChanged(GamePhase.Ended));
        }
        else
        {
            events.Add(new PhaseChanged(GamePhase.Scoring));
        }

        return events;
    }
    
    /// <summary>
    /// The players with the best score: most victory points, ties broken by total influence, then
    /// by silver at hand.
    /// </summary>
    public static IReadOnlyList<string> Winners(GameState state)
    {
        var best = state.Players.Select(Score).Max();
        return state.Players.Where(p => Score(p) == best).Select(p => p.Id).ToList();

        // Value tuples compare element by element, so silver only matters when points and total
        // influence both tie. Players equal on all three share the win.
        static (int, int, int) Score(PlayerState p) => (p.VictoryPoints, p.InfluenceByRegion.Values.Sum(), p.Resources.Silver);
    }

    /// <summary>
    /// A player with an agent in any listed region gets the gain once, however many of those
    /// regions they are in. Players without one are left out of the map.
    /// </summary>
    private static ResourcesGathered ResolveGatherResources(GameState state, YearEvent gather) =>
        new(
            gather.Id,
            state.Players.Where(p => gather.Regions.Any(regionId => HasAgentInRegion(state, p.Id, regionId)))
                .ToDictionary(p => p.Id, _ => gather.Gain));

    private static InvasionResolved ResolveInvasion(GameState state, YearEvent invasion)
    {
        // Equality counts as held. With no troops committed the sum is zero, so the invasion holds
        // only when its strength is zero or less.
        bool held = state.InvasionTroops.Values.Sum() >= invasion.InvasionStrength;
        var scoreChanges = new Dictionary<string, int>();

        if (held)
        {
            // DefaultIfEmpty keeps Max from throwing when nobody committed troops. The strongest >
            // 0 test then ensures nobody is rewarded. Every player tied at the top commitment gets
            // the full reward.
            int strongest = state.InvasionTroops.Values.DefaultIfEmpty(0).Max();
            foreach (var p in state.Players)
            {
                if (strongest > 0 && state.InvasionTroops.GetValueOrDefault(p.Id) == strongest)
                {
                    scoreChanges[p.Id] = invasion.RepelReward;
                }
            }
        }
        else
        {
            foreach (var p in state.Players)
            {
                // On failure every player takes the penalty, including those who committed troops.
                scoreChanges[p.Id] = -invasion.FailurePenalty;
            }
        }

        return new InvasionResolved(invasion.Id, invasion.Regions, held, scoreChanges);
    }

    // --- Draw phase ----------------------------------------------------------

    private static IReadOnlyList<IGameEvent> DecideDrawCards(GameState state)
    {
        if (state.Phase != GamePhase.Draw)
        {
            throw new InvalidOperationException($"Cannot draw cards from phase {state.Phase}.");
        }

        // A single RNG is threaded through the players in seat order, each draw starting from the
        // one the previous draw left. Each CardsDrawn carries the generator as it stood after that
        // player's draw.
        DeterministicRandom rng = state.Rng;
        int handSize = state.Config.HandSize;
        var events = new List<IGameEvent>();

        foreach (PlayerState player in state.Players)
        {
            (rng, CardsDrawn drawn) = DrawFrom(rng, player, handSize);
            events.Add(drawn);
        }
        events.Add(new PhaseChanged(GamePhase.Placement));
        events.Add(new TurnStarted(state.FirstPlayerId));
        return events;
    }

    // Draws up to count cards for the player, reshuffling the discard pile through the seeded RNG
    // when the draw pile runs out.
    private static (DeterministicRandom Rng, CardsDrawn Event) DrawFrom(DeterministicRandom rng, PlayerState player, int count)
    {
        // Works on copies of the piles. The whole discard pile is reshuffled into the draw pile
        // only once the draw pile is empty. If both run out, fewer than count cards are drawn.
        // E.g. 1 in draw, 3 in discard, count 3: take 1, reshuffle the 3, take 2, leaving 1 in
        // draw and an empty discard.
        var draw = player.DrawPile.ToList();
        var discard = player.DiscardPile.ToList();
        var drawn = new List<Card>();
        for (int i = 0; i < count; i++)
        {
            if (draw.Count == 0)
            {
                if (discard.Count == 0)
                {
                    break;
                }
                (rng, IReadOnlyList<Card> shuffled) = rng.Shuffle(discard);
                draw.AddRange(shuffled);
                discard.Clear();
            }
            // Index 0 is the top of the pile.
            drawn.Add(draw[0]);
            draw.RemoveAt(0);
        }
        // The event carries the remaining piles and the advanced RNG, so the reducer can replace
        // the player's piles with these.
        return (rng, new CardsDrawn(player.Id, drawn, draw, discard, rng));
    }

    // --- Placement phase -----------------------------------------------------

    /// <summary>
    /// Ends the active player's turn: requires that they've taken their action (placed an agent
    /// or revealed their cards) and hands the turn to the next player who isn't done for the year.
    /// Doesn't end the year.
    /// </summary>
    private static IReadOnlyList<IGameEvent> DecideEndTurn(GameState state)
    {
        if (state.Phase != GamePhase.Placement)
        {
            throw new InvalidOperationException($"Cannot end a turn from phase {state.Phase}.");
        }
        string activeId = state.ActivePlayerId
            ?? throw new InvalidOperationException("No active player.");
        if (!HasActedThisTurn(state, activeId))
        {
            throw new InvalidOperationException(
                $"Player '{activeId}' must place an agent or reveal cards (RevealCards) before ending the turn.");
        }

        int activeSeat = 0;
        for (int i = 0; i < state.Players.Count; i++)
        {
            if (state.Players[i].Id == activeId)
            {
                activeSeat = i;
                break;
            }
        }
        // The TurnEnded here has not been applied yet, so the active player's own done-ness is
        // judged by whether they have revealed.
        bool aboutToReveal = state.Players[activeSeat].HasRevealed;
        // The offset runs up to Count, so the active player is the last candidate. Someone who
        // hasn't revealed keeps taking turns while everyone else is done. If nobody is left, only
        // TurnEnded is returned and the year waits for EndYear.
        for (int offset = 1; offset <= state.Players.Count; offset++)
        {
            PlayerState candidate = state.Players[(activeSeat + offset) % state.Players.Count];
            bool doneWithYear = candidate.Id == activeId ? aboutToReveal : candidate.IsDoneForYear;
            if (!doneWithYear)
            {
                return [new TurnEnded(activeId), new TurnStarted(candidate.Id)];
            }
        }
        return [new TurnEnded(activeId)];
    }

    // --- Colors, influence, troops -------------------------------------------

    private static IReadOnlyList<IGameEvent> DecideGainInfluence(GameState state, GainInfluence c)
    {
        PlayerState player = state.Players.FirstOrDefault(p => p.Id == c.PlayerId)
            ?? throw new InvalidOperationException($"Unknown player '{c.PlayerId}'.");
        // Only reveal status gates this, not the phase or whose turn it is.
        if (!player.HasRevealed)
        {
            throw new InvalidOperationException($"Player '{c.PlayerId}' must reveal cards (RevealCards) before gaining influence.");
        }
        if (player.IsDoneForYear)
        {
            throw new InvalidOperationException($"Player '{c.PlayerId}' is done for the year and can no longer act.");
        }
        Region region = state.Board.Regions.FirstOrDefault(r => r.Id == c.RegionId)
            ?? throw new InvalidOperationException($"Unknown region '{c.RegionId}'.");
        if (c.Amount == 0)
        {
            throw new InvalidOperationException("Influence change must be non-zero.");
        }
        // Raising influence needs an agent in that region this year (rule option).
        if (c.Amount > 0 && state.Config.RequireAgentForRegionInfluence && !HasAgentInRegion(state, c.PlayerId, c.RegionId))
        {
            throw new InvalidOperationException($"Player '{c.PlayerId}' has no agent in region '{c.RegionId}' this year, so can't raise influence there.");
        }
        int current = player.InfluenceByRegion.GetValueOrDefault(c.RegionId);
        // Influence can be lowered to zero but not below.
        if (current + c.Amount < 0)
        {
            throw new InvalidOperationException($"Influence cannot go below zero (have {current}, change {c.Amount}).");
        }
        Resources gainCost = ComputeInfluenceGainCost(current, c.Amount, region.InfluenceGainCost);
        if ((player.Resources - gainCost).IsNonNegative is false)
        {
            throw new InvalidOperationException($"Player '{c.PlayerId}' cannot afford raising region '{c.RegionId}' by {c.Amount}.");
        }
        return
        [
            new InfluenceGained(c.PlayerId, c.RegionId, c.Amount, gainCost),
        ];
    }

    private static IReadOnlyList<IGameEvent> DecideMoveTroops(GameState state, MoveTroops c)
    {
        if (state.Phase != GamePhase.Placement)
        {
            throw new InvalidOperationException($"Cannot move troops in phase {state.Phase}.");
        }
        PlayerState player = state.Players.FirstOrDefault(p => p.Id == c.PlayerId)
            ?? throw new InvalidOperationException($"Unknown player '{c.PlayerId}'.");
        RequireActivePlayer(state, c.PlayerId);
        if (!state.Board.Regions.Any(r => r.Id == c.RegionId))
        {
            throw new InvalidOperationException($"Unknown region '{c.RegionId}'.");
        }
        // A null FromRegionId means the troops come from the player's pooled Troops.
        if (c.FromRegionId is { } from && !state.Board.Regions.Any(r => r.Id == from))
        {
            throw new InvalidOperationException($"Unknown region '{from}'.");
        }
        if (c.FromRegionId == c.RegionId)
        {
            throw new InvalidOperationException("Troops must move to a different region.");
        }
        if (c.Amount <= 0)
        {
            throw new InvalidOperationException("Amount must be positive.");
        }
        // Each troop moved counts against this turn's moves, so moving 3 needs at least 3 left.
        if (state.TroopMovesLeft < c.Amount)
        {
            throw new InvalidOperationException(
                $"Player '{c.PlayerId}' has {state.TroopMovesLeft} troop move(s) left this turn, not {c.Amount} — moves come from a placement's 🐎 action.");
        }
        int available = TroopsAt(player, c.FromRegionId);
        if (available < c.Amount)
        {
            string source = c.FromRegionId is null ? "pooled Troops" : $"troops in '{c.FromRegionId}'";
            throw new InvalidOperationException($"Player '{c.PlayerId}' does not have {c.Amount} {source} (has {available}).");
        }
        return
        [
            new TroopsMoved(c.PlayerId, c.RegionId, c.Amount, InfluenceLostByMovingTroops(player, c.RegionId, c.Amount), c.FromRegionId),
        ];
    }

    private static int TroopsAt(PlayerState player, string? regionId) =>
        regionId is not null
            ? player.TroopsByRegion.GetValueOrDefault(regionId)
            : player.Resources.Troops;

    private static IReadOnlyList<IGameEvent> DecideRepelInvaders(GameState state, RepelInvaders c)
    {
        PlayerState player = state.Players.FirstOrDefault(p => p.Id == c.PlayerId)
            ?? throw new InvalidOperationException($"Unknown player '{c.PlayerId}'.");
        if (!player.HasRevealed)
        {
            throw new InvalidOperationException($"Player '{c.PlayerId}' must reveal cards (RevealCards) before sending troops against invaders.");
        }
        if (player.IsDoneForYear)
        {
            throw new InvalidOperationException($"Player '{c.PlayerId}' is done for the year and can no longer act.");
        }
        YearEvent? invasion = state.Board.CurrentEvent;
        if (invasion is null || invasion.Kind != YearEventKind.Invasion)
        {
            throw new InvalidOperationException("There is no invasion to repel this year.");
        }
        if (c.Amount <= 0)
        {
            throw new InvalidOperationException("Amount must be positive.");
        }
        // Only pooled troops can oppose invaders; troops stationed in regions do not count.
        if (player.Resources.Troops < c.Amount)
        {
            throw new InvalidOperationException($"Player '{c.PlayerId}' does not have {c.Amount} pooled Troops (has {player.Resources.Troops}).");
        }
        return
        [
            // Troops always count — no agent link required.
            new InvadersOpposed(c.PlayerId, c.Amount)
        ];
    }

    /// <summary>
    /// The loss is whatever part of the destination's troop count, after the move, exceeds the
    /// player's influence there, capped at that influence so influence never goes below zero. E.g.
    /// influence 3 with 2 troops there, moving 2 gives 4 troops, excess 1, loss 1; influence 1 with
    /// no troops there, moving 5 gives excess 5, loss 1.
    /// </summary>
    private static int InfluenceLostByMovingTroops(PlayerState player, string regionId, int amount)
    {
        int influence = player.InfluenceByRegion.GetValueOrDefault(regionId);
        int troops = player.TroopsByRegion.GetValueOrDefault(regionId) + amount;
        int excess = troops - influence;
        if (excess <= 0)
        {
            return 0;
        }

        return Math.Min(influence, excess);
    }

    /// <summary>
    /// Total cost to raise a region's influence by <paramref name="amount"/> from
    /// <paramref name="current"/> — graduated: level k costs k × the per-level cost. Returns zero
    /// for a decrease (influence is free to give away). E.g. with a 1-silver base, raising from 0
    /// to 2 costs 1+2 = 3.
    /// </summary>
    private static Resources ComputeInfluenceGainCost(int current, int amount, Resources perLevel)
    {
        if (amount <= 0)
        {
            return Resources.Zero;
        }

        // Sum of k for k in (current, current+amount].
        int multiplierSum = ((current + amount) * (current + amount + 1) / 2) - (current * (current + 1) / 2);
        // Worked example: from 2 raised by 3, levels 3, 4 and 5 cost 3+4+5 = 12 per-level units,
        // matching (5×6/2) − (2×3/2) = 15 − 3.
        return perLevel * multiplierSum;
    }

    // --- Action phase, cards & characters -----------------------------------

    private static IReadOnlyList<IGameEvent> DecidePlaceAgent(GameState state, PlaceAgent c)
    {
        if (state.Phase != GamePhase.Placement)
        {
            throw new InvalidOperationException($"Cannot place an agent from phase {state.Phase}.");
        }

        RequireActivePlayer(state, c.PlayerId);
        // One placement per turn.
        if (state.AgentPlacedThisTurn)
        {
            throw new InvalidOperationException($"Player '{c.PlayerId}' has already placed an agent this turn.");
        }
        PlayerState player = state.Players.FirstOrDefault(p => p.Id == c.PlayerId)
            ?? throw new InvalidOperationException($"Unknown player '{c.PlayerId}'.");
        // Once a player has revealed, they place no more agents for the rest of the year.
        if (player.HasRevealed)
        {
            throw new InvalidOperationException($"Player '{c.PlayerId}' has already revealed and cannot place more agents this year.");
        }
        if (player.AgentsAvailable <= 0)
        {
            throw new InvalidOperationException($"Player '{c.PlayerId}' has no agents left this year.");
        }

        Location location = state.Board.Locations.FirstOrDefault(l => l.Id == c.LocationId)
            ?? throw new InvalidOperationException($"Unknown location '{c.LocationId}'.");
        // A location holds one agent in total, whichever player placed it.
        if (state.LocationOccupants.TryGetValue(c.LocationId, out string? occupant))
        {
            throw new InvalidOperationException($"{location.Name} is already occupied by {occupant}.");
        }

        Card card = player.Hand.FirstOrDefault(x => x.Id == c.CardId)
            ?? throw new InvalidOperationException($"Player '{c.PlayerId}' has no '{c.CardId}' in hand.");
        // The card must match the location's required color.
        if (!card.Matches(location.CardColor))
        {
            throw new InvalidOperationException($"Card '{card.Id}' does not match {location.Name}.");
        }

        // The placement picks one of the location's actions, plus one of the card's own actions if it has any.
        if (c.LocationActionIndex < 0 || c.LocationActionIndex >= location.Actions.Count)
        {
            throw new InvalidOperationException($"{location.Name} has no action at index {c.LocationActionIndex}.");
        }
        GameAction locationAction = location.Actions[c.LocationActionIndex];
        IReadOnlyList<GameAction> cardActions = card.AvailableActions;
        GameAction? cardAction = null;
        if (cardActions.Count > 0)
        {
            if (c.CardActionIndex < 0 || c.CardActionIndex >= cardActions.Count)
            {
                throw new InvalidOperationException($"Card '{card.Id}' has no action at index {c.CardActionIndex}.");
            }

            cardAction = cardActions[c.CardActionIndex];
        }
        else if (c.CardActionIndex != 0)
        {
            throw new InvalidOperationException($"Card '{card.Id}' has no actions to choose from.");
        }

        GameAction? characterAction = null;
        if (c.UseCharacterAction)
        {
            if (!card.ActivatesCharacter)
            {
                throw new InvalidOperationException($"Card '{card.Id}' does not activate a character action.");
            }
            characterAction = player.Character?.Action
                ?? throw new InvalidOperationException($"Player '{c.PlayerId}' has no character.");
        }

        // Any extra cost the location charges this player.
        Resources extraCost = location.ExtraCost(state.Board.Regions, player, state.RegionAllies);
        Resources cardActionCost = (cardAction?.Cost ?? Resources.Zero) + (characterAction?.Cost ?? Resources.Zero);
        // Affordability covers the location's total cost for the chosen action plus the card's and
        // the character's action costs together.
        if ((player.Resources - location.TotalCost(state.Board.Regions, player, state.RegionAllies, locationAction) - cardActionCost).IsNonNegative is false)
        {
            throw new InvalidOperationException($"Player '{c.PlayerId}' cannot afford {location.Name}.");
        }

        var events = new List<IGameEvent>
        {
            new AgentPlaced(c.PlayerId, c.CardId, c.LocationId, location.RegionId, locationAction, extraCost, cardAction, characterAction),
        };

        // Placing draws the cards granted by the location's, the card's and the character's actions.
        int totalDraw = locationAction.DrawCards + (cardAction?.DrawCards ?? 0) + (characterAction?.DrawCards ?? 0);
        if (totalDraw > 0)
        {
            // The placed card is still in the hand for this draw, not in the discard pile.
            events.Add(DrawFrom(state.Rng, player, totalDraw).Event);
        }
        return events;
    }

    private static IReadOnlyList<IGameEvent> DecideBuyCard(GameState state, BuyCard c)
    {
        if (state.Phase != GamePhase.Placement)
        {
            throw new InvalidOperationException($"Cannot buy a card from phase {state.Phase}.");
        }
        RequireActivePlayer(state, c.PlayerId);
        PlayerState player = state.Players.FirstOrDefault(p => p.Id == c.PlayerId)
            ?? throw new InvalidOperationException($"Unknown player '{c.PlayerId}'.");
        if (!player.HasRevealed)
        {
            throw new InvalidOperationException($"Player '{c.PlayerId}' must reveal cards (RevealCards) before buying.");
        }

        Card card = BuyableCards(state).FirstOrDefault(x => x.Id == c.CardId)
            ?? throw new InvalidOperationException($"'{c.CardId}' is not for sale (not in the recruitment market or the supply).");
        if ((player.Resources - card.Cost).IsNonNegative is false)
        {
            throw new InvalidOperationException($"Player '{c.PlayerId}' cannot afford {card.Name} (needs {card.Cost}).");
        }
        return [new CardBought(c.PlayerId, card, card.Cost)];
    }

    private static IReadOnlyList<IGameEvent> DecideAdjustStanding(GameState state, AdjustStanding c)
    {
        // No active-player check: standing may be adjusted for any player.
        PlayerState player = state.Players.FirstOrDefault(p => p.Id == c.PlayerId)
            ?? throw new InvalidOperationException($"Unknown player '{c.PlayerId}'.");
        if (!state.Board.Regions.Any(r => r.Id == c.RegionId))
        {
            throw new InvalidOperationException($"Unknown region '{c.RegionId}'.");
        }
        if (c.Amount == 0)
        {
            throw new InvalidOperationException("Standing change must be non-zero.");
        }
        int current = player.StandingByRegion.GetValueOrDefault(c.RegionId);
        int next = current + c.Amount;
        // Standing stays within -1 to 2 inclusive.
        if (next is < -1 or > 2)
        {
            throw new InvalidOperationException($"Standing must stay within -1..2 (have {current}, change {c.Amount}).");
        }
        return [new StandingChanged(c.PlayerId, c.RegionId, c.Amount)];
    }

    /// <summary>
    /// The active player reveals their hand: each card's reveal resources are added up, together
    /// with the chosen reveal action of every card that has any (its cost, gain and draws). Any
    /// draws come from the deck with the revealed hand counted as discarded.
    /// </summary>
    private static IReadOnlyList<IGameEvent> DecideRevealCards(GameState state, RevealCards c)
    {
        if (state.Phase != GamePhase.Placement)
        {
            throw new InvalidOperationException($"Cannot reveal cards from phase {state.Phase}.");
        }
        RequireActivePlayer(state, c.PlayerId);
        // Placing and revealing exclude each other within one turn.
        if (state.AgentPlacedThisTurn)
        {
            throw new InvalidOperationException($"Player '{c.PlayerId}' already placed an agent this turn and cannot reveal until next turn.");
        }
        PlayerState player = state.Players.FirstOrDefault(p => p.Id == c.PlayerId)
            ?? throw new InvalidOperationException($"Unknown player '{c.PlayerId}'.");
        if (player.HasRevealed)
        {
            throw new InvalidOperationException($"Player '{c.PlayerId}' has already revealed this year.");
        }

        IReadOnlyDictionary<string, int> choices = c.ActionChoices ?? new Dictionary<string, int>();
        Resources resourceChange = Resources.Zero;
        int drawn = 0;
        foreach (Card card in player.Hand)
        {
            resourceChange += card.RevealResources;
            IReadOnlyList<GameAction> revealActions = card.AvailableRevealActions;
            // A card with no entry gets choice 0. Cards with a single reveal action or none need
            // no entry, and a card without reveal actions accepts nothing but 0. Duplicate card
            // ids in the hand share one choice, since the map is keyed by id.
            int choice = choices.GetValueOrDefault(card.Id, 0);
            if (revealActions.Count > 0)
            {
                if (choice < 0 || choice >= revealActions.Count)
                {
                    throw new InvalidOperationException($"Card '{card.Id}' has no reveal action at index {choice}.");
                }

                GameAction action = revealActions[choice];
                // Affordability is checked once, on the whole hand's total below. A gain from one
                // card can therefore cover another card's cost, e.g. +2 silver from one card and
                // −2 from another nets zero.
                resourceChange = (resourceChange - action.Cost) + action.Gain;
                drawn += action.DrawCards;
            }
            else if (choice != 0)
            {
                throw new InvalidOperationException($"Card '{card.Id}' has no reveal actions to choose from.");
            }
        }
        if ((player.Resources + resourceChange).IsNonNegative is false)
        {
            throw new InvalidOperationException($"Player '{c.PlayerId}' cannot afford the chosen reveal action(s).");
        }

        var events = new List<IGameEvent>
        {
            new CardsRevealed(c.PlayerId, resourceChange),
        };
        if (drawn > 0)
        {
            // The revealed hand is treated as discarded, so a reshuffle during this draw can
            // include those cards. Only this local copy is changed, never the state.
            PlayerState withCleanSlate = player with { 
                DiscardPile = [.. player.DiscardPile, .. player.Hand] 
            };
            events.Add(DrawFrom(state.Rng, withCleanSlate, drawn).Event);
        }
        return events;
    }

    // --- Legality queries (UI affordances) ------------------------------------

    /// <summary>Whether <paramref name="playerId"/> can place an agent right now.</summary>
    public static bool CanPlaceAgent(GameState state, string playerId) =>
        state.Phase == GamePhase.Placement
        && state.ActivePlayerId == playerId
        && !state.AgentPlacedThisTurn
        && FindPlayer(state, playerId) is { HasRevealed: false, AgentsAvailable: > 0 };

    /// <summary>Whether <paramref name="playerId"/> can reveal their cards right now.</summary>
    public static bool CanRevealCards(GameState state, string playerId) =>
        state.Phase == GamePhase.Placement
        && state.ActivePlayerId == playerId
        && !state.AgentPlacedThisTurn
        && FindPlayer(state, playerId) is { HasRevealed: false };

    /// <summary>Every card on offer to buy right now: the cards in the recruitment pool, then the
    /// card of each supply pile that isn't empty.</summary>
    public static IEnumerable<Card> BuyableCards(GameState state) =>
        state.Board.RecruitmentPool
            .Concat(state.Board.Supply.Where(s => s.Count > 0)
            .Select(s => s.Card));

    /// <summary>Whether <paramref name="playerId"/> can buy a card right now: during their
    /// placement turn, once they've revealed.</summary>
    public static bool CanBuyCard(GameState state, string playerId) =>
        state.Phase == GamePhase.Placement
        && state.ActivePlayerId == playerId
        && FindPlayer(state, playerId) is { HasRevealed: true };

    /// <summary>Whether <paramref name="playerId"/> can raise/lower influence right now: they've
    /// revealed and aren't done for the year.</summary>
    public static bool CanGainInfluence(GameState state, string playerId) =>
        FindPlayer(state, playerId) is { HasRevealed: true, IsDoneForYear: false };

    /// <summary>Whether <paramref name="playerId"/> can raise/lower influence in
    /// <paramref name="regionId"/> right now. Raising needs an agent of theirs in that region
    /// (the region-influence option); lowering is free, and with the option off any region goes.</summary>
    public static bool CanGainInfluenceIn(GameState state, string playerId, string regionId) =>
        CanGainInfluence(state, playerId)
        && (!state.Config.RequireAgentForRegionInfluence || HasAgentInRegion(state, playerId, regionId));

    /// <summary>Whether <paramref name="playerId"/> has any of their agents in the region this year.</summary>
    public static bool HasAgentInRegion(GameState state, string playerId, string regionId) =>
        state.LocationOccupants.Any(o => o.Value == playerId
            && state.Board.Locations.Any(l => l.Id == o.Key && l.RegionId == regionId));

    /// <summary>Whether <paramref name="playerId"/> can move troops right now: it's their placement
    /// turn, they have troop moves left, and they have pooled troops or troops in some region.</summary>
    public static bool CanMoveTroops(GameState state, string playerId) =>
        state.Phase == GamePhase.Placement
        && state.ActivePlayerId == playerId
        && state.TroopMovesLeft > 0
        && FindPlayer(state, playerId) is { } mover
        && (mover.Resources.Troops > 0 || mover.TroopsByRegion.Values.Any(t => t > 0));

    /// <summary>Whether <paramref name="playerId"/> can send pooled troops against an invasion
    /// right now — an invasion is the current event, and they've revealed and aren't done for the year.</summary>
    public static bool CanRepelInvaders(GameState state, string playerId) =>
        state.Board.CurrentEvent is { Kind: YearEventKind.Invasion }
        && FindPlayer(state, playerId) is { HasRevealed: true, IsDoneForYear: false };

    /// <summary>Whether the active player can end their turn — they've taken their action
    /// (placed an agent or revealed cards).</summary>
    public static bool CanEndTurn(GameState state)
    {
        if (state.Phase != GamePhase.Placement || state.ActivePlayerId is not { } activeId)
        {
            return false;
        }
        return HasActedThisTurn(state, activeId);
    }

    /// <summary>Whether the active player has taken their action this turn — placed an agent or revealed.</summary>
    private static bool HasActedThisTurn(GameState state, string activePlayerId) =>
        state.AgentPlacedThisTurn
        || FindPlayer(state, activePlayerId) is { HasRevealed: true };

    /// <summary>Whether the year can end — every player is done for the year.</summary>
    public static bool CanEndYear(GameState state) =>
        state.Phase is GamePhase.Draw or GamePhase.Placement
        && state.Players.All(p => p.IsDoneForYear);

    /// <summary>
    /// The commands the active player could legally send right now — a UI/TUI affordance, not a
    /// second ruleset: each candidate is run through <see cref="Decide"/> and kept iff it doesn't
    /// throw (rules live only in the decide function). Empty if there's no active player.
    /// </summary>
    public static IReadOnlyList<IGameCommand> LegalCommands(GameState state)
    {
        if (state.Phase != GamePhase.Placement
            || state.ActivePlayerId is not { } activeId
            || FindPlayer(state, activeId) is not { } player)
        {
            return [];
        }

        var legal = new List<IGameCommand>();
        foreach (IGameCommand candidate in CandidateCommands(state, player))
        {
            try
            {
                // The events are discarded; only whether Decide throws matters. Only
                // InvalidOperationException marks an illegal candidate. ArgumentException and
                // ArgumentOutOfRangeException still propagate.
                Decide(state, candidate);
                legal.Add(candidate);
            }
            catch (InvalidOperationException) // rule violations, as opposed to command and state-shape errors
            {
                // Rejected candidates are simply not offered.
            }
        }
        return legal;
    }

    private static IEnumerable<IGameCommand> CandidateCommands(GameState state, PlayerState player)
    {
        string id = player.Id;
        if (CanPlaceAgent(state, id))
        {
            foreach (Card card in player.Hand.DistinctBy(c => c.Id)) // identical cards: same placements
            {
                foreach (Location location in state.Board.Locations)
                {
                    if (state.LocationOccupants.ContainsKey(location.Id) || !card.Matches(location.CardColor))
                    {
                        continue;
                    }
                    for (int actionIndex = 0; actionIndex < location.Actions.Count; actionIndex++)
                    {
                        // Math.Max(1, …) yields index 0 for a card without actions, the only index
                        // such a card accepts.
                        for (int cardActionIndex = 0; cardActionIndex < Math.Max(1, card.AvailableActions.Count); cardActionIndex++)
                        {
                            yield return new PlaceAgent(id, card.Id, location.Id, actionIndex, cardActionIndex, false);
                            if (card.ActivatesCharacter)
                            {
                                yield return new PlaceAgent(id, card.Id, location.Id, actionIndex, cardActionIndex, true);
                            }
                        }
                    }
                }
            }
        }
        if (CanRevealCards(state, id))
        {
            // One candidate per combination of reveal-action choices.
            foreach (IReadOnlyDictionary<string, int> choices in RevealChoiceCombinations(player.Hand))
            {
                // An empty map is sent as null, which the reveal decision treats the same as an
                // empty map.
                yield return new RevealCards(id, choices.Count == 0 ? null : choices);
            }
        }
        if (CanBuyCard(state, id))
        {
            // Buy actions: you pick one of the cards on offer in the market or one of the supply piles
            foreach (Card card in BuyableCards(state).DistinctBy(c => c.Id))
            {
                yield return new BuyCard(id, card.Id);
            }
        }
        if (CanGainInfluence(state, id))
        {
            // Raise influence by one in each region.
            foreach (Region r in state.Board.Regions)
            {
                // Only +1 is offered; other amounts and decreases can still be legal but are not
                // listed.
                yield return new GainInfluence(id, r.Id, 1);
            }
        }
        if (CanMoveTroops(state, id) && FindPlayer(state, id) is { } mover)
        {
            // Move one troop from each source that has troops (null = the pooled Troops) to every other region.
            foreach (string? from in new List<string?> { null }.Concat(state.Board.Regions.Select(r => r.Id).Where(id => mover.TroopsByRegion.GetValueOrDefault(id) > 0)))
            {
                int available = from is null ? mover.Resources.Troops : TroopsAt(mover, from);
                if (available <= 0)
                {
                    continue;
                }
                foreach (Region r in state.Board.Regions.Where(r => r.Id != from))
                {
                    yield return new MoveTroops(id, r.Id, 1, from);
                }
            }
        }
        if (CanRepelInvaders(state, id))
        {
            // Commit one pooled troop against the invasion.
            yield return new RepelInvaders(id, 1);
        }
        if (CanEndTurn(state))
        {
            yield return new EndTurn();
        }
    }

    /// <summary>
    /// Possible <c>ActionChoices</c> maps for revealing this hand: every combination of per-card
    /// reveal-action choices, but only for cards that actually have choices (more than one
    /// reveal action). An empty hand or choice-free hand yields a single empty map (plain reveal).
    /// </summary>
    private static IEnumerable<IReadOnlyDictionary<string, int>> RevealChoiceCombinations(IReadOnlyList<Card> hand)
    {
        // Only cards with more than one reveal action are enumerated; the rest fall back to choice
        // 0. The count multiplies, e.g. cards with 2 and 3 reveal actions give 6 maps.
        var choosable = hand.DistinctBy(c => c.Id).Where(c => c.AvailableRevealActions.Count > 1).ToList();
        // Starting from one empty map, a hand with no choices yields exactly one plain reveal.
        IEnumerable<Dictionary<string, int>> combinations = [new()];
        foreach (Card card in choosable)
        {
            // Evaluation is deferred. Each foreach iteration has its own card variable, so every
            // lambda sees its own card. Each map copies its partial map, so the maps share no
            // entries.
            combinations = combinations.SelectMany(partial => Enumerable.Range(0, card.AvailableRevealActions.Count)
                .Select(i => new Dictionary<string, int>(partial) { [card.Id] = i }));
        }
        return combinations;
    }

    private static PlayerState? FindPlayer(GameState state, string playerId) =>
        state.Players.FirstOrDefault(p => p.Id == playerId);

    private static void RequireActivePlayer(GameState state, string playerId)
    {
        // This also rejects every player when there is no active player.
        if (state.ActivePlayerId != playerId)
        {
            throw new InvalidOperationException($"It is not {playerId}'s turn (active player is {state.ActivePlayerId ?? "none"}).");
        }
    }

    private static GameState Require(GameState? state) =>
        state ?? throw new InvalidOperationException("Command requires an initialized game.");
}
