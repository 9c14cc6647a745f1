/*
 * Holds the fixed deck of year events, created once when the type initializes, and looks events up
 * by id. The small helpers below build Resources values with a single non-zero slot, and those
 * values feed both gains and trade costs. The deck has four resource-gathering events, three
 * invasions and three temporary locations. Get scans the list in order and throws for an unknown
 * id, so it never returns null.
 */
namespace Dorbelor.Boardgame.Swea.Content;

using System.Collections.Generic;
using System.Linq;
using Dorbelor.Boardgame.Swea.State;

public static class EventDeck
{
    /// <summary>
    /// Silver fills the third Resources slot, iron the second and grain the first, and the other
    /// slots stay zero. An event that gives several resources, such as the Uppland market with
    /// grain and silver, needs a full Resources constructor instead.
    /// </summary>
    private static Resources Silver(int amount) => new(0, 0, amount, 0, 0);
    /// <summary>
    /// For example, Iron(2) gives Resources(0, 2, 0, 0, 0), which the Hansekogg trades use as both
    /// a cost and a gain.
    /// </summary>
    private static Resources Iron(int amount) => new(0, amount, 0, 0, 0);
    /// <summary>
    /// The Fältläger location uses Grain(1), and God skörd uses Grain(3) as its gain.
    /// </summary>
    private static Resources Grain(int amount) => new(amount, 0, 0, 0, 0);

    /// <summary>
    /// Each kind fills different fields: gathering events use RegionIds and Gain, invasions use
    /// RegionIds with strength, failure penalty and repel reward, and location events carry a
    /// TemporaryLocation for that year. Ids must stay unique, as Get returns the first match.
    /// </summary>
    public static IReadOnlyList<YearEvent> All { get; } =
    [
        new YearEvent("evt-god-skord", "God skörd", YearEventKind.GatherResources, "Rik skörd på slätterna. Agent i Östergötland eller Västergötland: +3 Säd.", RegionIds: ["reg-ostergotland", "reg-vastergotland"], Gain: Grain(3)),
        new YearEvent("evt-ny-malmfyndighet", "Ny malmfyndighet", YearEventKind.GatherResources, "Ny malmåder i Bergslagen. Agent i Västmanland eller Närke: +2 Järn.", RegionIds: ["reg-vastmanland", "reg-narke"], Gain: Iron(2)),
        new YearEvent("evt-hansans-sommar", "Hansans sommar", YearEventKind.GatherResources, "Livlig handel i hamnarna. Agent på Gotland eller i Stockholm: +3 Silver.", RegionIds: ["reg-gotland", "reg-stockholm"], Gain: Silver(3)),
        new YearEvent("evt-uppsala-marknad", "Disting i Uppsala", YearEventKind.GatherResources, "Distingsmarknaden lockar köpmän. Agent i Uppland: +1 Säd, +2 Silver.", RegionIds: ["reg-uppland"], Gain: new Resources(1, 0, 2, 0, 0)),

        new YearEvent("evt-dansk-harjning", "Dansk härjning", YearEventKind.Invasion, "Danska trupper går över gränsen till Småland.", RegionIds: ["reg-smaland"], InvasionStrength: 4, FailurePenalty: 2, RepelReward: 1),
        new YearEvent("evt-kurlandska-pirater", "Kurländska pirater", YearEventKind.Invasion, "Sjörövare hotar Gotlands kust.", RegionIds: ["reg-gotland"], InvasionStrength: 3, FailurePenalty: 1, RepelReward: 1),
        new YearEvent("evt-karelskt-harnadstag", "Karelskt härnadståg", YearEventKind.Invasion, "Karelare seglar in i Mälaren mot Stockholm och Uppland.", RegionIds: ["reg-stockholm", "reg-uppland"], InvasionStrength: 5, FailurePenalty: 1, RepelReward: 1),

        new YearEvent("evt-skanninge-mote", "Skänninge möte", YearEventKind.TemporaryLocation,
            Description: "Kyrkomöte i Skänninge; påvens legat tar emot.",
            TemporaryLocation: new Location("loc-evt-skanninge-mote", "Skänninge möte", "reg-ostergotland", CardColor.White,
                [new GameAction("+2 inflytande", default, default, 0, 0, 2)], Silver(1), "Kyrkomöte — bara i år.")),
        new YearEvent("evt-alvsborgs-lagring", "Fältläger vid Älvsborg", YearEventKind.TemporaryLocation,
            Description: "Ett fältläger slås upp i Västergötland.",
            TemporaryLocation: new Location("loc-evt-faltlager", "Fältläger", "reg-vastergotland", CardColor.Green | CardColor.Blue,
                [GameAction.Muster(2)], Grain(1), "Fältläger — bara i år.")),
        new YearEvent("evt-hansans-kogg", "Hansans kogg", YearEventKind.TemporaryLocation,
            Description: "En hansekogg ankrar i Söderköping och handlar järn mot silver.",
            TemporaryLocation: new Location("loc-evt-hansekogg", "Hansekoggen", "reg-ostergotland", CardColor.Blue | CardColor.Grey,
                [new GameAction("Köp 2 Järn för 2 Silver", Silver(2), Iron(2)), new GameAction("Sälj 2 Järn → +5 Silver", Iron(2), Silver(5))], default, "Hansekogg — bara i år.")),
    ];

    /// <summary>
    /// Get takes the first event whose Id is equal to eventId. A missing id raises
    /// KeyNotFoundException with the id in the message rather than returning null.
    /// </summary>
    public static YearEvent Get(string eventId) => All.FirstOrDefault(e => e.Id == eventId) ?? throw new KeyNotFoundException($"Unknown event '{eventId}'.");
}
