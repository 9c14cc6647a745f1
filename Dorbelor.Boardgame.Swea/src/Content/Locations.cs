/*
 * Builds the game's fixed catalogue of locations as one static list and answers lookups by string
 * id. Each location is a private expression-bodied property that constructs a new Location every
 * time it is read. The All initializer reads each one once, so the list holds one instance per
 * entry, in the order written. A location belongs either to a region through RegionId or, with
 * RegionId null, to an organization through OrganizationId. Its actions pair a cost with a gain in
 * Resources, and RowCost is a separate Resources value. Ids, Exists and Get all work over All.
 */
using System.Collections.Generic;
using System.Linq;
using Dorbelor.Boardgame.Swea.State;

namespace Dorbelor.Boardgame.Swea.Content;

public static class Locations
{
    /// <summary>
    /// These shorthands build a Resources with a single named amount set, so a definition can read
    /// Iron(3) or Silver(2); every other amount keeps the default that Resources gives it.
    /// </summary>
    private static Resources Silver(int amount) => new Resources(Silver: amount);
    private static Resources Iron(int amount) => new Resources(Iron: amount);
    private static Resources Grain(int amount) => new Resources(Grain: amount);
    private static Resources Influence(int amount) => new Resources(Influence: amount);

    /// <summary>
    /// Static initializers run top to bottom, so All must stay above Ids, or Ids would call Select
    /// on a null list. Get returns the first entry with a matching id, so if two entries shared an
    /// id, the later one could never be fetched. Reading a location property directly makes a new
    /// object, so code that needs the listed instance should go through All or Get.
    /// </summary>
    public static IReadOnlyList<Location> All { get; } = [
        LocNorberg,  // Norberg - 3 järn
        LocTaberg,   // Taberg - 3 järn
        LocBergslagen, // Bergslagen – 5 järn
        LocNoraBerg, // Nora Bergslag - 2 järn + dra 1 kort
        LocUtoGruvor, // Utö Gruvor - 4 järn + 3 silver
        LocVadsbo, // Vadsbo Härad - 2 säd
        LocVingaker, // Vingåker - 5 säd
        LocUppsalaslatten, // Uppsalaslätten - 3 säd
        LocKalmarKornmarknad, // Kalmar Kornmarknad - 1 silver -> 3 säd, 1 säd -> 2 silver
        LocStockholmJarntorg, // Stockholm Järntorg - 3 järn -> 8 silver
        LocSoderkoping, // Söderköping - 2 järn -> 5 silver
        LocLodose, // Lödöse - 1 järn -> 3 silver
        LocSigtuna, // Sigtuna - 2 järn -> 5 silver
        LocNykopingHamn, // Nyköpings Hamn - 1 järn -> 3 silver
        LocVisby, // Visby – 2 silver, 1/2/3 järn -> 3/5/9 silver
        LocKalmarFastning,
        LocOrebroHus,
        LocLinkopingsStift,
        LocSkaraDomkyrka,
        LocUppsalaDomkyrka,
        LocVordingeBorg,
        DanishMarriage,
        LocVisbyKontor, // Handelsavtal - 1 silver -> +2 inflytande, 1 järn -> 3 silver
        LocTyskaBryggan, // Besök handelskammaren - +1 inflytande @grey
        LocTravelToRome, // Travel to Rome - 5 silver -> +2 papal influence @papal.
        LocMeetWithBishops, // Meet with Bishops - +1 papal influence eller dra 2 kort @papal.
        MoveYourTroops, // Move your troops - 1 silver -> muster 2 @folkungar blue.
        LocMoraStenar // Mora Stenar - 1 silver -> +1 influence @folkungar blue.

    ];

    // IDs of all locations.
    public static IReadOnlyList<string> Ids { get; } = [.. All.Select(l => l.Id)];

    /// <summary>
    /// This is a linear scan using ordinal string equality, so matching is case-sensitive:
    /// "Loc-visby" is not found. A null id matches no entry and gives false.
    /// </summary>
    public static bool Exists(string locationId) => All.Any(l => l.Id == locationId);

    /// <summary>
    /// Get does the same scan as Exists but returns the first match. An unknown or null id throws
    /// KeyNotFoundException with the id in the message, so callers handling ids from input should
    /// check Exists first.
    /// </summary>
    public static Location Get(string locationId) =>
        All.FirstOrDefault(l => l.Id == locationId)
        ?? throw new KeyNotFoundException($"Unknown location '{locationId}'.");

    /// <summary>
    /// RowCost here is grain rather than silver, so a row cost can be any resource. The action
    /// itself is free and yields 5 iron.
    /// </summary>
    private static Location LocBergslagen => new(
        Id: "loc-bergslagen",
        Name: "Bergslagen",
        RegionId: "reg-vastmanland",
        CardColor: CardColor.Red,
        Actions: [new GameAction("+5 Järn", Resources.Zero, Iron(5))],
        RowCost: Grain(2),
        Text: "Järn från gruvorna."
    );

