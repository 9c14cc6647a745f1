namespace Dorbelor.Boardgame.Swea.State;

/// <summary>
/// A region of the boardgame board.
/// </summary>
/// <param name="Id">Stable identifier (e.g. "reg_grey_docks").</param>
/// <param name="Name">Display name.</param>
/// <param name="CostToLowStanding">
/// Resources required to enter this region when standing exactly one.
/// </param>
/// <param name="CostToMediumStanding">
/// Resources required to enter this region when standing exactly two.
/// </param>
/// <param name="HighStandingMinimum">
/// Storyteller-set threshold, standing three-to-five regions this
/// standing or better enter for free.
/// </param>
/// <param name="HasStarCost">
/// Whether entering at any standing requires 1 star, in addition to the
/// resources at your standing. True for Capital, Chirrburn, Luscan
/// Valley and Temple across all parts.
/// </param>
/// <param name="Order">
/// Zero-based position in the circular board; travel between regions
/// costs the circular distance (regions away, ignoring organisations).
/// Capital passed through without stopping is negotiated with its
/// guards (outside M-O-U) for free; when you stop, add the star cost.
/// </param>
/// <param name="BlockerCount">
/// Number of blocker tokens in this region's stack at category C (default).
/// Categories: <c>"A"</c> (0), <c>"B"</c> (1), <c>"C"</c> (default),
/// <c>"D"</c> (3), <c>"E"</c> (3), <c>"F"</c> (3), <c>"G"</c> (5).
/// </param>
/// <param name="InfluenceGainCost">
/// Cost of one level of influence here; raising to level k costs k times it.
/// </param>
public sealed record Region(
    string Id,
    string Name,
    Resources CostToLowStanding,
    Resources CostToMediumStanding,
    Standing HighStandingMinimum,
    bool HasStarCost,
    int Order,
    int BlockerCount,
    Resources InfluenceGainCost
)
{
    /// <summary>
    /// Total distance (in regions) between two region indices on the
    /// circular board. Circular distance is the shortest way around.
    /// </summary>
    public static int Distance(int a, int b, int count) => Math.Min(
        Math.Abs(a - b),
        count - Math.Abs(a - b)
    );

    /// <summary>
    /// Cost of entering this region at <paramref name="standing"/>
    /// (zero to five; zero or one pays the one-standing cost,
    /// <see cref="HighStandingMinimum"/> or better is free, and a standing
    /// in between pays the two-standing cost). Star entries are
    /// not resources and are paid separately by the caller.
    /// </summary>
    public Resources CostAtStanding(int standing) => standing switch
    {
        <= 1 => CostToLowStanding,
        _ when standing < (int)HighStandingMinimum => CostToMediumStanding,
        _ => Resources.Zero
    };
}
