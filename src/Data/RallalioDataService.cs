/*
 * Builds the league leaderboard from a spreadsheet's CSV export, cached through
 * ILocalStorageRepository under CacheDataKeys.Leaderboard. The spreadsheet is fetched only when
 * the cache is stale or empty. The first four columns of each row become a PlayerStanding: name,
 * points, rounds and handicap. Clean and ParseInt turn quoted or empty cells into plain values or
 * null.
 */
using DiscLeague.App.Domain;
using Microsoft.Extensions.Configuration;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace DiscLeague.App.Data
{
    public class RallalioDataService : IRallalioDataService
    {
        private readonly HttpClient _httpClient;
        private readonly ILocalStorageRepository _localStorageRepository;
        private readonly IConfiguration _configuration;

        public RallalioDataService(HttpClient httpClient, ILocalStorageRepository localStorageRepository, IConfiguration configuration)
        {
            _configuration = configuration;
            _httpClient = httpClient;
            _localStorageRepository = localStorageRepository;
        }

        public async Task<Leaderboard?> GetLeaderboard()
        {
            // A new list is created on each GetLeaderboard call, and the source delegate fills it
            // at most once per call.
            var players = new List<PlayerStanding>();
            return await _localStorageRepository.RetreiveFromCacheOrSource<Leaderboard?>(CacheDataKeys.Leaderboard, async () =>
            {
                // The host comes from the "SpreadsheetAddress" configuration value. The query asks
                // for the "Leaderboard" sheet as CSV.
                var url = $"{_configuration["SpreadsheetAddress"]}/spreadsheets/d/YOUR_SPREADSHEET_ID/gviz/tq?tqx=out:csv&sheet=Leaderboard";
                var response = await _httpClient.GetByteArrayAsync(url);

                // Encoding.Default is UTF-8 on .NET Core, so the bytes are decoded as UTF-8.
                var responseString = Encoding.Default.GetString(response);

                // Skip(1) drops the CSV header row. Rows with fewer than four comma-separated
                // columns, such as an empty last line, are skipped.
                var rows = responseString.Split('\n').Skip(1);
                foreach (var row in rows)
                {
                    // A trailing '\r' from CRLF line endings stays on the last column.
                    // int.TryParse accepts trailing whitespace by default, so a handicap cell of
                    // "7\r" still parses to 7.
                    var columns = row.Split(',');
                    if (columns.Length < 4)
                        continue;
                    players.Add(new PlayerStanding
                    {
                        Name = Clean(columns[0])?.Trim(),
                        Points = ParseInt(columns[1]),
                        Rounds = ParseInt(columns[2]),
                        Handicap = ParseInt(columns[3]),
                    });
                }

                return new Leaderboard { Players = players };
            });
        }

        /// <summary>
        /// Removes every double and single quote, not just the outer ones. "\"Alex\"" becomes Alex,
        /// and "\"\"" becomes null because nothing is left.
        /// </summary>
        private string? Clean(string? cell)
        {
            if (cell is null)
                return null;
            cell = cell.Replace("\"", "");
            cell = cell.Replace("'", "");
            if (string.IsNullOrEmpty(cell))
            {
                return null;
            }

            return cell;
        }

        /// <summary>
        /// "\"12\"" gives 12. An empty cell, or one such as "12.5" that is not a whole number,
        /// gives null.
        /// </summary>
        private int? ParseInt(string cell)
        {
            cell = Clean(cell);
            if (int.TryParse(cell, out int parsedValue))
            {
                return parsedValue;
            }
            return null;
        }
    }
}
