/*
 * Declares async calls for UDisc events, with an optional refresh flag, and for scores by string
 * id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DiscLeague.App.Data.UDisc.Models;
using DiscLeague.App.Domain;

namespace DiscLeague.App.Data.UDisc;

public interface IUDiscDataService
{
    Task<List<UDiscEvent>> GetRounds(bool refresh = false);
    Task<List<UDiscScoresResult>> GetScores(string id);
}