    /// <summary>
    /// A RowCost of Silver(0) charges no silver for this location. The single free action gives 3
    /// iron.
    /// </summary>
    private static Location LocNorberg => new(
        Id: "loc-norberg",
        Name: "Norberg",
        RegionId: "reg-vastmanland",
        CardColor: CardColor.Red,
        Actions: [new GameAction("+3 Järn", Resources.Zero, Iron(3))],
        RowCost: Silver(0),
        Text: "Osmundjärn."
    );

    /// <summary>
    /// The DrawCards named argument adds one card draw to the same action that yields 2 iron, so
    /// both effects come from one choice.
    /// </summary>
    private static Location LocNoraBerg => new(
        Id: "loc-nora-berg",
        Name: "Nora Bergslag",
        RegionId: "reg-narke",
        CardColor: CardColor.Red,
        Actions: [
            new GameAction("+2 Järn, dra 1 kort", Resources.Zero, Iron(2), DrawCards: 1)
        ],
        RowCost: Silver(0),
        Text: "Liten gruva, goda kontakter."
    );

    /// <summary>
    /// Iron(4) + Silver(3) uses the + operator of Resources to merge the two amounts into one gain
    /// of 4 iron and 3 silver.
    /// </summary>
    private static Location LocUtoGruvor => new(
        Id: "loc-uto-gruvor",
        Name: "Utö Gruvor",
        RegionId: "reg-stockholm",
        CardColor: CardColor.Red,
        Actions: [new GameAction("+4 Järn, +3 Silver", Resources.Zero, Iron(4) + Silver(3))],
        RowCost: Silver(2),
        Text: "Skärgårdsjärn."
    );

    private static Location LocTaberg => new(
        Id: "loc-taberg",
        Name: "Taberg",
        RegionId: "reg-smaland",
        CardColor: CardColor.Red,
        Actions: [new GameAction("+3 Järn", Resources.Zero, Iron(3))],
        RowCost: Grain(1),
        Text: "Malm från höglandet."
    );

    private static Location LocUppsalaslatten => new(
        Id: "loc-uppsalaslatten",
        Name: "Uppsalaslätten",
        RegionId: "reg-uppland",
        CardColor: CardColor.Red,
        Actions: [new GameAction("+3 Säd", Resources.Zero, Grain(3))],
        RowCost: Silver(1),
        Text: "Kungens säd."
    );

    private static Location LocVadsbo => new(
        Id: "loc-vadsbo",
        Name: "Vadsbo Härad",
        RegionId: "reg-vastergotland",
        CardColor: CardColor.Red,
        Actions: [new GameAction("+2 Säd", Resources.Zero, Grain(2))],
        RowCost: Silver(0),
        Text: ""
    );

    /// <summary>
    /// The free action gives 5 grain, the largest grain yield listed, and the row cost is 2 silver.
    /// </summary>
    private static Location LocVingaker => new(
        Id: "loc-vingaker",
        Name: "Vingåkersbygden",
        RegionId: "reg-sodermanland",
        CardColor: CardColor.Red,
        Actions: [new GameAction("+5 Säd", Resources.Zero, Grain(5))],
        RowCost: Silver(2),
        Text: ""
    );

    /// <summary>
    /// The two actions trade in opposite directions: pay 1 silver for 3 grain, or sell 1 grain for
    /// 2 silver.
    /// </summary>
    private static Location LocKalmarKornmarknad => new(
        Id: "loc-kalmar-kornmarknad",
        Name: "Kalmar Kornmarknad",
        RegionId: "reg-smaland",
        CardColor: CardColor.Blue,
        Actions: [
            new GameAction("Betala 1 Silver → +3 Säd", Silver(1), Grain(3)),
            new GameAction("Sälj 1 Säd → +2 Silver", Grain(1), Silver(2))
        ],
        RowCost: Silver(0),
        Text: "Säd köps och säljs på marknaden."
    );

    /// <summary>
    /// The one action turns 3 iron into 8 silver, and the row cost is 2 silver.
    /// </summary>
    private static Location LocStockholmJarntorg => new(
        Id: "loc-stockholm-jarntorg",
        Name: "Stockholm Järntorg",
        RegionId: "reg-stockholm",
        CardColor: CardColor.Blue,
        Actions: [new GameAction("Betala 3 Järn → +8 Silver", Iron(3), Silver(8))],
        RowCost: Silver(2),
        Text: "Stapelstad för järn."
    );

