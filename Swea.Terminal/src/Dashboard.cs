/*
 * Renders a GameState to the console as Spectre.Console tables and supplies the formatters that
 * the prompts also use for colours, resource bundles and card rows. Render draws, in order, a
 * header rule with year, phase and seed, the year's event, then tables for players, regions,
 * locations and the market, and last the hand of the active player when that seat is human. Swatch
 * and ColorName both read the Colors table, so combined colours always list their parts in that
 * table's order. AlignColumns pads plain rows into columns for selection prompts, where a table
 * cannot be used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorbelor.Boardgame.Swea.Engine;
using Dorbelor.Boardgame.Swea.State;
using Spectre.Console;

internal static class Dashboard
{
    /// <summary>
    /// The board a player reads before each choice: the year and its event, the players, the
    /// regions, the locations, the market and the active human player's hand.
    /// </summary>
    public static void Render(GameState state, IEnumerable<string> botIds)
    {
        // The set of bot ids marks bot rows with a robot and decides whether the active player's
        // hand may be shown.
        var bots = botIds.ToHashSet();
        AnsiConsole.Write(new Rule($"[bold yellow]Swea[/] [grey]— år {state.Year} av {state.Config.YearsPerGame} · {PhaseName(state.Phase)} · frö {state.Seed}[/]").LeftJustified());
        // With no event this year, a grey placeholder line prints instead.
        AnsiConsole.MarkupLine(state.Board.CurrentEvent is { } ev
            ? $"[bold]Årets händelse:[/] {Markup.Escape(ev.Name)} [grey]— {Markup.Escape(ev.Description)}[/]"
            : "[grey]Ingen händelse i år.[/]");

        var players = new Table().Border(TableBorder.Rounded)
            .AddColumns("Spelare", "Säd", "Järn", "Silver", "Inflytande", "Trupper", "VP", "Agenter", "Karaktär", "Status");
        foreach (var p in state.Players)
        {
            string name = Markup.Escape(p.Id) + (bots.Contains(p.Id) ? " 🤖" : "");
            // Being done for the year wins over having revealed; a player who is neither gets an
            // empty cell.
            string status = p.IsDoneForYear ? "klar" : p.HasRevealed ? "avslöjat" : "";
            // The name is escaped before it is wrapped in markup, so brackets in an id cannot
            // break the highlight on the active row.
            players.AddRow(p.Id == state.ActivePlayerId ? $"[bold yellow]▶ {name}[/]" : name,
                $"{p.Resources.Grain}", $"{p.Resources.Iron}", $"{p.Resources.Silver}", $"{p.Resources.Influence}", $"{p.Resources.Troops}",
                $"{p.VictoryPoints}", $"{p.AgentsAvailable}", Markup.Escape(p.Character?.Name ?? "—"), status);
        }
        AnsiConsole.Write(players);

        // Per region, each player's influence and troops there, and the region's ally.
        var regions = new Table().Border(TableBorder.Rounded).AddColumn("Region");
        foreach (var p in state.Players) regions.AddColumn(Markup.Escape(p.Id));
        regions.AddColumn("Allierad");
        foreach (var r in state.Board.Regions)
        {
            // Regions a player has no entry for count as zero, and Bundle then shows "·". A region
            // with no ally gets an empty cell.
            regions.AddRow([Markup.Escape(r.Name),
                .. state.Players.Select(p => Bundle(new Resources(Influence: p.InfluenceByRegion.GetValueOrDefault(r.Id), Troops: p.TroopsByRegion.GetValueOrDefault(r.Id)), "·")),
                Markup.Escape(state.RegionAllies.GetValueOrDefault(r.Id) ?? "")]);
        }
        AnsiConsole.Write(regions);

        // The cost shown is what the active player would pay on top of the action: the location's
        // own charge plus the region's entry.
        var active = state.Players.FirstOrDefault(p => p.Id == state.ActivePlayerId);
        var locations = new Table().Border(TableBorder.Rounded).AddColumns("Plats", "Region", "Färg", "Kostnad", "Handlingar", "Agent");
        foreach (var l in state.Board.Locations)
        {
            // With no active player, as in Setup, no entry charge can be worked out, so the
            // location's own row cost is shown.
            Resources cost = active is null ? l.RowCost : l.ExtraCost(state.Board.Regions, active, state.RegionAllies);
            locations.AddRow(Markup.Escape(l.Name),
                Markup.Escape(state.Board.Regions.FirstOrDefault(r => r.Id == l.RegionId)?.Name ?? "—"),
                $"{Swatch(l.CardColor)} {ColorName(l.CardColor)}",
                Bundle(cost, "—"),
                Markup.Escape(string.Join(" / ", l.Actions.Select(a => a.Description))),
                Markup.Escape(state.LocationOccupants.GetValueOrDefault(l.Id) ?? ""));
        }
        AnsiConsole.Write(locations);

        var market = new Table().Border(TableBorder.Rounded).Title("Marknad").AddColumns([.. CardCellHeaders, "Kvar"]);
        // Each market card is a single copy, so its count is always 1; supply piles show how many
        // copies remain.
        foreach (var card in state.Board.RecruitmentPool) market.AddRow([.. CardCells(card, "—"), "1"]);
        foreach (var pile in state.Board.Supply) market.AddRow([.. CardCells(pile.Card, "—"), $"{pile.Count}"]);
        AnsiConsole.Write(market);

        // Only a human active player's hand is drawn, so bot hands never appear on screen.
        if (active is not null && !bots.Contains(active.Id))
        {
            var hand = new Table().Border(TableBorder.Rounded).Title($"{Markup.Escape(active.Id)}s hand").AddColumns(CardCellHeaders.ToArray());
            foreach (var card in active.Hand) hand.AddRow(CardCells(card, "—"));
            AnsiConsole.Write(hand);
        }
    }

    /// <summary>
    /// A phase not listed falls back to its enum name.
    /// </summary>
    static string PhaseName(GamePhase phase) => phase switch
    {
        GamePhase.Setup => "förberedelse",
        GamePhase.Draw => "dra kort",
        GamePhase.Placement => "turordning",
        GamePhase.Resolution => "avgörande",
        GamePhase.Scoring => "årsskifte",
        GamePhase.Ended => "slut",
        _ => phase.ToString(),
    };

    /// <summary>
    /// Order matters: Blue|Red prints as "blå/röd" because blue comes before red. Black uses a
    /// white background so the mark stays visible.
    /// </summary>
    static readonly (CardColor Color, string Style, string Name)[] Colors =
    [
        (CardColor.Green, "green", "grön"),
        (CardColor.Blue, "blue", "blå"),
        (CardColor.White, "white", "vit"),
        (CardColor.Red, "red", "röd"),
        (CardColor.Grey, "grey", "grå"),
        (CardColor.PapalGold, "gold1", "påvligt guld"),
        (CardColor.FolkungarBlue, "deepskyblue1", "folkungablå"),
        (CardColor.Black, "black on white", "svart"),
    ];

    /// <summary>Markup: one coloured mark per colour the value combines.</summary>
    public static string Swatch(CardColor color) =>
        string.Concat(Colors.Where(c => color.HasFlag(c.Color)).Select(c => $"[{c.Style}]■[/]"));

    /// <summary>The Swedish name; a combined colour names each part, e.g. "blå/röd".</summary>
    public static string ColorName(CardColor color) =>
        color == CardColor.None ? "ingen" : string.Join("/", Colors.Where(c => color.HasFlag(c.Color)).Select(c => c.Name));

    /// <summary>Plain text: price, what revealing gives, and the card's actions.</summary>
    public static string CardStats(Card card) =>
        $"pris {Bundle(card.Cost, "0")}, avslöjas {Bundle(card.RevealResources, "—")}" +
        (Actions(card) is { Length: > 0 } actions ? $", {actions}" : "");

    /// <summary>
    /// Joins plain actions, reveal actions with an "avslöjas: " prefix, and a character marker. A
    /// card with none of these gives an empty string, and CardStats then drops its trailing part.
    /// </summary>
    static string Actions(Card card) => string.Join(" / ",
    [
        .. card.AvailableActions.Select(a => a.Description),
        .. card.AvailableRevealActions.Select(a => "avslöjas: " + a.Description),
        .. card.ActivatesCharacter ? new[] { "karaktärens handling" } : [],
    ]);

    /// <summary>Compact resource text, e.g. "2 säd, 3 silver"; <paramref name="none"/> when all are zero.</summary>
    public static string Bundle(Resources r, string none)
    {
        // Parts follow a fixed order: grain, iron, silver, influence, troops. Any non-zero amount
        // is listed, negative ones included. For example, Grain 2 and Silver 3 gives "2 säd, 3
        // silver".
        string[] parts =
        [
            .. r.Grain != 0 ? new[] { $"{r.Grain} säd" } : [],
            .. r.Iron != 0 ? new[] { $"{r.Iron} järn" } : [],
            .. r.Silver != 0 ? new[] { $"{r.Silver} silver" } : [],
            .. r.Influence != 0 ? new[] { $"{r.Influence} infl" } : [],
            .. r.Troops != 0 ? new[] { $"{r.Troops} trupp" } : [],
        ];
        return parts.Length == 0 ? none : string.Join(", ", parts);
    }

    /// <summary>
    /// Must stay in the same order as the cells CardCells returns.
    /// </summary>
    public static IReadOnlyList<string> CardCellHeaders { get; } = ["Kort", "Färg", "Pris", "Avslöjas", "Handlingar"];

    /// <summary>One card's cells (markup) under <see cref="CardCellHeaders"/>; <paramref name="none"/> shows for no resources.</summary>
    public static string[] CardCells(Card card, string none) =>
    [
        $"{Swatch(card.Color)} {Markup.Escape(card.Name)}",
        ColorName(card.Color),
        Markup.Escape(Bundle(card.Cost, none)),
        Markup.Escape(Bundle(card.RevealResources, none)),
        Markup.Escape(Actions(card)),
    ];

    /// <summary>
    /// Pads each cell to its column's widest visible text (markup left out), so the rows read as
    /// aligned columns.
    /// </summary>
    public static IReadOnlyList<string> AlignColumns(IReadOnlyList<string[]> rows)
    {
        // Width is measured on the visible text, so "[grey]Kort[/]" counts as 4 cells.
        int Width(string cell) => Markup.Remove(cell).GetCellWidth();
        // The column count comes from the longest row. A row without a given column adds 0 to that
        // column's width.
        int[] widths = [.. Enumerable.Range(0, rows.Max(r => r.Length)).Select(i => rows.Max(r => i < r.Length ? Width(r[i]) : 0))];
        // Cells are joined by two spaces and padded to the column width. TrimEnd drops the
        // trailing padding of the last column. With widths 5 and 3, the row "Munk","2" becomes
        // "Munk   2".
        return [.. rows.Select(r => string.Join("  ", r.Select((cell, i) => cell + new string(' ', widths[i] - Width(cell)))).TrimEnd())];
    }
}
