namespace DiscLeague.App.Domain;

/// <summary>
/// The league standings, one entry per row of the spreadsheet.
/// </summary>
public class Leaderboard
{
    public List<PlayerStanding> Players { get; set; } = new();
}
