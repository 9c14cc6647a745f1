/*
 * Provides an immutable pseudo-random generator. Each call returns the advanced generator together
 * with its value, so callers must pass the returned state forward, and reusing an old state
 * repeats the same numbers.
 */
namespace Dorbelor.Boardgame.Swea.Determinism;

using System;
using System.Collections.Generic;
using System.Linq;

public readonly record struct DeterministicRandom(ulong State)
{
    public static DeterministicRandom FromSeed(int seed) => new((ulong)seed * 11400714819323198485UL + 1UL);

    public (DeterministicRandom Next, ulong Value) NextUInt64()
    {
        ulong z = State + 11400714819323198485UL;
        ulong n = z;
        n = (n ^ (n >> 30)) * 13787848793156543929UL;
        n = (n ^ (n >> 27)) * 10723151780598845931UL;
        n ^= n >> 31;
        return (new DeterministicRandom(z), n);
    }

    public (DeterministicRandom Next, int Value) NextInt(int maxExclusive)
    {
        ArgumentOutOfRangeException.ThrowIfNegativeOrZero(maxExclusive);
        ulong range = (ulong)maxExclusive;
        // The threshold is the largest multiple of range that is not above ulong.MaxValue. Draws
        // at or above it are thrown away and redrawn, so value % range stays unbiased.
        ulong threshold = ulong.MaxValue - (ulong.MaxValue % range);
        DeterministicRandom rng = this;
        ulong value;
        do
        {
            (rng, value) = rng.NextUInt64();
        }
        while (value >= threshold);
        return (rng, (int)(value % range));
    }

    public (DeterministicRandom Next, IReadOnlyList<T> Shuffled) Shuffle<T>(IReadOnlyList<T> source)
    {
        List<T> list = source.ToList();
        DeterministicRandom rng = this;
        // This is a Fisher–Yates shuffle run on a copy of the source. Each index i, counting down,
        // swaps with a uniform j in 0..i, and lists with zero or one element skip the loop.
        for (int i = list.Count - 1; i > 0; i--)
        {
            (rng, int j) = rng.NextInt(i + 1);
            (list[i], list[j]) = (list[j], list[i]);
        }
        return (rng, list);
    }
}
