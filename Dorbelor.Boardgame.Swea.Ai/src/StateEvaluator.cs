using Dorbelor.Boardgame.Swea.Engine;
using Dorbelor.Boardgame.Swea.State;

namespace Dorbelor.Boardgame.Swea.Ai;

/// Heuristic scalar value of a state for one player
public static class StateEvaluator
{
    public static double Value(Resources r, EvaluatorWeights w)
        => r.Grain * w.Grain + r.Iron * w.Iron + r.Silver * w.Silver + r.Troops * w.Troops + r.Influence * w.Influence;

    public static double Score(GameState state, string playerId) => Score(state, playerId, EvaluatorWeights.Default);

    public static double Score(GameState state, string playerId, EvaluatorWeights w)
    {
        // Single throws unless exactly one player has this id.
        var me = state.Players.Single(p => p.Id == playerId);
        var others = state.Players.Where(p => p.Id != playerId).ToList();
        double score = me.VictoryPoints * w.VictoryPoint;

        // ── region strength tracks: strength up to one past the strongest rival is contested,
        //    anything beyond that is surplus.
        foreach (var region in state.Board.Regions)
        {
            score += TrackValue(w,
                me.InfluenceByRegion.GetValueOrDefault(region.Id) + me.TroopsByRegion.GetValueOrDefault(region.Id),
                others.Select(p => p.InfluenceByRegion.GetValueOrDefault(region.Id) + p.TroopsByRegion.GetValueOrDefault(region.Id)));
            if (state.RegionAllies.TryGetValue(region.Id, out var ally) && ally == playerId) score += w.Ally;
            if (GameDecider.HasAgentInRegion(state, playerId, region.Id)) score += w.RegionPresence;   // soft term
        }

        score += Value(me.Resources, w);   // soft valuation of hoarding resources
        // Cancels the influence counted by Value above, so influence held after finishing the year
        // adds nothing.
        if (me.IsDoneForYear) score -= me.Resources.Influence * w.Influence;   // stranded influence

        // card potential — the hand's reveal value and unplaced agents count only before reveal;
        // every owned card adds its expected yield over the remaining years, discounted by
        // the chance of drawing it.
        if (!me.HasRevealed)
        {
            score += me.Hand.Sum(c => Value(c.RevealResources, w)) + me.AgentsAvailable * w.UnplacedAgent;
        }
        // Clamped so that after the final year, card yield is zero rather than negative.
        var yearsLeft = Math.Max(0, state.Config.YearsPerGame - state.Year);
        var ownedCards = me.DrawPile.Concat(me.Hand).Concat(me.PlayArea).Concat(me.DiscardPile).ToList();
        // Chance a card reaches hand: hand size 5 with 20 cards gives 0.25. Fewer cards than the
        // hand size clamps to 1. An empty deck is divided by 1, not 0.
        var drawChance = Math.Min(1.0, state.Config.HandSize / (double)Math.Max(1, ownedCards.Count));
        score += w.CardYield * yearsLeft * drawChance * ownedCards.Sum(c => YieldPerDraw(c, w));

        score += EventValue(state, me, w);   // the year event
        return score;
    }

    /// Resources for revealing plus the value of the card's best available action.
    static double YieldPerDraw(Card card, EvaluatorWeights w)
        => Value(card.RevealResources, w)
           + card.AvailableActions.Select(a => ActionValue(a, w)).DefaultIfEmpty(0).Max();

    static double ActionValue(GameAction a, EvaluatorWeights w)
        => Value(a.Gain, w) - Value(a.Cost, w) + a.Troops * w.Troops + a.Influence * w.Influence;

    /// Strength up to one past the strongest rival is weighted as contested; the rest is surplus.
    static double TrackValue(EvaluatorWeights w, int mine, IEnumerable<int> theirs)
    {
        var strongest = theirs.DefaultIfEmpty(0).Max();
        // Mine 7 against a strongest rival of 4 gives 5 contested and 2 surplus. With no rivals,
        // only 1 point counts as contested.
        var decisive = Math.Min(mine, strongest + 1);
        return decisive * w.ContestedStrength + (mine - decisive) * w.SurplusStrength;
    }

    static double EventValue(GameState state, PlayerState me, EvaluatorWeights w)
    {
        switch (state.Board.CurrentEvent)
        {
            case { Kind: YearEventKind.GatherResources } s:
                return s.Regions.Any(r => GameDecider.HasAgentInRegion(state, me.Id, r)) ? Value(s.Gain, w) : 0;

            case { Kind: YearEventKind.Invasion } s:
                var committed = state.InvasionTroops.GetValueOrDefault(me.Id);
                var total = state.InvasionTroops.Values.Sum();
                var strongest = state.InvasionTroops.Values.DefaultIfEmpty(0).Max();
                if (total >= s.InvasionStrength)                       // repelled: reward for the leader(s)
                    return committed > 0 && committed == strongest
                        ? s.RepelReward * w.ContestedStrength * s.Regions.Count   // each tied leader earns the reward per region
                        : 0;
                // Counts invasion regions where this player holds influence, whatever troops were
                // committed.
                var exposedRegions = s.Regions.Count(r => me.InfluenceByRegion.GetValueOrDefault(r) > 0);
                return committed * w.InvasionEffort - s.FailurePenalty * w.ContestedStrength * exposedRegions;
        }
        return 0;
    }
}
