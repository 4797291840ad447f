/*
 * Checks LocalStorageRepository over in-memory localStorage. The source is called only when the
 * cached entry is missing or past its stored expiry. A null from the source leaves the stored
 * entry in place. Identifiable items are kept in a list per type and looked up by id.
 */
using DiscLeague.App.Data;
using DiscLeague.App.Domain;

namespace DiscLeague.App.Tests;

public class LocalStorageRepositoryTests
{
    private readonly LocalStorageRepository repository = MemoryJSRuntime.Repository();
    /// <summary>
    /// Counts Source calls; each result is named after the call that made it, so a name shows
    /// whether the cache or the source answered.
    /// </summary>
    private int calls;

    private Task<Leaderboard?> Source()
    {
        calls++;
        return Task.FromResult<Leaderboard?>(new Leaderboard { Players = [new PlayerStanding { Name = $"call {calls}" }] });
    }

    private async Task<string?> Read(Func<Task<Leaderboard?>> source) =>
        (await repository.RetreiveFromCacheOrSource(CacheDataKeys.Leaderboard, source))?.Players[0].Name;

    [Fact]
    public async Task A_fresh_entry_is_served_from_the_cache_and_an_expired_or_deleted_one_goes_back_to_the_source()
    {
        Assert.Equal("call 1", await Read(Source));
        Assert.Equal("call 1", await Read(Source));

        // Moving "Leaderboard-Expiry" a minute into the past makes the cached entry stale, so the
        // next read calls Source and gets "call 2".
        await repository.LocalStorage.SetItemAsync("Leaderboard-Expiry", DateTime.Now.AddMinutes(-1));
        Assert.Equal("call 2", await Read(Source));

        // Deleting the entry forces a source call even though its expiry has not passed.
        await repository.DeleteItem(CacheDataKeys.Leaderboard);
        Assert.Equal("call 3", await Read(Source));
    }

    [Fact]
    public async Task A_null_from_the_source_keeps_the_old_entry()
    {
        await Read(Source);
        await repository.LocalStorage.SetItemAsync("Leaderboard-Expiry", DateTime.Now.AddMinutes(-1));

        // The caller gets null, yet the stored "Leaderboard" still holds call 1's data, and the
        // expiry in the past is left as it was.
        Assert.Null(await Read(() => Task.FromResult<Leaderboard?>(null)));
        Assert.Equal("call 1", (await repository.LocalStorage.GetItemAsync<Leaderboard>("Leaderboard"))!.Players[0].Name);
    }

    [Fact]
    public async Task Items_are_kept_in_a_list_per_type_and_found_by_id()
    {
        // With nothing stored for the type yet, GetById returns null rather than throwing.
        Assert.Null(await repository.GetById<UDiscEvent>("b"));

        await repository.AddItem(new UDiscEvent { Id = "a", name = "First", Rounds = [] });
        await repository.AddItem(new UDiscEvent { Id = "b", name = "Second", Rounds = [] });

        Assert.Equal(["a", "b"], (await repository.GetAll<UDiscEvent>())!.Select(e => e.Id));
        Assert.Equal("Second", (await repository.GetById<UDiscEvent>("b"))!.name);
        Assert.Null(await repository.GetById<UDiscEvent>("c"));
    }
}
