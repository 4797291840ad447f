/*
 * A league event as stored and displayed, filled from websocket frames or the HTTP mapping.
 */
using DiscLeague.App.Utility;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DiscLeague.App.Domain
{
    public class UDiscEvent : Identifiable
    {
        [JsonProperty("courseName")]
        public string courseName { get; set; }

        /// <summary>
        /// startDate is read through EpochConverter, not as a date string.
        /// </summary>
        [JsonProperty("startDate"), JsonConverter(typeof(EpochConverter))]
        public DateTime startDate { get; set; }
        public string shortId { get; set; }
        public string? name { get; set; }
        public string? layoutName { get; set; }
        public string? scorecardMessage { get; set; }

        public string? selectorLabel { get; set; }
        /// <summary>
        /// "MMM d" uses the current culture, so a start on 5 March with label "Week 3" shows "Mar 5
        /// - Week 3" under English.
        /// </summary>
        public string DisplayName => startDate.ToString("MMM d") + " - " + selectorLabel;

        [JsonProperty("rounds")]
        public List<EventRound> Rounds { get; set; }

        [JsonIgnore]
        public string StartTime => Rounds.FirstOrDefault()?.StartTimeString;
    }

    /// <summary>
    /// One round of an event, read from the "startTimeString" key.
    /// </summary>
    public record EventRound(string StartTimeString)
    {
        [JsonProperty("startTimeString")]
        public string StartTimeString { get; init; } = StartTimeString;

    }
}
