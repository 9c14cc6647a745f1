namespace Dorbelor.Boardgame.Swea.State;

/// <summary>
/// An amount of each resource. It also serves as the value of a location's
/// ability (how much the placed agent produces), of a settlement's levy, and
/// of a card's price.
/// </summary>
/// <param name="Grain">Grain (Korn).</param>
/// <param name="Iron">Iron (Eisen).</param>
/// <param name="Silver">Silver (Silber).</param>
/// <param name="Influence">Court influence, paid at the Royal Court.</param>
/// <param name="Troops">Troops.</param>
public readonly record struct Resources(
    int Grain = 0,
    int Iron = 0,
    int Silver = 0,
    int Influence = 0,
    int Troops = 0)
{
    /// <summary>Nothing at all.</summary>
    public static Resources Zero => default;

    /// <summary>
    /// Arithmetic is componentwise with no clamping, so a difference can go negative; for example
    /// (3,1,0) - (2,2,0) = (1,-1,0). Check IsNonNegative before accepting a result as affordable.
    /// </summary>
    public static Resources operator +(Resources a, Resources b) => new(
        a.Grain + b.Grain, a.Iron + b.Iron, a.Silver + b.Silver,
        a.Influence + b.Influence, a.Troops + b.Troops);

    public static Resources operator -(Resources a, Resources b) => new(
        a.Grain - b.Grain, a.Iron - b.Iron, a.Silver - b.Silver,
        a.Influence - b.Influence, a.Troops - b.Troops);

    public static Resources operator -(Resources r) => new(-r.Grain, -r.Iron, -r.Silver, -r.Influence, -r.Troops);

    /// <summary>
    /// Scaling by a negative number flips every sign, so r * -1 equals -r.
    /// </summary>
    public static Resources operator *(Resources r, int scalar) => new(
        r.Grain * scalar, r.Iron * scalar, r.Silver * scalar,
        r.Influence * scalar, r.Troops * scalar);

    /// <summary>True when every component is non-negative.</summary>
    public bool IsNonNegative => Grain >= 0 && Iron >= 0 && Silver >= 0 && Influence >= 0 && Troops >= 0;
}
