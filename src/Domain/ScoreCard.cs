/*
 * Pairs an optional player registration with an integer score.
 */
namespace DiscLeague.App.Domain;

public class ScoreCard
{
    public PlayerRegistration? Player { get; set; }
    public int Score { get; set; }
}
