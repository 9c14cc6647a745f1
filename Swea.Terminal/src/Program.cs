/*
 * Runs a terminal session of the board game. It builds a GameSetup either from the interactive
 * start menu or from --seed and --bots, initializes a GameEngine with it, and then loops,
 * rendering the dashboard and executing one human command per pass. Each pass first lets bot seats
 * act through RunBots until a human seat or a phase other than Placement comes up. It then offers
 * a menu built from the current phase and GameDecider checks, and turns the pick into a command
 * through a Build helper. Every executed command, from a bot or a human, goes through the shared
 * record action, so an optional --record file holds the initialize command followed by the command
 * sequence. An optional --csv file is rewritten after each year end.
 */
using System.Reflection;
using Dorbelor.Boardgame.Swea.Ai;
using Dorbelor.Boardgame.Swea.Commands;
using Dorbelor.Boardgame.Swea.Engine;
using Dorbelor.Boardgame.Swea.Events;
using Dorbelor.Boardgame.Swea.Reporting;
using Dorbelor.Boardgame.Swea.State;
using Spectre.Console;
using Region = Dorbelor.Boardgame.Swea.State.Region;

// --version is checked before anything else, so it works in any terminal and never starts a game.
if (args.Contains("--version"))
{
    var raw = typeof(Program).Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion
              ?? "unknown";
    // The part after a plus is cut to at most seven characters, so 1.2.0+abc1234def prints as
    // 'swea 1.2.0 (abc1234)', while a value without a plus is printed whole.
    var p = raw.Split('+', 2);
    Console.WriteLine(p.Length == 2 ? $"swea {p[0]} ({p[1][..Math.Min(7, p[1].Length)]})" : $"swea {p[0]}");
    return;
}

bool interactive = AnsiConsole.Profile.Capabilities.Interactive;
GameSetup? setup;
// The start menu runs only in an interactive terminal when neither --seed nor --bots is given;
// either flag switches to argument parsing with the four seats P1 to P4. A null setup from the
// menu ends the program.
if (interactive && !args.Contains("--seed") && !args.Contains("--bots"))
{
    setup = StartMenu.Run();
    if (setup is null) return;
}
else
{
    // ParseSeats throws ArgumentException on a bad --bots value; the message goes to stderr and
    // the program exits without starting a game.
    try { setup = new GameSetup(ParseSeed(args) ?? GameSetup.DefaultSeed, ParseSeats(args, ["P1", "P2", "P3", "P4"])); }
    catch (ArgumentException ex) { Console.Error.WriteLine(ex.Message); return; }
}

int seed = setup.Seed;
// The initialize command is kept in a variable because it is both executed here and written as the
// first line of the record file.
IGameCommand initialize = new InitializeGame(seed, setup.PlayerIds);
var engine = GameEngine.Empty();
engine.Execute(initialize);
var bots = CreateBots(setup);
var log = new List<string>();
// Each flag yields null when absent, a default file named by the seed when given without a value,
// or the next argument as the path.
string? csv = GetFlagValue(args, "--csv", $"swea-seed{seed}.csv");
string? recordPath = GetFlagValue(args, "--record", $"swea-seed{seed}.jsonl");

// record is a no-op unless --record is given, so the main loop and RunBots can call it
// unconditionally.
Action<IGameCommand> record = _ => { };
if (recordPath is not null)
{
    try
    {
        // WriteAllText truncates any existing file, so each run starts a fresh record with the
        // initialize line; an I/O or permission failure here exits before play begins.
        File.WriteAllText(recordPath, CommandLog.ToLine(initialize) + "\n");
        record = c => File.AppendAllText(recordPath!, CommandLog.ToLine(c) + "\n");
    }
    catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
    {
        Console.Error.WriteLine($"--record: {ex.Message}");
        return;
    }
}
// status holds the markup line shown under the dashboard; it keeps its value across passes until
// an action or a bot error replaces it.
string? status = $"frö {seed}";

