/*
 * Rules tests on two-player tables. They cover graduated influence costs and when raising
 * influence is allowed, ally takeover and its cheaper entry, the limits on standing, and troop
 * moves that cost influence. Setups use the Rich config so prices rarely block a rule under test.
 */
using Dorbelor.Boardgame.Swea.Commands;
using Dorbelor.Boardgame.Swea.Content;
using Dorbelor.Boardgame.Swea.Engine;
using Dorbelor.Boardgame.Swea.Events;
using Dorbelor.Boardgame.Swea.State;
using static Swea.Tests.Table;

namespace Swea.Tests;

public class RulesTests
{
    [Fact]
    public void RaisingInfluenceCostsMoreEachLevelAndNeedsAnAgentInTheRegion()
    {
        var engine = Start("evt-skanninge-mote", [.. Enumerable.Repeat(Prast, 10)], Rich);
        engine.Execute(new PlaceAgent("P1", "card-prast", "loc-evt-skanninge-mote"));
        // Even with an agent in Östergötland, raising influence is rejected before P1 has
        // revealed.
        Assert.Throws<InvalidOperationException>(() => engine.Execute(new GainInfluence("P1", "reg-ostergotland", 1)));
        engine.Execute(new EndTurn());
        engine.Execute(new RevealCards("P2"));
        engine.Execute(new EndTurn());
        engine.Execute(new RevealCards("P1"));
        // 10 to start, +2 at the meeting, +1 for each of the four revealed priests.
        Assert.Equal(16, Player(engine, "P1").Resources.Influence);

        // P1 has no agent in Gotland.
        Assert.Throws<InvalidOperationException>(() => engine.Execute(new GainInfluence("P1", "reg-gotland", 1)));
        engine.Execute(new GainInfluence("P1", "reg-ostergotland", 1));
        // The first level costs 1, taking 16 to 15, and the second (next) costs 2, taking 15 to
        // 13.
        Assert.Equal(15, Player(engine, "P1").Resources.Influence);
        engine.Execute(new GainInfluence("P1", "reg-ostergotland", 1));
        Assert.Equal(13, Player(engine, "P1").Resources.Influence);
        // Levels 3, 4 and 5 cost 12; a sixth level would cost 6 more than is left.
        engine.Execute(new GainInfluence("P1", "reg-ostergotland", 3));
        Assert.Throws<InvalidOperationException>(() => engine.Execute(new GainInfluence("P1", "reg-ostergotland", 1)));

        var p1 = Player(engine, "P1");
        // Five levels cost 1 + 2 + 3 + 4 + 5 = 15 of the 16, leaving 1.
        Assert.Equal((5, 1), (p1.InfluenceByRegion["reg-ostergotland"], p1.Resources.Influence));
        // One point for the influence, one for the strongest presence.
        Assert.Equal(2, p1.VictoryPoints);
        // Holding the most influence in the region makes P1 its ally.
        Assert.Equal("P1", engine.State!.RegionAllies["reg-ostergotland"]);
    }

    [Fact]
    public void AnAllyIsTakenOverOnlyByMoreInfluenceAndLowersTheEntryCost()
    {
        var engine = Start("evt-god-skord", [.. Enumerable.Repeat(Prast, 10)], Rich);
        // Both agents stand in Östergötland, so both players may raise influence there.
        engine.Execute(new PlaceAgent("P1", "card-prast", "loc-soderkoping"));
        engine.Execute(new EndTurn());
        engine.Execute(new PlaceAgent("P2", "card-prast", "loc-linkoping-stift"));
        engine.Execute(new EndTurn());
        engine.Execute(new RevealCards("P1"));
        engine.Execute(new GainInfluence("P1", "reg-ostergotland", 2));
        Assert.Equal("P1", engine.State!.RegionAllies["reg-ostergotland"]);
        engine.Execute(new EndTurn());

        engine.Execute(new RevealCards("P2"));
        engine.Execute(new GainInfluence("P2", "reg-ostergotland", 2));
        // P2 only equals P1's two levels, and a tie leaves the ally with P1.
        Assert.Equal("P1", engine.State.RegionAllies["reg-ostergotland"]);
        engine.Execute(new GainInfluence("P2", "reg-ostergotland", 1));
        // A third level gives P2 strictly more, and the ally passes to P2.
        Assert.Equal("P2", engine.State.RegionAllies["reg-ostergotland"]);

        // Söderköping charges 2 iron; entering Östergötland costs 1 silver, nothing for its ally.
        Location soderkoping = Locations.Get("loc-soderkoping");
        Assert.Equal(new Resources(Iron: 2, Silver: 1), soderkoping.ExtraCost(engine.State.Board.Regions, Player(engine, "P1"), engine.State.RegionAllies));
        // As the ally, P2 pays only the location's own charge.
        Assert.Equal(new Resources(Iron: 2), soderkoping.ExtraCost(engine.State.Board.Regions, Player(engine, "P2"), engine.State.RegionAllies));
    }