    /// <summary>
    /// The action costs nothing and gives 5 silver; the iron is charged only through RowCost, which
    /// is 2 iron.
    /// </summary>
    private static Location LocSoderkoping => new(
        Id: "loc-soderkoping",
        Name: "Söderköping",
        RegionId: "reg-ostergotland",
        CardColor: CardColor.White,
        Actions: [new GameAction("+5 Silver", Resources.Zero, Silver(5))],
        RowCost: Iron(2),
        Text: ""
    );

    /// <summary>
    /// The same pattern at a smaller scale: 1 iron as row cost and a free action giving 3 silver.
    /// </summary>
    private static Location LocLodose => new(
        Id: "loc-lodose",
        Name: "Lödöse",
        RegionId: "reg-vastergotland",
        CardColor: CardColor.White,
        Actions: [new GameAction("+3 Silver", Resources.Zero, Silver(3))],
        RowCost: Iron(1),
        Text: "Handel på västkusten."
    );

    private static Location LocSigtuna => new(
        Id: "loc-sigtuna",
        Name: "Sigtuna",
        RegionId: "reg-uppland",
        CardColor: CardColor.White,
        Actions: [new GameAction("+5 Silver", Resources.Zero, Silver(5))],
        RowCost: Iron(2),
        Text: "Gammal myntstad."
    );

    private static Location LocNykopingHamn => new(
        Id: "loc-nykoping-hamn",
        Name: "Nyköpings Hamn",
        RegionId: "reg-sodermanland",
        CardColor: CardColor.White,
        Actions: [new GameAction("+3 Silver", Resources.Zero, Silver(3))],
        RowCost: Iron(1),
        Text: ""
    );

    /// <summary>
    /// The four actions are alternatives: 2 silver for free, or iron for silver at rising rates.
    /// One iron gives 3 silver, two give 5 (2.5 each), and three give 9 (3 each).
    /// </summary>
    private static Location LocVisby => new(
        Id: "loc-visby",
        Name: "Visby",
        RegionId: "reg-gotland",
        CardColor: CardColor.White,
        Actions: [
            new GameAction("+2 Silver", Resources.Zero, Silver(2)),
            new GameAction("Betala 1 Järn → +3 Silver", Iron(1), Silver(3)),
            new GameAction("Betala 2 Järn → +5 Silver", Iron(2), Silver(5)),
            new GameAction("Betala 3 Järn → +9 Silver", Iron(3), Silver(9))
        ],
        RowCost: Silver(0),
        Text: "Hansans handelsstad."
    );

    /// <summary>
    /// The muster actions come from the GameAction.Muster factory. Across this file the counts are
    /// 1 here, 2 at Örebro Hus and Marschorder, and 3 at Vordinge Borg; what a count does is
    /// defined in that factory.
    /// </summary>
    private static Location LocKalmarFastning => new(
        Id: "loc-kalmar-fastning",
        Name: "Kalmar Fästning",
        RegionId: "reg-smaland",
        CardColor: CardColor.Blue,
        Actions: [GameAction.Muster(1)],
        RowCost: Silver(2),
        Text: "Gränsfästning."
    );

    private static Location LocOrebroHus => new(
        Id: "loc-orebro-hus",
        Name: "Örebro Hus",
        RegionId: "reg-narke",
        CardColor: CardColor.Blue,
        Actions: [GameAction.Muster(2)],
        RowCost: Iron(1),
        Text: "Vaktar gruvvägarna."
    );

    /// <summary>
    /// The 2 influence is passed as the sixth positional GameAction argument, after two zero
    /// values, while cost and gain stay Resources.Zero.
    /// </summary>
    private static Location LocUppsalaDomkyrka => new(
        Id: "loc-uppsala-domkyrka",
        Name: "Uppsala Domkyrka",
        RegionId: "reg-uppland",
        CardColor: CardColor.White,
        Actions: [new GameAction("+2 inflytande", Resources.Zero, Resources.Zero, 0, 0, 2)],
        RowCost: Silver(5),
        Text: "Ärkebiskopssäte."
    );

    /// <summary>
    /// These are two separate actions, so one use gives either 1 influence or 1 card, not both.
    /// </summary>
    private static Location LocLinkopingsStift => new(
        Id: "loc-linkoping-stift",
        Name: "Linköpings Stift",
        RegionId: "reg-ostergotland",
        CardColor: CardColor.White,
        Actions: [
            new GameAction("+1 inflytande", Resources.Zero, Resources.Zero, 0, 0, 1),
            new GameAction("Dra 1 kort", Resources.Zero, Resources.Zero, DrawCards: 1)
        ],
        RowCost: Silver(2),
        Text: "Östgötastiftet."
    );

