namespace Dorbelor.Boardgame.Swea.State;

/// <summary>
/// A location in the board. Where gold is printed, where regions charge
/// for passing through, where characters are recruited and artifacts are
/// brought, what end-of-year failure cost the player's standing.
/// </summary>
/// <param name="Id">Stable identifier (e.g. "loc_farm_of_ready").</param>
/// <param name="Name">Display name.</param>
/// <param name="RegionId">Region this location sits in; null for an organization's location.</param>
/// <param name="OrganizationId">Owning organization, if any.</param>
/// <param name="CardColor">Colour an action must be performed with.</param>
/// <param name="Actions">
/// The actions a player may attempt here. Chen-Ya: any one (failure
/// costs a wound). No-dachi: as Chen-Ya but special actions cost two
/// actions. College of Grey Warding: main action (trade — failure costs
/// every languishing character here) or special action (return to
/// faction). Skull Squarewort Warehouse: main action (redirect to any
/// location, gold cost) or special action (search the recruitment pool).
/// A location may offer more than one option.
/// </param>
/// <param name="RowCost">Extra resource cost to stay here past the region's free minimum (Capital).</param>
/// <param name="Text">Optional rules text for the possible actions.</param>
/// <param name="ChargesRegionCost">
/// Whether moving to this location triggers the per-standing gold-or-star
/// charge of its region. Every ordinary location charges; Skull
/// Squarewort Warehouse is "freely accessible" and does not.
/// </param>
public sealed record Location(
    string Id,
    string Name,
    string? RegionId,
    CardColor CardColor,
    IReadOnlyList<GameAction> Actions,
    Resources RowCost = default,
    string Text = "",
    bool ChargesRegionCost = true,
    string? OrganizationId = null
)
{
    /// <summary>
    /// Extra cost for this location beyond the fixed action cost:
    /// the region entry charge plus any location-specific premium.
    /// <paramref name="regionAllies"/> maps a region to the player
    /// holding its ally; if that is <paramref name="player"/> they
    /// arrive in standing two.
    /// </summary>
    public Resources ExtraCost(
        IReadOnlyList<Region> regions,
        PlayerState player,
        IReadOnlyDictionary<string, string> regionAllies
    )
    {
        // Locations that skip the region charge, or have no region, pay only their own premium,
        // and the region list is never searched for them.
        if (RegionId is null || !ChargesRegionCost) return RowCost;
        // First throws if no region carries this Id, so the list passed in must contain this
        // location's region.
        Region region = regions.First(r => r.Id == RegionId);
        // Holding the region's ally gives standing two; otherwise the stored standing is capped at
        // one and a missing entry counts as zero, so a standing of 4 without the ally still pays
        // the low-standing cost.
        int standing = regionAllies.TryGetValue(RegionId, out string? ally) && ally == player.Id
            ? 2
            : Math.Min(player.StandingByRegion.GetValueOrDefault(RegionId), 1);
        // Only resources are summed; the region's star cost is not added here.
        return region.CostAtStanding(standing) + RowCost;
    }

    /// <summary>
    /// Full cost of an <paramref name="chosenAction"/> here: the action's
    /// own cost plus <see cref="ExtraCost"/>. The chosen action is
    /// required because locations may offer several options.
    /// </summary>
    public Resources TotalCost(
        IReadOnlyList<Region> regions,
        PlayerState player,
        IReadOnlyDictionary<string, string> regionAllies,
        GameAction chosenAction
    ) => chosenAction.Cost + ExtraCost(regions, player, regionAllies);
}