    [Fact]
    public void AdjustingStandingStaysWithinItsRangeAndAloneLeavesTheEntryCost()
    {
        var engine = Start("evt-god-skord");
        engine.Execute(new AdjustStanding("P1", "reg-ostergotland", 2));
        // AdjustStanding sets the standing from zero to 2, the level at which the entry would get
        // cheaper.
        Assert.Equal(2, Player(engine, "P1").StandingByRegion["reg-ostergotland"]);
        Assert.Throws<InvalidOperationException>(() => engine.Execute(new AdjustStanding("P1", "reg-ostergotland", 1)));
        // 2 + 1 = 3 and 2 − 4 = −2 both fall outside the allowed range, so both are rejected.
        Assert.Throws<InvalidOperationException>(() => engine.Execute(new AdjustStanding("P1", "reg-ostergotland", -4)));

        // Without the region's ally, any standing pays the low-standing entry (Location.ExtraCost).
        Assert.Equal(new Resources(Iron: 2, Silver: 1),
            Locations.Get("loc-soderkoping").ExtraCost(engine.State!.Board.Regions, Player(engine, "P1"), engine.State.RegionAllies));

        // A region whose free entry starts at four still charges the two-standing cost at three.
        Region stockholm = Regions.All.Single(r => r.Id == "reg-stockholm") with { HighStandingMinimum = (Standing)4 };
        // Stockholm charges 2 silver at low standing and 1 silver at standing two.
        Assert.Equal((new Resources(Silver: 1), Resources.Zero), (stockholm.CostAtStanding(3), stockholm.CostAtStanding(4)));
    }

    [Fact]
    public void MovingMoreTroopsThanInfluenceIntoARegionCostsInfluence()
    {
        var engine = Start("evt-god-skord", [.. Enumerable.Repeat(Bonde, 5), .. Enumerable.Repeat(Borgare, 5)], Rich);
        // Year 1: an agent in Närke, then one level of influence there.
        engine.Execute(new PlaceAgent("P1", "card-bonde", "loc-nora-berg"));
        engine.Execute(new EndTurn());
        engine.Execute(new RevealCards("P2"));
        engine.Execute(new EndTurn());
        engine.Execute(new RevealCards("P1"));
        engine.Execute(new GainInfluence("P1", "reg-narke", 1));
        FinishYear(engine);

        // Year 2: P2 opens; P1 musters two troops at Örebro Hus and marches them into Närke.
        engine.Execute(new StartYear());
        engine.Execute(new DrawCards());
        engine.Execute(new RevealCards("P2"));
        engine.Execute(new EndTurn());
        // Before any muster P1 has no troop moves, so the move is rejected.
        Assert.Throws<InvalidOperationException>(() => engine.Execute(new MoveTroops("P1", "reg-narke", 1)));
        engine.Execute(new PlaceAgent("P1", "card-borgare", "loc-orebro-hus"));
        // Örebro Hus musters two: troops go from the Rich 3 to 5, and two moves open.
        Assert.Equal((5, 2), (Player(engine, "P1").Resources.Troops, engine.State!.TroopMovesLeft));

        var moved = Assert.Single(engine.Execute(new MoveTroops("P1", "reg-narke", 2)).OfType<TroopsMoved>());
        // Two troops against one level of influence costs the one level.
        Assert.Equal(1, moved.InfluenceLost);
        var p1 = Player(engine, "P1");
        // Losing that level also drops P1's Närke standing to −1; the pool keeps 5 − 2 = 3 troops.
        Assert.Equal((2, 0, -1, 3), (p1.TroopsByRegion["reg-narke"], p1.InfluenceByRegion["reg-narke"], p1.StandingByRegion["reg-narke"], p1.Resources.Troops));
        // A further move after the two-troop march is rejected.
        Assert.Throws<InvalidOperationException>(() => engine.Execute(new MoveTroops("P1", "reg-uppland", 1, "reg-narke")));
    }
}
