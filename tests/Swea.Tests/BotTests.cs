/*
 * Plays whole four-seat games with GreedyBot and RandomBot, and checks three things: each bot
 * picks only from the legal list, each game ends exactly once, and the same seed gives the same
 * command lines again. PlayBots drives the years in the engine's order: StartYear and DrawCards,
 * then bot moves while the phase is Placement and someone is active, then EndYear. A last test
 * checks that the greedy bot prefers victory points.
 */
using Dorbelor.Boardgame.Swea.Ai;
using Dorbelor.Boardgame.Swea.Commands;
using Dorbelor.Boardgame.Swea.Engine;
using Dorbelor.Boardgame.Swea.Events;
using Dorbelor.Boardgame.Swea.Reporting;
using Dorbelor.Boardgame.Swea.State;
using static Swea.Tests.Table;

namespace Swea.Tests;

public class BotTests
{
    /// <summary>Every seat a bot, driven as the terminal program drives its bot seats.</summary>
    private static (GameEngine Engine, IReadOnlyList<string> Lines) PlayBots(int seed, Func<int, IPlayerBot> create)
    {
        string[] players = ["P1", "P2", "P3", "P4"];
        // Each seat's bot gets its own seed from the game seed and its seat index; seed 7 gives P1
        // 217, P2 218, P3 219 and P4 220.
        var bots = players.Select((id, seat) => (id, bot: create(seed * 31 + seat))).ToDictionary(x => x.id, x => x.bot);
        var engine = GameEngine.Empty();
        var lines = new List<string>();
        void Run(IGameCommand command)
        {
            engine.Execute(command);
            lines.Add(CommandLog.ToLine(command));
        }

        Run(new InitializeGame(seed, players));
        while (engine.State!.Phase != GamePhase.Ended)
        {
            Run(new StartYear());
            Run(new DrawCards());
            // The pattern binds the active id so the matching bot can be looked up, and the loop
            // stops once no player is active.
            while (engine.State.Phase == GamePhase.Placement && engine.State.ActivePlayerId is { } active)
            {
                var legal = GameDecider.LegalCommands(engine.State);
                var command = bots[active].Choose(engine.State, legal);
                Assert.Contains(command, legal);
                Run(command);
            }
            Run(new EndYear());
        }
        return (engine, lines);
    }

    [Fact]
    public void GreedyBotsPlayAWholeGame()
    {
        var (engine, lines) = PlayBots(7, seed => new GreedyBot(seed));
        Assert.Single(engine.Log.OfType<GameEnded>());
        Assert.Contains(lines, l => l.Contains("\"PlaceAgent\""));
        // Fresh bots on the same seed must write identical lines, which needs both the engine and
        // the bots' generators to be deterministic.
        Assert.Equal(lines, PlayBots(7, seed => new GreedyBot(seed)).Lines);
    }

    [Fact]
    public void RandomBotsPlayAWholeGame()
    {
        var (engine, lines) = PlayBots(3, seed => new RandomBot(seed));
        Assert.Single(engine.Log.OfType<GameEnded>());
        Assert.Equal(lines, PlayBots(3, seed => new RandomBot(seed)).Lines);
    }

    [Fact]
    public void AGreedyBotPrefersAMoveThatGainsVictoryPoints()
    {
        // P1's agent at the meeting and both reveals leave P1 active with pooled influence and an
        // agent in Östergötland.
        var engine = Start("evt-skanninge-mote", [.. Enumerable.Repeat(Prast, 10)], Rich);
        engine.Execute(new PlaceAgent("P1", "card-prast", "loc-evt-skanninge-mote"));
        engine.Execute(new EndTurn());
        engine.Execute(new RevealCards("P2"));
        engine.Execute(new EndTurn());
        engine.Execute(new RevealCards("P1"));

        IGameCommand gain = new GainInfluence("P1", "reg-ostergotland", 2);
        Assert.Same(gain, new GreedyBot(1).Choose(engine.State!, [new EndTurn(), gain]));
        // Giving both orders and checking with Assert.Same shows the bot picks the gain by its
        // score, not by its place in the list.
        Assert.Same(gain, new GreedyBot(1).Choose(engine.State!, [gain, new EndTurn()]));
    }
}
