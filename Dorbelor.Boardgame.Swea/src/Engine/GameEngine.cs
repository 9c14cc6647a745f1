using Dorbelor.Boardgame.Swea.State;
using Dorbelor.Boardgame.Swea.Events;
using Dorbelor.Boardgame.Swea.Commands;

namespace Dorbelor.Boardgame.Swea.Engine;

/// <summary>
/// Pure engine: event-sourced game of "SWEA".
///
/// Public API:
/// - <see cref="GameEngine.Empty"/> – initial blank engine instance
/// - <see cref="GameEngine.Rehydrate(System.Collections.Generic.IEnumerable{IGameEvent})"/> – rebuilds state from an event log by folding it through the reducer and building a new engine
/// - <see cref="GameEngine.State"/> – current GameState
/// - <see cref="GameEngine.Log"/> – read-only list of events that have been appended to the log so far
/// - <see cref="GameEngine.Execute"/> – decides a command, appends the resulting event(s), and reduces the state
/// </summary>
public sealed class GameEngine
{
    private readonly List<IGameEvent> _log = new();

    private GameEngine(GameState? state)
    {
        State = state;
    }

    /// <summary>
    /// Null until the first event is applied; the reducer receives null then.
    /// </summary>
    public GameState? State { get; private set; }

    public IReadOnlyList<IGameEvent> Log => _log;

    public static GameEngine Empty() => new(null);

    public static GameEngine Rehydrate(IEnumerable<IGameEvent> events)
    {
        // Starts from null, as Empty does, so replay and live play share a start.
        var engine = new GameEngine(null);
        foreach (var e in events)
        {
            engine._log.Add(e);
            engine.State = GameReducer.Apply(engine.State, e);
        }

        return engine;
    }

    public IReadOnlyList<IGameEvent> Execute(IGameCommand command)
    {
        // Decide sees the state before this command; an empty result changes nothing.
        var newEvents = GameDecider.Decide(State, command);
        foreach (var e in newEvents)
        {
            _log.Add(e);
            // Applied in logged order, matching Rehydrate, so replaying the log rebuilds this
            // state.
            State = GameReducer.Apply(State, e);
        }

        return newEvents;
    }
}
