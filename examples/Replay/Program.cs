/*
 * Replays the command log named by the single argument, prints the seed, year, phase and event
 * count it reached, and prints each player's summary from the event log only when that log holds a
 * GameEnded event.
 */
using Dorbelor.Boardgame.Swea.Events;
using Dorbelor.Boardgame.Swea.Reporting;

// Replays a game recorded by `swea --record` and prints where it got to and, for a finished
// game, each player's summary.
if (args.Length != 1)
{
    Console.Error.WriteLine("Användning: dotnet run --project examples/Replay -- <fil.jsonl>");
    // A wrong argument count exits with 1; the normal paths below return 0.
    return 1;
}

var engine = CommandLog.Replay(CommandLog.Read(File.ReadLines(args[0])));
// A null state means nothing was replayed, so this throws.
var state = engine.State ?? throw new InvalidOperationException("Filen innehåller inga drag.");
Console.WriteLine($"Frö {state.Seed}: år {state.Year} av {state.Config.YearsPerGame}, fas {state.Phase}, {engine.Log.Count} händelser.");

if (!engine.Log.OfType<GameEnded>().Any())
{
    Console.WriteLine("Spelet är inte avslutat.");
    return 0;
}

var summary = GameSummary.FromLog(engine.Log);
foreach (var p in summary.Players)
{
    Console.WriteLine($"{p.PlayerId} (säte {p.Seat}): {p.VictoryPoints} VP{(p.Won ? ", vinnare" : "")}; " +
        $"platser använda {p.LocationsUsed.Count}, köpta kort {p.CardsBought.Count}, avslöjanden {p.Reveals}, " +
        $"inflytande höjt {p.InfluenceRaised}, trupper flyttade {p.TroopsMoved}, trupper mot anfall {p.TroopsVsInvaders}");
}
return 0;