while (true)
{
    // Bots move before rendering, so the screen and menu reflect either a human turn or a phase
    // other than Placement; a bot failure becomes the status line instead of ending the loop.
    try { RunBots(engine, bots, log, record); }
    catch (Exception ex) when (ex is InvalidOperationException or IOException or UnauthorizedAccessException)
    {
        status = $"[red]Bot: {Markup.Escape(ex.Message)}[/]";
    }

    if (interactive) AnsiConsole.Clear();
    Dashboard.Render(engine.State, bots.Keys);
    foreach (string line in log)
        AnsiConsole.MarkupLine($"[grey]🤖 {Markup.Escape(line)}[/]");
    log.Clear();
    if (status is not null) AnsiConsole.MarkupLine(status);

    // Without an interactive terminal no prompt can be shown, so the state is rendered once and
    // the program ends.
    if (!interactive)
    {
        AnsiConsole.MarkupLine("[grey]Icke-interaktiv terminal; inget att styra. Avslutar.[/]");
        return;
    }

    string action = AnsiConsole.Prompt(new SelectionPrompt<string>()
        .Title("[bold]ÅTGÄRD[/]")
        .AddChoices(GetMenuChoices(engine.State)));
    if (action == "Avsluta") break;

    try
    {
        IGameCommand command = action switch
        {
            "Starta år" => new StartYear(),
            "Årsskifte (städa)" => new EndYear(),
            "Avsluta tur" => new EndTurn(),
            "🎴 Dra 5 kort" => new DrawCards(),
            "Placera agent" => BuildPlaceAgent(engine.State),
            "Avsluta året" => BuildRevealCards(engine.State),
            "Köp kort" => BuildBuyCard(engine.State),
            "Öka inflytande (+1)" => BuildGainInfluence(engine.State),
            "🐎 Flytta trupper" => BuildMoveTroops(engine.State),
            "🛡️ Slå tillbaka anfall (+1 trupp)" => BuildRepelInvaders(engine.State),
            _ => throw new InvalidOperationException($"Okänd åtgärd: '{action}'."),
        };
        // record is called only after Execute returns, so a command whose execution throws is
        // never written to the record file.
        var events = engine.Execute(command);
        record(command);
        var ended = events.OfType<GameEnded>().FirstOrDefault();
        // The VP figure shown is that of the first listed winner.
        status = ended is not null
            ? $"[bold yellow]Spelet är slut — vinnare: {Markup.Escape(string.Join(", ", ended.Winners))} ({ended.VictoryPoints[ended.Winners[0]]} VP)[/]"
            : $"{action} → {events.Count} händelse(r), {engine.Log.Count} totalt";
        // The CSV is rebuilt from the whole engine log each time a batch of events contains
        // YearEnded, overwriting the previous file.
        if (csv is not null && events.Any(e => e is YearEnded))
        {
            File.WriteAllText(csv, YearStats.ToCsv(YearStats.FromLog(engine.Log)));
            status += "\n[grey]CSV sparad: " + Markup.Escape(Path.GetFullPath(csv)) + "[/]";
        }
    }
    catch (Exception ex) when (ex is InvalidOperationException or IOException or UnauthorizedAccessException)
    {
        // Builder and engine errors become a red status line, and the loop continues from the same
        // state.
        status = $"[red]{Markup.Escape(ex.Message)}[/]";
    }
}

// Only Setup, Scoring, Draw and Placement offer game actions; any other phase leaves just the quit
// choice.
string[] GetMenuChoices(GameState state) => state.Phase switch
{
    GamePhase.Setup or GamePhase.Scoring => new[] { "Starta år", "Avsluta" },
    GamePhase.Draw => new[] { "🎴 Dra 5 kort", "Avsluta" },
    GamePhase.Placement => GetPlayerActions(state),
    _ => new[] { "Avsluta" },
};

