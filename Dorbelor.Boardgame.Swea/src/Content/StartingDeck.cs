using System.Collections.Generic;
using System.Linq;
using Dorbelor.Boardgame.Swea.State;

namespace Dorbelor.Boardgame.Swea.Content;

/// <summary>Every player's ten starting cards, shuffled into a draw pile when the game starts.</summary>
public static class StartingDeck
{
    private static Card Bonde => new("card-bonde", "Bonde", CardColor.Red, default, new Resources(Grain: 1));
    private static Card Borgare => new("card-borgare", "Borgare", CardColor.Blue, default, new Resources(Silver: 1));
    private static Card Prast => new("card-prast", "Präst", CardColor.White, default, new Resources(Influence: 1));

    /// <summary>
    /// Copies of one card are equal records with the same Id, in the colours of the regional
    /// locations: red for mines and fields, blue for markets and forts, white for towns and churches.
    /// </summary>
    public static IReadOnlyList<Card> Cards { get; } =
    [
        .. Enumerable.Repeat(Bonde, 4),
        .. Enumerable.Repeat(Borgare, 3),
        .. Enumerable.Repeat(Prast, 3)
    ];
}
