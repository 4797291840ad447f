using DiscLeague.App.Data.UDisc;

namespace DiscLeague.App.Tests;

/// <summary>
/// The older live-sync source, through UDiscWebsocketClient against the stand-in's socket.
/// </summary>
public class LiveSyncTests(StandIn standIn) : IClassFixture<StandIn>
{
    [Fact]
    public async Task Rounds_come_by_subscription_and_stay_cached_until_a_refresh()
    {
        var repository = MemoryJSRuntime.Repository();
        var service = new UDiscLegacyDataService(repository, standIn.Configuration);

        var rounds = (await service.GetRounds())!;
        Assert.Equal(["evt-opener", "evt-week-2", "evt-week-3", "evt-week-4"], rounds.Select(r => r.Id).Order());
        var week3 = rounds.Single(r => r.Id == "evt-week-3");
        Assert.Equal(("Sample Disc Golf Club - Week 3", "Hilltop Woods", "Long 9"), (week3.name, week3.courseName, week3.layoutName));
        Assert.Equal(DateTime.Today.AddHours(18), week3.startDate);

        // Overwriting the cached "Rounds" entry with week 3 alone shows that the next call reads
        // the cache rather than the socket; refresh: true goes back to the socket and gets all
        // four again.
        await repository.LocalStorage.SetItemAsync("Rounds", new[] { week3 });
        Assert.Equal(["evt-week-3"], (await service.GetRounds())!.Select(r => r.Id));
        Assert.Equal(4, (await service.GetRounds(refresh: true))!.Count);
    }

    [Fact]
    public async Task Scores_come_by_method_call_with_trimmed_names_and_computed_figures()
    {
        var service = new UDiscLegacyDataService(MemoryJSRuntime.Repository(), standIn.Configuration);

        var scores = (await service.GetScores("evt-week-3"))!;

        Assert.Equal(["Alice Archer", "Ben Birdie", "Cara Chains", "Finn Fairway"], scores.Select(s => s.playerData.fullName));
        var finn = scores.Single(s => s.playerData.name == "Finn Fairway");
        Assert.Equal((8, 1, 2, false), (finn.totalScore, finn.relativeScore, finn.thru, finn.isFinished));
        Assert.True(scores.Single(s => s.playerData.name == "Ben Birdie").isFinished);
    }
}
