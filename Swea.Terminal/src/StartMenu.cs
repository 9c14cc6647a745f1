/*
 * Runs an interactive console menu that builds a game setup from a seed and an ordered list of
 * seat kinds, starting from four seats with one human. Each pass redraws the menu, and choosing a
 * row edits that value in place before the loop redraws. Choosing start returns the setup and
 * choosing quit returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Spectre.Console;

internal static class StartMenu
{
    const int MinPlayers = 2;
    const int MaxPlayers = 4;

    public static GameSetup? Run()
    {
        var seed  = GameSetup.DefaultSeed;
        var seats = new List<SeatKind> { SeatKind.Human, SeatKind.GreedyBot, SeatKind.GreedyBot, SeatKind.GreedyBot };

        while (true)
        {
            AnsiConsole.Clear();
            AnsiConsole.Write(new Rule("[bold yellow]Swea[/] [grey]— nytt spel[/]").LeftJustified());
            AnsiConsole.WriteLine();

            var seedRow   = $"Frö: {seed}";
            var playersRow = $"Antal spelare: {seats.Count}";
            // Each seat row carries its "P" number, so no two rows share the same text and IndexOf
            // can find the chosen seat.
            var seatRows  = seats.Select((kind, seat) => $"P{seat + 1}: {Label(kind)}").ToList();

            var prompt  = new SelectionPrompt<string>()
                .Title("[grey]Välj en rad för att ändra den[/]")
                .PageSize(12)
                .AddChoices(["▶ Starta spelet", seedRow, playersRow, .. seatRows, "Avsluta"]);

            var command = AnsiConsole.Prompt(prompt);

            if (command == "▶ Starta spelet") return new GameSetup(seed, seats);
            if (command == "Avsluta")      return null;

            if (command == seedRow)
                seed = AnsiConsole.Prompt(new TextPrompt<int>("Frö:").DefaultValue(seed));
            else if (command == playersRow)
            {
                // Player count cycles 2→3→4→2: at four it wraps to two, dropping seats 3 and 4,
                // and growing keeps existing seats and appends greedy bots.
                var count = seats.Count == MaxPlayers ? MinPlayers : seats.Count + 1;
                seats = Enumerable.Range(0, count)
                    .Select(i => i < seats.Count ? seats[i] : SeatKind.GreedyBot)
                    .ToList();
            }
            else
            {
                var seat = seatRows.IndexOf(command);
                // Advances to the next enum value modulo the number of kinds, e.g. RandomBot (2) →
                // (3 % 3) = Human (0).
                seats[seat] = (SeatKind)(((int)seats[seat] + 1) % Enum.GetValues<SeatKind>().Length);
            }
        }
    }

    /// <summary>
    /// Any value outside the three known kinds falls back to its enum name.
    /// </summary>
    public static string Label(SeatKind kind) => kind switch
    {
        SeatKind.Human => "Människa",
        SeatKind.GreedyBot => "🤖 Bot (girig)",
        SeatKind.RandomBot => "🤖 Bot (slump)",
        _ => kind.ToString(),
    };
}
