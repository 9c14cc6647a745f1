using Dorbelor.Boardgame.Swea.Determinism;
using Dorbelor.Boardgame.Swea.State;

namespace Dorbelor.Boardgame.Swea.Events;

// Every event a game will produce starts with this, so player order, the shape
// of the table, and the seed are facts recorded once rather than assumed by
// everything that reads the log later.
public sealed record GameInitialized(
    int Seed,
    IReadOnlyList<string> PlayerIds,
    GameConfig Config,
    DeterministicRandom InitialRng) : IGameEvent;
