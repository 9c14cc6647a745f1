using System.Collections.Generic;
using Dorbelor.Boardgame.Swea.State;

namespace Dorbelor.Boardgame.Swea.Content;

/// <summary>
/// The cards for sale: the recruitment deck, shuffled into the face-up market, and the supply
/// piles. Every card costs silver, and between them they bring the colours the starting deck
/// lacks (grey, black, papal gold, Folkungar blue and green).
/// </summary>
public static class RecruitmentPool
{
    private static Resources Silver(int amount) => new Resources(Silver: amount);
    private static Resources Iron(int amount) => new Resources(Iron: amount);
    private static Resources Grain(int amount) => new Resources(Grain: amount);

    public static IReadOnlyList<Card> Deck { get; } =
    [
        new Card("card-hansakopman", "Hansaköpman", CardColor.Grey, Silver(3), Silver(2)),
        new Card("card-lybsk-agent", "Lybsk agent", CardColor.Black | CardColor.Grey, Silver(4), Silver(1),
            Actions: [new GameAction("+1 Silver", default, Silver(1)), new GameAction("Betala 1 Säd → +1 Järn", Grain(1), Iron(1))]),
        new Card("card-munk", "Munk", CardColor.PapalGold, Silver(2),
            RevealActions: [new GameAction("+1 inflytande", default, default, Influence: 1), new GameAction("+1 Silver", default, Silver(1))]),
        new Card("card-pavlig-legat", "Påvlig legat", CardColor.PapalGold | CardColor.White, Silver(5), new Resources(Influence: 1),
            ActivatesCharacter: true),
        new Card("card-folkungahovding", "Folkungahövding", CardColor.FolkungarBlue | CardColor.Red, Silver(4), new Resources(Troops: 1),
            ActivatesCharacter: true),
        new Card("card-jagare", "Jägare", CardColor.Green, Silver(2), Grain(1),
            RevealActions: [new GameAction("+1 Säd", default, Grain(1)), new GameAction("Dra 1 kort", default, default, DrawCards: 1)]),
        new Card("card-smed", "Smed", CardColor.Red, Silver(3), Iron(1),
            Actions: [new GameAction("+1 Järn", default, Iron(1))]),
        new Card("card-riddare", "Riddare", CardColor.Blue | CardColor.Green, Silver(5), new Resources(Troops: 1),
            Actions: [GameAction.Muster(1)]),
        new Card("card-skrivare", "Skrivare", CardColor.White, Silver(3), Silver(1),
            Actions: [new GameAction("Dra 1 kort", default, default, DrawCards: 1)]),
        new Card("card-bagskytt", "Bågskytt", CardColor.FolkungarBlue, Silver(3), new Resources(Troops: 1))
    ];

    /// <summary>Piles that stay on offer beside the market until their count runs out.</summary>
    public static IReadOnlyList<SupplyPile> Supply { get; } =
    [
        new SupplyPile(new Card("card-knekt", "Knekt", CardColor.Blue | CardColor.Red, Silver(2), new Resources(Troops: 1)), 10),
        new SupplyPile(new Card("card-drang", "Dräng", CardColor.Green | CardColor.Red, Silver(1), Grain(1)), 10),
        new SupplyPile(new Card("card-hansabud", "Hansabud", CardColor.Grey | CardColor.Black, Silver(2), Silver(1)), 8)
    ];
}
