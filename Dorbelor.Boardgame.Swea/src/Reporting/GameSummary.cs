/*
 * Reduces a finished game's event log to one summary in a single pass. The seed, seat order and
 * year limit come from GameInitialized, and the scores and winners come from GameEnded.
 * Placements, purchases, reveals and gains are tallied by player id along the way, then joined in
 * seat order.
 */
using Dorbelor.Boardgame.Swea.Engine;
using Dorbelor.Boardgame.Swea.Events;
using Dorbelor.Boardgame.Swea.State;

namespace Dorbelor.Boardgame.Swea.Reporting;

/// <summary>
/// One finished game, reduced from its log.
/// </summary>
public sealed record GameSummary(
    int Seed,
    int Years,
    bool EndedEarly,
    IReadOnlyList<PlayerSummary> Players)
{
    public static GameSummary FromLog(IEnumerable<IGameEvent> log)
    {
        GameInitialized? init = null;
        GameEnded? ended = null;
        var years = 0;

        // Only these two are keyed up front, when GameInitialized arrives, so every seat gets a
        // list even if it stays empty. An AgentPlaced or CardBought for an id not yet seated
        // throws KeyNotFoundException.
        var locations = new Dictionary<string, List<string>>();
        var cards = new Dictionary<string, List<string>>();
        var reveals = new Dictionary<string, int>();
        var influence = new Dictionary<string, int>();
        var troops = new Dictionary<string, int>();
        var invaders = new Dictionary<string, int>();

        foreach (var e in log)
        {
            switch (e)
            {
                case GameInitialized i:
                    init = i;
                    foreach (var id in i.PlayerIds)
                    {
                        locations[id] = [];
                        cards[id] = [];
                    }
                    break;
                // Keeps the last year number started, not a count: YearStarted 1, 2, 3 leaves 3.
                case YearStarted y: years = y.Year; break;
                case AgentPlaced a: locations[a.PlayerId].Add(a.LocationId); break;
                case CardBought c: cards[c.PlayerId].Add(c.Card.Id); break;
                case CardsRevealed r: reveals[r.PlayerId] = reveals.GetValueOrDefault(r.PlayerId) + 1; break;
                // Only gains count, so an InfluenceGained of -2 between +3 and +1 leaves the total
                // at 4.
                case InfluenceGained g when g.Amount > 0:
                    influence[g.PlayerId] = influence.GetValueOrDefault(g.PlayerId) + g.Amount; break;
                case TroopsMoved m:
                    // Troops are summed as given, whatever the sign of Amount.
                    troops[m.PlayerId] = troops.GetValueOrDefault(m.PlayerId) + m.Amount; break;
                case InvadersOpposed o:
                    invaders[o.PlayerId] = invaders.GetValueOrDefault(o.PlayerId) + o.Amount; break;
                case GameEnded g: ended = g; break;
            }
        }

        // Both ends are required, and events after GameEnded are still tallied.
        if (init is null || ended is null)
            throw new InvalidOperationException("The log is not a finished game.");

        // PlayerIds is the seat order, numbered from one; a score table reads left to right by it.
        var seats = init.PlayerIds
            .Select((id, seat) => new PlayerSummary(
                id,
                seat + 1,
                ended.VictoryPoints.GetValueOrDefault(id),
                ended.Winners.Contains(id),
                locations[id],
                cards[id],
                reveals.GetValueOrDefault(id),
                influence.GetValueOrDefault(id),
                troops.GetValueOrDefault(id),
                invaders.GetValueOrDefault(id)))
            .ToList();

        // EndedEarly compares the last year reached with the configured length: with YearsPerGame
        // 5 and a last YearStarted of 3, it is true.
        return new GameSummary(init.Seed, years, years < init.Config.YearsPerGame, seats);
    }
}
