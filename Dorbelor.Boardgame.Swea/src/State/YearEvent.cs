namespace Dorbelor.Boardgame.Swea.State;

/// <summary>
/// One step of the year deck.
/// </summary>
/// <param name="Id">Stable identifier used by commands and logs.</param>
/// <param name="Name">Display name.</param>
/// <param name="Kind">Harvest, relief, trouble or invasion.</param>
/// <param name="Description">Verbatim rules text.</param>
/// <param name="RegionIds">Affected regions, in order.</param>
/// <param name="Gain">Relief: what a player who satisfied the card gains.</param>
/// <param name="InvasionStrength">Invasion: opposing troops, in troop tokens.</param>
/// <param name="RepelReward">Invasion: VP to a player who repelled it.</param>
/// <param name="FailurePenalty">Invasion: VP to a player affected when it wasn't.</param>
public sealed record YearEvent(
    string Id,
    string Name,
    YearEventKind Kind,
    string Description = "",
    IReadOnlyList<string>? RegionIds = null,
    Resources Gain = default,
    int InvasionStrength = 0,
    int RepelReward = 0,
    int FailurePenalty = 0,
    Location? TemporaryLocation = null)
{
    /// <summary>The affected regions; empty when none are given.</summary>
    public IReadOnlyList<string> Regions => RegionIds ?? Array.Empty<string>();
}