// The active player's checks gate placing, revealing, buying and moving troops. Influence and
// repelling are offered if any player qualifies, because their builders let the user pick that
// player. The repel check also requires pool troops, matching the filter in BuildRepelInvaders.
string[] GetPlayerActions(GameState state)
{
    string? active = state.ActivePlayerId;
    bool canPlace = active is not null && GameDecider.CanPlaceAgent(state, active);
    bool canReveal = active is not null && GameDecider.CanRevealCards(state, active);
    bool canBuy = active is not null && GameDecider.CanBuyCard(state, active);
    bool canGainInfluence = state.Players.Any(p => GameDecider.CanGainInfluence(state, p.Id));
    bool canMove = active is not null && GameDecider.CanMoveTroops(state, active);
    bool canRepel = state.Players.Any(p => GameDecider.CanRepelInvaders(state, p.Id) && p.Resources.Troops > 0);
    return
    [
        .. (canPlace ? new[] { "Placera agent" } : []),
        .. (canReveal ? new[] { "Avsluta året" } : []),
        .. (canBuy ? new[] { "Köp kort" } : []),
        .. (canGainInfluence ? new[] { "Öka inflytande (+1)" } : []),
        .. (canMove ? new[] { "🐎 Flytta trupper" } : []),
        .. (canRepel ? new[] { "🛡️ Slå tillbaka anfall (+1 trupp)" } : []),
        .. (GameDecider.CanEndYear(state) ? new[] { "Årsskifte (städa)" } : []),
        .. (GameDecider.CanEndTurn(state) ? new[] { "Avsluta tur" } : []),
        "Avsluta",
    ];
}

static int? ParseSeed(string[] args)
{
    int i = Array.IndexOf(args, "--seed");
    // A missing or non-integer value after --seed gives null, so the caller falls back to
    // GameSetup.DefaultSeed.
    return (i >= 0 && i + 1 < args.Length && int.TryParse(args[i + 1], out int seed)) ? seed : null;
}

static string? GetFlagValue(string[] args, string flag, string defaultPath)
{
    int i = Array.IndexOf(args, flag);
    if (i < 0) return null;
    // A following argument that starts with -- is taken as the next flag, not as a path.
    if (i + 1 >= args.Length || args[i + 1].StartsWith("--", StringComparison.Ordinal)) return defaultPath;
    return args[i + 1];
}

