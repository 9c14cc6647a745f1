/*
 * Checks the reporting layer. Every command type must round-trip through CommandLog's one-line
 * JSON. A recorded game must replay, and a rehydrated event log must rebuild, to the same state.
 * GameSummary and YearStats must describe a finished game correctly.
 */
using System.Text.Json;
using Dorbelor.Boardgame.Swea.Commands;
using Dorbelor.Boardgame.Swea.Engine;
using Dorbelor.Boardgame.Swea.Events;
using Dorbelor.Boardgame.Swea.Reporting;
using static Swea.Tests.Table;

namespace Swea.Tests;

public class ReportingTests
{
    /// <summary>
    /// States are compared as serialized JSON so nested collections count by content.
    /// </summary>
    private static string Json(object? state) => JsonSerializer.Serialize(state);

    [Fact]
    public void EveryCommandTypeIsWrittenAndReadBack()
    {
        IGameCommand[] commands =
        [
            new InitializeGame(7, ["P1", "P2"], Rich), new StartYear(), new DrawCards(), new EndYear(), new EndTurn(),
            new PlaceAgent("P1", "card-munk", "loc-visby", 1, 0, true), new RevealCards("P1", new Dictionary<string, int> { ["card-munk"] = 1 }),
            new BuyCard("P1", "card-drang"), new GainInfluence("P1", "reg-narke", 1), new MoveTroops("P1", "reg-narke", 2, "reg-uppland"),
            new RepelInvaders("P1", 1), new AdjustStanding("P1", "reg-narke", -1),
        ];
        // Reflection finds every IGameCommand class in its assembly, so adding a command type
        // fails this test until an instance is added to the array above.
        var commandTypes = typeof(IGameCommand).Assembly.GetTypes().Where(t => t.IsClass && typeof(IGameCommand).IsAssignableFrom(t));
        Assert.Equal(commandTypes.Select(t => t.Name).Order(), commands.Select(c => c.GetType().Name).Order());

        foreach (var command in commands)
        {
            string line = CommandLog.ToLine(command);
            // Each line must open with the type name, which lets FromLine pick the command type.
            Assert.StartsWith($"{{\"type\":\"{command.GetType().Name}\"", line);
            var back = CommandLog.FromLine(line);
            Assert.Equal(command.GetType(), back.GetType());
            // Writing the read-back command must give the identical line, so no field is lost on
            // the way.
            Assert.Equal(line, CommandLog.ToLine(back));
        }
    }

    [Fact]
    public void ARecordedGameReplaysToTheSameState()
    {
        var (engine, commands) = PlayWholeGame(11);
        // The trailing empty string stands for a file that ends in a newline, which Read has to
        // accept.
        var lines = commands.Select(CommandLog.ToLine).Append("");

        var replayed = CommandLog.Replay(CommandLog.Read(lines));
        Assert.Equal(engine.Log.Count, replayed.Log.Count);
        Assert.Equal(Json(engine.State), Json(replayed.State));
    }

    [Fact]
    public void RehydratingTheLogRebuildsTheLiveState()
    {
        var (engine, _) = PlayWholeGame(5);
        Assert.Equal(Json(engine.State), Json(GameEngine.Rehydrate(engine.Log).State));
    }

    [Fact]
    public void AFinishedGameIsSummarisedAndWrittenAsCsv()
    {
        var (engine, _) = PlayWholeGame(7);
        var ended = engine.Log.OfType<GameEnded>().Single();

        var summary = GameSummary.FromLog(engine.Log);
        // With seed 7 and three seats the game runs its full 8 years without ending early.
        Assert.Equal((7, 8, false), (summary.Seed, summary.Years, summary.EndedEarly));
        Assert.Equal([1, 2, 3], summary.Players.Select(p => p.Seat));
        Assert.Equal(ended.Winners, summary.Players.Where(p => p.Won).Select(p => p.PlayerId));
        // Each AgentPlaced event counts once among the locations a player used.
        Assert.Equal(engine.Log.OfType<AgentPlaced>().Count(), summary.Players.Sum(p => p.LocationsUsed.Count));
        // A log cut before its GameEnded event cannot be summarised.
        Assert.Throws<InvalidOperationException>(() => GameSummary.FromLog(engine.Log.Take(10)));

        string[] csv = YearStats.ToCsv(YearStats.FromLog(engine.Log)).TrimEnd('\n').Split('\n');
        Assert.Equal(string.Join(',', YearStats.Columns), csv[0]);
        // A header plus one row per year for each player: 1 + 8 × 3 = 25 lines.
        Assert.Equal(1 + 8 * 3, csv.Length);
        // The last row belongs to the last seat in the last year.
        Assert.StartsWith("8,P3,", csv[^1]);
    }
}
