/*
 * Runs years and a whole game on two-player tables built by Table.Start, checking resources,
 * phases, turn order, invasion outcomes and temporary locations. Commands go in the order the
 * engine requires: placements and reveals during Placement turns, then EndYear once no player is
 * active. The positional Resources values read as grain, iron, silver, influence.
 */
using Dorbelor.Boardgame.Swea.Commands;
using Dorbelor.Boardgame.Swea.Engine;
using Dorbelor.Boardgame.Swea.Events;
using Dorbelor.Boardgame.Swea.State;
using static Swea.Tests.Table;

namespace Swea.Tests;

public class EngineTests
{
    [Fact]
    public void AWholeYearRunsFromStartToScoring()
    {
        var engine = Start("evt-god-skord", [.. Enumerable.Repeat(Bonde, 10)]);
        // Start leaves year 1 in Placement with P1 to act, holding five of the ten cards in the
        // prepared pile.
        Assert.Equal((1, GamePhase.Placement, "P1"), (engine.State!.Year, engine.State.Phase, engine.State.ActivePlayerId));
        Assert.Equal(5, Player(engine, "P1").Hand.Count);

        // Vadsbo Härad in Västergötland: 1 grain to enter at low standing, +2 grain.
        engine.Execute(new PlaceAgent("P1", "card-bonde", "loc-vadsbo"));
        // Grain is 3 to start, less 1 to enter, plus 2, which makes 4; silver stays at 3.
        Assert.Equal(new Resources(4, 0, 3), Player(engine, "P1").Resources);
        engine.Execute(new EndTurn());

        engine.Execute(new RevealCards("P2"));
        engine.Execute(new BuyCard("P2", "card-drang"));
        // Both players draw from the same Bonde pile, so P2 reveals five for 3 + 5 = 8 grain and
        // pays 1 silver (3 to 2) for the Dräng.
        Assert.Equal(new Resources(8, 0, 2), Player(engine, "P2").Resources);
        Assert.Contains(Player(engine, "P2").DiscardPile, c => c.Id == "card-drang");
        engine.Execute(new EndTurn());

        engine.Execute(new RevealCards("P1"));
        engine.Execute(new EndTurn());
        // With both players placed or revealed, no one is active, which is when EndYear is
        // allowed.
        Assert.Null(engine.State.ActivePlayerId);

        var events = engine.Execute(new EndYear());
        // The gather event pays only the player with an agent in its regions.
        var gathered = Assert.Single(events.OfType<ResourcesGathered>());
        Assert.Equal(["P1"], gathered.GainByPlayer.Keys);
        Assert.Equal(GamePhase.Scoring, engine.State.Phase);
        // The four Bonde P1 reveals bring grain from 4 to 8, so the gather pays the remaining 3.
        Assert.Equal(new Resources(11, 0, 3), Player(engine, "P1").Resources);
        // Year end empties hands, gives back two agents and clears the reveal flags.
        Assert.All(engine.State.Players, p => Assert.Equal((0, 2, false), (p.Hand.Count, p.AgentsAvailable, p.HasRevealed)));
        // The first-player seat passes from P1 to P2 for the next year.
        Assert.Equal("P2", engine.State.FirstPlayerId);
    }

    [Fact]
    public void AWholeGameEndsWithItsWinners()
    {
        var (engine, _) = PlayWholeGame(7);

        var ended = Assert.Single(engine.Log.OfType<GameEnded>());
        Assert.Equal(GamePhase.Ended, engine.State!.Phase);
        // The game stops in the final configured year, not after it.
        Assert.Equal(engine.State.Config.YearsPerGame, engine.State.Year);
        Assert.Equal(GameDecider.Winners(engine.State), ended.Winners);
        Assert.NotEmpty(ended.Winners);
        // Once the game has ended, no further year can start.
        Assert.Throws<InvalidOperationException>(() => engine.Execute(new StartYear()));
    }

    [Fact]
    public void StartingAYearOutsideSetupOrScoringIsRejected()
    {
        var engine = Start("evt-god-skord");
        Assert.Throws<InvalidOperationException>(() => engine.Execute(new StartYear()));
        // During P1's placement turn, neither starting nor ending a year is accepted.
        Assert.Throws<InvalidOperationException>(() => engine.Execute(new EndYear()));
    }

    [Fact]
    public void AnInvasionMetWithEnoughTroopsIsHeldAndRewardsTheStrongest()
    {
        var engine = Start("evt-kurlandska-pirater", config: Rich);
        engine.Execute(new RevealCards("P1"));
        // Committing all three of the Rich troops holds the invasion, while two (below) does not.
        engine.Execute(new RepelInvaders("P1", 3));
        engine.Execute(new EndTurn());

        var resolved = Assert.Single(FinishYear(engine).OfType<InvasionResolved>());
        Assert.True(resolved.Repelled);
        Assert.Equal(1, Player(engine, "P1").InfluenceByRegion["reg-gotland"]);
        // The committed troops are spent, leaving none in the pool.
        Assert.Equal(0, Player(engine, "P1").Resources.Troops);
    }

    [Fact]
    public void AnInvasionLeftUnopposedFailsAndPenalisesEveryone()
    {
        var engine = Start("evt-kurlandska-pirater", config: Rich);
        engine.Execute(new RevealCards("P1"));
        engine.Execute(new RepelInvaders("P1", 2));
        engine.Execute(new EndTurn());

        var resolved = Assert.Single(FinishYear(engine).OfType<InvasionResolved>());
        Assert.False(resolved.Repelled);
        // P2 committed nothing and is penalised just the same.
        Assert.Equal(new Dictionary<string, int> { ["P1"] = -1, ["P2"] = -1 }, resolved.InfluenceDeltaByPlayer);
        // Influence never goes below zero.
        Assert.Equal(0, Player(engine, "P1").InfluenceByRegion["reg-gotland"]);
    }

    [Fact]
    public void ATemporaryLocationComesAndGoesWithItsYear()
    {
        var engine = Start("evt-skanninge-mote", [.. Enumerable.Repeat(Prast, 10)]);
        // The event's own location is added to the board while it is the current event.
        Assert.Contains(engine.State!.Board.Locations, l => l.Id == "loc-evt-skanninge-mote");

        // 1 silver for the meeting and 1 to enter Östergötland; +2 pooled influence.
        engine.Execute(new PlaceAgent("P1", "card-prast", "loc-evt-skanninge-mote"));
        Assert.Equal(new Resources(3, 0, 1, 2), Player(engine, "P1").Resources);

        FinishYear(engine);
        Assert.DoesNotContain(engine.State.Board.Locations, l => l.Id == "loc-evt-skanninge-mote");
        Assert.Null(engine.State.Board.CurrentEvent);
        // The 2 pooled influence from the meeting, and whatever the revealed priests added, do not
        // carry over the year end.
        Assert.Equal(0, Player(engine, "P1").Resources.Influence);
    }
}
