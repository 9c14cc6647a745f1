namespace Dorbelor.Boardgame.Swea.Events;

// The year is a fact that otherwise has to be recomputed from event counts;
// recording it means every view and the reducer agree on which year an agent
// placement or an ally choice belongs to, even in a log cut mid-year.
public sealed record YearStarted(int Year) : IGameEvent;
