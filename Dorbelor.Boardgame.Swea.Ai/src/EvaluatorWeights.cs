namespace Dorbelor.Boardgame.Swea.Ai;

/// <summary>
/// The weights <see cref="StateEvaluator"/> gives each part of a state: victory points count most,
/// region strength and allies next, resources and card potential least.
/// </summary>
public sealed record EvaluatorWeights(
    double Grain,
    double Iron,
    double Silver,
    double Troops,
    double Influence,
    double VictoryPoint,
    double Ally,
    double RegionPresence,
    double UnplacedAgent,
    double CardYield,
    double ContestedStrength,
    double SurplusStrength,
    double InvasionEffort)
{
    public static EvaluatorWeights Default { get; } = new(
        Grain: 0.3,
        Iron: 0.4,
        Silver: 0.5,
        Troops: 0.6,
        Influence: 1.5,
        VictoryPoint: 10,
        Ally: 2,
        RegionPresence: 0.5,
        UnplacedAgent: 1,
        CardYield: 1,
        ContestedStrength: 2,
        SurplusStrength: 0.2,
        InvasionEffort: 1);
}
