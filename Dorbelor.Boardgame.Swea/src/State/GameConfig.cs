/*
 * Holds game rule settings in an immutable record, and Default gives the standard setup, leaving
 * market size and the agent requirement for region influence at their parameter defaults.
 */
using Dorbelor.Boardgame.Swea.State;

namespace Dorbelor.Boardgame.Swea.State;

public sealed record GameConfig(
    int YearsPerGame,
    int HandSize,
    int AgentsPerPlayer,
    int VictoryPointEndThreshold,
    Resources StartingResources,
    int RecruitmentMarketSize = 5,
    bool RequireAgentForRegionInfluence = true
)
{
    public static GameConfig Default { get; } = new(
        YearsPerGame: 8,
        HandSize: 5,
        AgentsPerPlayer: 2,
        VictoryPointEndThreshold: 10,
        StartingResources: new Resources(3, 0, 3, 0, 0)
    );
}
