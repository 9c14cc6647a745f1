using Dorbelor.Boardgame.Swea.Commands;
using Dorbelor.Boardgame.Swea.Content;
using Dorbelor.Boardgame.Swea.Engine;
using Dorbelor.Boardgame.Swea.Events;
using Dorbelor.Boardgame.Swea.State;

namespace Swea.Tests;

/// <summary>Test helper: sets up a table with a chosen year event and P1's draw pile, and plays turns.</summary>
internal static class Table
{
    public static Card Bonde => StartingDeck.Cards.First(c => c.Id == "card-bonde");
    public static Card Borgare => StartingDeck.Cards.First(c => c.Id == "card-borgare");
    public static Card Prast => StartingDeck.Cards.First(c => c.Id == "card-prast");

    /// <summary>Plenty of every resource, so rules tests are not stopped by prices.</summary>
    public static GameConfig Rich { get; } = GameConfig.Default with { StartingResources = new Resources(3, 3, 6, 10, 3) };

    /// <summary>
    /// A two-player game whose first event is <paramref name="eventId"/> and whose players draw
    /// from <paramref name="drawPile"/>, run to P1's first placement turn.
    /// </summary>
    public static GameEngine Start(string eventId, IReadOnlyList<Card>? drawPile = null, GameConfig? config = null)
    {
        var setup = GameEngine.Empty();
        setup.Execute(new InitializeGame(7, ["P1", "P2"], config));
        var engine = GameEngine.Rehydrate(setup.Log.Select(e => e switch
        {
            EventDeckPrepared d => d with { Deck = [EventDeck.Get(eventId), .. d.Deck.Where(x => x.Id != eventId)] },
            PlayerDeckPrepared p when drawPile is not null => p with { DrawPile = drawPile },
            _ => e,
        }));
        engine.Execute(new StartYear());
        engine.Execute(new DrawCards());
        return engine;
    }

    /// <summary>Every remaining turn of the year ends, each player revealing when they may, then the year ends.</summary>
    public static IReadOnlyList<IGameEvent> FinishYear(GameEngine engine)
    {
        while (engine.State!.ActivePlayerId is { } active)
        {
            if (GameDecider.CanRevealCards(engine.State, active)) engine.Execute(new RevealCards(active));
            engine.Execute(new EndTurn());
        }
        return engine.Execute(new EndYear());
    }

    public static PlayerState Player(GameEngine engine, string id) => engine.State!.Players.Single(p => p.Id == id);

    /// <summary>
    /// A whole game where every seat sends the first legal command, returning the engine and the
    /// commands sent.
    /// </summary>
    public static (GameEngine Engine, IReadOnlyList<IGameCommand> Commands) PlayWholeGame(int seed)
    {
        var engine = GameEngine.Empty();
        var commands = new List<IGameCommand> { new InitializeGame(seed, ["P1", "P2", "P3"]) };
        engine.Execute(commands[0]);
        while (engine.State!.Phase != GamePhase.Ended)
        {
            IGameCommand command = engine.State.Phase switch
            {
                GamePhase.Setup or GamePhase.Scoring => new StartYear(),
                GamePhase.Draw => new DrawCards(),
                _ when GameDecider.CanEndYear(engine.State) => new EndYear(),
                _ => GameDecider.LegalCommands(engine.State)[0],
            };
            engine.Execute(command);
            commands.Add(command);
        }
        return (engine, commands);
    }
}
