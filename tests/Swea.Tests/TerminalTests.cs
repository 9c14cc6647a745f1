/*
 * Tests the terminal front end in two ways. It runs the built swea.dll as a child process with
 * output redirected, and it renders the dashboard and card prompt into Spectre.Console's
 * TestConsole. The constructor installs a 200-column test console as AnsiConsole.Console, and
 * Dispose puts the previous console back, so static rendering calls write where the assertions
 * read.
 */
using System.Diagnostics;
using Dorbelor.Boardgame.Swea.State;
using Spectre.Console;
using Spectre.Console.Testing;
using static Swea.Tests.Table;

namespace Swea.Tests;

public class TerminalTests : IDisposable
{
    private readonly IAnsiConsole _console = AnsiConsole.Console;
    private readonly TestConsole _test = new TestConsole().Width(200);

    public TerminalTests() => AnsiConsole.Console = _test;

    public void Dispose() => AnsiConsole.Console = _console;

    /// <summary>Runs the built program as CI does: no terminal, output redirected.</summary>
    private static (int ExitCode, string Output) Swea(string directory, params string[] args)
    {
        var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true, WorkingDirectory = directory };
        start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "swea.dll"));
        foreach (var arg in args) start.ArgumentList.Add(arg);
        using var process = Process.Start(start)!;
        // Standard error is read asynchronously while standard output is read to the end, so
        // neither pipe can fill up and stall the child process.
        var error = process.StandardError.ReadToEndAsync();
        string output = process.StandardOutput.ReadToEnd() + error.Result;
        process.WaitForExit();
        return (process.ExitCode, output);
    }

    [Fact]
    public void WithoutATerminalTheProgramPrintsTheBoardOnceAndExits()
    {
        // A fresh temporary directory receives the file written by --record.
        string directory = Directory.CreateTempSubdirectory("swea").FullName;
        var (exitCode, output) = Swea(directory, "--seed", "7", "--bots", "P2,P3", "--record");
        Assert.Equal(0, exitCode);
        Assert.Contains("frö 7", output);
        Assert.Contains("P2 🤖", output);
        Assert.Contains("Icke-interaktiv terminal", output);
        // The recording is named after the seed, and its first line is the InitializeGame command.
        Assert.StartsWith("{\"type\":\"InitializeGame\",\"Seed\":7", File.ReadAllText(Path.Combine(directory, "swea-seed7.jsonl")));

        // Naming a player that is not in the game as a bot gives an error message instead of
        // starting.
        Assert.Contains("Okänd spelare 'P9'", Swea(directory, "--bots", "P9").Output);
        Assert.StartsWith("swea ", Swea(directory, "--version").Output);
    }

    [Fact]
    public void TheBoardShowsThePlayersTheEventAndTheActiveHand()
    {
        var engine = Start("evt-god-skord", [.. Enumerable.Repeat(Prast, 10)]);
        // Listing P2 as a bot seat is what makes the 🤖 mark appear.
        Dashboard.Render(engine.State!, ["P2"]);

        Assert.Contains("▶ P1", _test.Output);
        Assert.Contains("P2 🤖", _test.Output);
        Assert.Contains("God skörd", _test.Output);
        Assert.Contains("P1s hand", _test.Output);
        Assert.Contains("Präst", _test.Output);
    }

    [Fact]
    public void PickingFromIdenticalCopiesReturnsTheCardAtTheChosenPosition()
    {
        // "with { }" makes a second, separate object that still compares equal, so only
        // Assert.Same can tell the positions apart.
        Card[] hand = [Bonde, Bonde with { }, Prast];
        _test.Interactive();
        // The down arrow moves the selection from position 0 to 1 before Enter confirms it.
        _test.Input.PushKey(ConsoleKey.DownArrow);
        _test.Input.PushKey(ConsoleKey.Enter);

        Assert.Same(hand[1], CardPrompt.Pick("Kort", hand, c => c.Name));
    }
}
