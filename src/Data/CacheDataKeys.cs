/*
 * Lists the keys that ILocalStorageRepository methods take to pick a stored entry.
 */
namespace DiscLeague.App.Data;

public enum CacheDataKeys
{
    Leaderboard,
    Rounds
}
