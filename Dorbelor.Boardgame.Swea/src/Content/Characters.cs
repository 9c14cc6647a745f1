/*
 * Defines the fixed roster of eight characters as a read-only list built once, and every character
 * is given the same one-silver action.
 */
namespace Dorbelor.Boardgame.Swea.Content;

using System.Collections.Generic;
using Dorbelor.Boardgame.Swea.State;

public static class Characters
{
    /// <summary>
    /// This property is expression-bodied, so each access builds a new GameAction and each
    /// Character constructor call gets its own instance.
    /// </summary>
    private static GameAction OneSilver => new("+1 Silver", default, new Resources(0, 0, 1, 0, 0));

    public static IReadOnlyList<Character> All { get; } =
    [
        new Character("chr-jarlen", "Jarlen", OneSilver),
        new Character("chr-biskopen", "Biskopen", OneSilver),
        new Character("chr-lagmannen", "Lagmannen", OneSilver),
        new Character("chr-marsken", "Marsken", OneSilver),
        new Character("chr-drotsen", "Drotsen", OneSilver),
        new Character("chr-hovdingen", "Hövdingen", OneSilver),
        new Character("chr-abbedissan", "Abbedissan", OneSilver),
        new Character("chr-kopmannen", "Köpmannen", OneSilver)
    ];
}
