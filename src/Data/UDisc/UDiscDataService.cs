/*
 * Implements IUDiscDataService over plain HTTP GETs to a proxy named by the "ScoresProxyAddress"
 * configuration value. It reads JSON route data with Newtonsoft.Json and maps it to domain
 * objects. GetRounds turns a club's event series into UDiscEvent items with readable slug Ids.
 * GetScores turns one event's leaderboard into UDiscScoresResult items. Both throw on a
 * non-success status or an unparseable body, and both make a fresh request on every call.
 */
using DiscLeague.App.Data.UDisc.Models;
using DiscLeague.App.Domain;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace DiscLeague.App.Data.UDisc
{
    public class UDiscDataService : IUDiscDataService
    {
        private readonly HttpClient _httpClient;
        private readonly IConfiguration _configuration;

        public UDiscDataService(HttpClient httpClient, IConfiguration configuration)
        {
            _configuration = configuration;
            _httpClient = httpClient;
        }

        public async Task<List<UDiscEvent>?> GetRounds(bool refresh = false)
        {
            // The path names a fixed league series and asks for at most ten events.
            var url = $"{_configuration["ScoresProxyAddress"]}/leagues/sample-club/events-in-series?limit=10&_data=routes/leagues/$slug/events-in-series";
            var response = await _httpClient.GetAsync(url);

            // Any non-2xx status throws here, before the body is read.
            if (!response.IsSuccessStatusCode)
                throw new Exception("failed to retreive events from udisc");

            var json = await response.Content.ReadAsStringAsync();

            // The error handler marks each deserialization error as handled, so a member with an
            // unexpected shape is left unset instead of aborting the whole parse.
            var result = JsonConvert.DeserializeObject<UDiscEventsResult>(json, new JsonSerializerSettings()
            {
                Error = (serializer, err) =>
                {
                    err.ErrorContext.Handled = true;
                },
            });

            // Null comes back only when the body itself deserializes to nothing, such as a literal
            // "null".
            if (result is null)
            {
                throw new Exception("Failed to parse response from Udisc");
            }


            // Today's, past and upcoming events are all mapped, and the club prefix is cut from each label. The Id
            // removes punctuation, collapses whitespace, lowercases, turns spaces into hyphens and
            // appends shortId: "Week 3: Doubles!" with shortId "ab12" gives "week-3-doubles-ab12".
            return result.leagueEvents.eventsToday.Concat(result.leagueEvents.pastEvents).Concat(result.leagueEvents.upcomingEvents).Select(s => new UDiscEvent()
            {
                courseName = s.location.courseName,
                selectorLabel = s.name.Replace("Sample Disc Golf Club - ", ""),
                startDate = s.startDate,
                Id = Regex.Replace(new string(s.name.Where(c => !Char.IsPunctuation(c)).ToArray()), @"\s+", " ").ToLowerInvariant().Trim().Replace(" ", "-") + "-" + s.shortId
            }).ToList();
        }

        public async Task<List<UDiscScoresResult>?> GetScores(string id)
        {
            // round=1 limits the request to the first round of the event's leaderboard.
            var url = $"{_configuration["ScoresProxyAddress"]}/events/{id}/leaderboard?round=1&_data=routes/events/$slug/leaderboard";
            var response = await _httpClient.GetAsync(url);

            if (!response.IsSuccessStatusCode)
                throw new Exception("failed to retreive leaderboard from udisc");

            var json = await response.Content.ReadAsStringAsync();

            var result = JsonConvert.DeserializeObject<UDiscLeaderboardResult>(json, new JsonSerializerSettings()
            {
                Error = (serializer, err) =>
                {
                    err.ErrorContext.Handled = true;
                },
            });

            if (result is null)
            {
                throw new Exception("Failed to parse response from Udisc");
            }

            // The entry name fills both fullName and name. userName gets a fixed literal.
            // isComplete, thruHoleCount, eventScore and relativeEventScore map onto the finished
            // flag, holes played and the two totals.
            return result.roundEntryResults.Select(s => new UDiscScoresResult()
            {
                playerData = new PlayerData()
                {
                    fullName = s.name,
                    name = s.name,
                    userName = "TODO",
                },
                isFinished = s.isComplete,
                thru = s.thruHoleCount,
                totalScore = s.eventScore,
                relativeScore = s.relativeEventScore,
            }).ToList();
        }
    }
}