    private static Location LocSkaraDomkyrka => new(
        Id: "loc-skara-domkyrka",
        Name: "Skara Domkyrka",
        RegionId: "reg-vastergotland",
        CardColor: CardColor.White,
        Actions: [new GameAction("+1 inflytande", Resources.Zero, Resources.Zero, 0, 0, 1)],
        RowCost: Silver(3),
        Text: "Sveriges äldsta stift."
    );

    /// <summary>
    /// This is an organization location: RegionId is null and OrganizationId "org-denmark" matches
    /// an id in Organizations.All. It offers Muster(3) for a row cost of 7 silver, the highest row
    /// cost listed.
    /// </summary>
    private static Location LocVordingeBorg => new(
        Id: "loc-vordinge-borg",
        Name: "Besök Vordinge Borg",
        RegionId: null,
        OrganizationId: "org-denmark",
        CardColor: CardColor.Red,
        Actions: [GameAction.Muster(3)],
        RowCost: Silver(7),
        Text: ""
    );
    /// <summary>
    /// The id is spelled "loc-danish-marrige", and Get and Exists need that exact string.
    /// </summary>
    private static Location DanishMarriage => new(
        Id: "loc-danish-marrige",
        Name: "Anordna giftemål",
        RegionId: null,
        OrganizationId: "org-denmark",
        CardColor: CardColor.Red,
        Actions: [new GameAction("+1 inflytande", Resources.Zero, Resources.Zero, 0, 0, 1)],
        RowCost: Silver(0),
        Text: ""
    );

    /// <summary>
    /// Unlike the other influence actions, this one puts the gain inside Resources as Influence(2)
    /// instead of in the sixth positional argument. Its second action matches Visby's 1 iron for 3
    /// silver trade.
    /// </summary>
    private static Location LocVisbyKontor => new(
        Id: "loc-visby-kontor",
        Name: "Handelsavtal",
        RegionId: null,
        OrganizationId: "org-hansa",
        CardColor: CardColor.Black,
        Actions: [
            new GameAction("+2 inflytande", Resources.Zero, Influence(2)),
            new GameAction("Betala 1 Järn → +3 Silver", Iron(1), Silver(3))
        ],
        RowCost: Silver(1),
        Text: ""
    );
    /// <summary>
    /// The card color Grey is the same color Organizations gives "org-hansa".
    /// </summary>
    private static Location LocTyskaBryggan => new(
        Id: "loc-tyska-bryggan",
        Name: "Besök handelskammaren",
        RegionId: null,
        OrganizationId: "org-hansa",
        CardColor: CardColor.Grey,
        Actions: [new GameAction("+1 inflytande", new Resources(), new Resources(), 0, 0, 1)],
        RowCost: Silver(0),
        Text: ""
    );

    /// <summary>
    /// The row cost is 5 silver for a single action giving 2 influence.
    /// </summary>
    private static Location LocTravelToRome => new(
        Id: "loc-travel-to-rome",
        Name: "Resa till Rom",
        RegionId: null,
        OrganizationId: "org-papacy",
        CardColor: CardColor.PapalGold,
        Actions: [new GameAction("+2 inflytande", new Resources(), new Resources(), 0, 0, 2)],
        RowCost: Silver(5),
        Text: ""
    );

    /// <summary>
    /// One use gives either 1 influence or a draw of 2 cards.
    /// </summary>
    private static Location LocMeetWithBishops => new(
        Id: "loc-meet-with-bishops",
        Name: "Möte med biskoparna",
        RegionId: null,
        OrganizationId: "org-papacy",
        CardColor: CardColor.PapalGold,
        Actions: [
            new GameAction("+1 inflytande", new Resources(), new Resources(), 0, 0, 1),
            new GameAction("Dra 2 kort", new Resources(), new Resources(), DrawCards: 2)],
        RowCost: Silver(0),
        Text: ""
    );

    /// <summary>
    /// Muster(2) here costs a row cost of 1 silver, while the same action at Örebro Hus costs 1
    /// iron.
    /// </summary>
    private static Location MoveYourTroops => new(
            Id: "loc-troops-move",
            Name: "Marschorder",
            RegionId: null,
            OrganizationId: "org-folkungar",
            CardColor: CardColor.FolkungarBlue,
            Actions: [GameAction.Muster(2)],
            RowCost: Silver(1),
            Text: ""
    );

    /// <summary>
    /// A row cost of 1 silver buys 1 influence, and the card color matches the FolkungarBlue of
    /// "org-folkungar".
    /// </summary>
    private static Location LocMoraStenar => new(
        Id: "loc-mora-stenar",
        Name: "Mora Stenar",
        RegionId: null,
        OrganizationId: "org-folkungar",
        CardColor: CardColor.FolkungarBlue,
        Actions: [new GameAction("+1 inflytande", new Resources(), new Resources(), 0, 0, 1)],
        RowCost: Silver(1),
        Text: ""
    );
}
