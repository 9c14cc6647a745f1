/*
 * Replays an event log through GameReducer and, at each YearEnded, records one row per player with
 * resources, board presence, allies, cards and points. It then writes those rows as
 * comma-separated text under the Columns header.
 */
using System.Globalization;
using System.Text;
using Dorbelor.Boardgame.Swea.Engine;
using Dorbelor.Boardgame.Swea.Events;
using Dorbelor.Boardgame.Swea.State;

namespace Dorbelor.Boardgame.Swea.Reporting;

/// <summary>
/// One player's resources at the moment a year ends: the per-year movement of
/// the five values, in the shape a spreadsheet or a plot expects.
/// </summary>
public sealed record YearStat(
    int Year,
    string PlayerId,
    int Grain,
    int Iron,
    int Silver,
    int PooledInfluence,
    int PooledTroops,
    int RegionInfluence,
    int TroopsOnBoard,
    int Allies,
    int Cards,
    int VictoryPoints);

public static class YearStats
{
    /// <summary>
    /// The state as of each <see cref="YearEnded"/>, reduced from the log.
    /// </summary>
    public static IReadOnlyList<YearStat> FromLog(IEnumerable<IGameEvent> log)
    {
        var rows = new List<YearStat>();
        GameState? state = null;
        foreach (var e in log)
        {
            // The check runs before Apply, so each row shows the state the year closed with,
            // before YearEnded itself is reduced. A YearEnded that arrives before any other event
            // has no state and yields no rows.
            if (e is YearEnded y && state is not null)
                rows.AddRange(state.Players.Select(p => Snapshot(state, y.Year, p)));
            state = GameReducer.Apply(state, e);
        }
        return rows;
    }

    /// <summary>
    /// RegionInfluence and TroopsOnBoard add up all regions, Allies counts the regions whose ally
    /// id is this player, and Cards totals all four piles.
    /// </summary>
    private static YearStat Snapshot(GameState state, int year, PlayerState p) => new(
        year,
        p.Id,
        p.Resources.Grain,
        p.Resources.Iron,
        p.Resources.Silver,
        p.Resources.Influence,
        p.Resources.Troops,
        p.InfluenceByRegion.Values.Sum(),
        p.TroopsByRegion.Values.Sum(),
        state.RegionAllies.Values.Count(id => id == p.Id),
        p.DrawPile.Count + p.Hand.Count + p.PlayArea.Count + p.DiscardPile.Count,
        p.VictoryPoints);

    /// <summary>Header names, in the order <see cref="ToCsv"/> writes the cells.</summary>
    public static IReadOnlyList<string> Columns { get; } =
        ["Year", "Player", "Grain", "Iron", "Silver", "PooledInfluence", "PooledTroops",
         "RegionInfluence", "TroopsOnBoard", "Allies", "Cards", "VictoryPoints"];

    public static string ToCsv(IEnumerable<YearStat> rows)
    {
        var sb = new StringBuilder();
        sb.Append(string.Join(',', Columns)).Append('\n');
        foreach (var r in rows)
        {
            // These cells follow Columns after Year and Player; reordering one without the other
            // misaligns the header.
            int[] cells = [r.Grain, r.Iron, r.Silver, r.PooledInfluence, r.PooledTroops,
                           r.RegionInfluence, r.TroopsOnBoard, r.Allies, r.Cards, r.VictoryPoints];
            // Invariant culture keeps numbers independent of the current culture. Only PlayerId is
            // escaped, as every other cell is an integer.
            sb.Append(r.Year.ToString(CultureInfo.InvariantCulture))
              .Append(',').Append(Escape(r.PlayerId));
            foreach (var c in cells)
                sb.Append(',').Append(c.ToString(CultureInfo.InvariantCulture));
            sb.Append('\n');
        }
        return sb.ToString();
    }

    /// <summary>
    /// Quotes a field only when it holds a comma, quote, CR or LF, and doubles any inner quotes:
    /// a"b becomes "a""b", while p1 is left as it is.
    /// </summary>
    private static string Escape(string field) =>
        field.IndexOfAny([',', '"', '\n', '\r']) < 0
            ? field
            : "\"" + field.Replace("\"", "\"\"", StringComparison.Ordinal) + "\"";
}
