using System.Collections.Generic;
using System.Linq;

internal sealed record GameSetup(int Seed, IReadOnlyList<SeatKind> Seats)
{
    /// <summary>
    /// Seed the start menu starts with until the user changes it.
    /// </summary>
    public const int DefaultSeed = 42;

    /// <summary>Generated from <see cref="Seats"/> — each seat is its own player.</summary>
    public IReadOnlyList<string> PlayerIds =>
        [.. Seats.Select((_, seat) => $"P{seat + 1}")];
}
