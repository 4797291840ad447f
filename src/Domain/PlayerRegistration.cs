namespace DiscLeague.App.Domain;

/// <summary>
/// The player a ScoreCard belongs to.
/// </summary>
public class PlayerRegistration
{
}
