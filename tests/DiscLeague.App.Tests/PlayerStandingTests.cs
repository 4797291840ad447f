/*
 * Checks PlayerStanding's derived figures, points per round and rounds till playoffs, including
 * the cases where they come out as zero.
 */
using DiscLeague.App.Domain;

namespace DiscLeague.App.Tests;

public class PlayerStandingTests
{
    [Fact]
    public void Points_per_round_rounds_halves_up_and_is_zero_without_rounds_or_points()
    {
        // 45 / 2 = 22.5, which rounds up to 23; with zero rounds or zero points the result is 0
        // rather than an error.
        Assert.Equal(23m, new PlayerStanding { Points = 45, Rounds = 2 }.PointsPerRound);
        Assert.Equal(0m, new PlayerStanding { Points = 45, Rounds = 0 }.PointsPerRound);
        Assert.Equal(0m, new PlayerStanding { Rounds = 2 }.PointsPerRound);
    }

    [Fact]
    public void Rounds_till_playoffs_is_300_points_at_the_rounded_rate_and_zero_without_a_rate()
    {
        // 300 / 23 ≈ 13.04, which comes to 13; with zero points the rate is 0, and the result is 0
        // instead of a division by zero.
        Assert.Equal(13.0m, new PlayerStanding { Points = 45, Rounds = 2 }.RoundsTillPlayoffs);
        Assert.Equal(0m, new PlayerStanding { Points = 0, Rounds = 3 }.RoundsTillPlayoffs);
    }
}
