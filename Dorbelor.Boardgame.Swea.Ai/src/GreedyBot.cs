using Dorbelor.Boardgame.Swea.Commands;
using Dorbelor.Boardgame.Swea.Determinism;
using Dorbelor.Boardgame.Swea.Engine;
using Dorbelor.Boardgame.Swea.State;

namespace Dorbelor.Boardgame.Swea.Ai;

/// <summary>
/// Looks one command ahead: plays each legal command on the current state and keeps the one whose
/// result <see cref="StateEvaluator"/> scores best for the active player. Ties are broken by the
/// bot's own seeded generator, so the same seed and states give the same choices.
/// </summary>
public sealed class GreedyBot(int seed) : IPlayerBot
{
    private DeterministicRandom _rng = DeterministicRandom.FromSeed(seed);

    public IGameCommand Choose(GameState state, IReadOnlyList<IGameCommand> legal)
    {
        string me = state.ActivePlayerId ?? throw new InvalidOperationException("No active player to choose for.");
        // Folded as GameDecider.DecideEndYear folds its own events.
        double[] scores = [.. legal.Select(c => StateEvaluator.Score(GameDecider.Decide(state, c).Aggregate(state, GameReducer.Apply), me))];
        double best = scores.Max();
        IGameCommand[] bestCommands = [.. legal.Where((_, i) => scores[i] == best)];
        (_rng, int index) = _rng.NextInt(bestCommands.Length);
        return bestCommands[index];
    }
}