static IReadOnlyList<SeatKind> ParseSeats(string[] args, string[] playerIds)
{
    // Every seat starts human, and each spec in the comma list then sets one seat by player id.
    // For example, --bots P2,P4:random gives Human, GreedyBot, Human, RandomBot. A spec without a
    // style means greedy, and a repeated id takes its last spec.
    SeatKind[] seats = [.. playerIds.Select(_ => SeatKind.Human)];
    int i = Array.IndexOf(args, "--bots");
    if (i < 0) return seats;
    if (i + 1 >= args.Length) throw new ArgumentException("--bots behöver en lista, t.ex. --bots P2,P3,P4 (eller P4:random).");
    foreach (string spec in args[i + 1].Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
    {
        string[] parts = spec.Split(':', 2);
        int seat = Array.IndexOf(playerIds, parts[0]);
        if (seat < 0) throw new ArgumentException($"Okänd spelare '{parts[0]}' i --bots (finns: {string.Join(", ", playerIds)}).");
        seats[seat] = parts.ElementAtOrDefault(1) switch
        {
            null or "greedy" => SeatKind.GreedyBot,
            "random" => SeatKind.RandomBot,
            var style => throw new ArgumentException($"Okänd bottyp '{style}' (greedy eller random)."),
        };
    }
    return seats;
}

static IReadOnlyDictionary<string, IPlayerBot> CreateBots(GameSetup setup)
{
    Dictionary<string, IPlayerBot> bots = [];
    for (int i = 0; i < setup.Seats.Count; i++)
    {
        // Each seat gets its own seed derived from the game seed, so bots are reproducible and
        // differ between seats; for example, seed 7 gives 217 to 220 for seats 0 to 3.
        int botSeed = setup.Seed * 31 + i;
        IPlayerBot? bot = setup.Seats[i] switch
        {
            SeatKind.GreedyBot => new GreedyBot(botSeed),
            SeatKind.RandomBot => new RandomBot(botSeed),
            _ => null,
        };
        // Human seats add no entry, so the dictionary keys are exactly the bot player ids that
        // RunBots and the dashboard use.
        if (bot is not null) bots[setup.PlayerIds[i]] = bot;
    }
    return bots;
}

void RunBots(GameEngine engine, IReadOnlyDictionary<string, IPlayerBot> bots, List<string> log, Action<IGameCommand> record)
{
    // Bots keep moving one after another while a bot seat is active, and stop at a human seat or
    // when the phase leaves Placement. With every seat a bot, a whole turn sequence runs
    // without prompting.
    while (engine.State.Phase == GamePhase.Placement && engine.State.ActivePlayerId is { } active
           && bots.TryGetValue(active, out var bot))
    {
        // state is captured before Execute so that DescribeCommand can look up card and location
        // names as they were before the move.
        GameState state = engine.State;
        var options = GameDecider.LegalCommands(state);
        // An empty option list stops the bot run with an error, which the main loop shows as
        // status.
        if (options.Count == 0) throw new InvalidOperationException($"{active} har inget lagligt drag.");
        IGameCommand command = bot.Choose(state, options);
        engine.Execute(command);
        record(command);
        AppendLogLine(log, $"{active}: {DescribeCommand(state, command)}");
    }
}

// Merges a line that repeats the newest log line, 'text' or 'text ×N', into 'text ×N+1'.
void AppendLogLine(List<string> log, string line)
{
    if (log.Count > 0)
    {
        string prev = log[^1];
        int count = 1, s = prev.LastIndexOf(" ×", StringComparison.Ordinal);
        string body = prev;
        // Only a trailing ' ×' followed by an integer counts as a repeat counter. For example,
        // 'P2: avslutade turen ×2' followed by the same new line becomes '×3', while a first
        // repeat of a plain line becomes '×2'.
        if (s >= 0 && int.TryParse(prev[(s + 2)..], out int c)) { body = prev[..s]; count = c; }
        if (body == line) { log[^1] = $"{line} ×{count + 1}"; return; }
    }
    log.Add(line);
}

string DescribeCommand(GameState state, IGameCommand command)
{
    // Names are read from the state before the move; when a card or region id is not found the raw
    // id is shown, and commands without a case show their type name.
    return command switch
    {
        PlaceAgent p => DescribePlaceAgent(state, p),
        RevealCards => "avslöjade handen",
        BuyCard b => "köpte " + (GameDecider.BuyableCards(state).FirstOrDefault(c => c.Id == b.CardId)?.Name ?? b.CardId),
        GainInfluence g => $"+{g.Amount} inflytande i {RegionName(g.RegionId)}",
        MoveTroops m => $"flyttade {m.Amount} trupp(er) från {(m.FromRegionId is { } fromId ? RegionName(fromId) : "poolen")} till {RegionName(m.RegionId)}",
        RepelInvaders r => $"skickade {r.Amount} trupp(er) mot anfallet",
        EndTurn => "avslutade turen",
        _ => command.GetType().Name,
    };

    string RegionName(string id) => state.Board.Regions.FirstOrDefault(r => r.Id == id)?.Name ?? id;
}

string DescribePlaceAgent(GameState state, PlaceAgent c)
{
    var player = state.Players.Single(p => p.Id == c.PlayerId);
    string card = player.Hand.FirstOrDefault(x => x.Id == c.CardId)?.Name ?? c.CardId;
    var location = state.Board.Locations.FirstOrDefault(l => l.Id == c.LocationId);
    string loc = location?.Name ?? c.LocationId;
    // The chosen location action is shown only when the location offers more than one; the
    // character part appears only when the command uses it and the player has a character.
    string action = location is { Actions.Count: > 1 } ? " (" + location.Actions[c.LocationActionIndex].Description + ")" : string.Empty;
    string character = c.UseCharacterAction && player.Character is { } ch ? " + " + ch.Name + ": " + ch.Action.Description : string.Empty;
    return $"placerade {card} på {loc}{action}{character}";
}

int PromptActionIndex(string title, IReadOnlyList<GameAction> actions, Func<int, bool> isAffordable)
{
    // One or no action needs no prompt and yields index 0. Affordable indices are offered; if none
    // is affordable, all are offered, and a single remaining choice is returned without prompting.
    if (actions.Count <= 1) return 0;
    var choices = Enumerable.Range(0, actions.Count).Where(isAffordable).ToList();
    if (choices.Count == 0) choices = [.. Enumerable.Range(0, actions.Count)];
    if (choices.Count == 1) return choices[0];
    return AnsiConsole.Prompt(new SelectionPrompt<int>().Title(title)
        .UseConverter(i => actions[i].Description).AddChoices(choices));
}

PlaceAgent BuildPlaceAgent(GameState state)
{
    var player = GetActivePlayer(state);
    if (!GameDecider.CanPlaceAgent(state, player.Id))
        throw new InvalidOperationException($"{player.Id} kan inte placera en agent just nu.");
    if (player.Hand.Count == 0)
        throw new InvalidOperationException($"{player.Id} har inga kort på hand.");

    var card = CardPrompt.Pick($"Kort från {player.Id}s hand", player.Hand,
        c => $"{Dashboard.Swatch(c.Color)} {Markup.Escape($"{c.Name} ({Dashboard.ColorName(c.Color)}) {Dashboard.CardStats(c)}")}");
    // Locations are offered only if unoccupied, matching the card's color, and with at least one
    // action whose total cost the player can pay.
    List<Location> locations = state.Board.Locations
        .Where(l => !state.LocationOccupants.ContainsKey(l.Id) && card.Matches(l.CardColor)
                    && l.Actions.Any(a => (player.Resources - l.TotalCost(state.Board.Regions, player, state.RegionAllies, a)).IsNonNegative)).ToList();
    if (locations.Count == 0) throw new InvalidOperationException($"{card.Name} kan inte aktivera någon ledig, rimlig plats.");

    var location = AnsiConsole.Prompt(new SelectionPrompt<Location>()
        .Title("Plats")
        .UseConverter(l => l.Name + " (" + Dashboard.Bundle(l.Actions.Select(a => l.TotalCost(state.Board.Regions, player, state.RegionAllies, a)).OrderBy(cost => cost.Grain + cost.Iron + cost.Silver).First(), string.Empty) + ")")
        .AddChoices(locations));
    int actionIndex = PromptActionIndex("Platshandling", location.Actions,
        i => (player.Resources - location.TotalCost(state.Board.Regions, player, state.RegionAllies, location.Actions[i])).IsNonNegative);
    // Costs are checked cumulatively: the card action must fit after the location cost, and the
    // character action after both. For example, with 3 silver and a location costing 2, a card
    // action costing 2 is not counted as affordable.
    Resources spentSoFar = location.TotalCost(state.Board.Regions, player, state.RegionAllies, location.Actions[actionIndex]);
    int cardIndex = PromptActionIndex("Korthandling", card.AvailableActions,
        i => (player.Resources - spentSoFar - card.AvailableActions[i].Cost).IsNonNegative);
    // A card without actions still gets index 0 from PromptActionIndex, so its cost is taken as
    // zero instead of indexing the empty list.
    Resources cardCost = card.AvailableActions.Count > 0 ? card.AvailableActions[cardIndex].Cost : Resources.Zero;
    // Because of short-circuiting, the confirm prompt appears only when the card activates the
    // character and the character action is affordable.
    bool useCharacter = card.ActivatesCharacter && player.Character is { } character
                        && (player.Resources - spentSoFar - cardCost - character.Action.Cost).IsNonNegative
                        && AnsiConsole.Confirm($"Använd {Markup.Escape(character.Name)}s handling ({Markup.Escape(character.Action.Description)})?");
    return new PlaceAgent(player.Id, card.Id, location.Id, actionIndex, cardIndex, useCharacter);
}

// A missing active player throws, and the main loop shows the message as status.
PlayerState GetActivePlayer(GameState state) =>
    state.Players.SingleOrDefault(p => p.Id == state.ActivePlayerId)
    ?? throw new InvalidOperationException("Ingen aktiv spelare — dra kort för att starta placeringsturerna.");

RevealCards BuildRevealCards(GameState state)
{
    var player = GetActivePlayer(state);
    if (!GameDecider.CanRevealCards(state, player.Id)) throw new InvalidOperationException($"{player.Id} kan inte avsluta året just nu.");
    return new RevealCards(player.Id);
}

BuyCard BuildBuyCard(GameState state)
{
    var player = GetActivePlayer(state);
    if (!GameDecider.CanBuyCard(state, player.Id)) throw new InvalidOperationException($"{player.Id} kan inte köpa ett kort just nu.");
    // Duplicate copies of a card are listed once by id, and only cards whose cost the player can
    // pay are offered.
    var affordable = GameDecider.BuyableCards(state).DistinctBy(c => c.Id).Where(c => (player.Resources - c.Cost).IsNonNegative).ToList();
    if (affordable.Count == 0) throw new InvalidOperationException($"{player.Id} har inte råd med något kort ({player.Resources.Silver}🪙).");
    // Row 0 is the header, so a card's display line sits at its list index plus one; all rows are
    // column-aligned together.
    IReadOnlyList<string[]> rows =
    [
        Dashboard.CardCellHeaders.Select(h => $"[grey]{h}[/]").ToArray(),
        .. affordable.Select(c => Dashboard.CardCells(c, ""))
    ];
    IReadOnlyList<string> lines = Dashboard.AlignColumns(rows);
    var card = CardPrompt.Pick($"Kort för {player.Id} att köpa\n  {lines[0]}", affordable,
        c => lines[affordable.IndexOf(c) + 1]);
    return new BuyCard(player.Id, card.Id);
}

GainInfluence BuildGainInfluence(GameState state)
{
    // Influence may be gained by any eligible player, not just the active one, and always by
    // exactly 1.
    List<string> users = state.Players.Where(p => GameDecider.CanGainInfluence(state, p.Id)).Select(p => p.Id).ToList();
    if (users.Count == 0) throw new InvalidOperationException("Ingen spelare har avslutat året ännu.");
    string playerId = AnsiConsole.Prompt(new SelectionPrompt<string>().Title("Spelare").AddChoices(users));
    List<Region> regions = state.Board.Regions.Where(r => GameDecider.CanGainInfluenceIn(state, playerId, r.Id)).ToList();
    if (regions.Count == 0) throw new InvalidOperationException($"{playerId} har ingen agent utsänd i någon region i år.");
    var region = AnsiConsole.Prompt(new SelectionPrompt<Region>().Title("Öka inflytande i")
        .PageSize(Math.Max(3, regions.Count))
        .UseConverter(r => r.Name).AddChoices(regions));
    return new GainInfluence(playerId, region.Id, 1);
}

MoveTroops BuildMoveTroops(GameState state)
{
    var player = GetActivePlayer(state);
    if (!GameDecider.CanMoveTroops(state, player.Id)) throw new InvalidOperationException("Inga truppförflyttningar kvar den här turen.");
    string RegionNameById(string id) => state.Board.Regions.First(r => r.Id == id).Name;
    // The empty id selects the player's troop pool alongside region ids. Only sources holding at
    // least one troop are offered, and NullIfEmpty turns the pool choice into a null source for
    // MoveTroops.
    List<string> sources = new[] { string.Empty }.Concat(state.Board.Regions.Select(r => r.Id))
        .Where(id => (id.Length == 0 ? player.Resources.Troops : player.TroopsByRegion.GetValueOrDefault(id)) > 0).ToList();
    string? from = NullIfEmpty(AnsiConsole.Prompt(new SelectionPrompt<string>()
        .Title($"Flytta från (🐎{state.TroopMovesLeft} kvar)")
        .UseConverter(id => $"{(id.Length == 0 ? "Poolen" : RegionNameById(id))} ({(id.Length == 0 ? player.Resources.Troops : player.TroopsByRegion.GetValueOrDefault(id))})")
        .AddChoices(sources)));
    var to = AnsiConsole.Prompt(new SelectionPrompt<Region>().Title("Till region")
        .UseConverter(r => r.Name).AddChoices(state.Board.Regions.Where(r => r.Id != from)));
    // The amount is capped by both the moves left and the troops at the source. For example, 2
    // moves left and 5 troops gives the choices 1 and 2, and a cap of 1 skips the prompt.
    int max = Math.Min(state.TroopMovesLeft, from is { } fromId ? player.TroopsByRegion.GetValueOrDefault(fromId) : player.Resources.Troops);
    int amount = max == 1 ? 1 : AnsiConsole.Prompt(new SelectionPrompt<int>().Title("Antal").AddChoices(Enumerable.Range(1, max)));
    return new MoveTroops(player.Id, to.Id, amount, from);
}

static string? NullIfEmpty(string id) => id.Length == 0 ? null : id;

RepelInvaders BuildRepelInvaders(GameState state)
{
    // Repelling can be done by any qualifying player with pool troops and always sends exactly one
    // troop.
    List<string> users = state.Players.Where(p => GameDecider.CanRepelInvaders(state, p.Id) && p.Resources.Troops > 0).Select(p => p.Id).ToList();
    if (users.Count == 0) throw new InvalidOperationException("Ingen spelare kan skicka trupper mot anfallet.");
    string playerId = AnsiConsole.Prompt(new SelectionPrompt<string>().Title("Spelare").AddChoices(users));
    return new RepelInvaders(playerId, 1);
}
