using Dorbelor.Boardgame.Swea.Commands;
using Dorbelor.Boardgame.Swea.Determinism;
using Dorbelor.Boardgame.Swea.State;

namespace Dorbelor.Boardgame.Swea.Ai;

/// <summary>
/// Picks one of the legal commands uniformly; the same seed and states give the same choices.
/// </summary>
public sealed class RandomBot(int seed) : IPlayerBot
{
    private DeterministicRandom _rng = DeterministicRandom.FromSeed(seed);

    public IGameCommand Choose(GameState state, IReadOnlyList<IGameCommand> legal)
    {
        (_rng, int index) = _rng.NextInt(legal.Count);
        return legal[index];
    }
}
