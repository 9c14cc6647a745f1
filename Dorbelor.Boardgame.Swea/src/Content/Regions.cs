using System.Collections.Generic;
using System.Linq;
using Dorbelor.Boardgame.Swea.State;

namespace Dorbelor.Boardgame.Swea.Content;

/// <summary>The nine regions of the board, in their printed order.</summary>
public static class Regions
{
    private static Resources Silver(int amount) => new Resources(Silver: amount);
    private static Resources Grain(int amount) => new Resources(Grain: amount);

    /// <summary>
    /// Raising influence is paid in pooled court influence, one per level (graduated by
    /// GameDecider).
    /// </summary>
    private static Resources OneInfluence => new Resources(Influence: 1);

    /// <summary>
    /// Locations and year events refer to these through RegionId. Entering at low standing costs
    /// a little grain or silver; holding the region's ally (standing two) costs less or nothing.
    /// </summary>
    public static IReadOnlyList<Region> All { get; } =
    [
        new Region("reg-uppland", "Uppland", Grain(1), default, Standing.High, false, 0, 0, OneInfluence),
        new Region("reg-stockholm", "Stockholm", Silver(2), Silver(1), Standing.High, false, 1, 0, OneInfluence),
        new Region("reg-sodermanland", "Södermanland", Grain(1), default, Standing.High, false, 2, 0, OneInfluence),
        new Region("reg-ostergotland", "Östergötland", Silver(1), default, Standing.High, false, 3, 0, OneInfluence),
        new Region("reg-smaland", "Småland", Grain(1), default, Standing.High, false, 4, 0, OneInfluence),
        new Region("reg-gotland", "Gotland", Silver(1), default, Standing.High, false, 5, 0, OneInfluence),
        new Region("reg-vastergotland", "Västergötland", Grain(1), default, Standing.High, false, 6, 0, OneInfluence),
        new Region("reg-narke", "Närke", Grain(1), default, Standing.High, false, 7, 0, OneInfluence),
        new Region("reg-vastmanland", "Västmanland", Silver(1), default, Standing.High, false, 8, 0, OneInfluence)
    ];

    /// <summary>
    /// Must stay below All, since static initializers run in textual order.
    /// </summary>
    public static IReadOnlyList<string> Ids { get; } = [.. All.Select(r => r.Id)];
}
