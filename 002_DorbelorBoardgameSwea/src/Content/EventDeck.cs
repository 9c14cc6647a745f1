namespace Dorbelor.Boardgame.Swea.Content;

using System.Collections.Generic;
using System.Linq;
using Dorbelor.Boardgame.Swea.State;

public static class EventDeck
{
    /// <summary>
    /// Resources takes grain, iron and silver positionally, then two more amounts left at zero.
    /// </summary>
    private static Resources Silver(int amount) => new(0, 0, amount, 0, 0);
    private static Resources Iron(int amount) => new(0, amount, 0, 0, 0);
    private static Resources Grain(int amount) => new(amount, 0, 0, 0, 0);

    /// <summary>
    /// Each kind fills different fields: gathering events use Regions and Resources, invasions use
    /// Regions with strength, penalty and population, and location events carry a SpawnLocation for
    /// that year. Ids must stay unique, as Get returns the first match.
    /// </summary>
    public static IReadOnlyList<YearEvent> All { get; } =
    [
        new YearEvent("evt-god-skord", "God skörd", YearEventKind.GatherResources, "Rik skörd på slätterna. Agent i Östergötland eller Västergötland: +3 Säd.", Regions: ["reg-ostergotland", "reg-vastergotland"], Resources: Grain(3)),
        new YearEvent("evt-ny-malmfyndighet", "Ny malmfyndighet", YearEventKind.GatherResources, "Ny malmåder i Bergslagen. Agent i Västmanland eller Närke: +2 Järn.", Regions: ["reg-vastmanland", "reg-narke"], Resources: Iron(2)),
        new YearEvent("evt-hansans-sommar", "Hansans sommar", YearEventKind.GatherResources, "Livlig handel i hamnarna. Agent på Gotland eller i Stockholm: +3 Silver.", Regions: ["reg-gotland", "reg-stockholm"], Resources: Silver(3)),
        new YearEvent("evt-uppsala-marknad", "Disting i Uppsala", YearEventKind.GatherResources, "Distingsmarknaden lockar köpmän. Agent i Uppland: +1 Säd, +2 Silver.", Regions: ["reg-uppland"], Resources: new Resources(1, 0, 2, 0, 0)),

        new YearEvent("evt-dansk-harjning", "Dansk härjning", YearEventKind.Invasion, "Danska trupper går över gränsen till Småland.", Regions: ["reg-smaland"], InvasionStrength: 4, KrigArsenalPenalty: 2, AffectedPopulation: 1),
        new YearEvent("evt-kurlandska-pirater", "Kurländska pirater", YearEventKind.Invasion, "Sjörövare hotar Gotlands kust.", Regions: ["reg-gotland"], InvasionStrength: 3, KrigArsenalPenalty: 1, AffectedPopulation: 1),
        new YearEvent("evt-karelskt-harnadstag", "Karelskt härnadståg", YearEventKind.Invasion, "Karelare seglar in i Mälaren mot Stockholm och Uppland.", Regions: ["reg-stockholm", "reg-uppland"], InvasionStrength: 5, KrigArsenalPenalty: 1, AffectedPopulation: 1),

        new YearEvent("evt-skanninge-mote", "Skänninge möte", YearEventKind.Location,
            Description: "Kyrkomöte i Skänninge; påvens legat tar emot.",
            SpawnLocation: new Location("loc-evt-skanninge-mote", "Skänninge möte", "reg-ostergotland", null, CardColor.White,
                [new GameAction("+2 inflytande", default, default, 0, 0, 2)], Silver(1), "Kyrkomöte — bara i år.")),
        new YearEvent("evt-alvsborgs-lagring", "Fältläger vid Älvsborg", YearEventKind.Location,
            Description: "Ett fältläger slås upp i Västergötland.",
            SpawnLocation: new Location("loc-evt-faltlager", "Fältläger", "reg-vastergotland", null, CardColor.Green | CardColor.Blue,
                [GameAction.Muster(2)], Grain(1), "Fältläger — bara i år.")),
        new YearEvent("evt-hansans-kogg", "Hansans kogg", YearEventKind.Location,
            Description: "En hansekogg ankrar i Söderköping och handlar järn mot silver.",
            SpawnLocation: new Location("loc-evt-hansekogg", "Hansekoggen", "reg-ostergotland", null, CardColor.Blue | CardColor.Grey,
                [new GameAction("Köp 2 Järn för 2 Silver", Silver(2), Iron(2)), new GameAction("Sälj 2 Järn → +5 Silver", Iron(2), Silver(5))], default, "Hansekogg — bara i år.")),
    ];

    /// <summary>
    /// Linear scan over the deck; an unknown id throws KeyNotFoundException rather than returning
    /// null, and a null id also throws, since every event here has an id.
    /// </summary>
    public static YearEvent Get(string eventId) => All.FirstOrDefault(e => e.Id == eventId) ?? throw new KeyNotFoundException($"Unknown event '{eventId}'.");
}
