/*
 * Declares a single asynchronous call that returns a Leaderboard.
 */
using System.Threading.Tasks;
using DiscLeague.App.Domain;

namespace DiscLeague.App.Data;

public interface IRallalioDataService
{
    Task<Leaderboard> GetLeaderboard();
}
