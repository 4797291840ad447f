/*
 * Score and player shapes that both the HTTP and websocket services return.
 */
using Newtonsoft.Json;

namespace DiscLeague.App.Data.UDisc
{
    public class UDiscScoresResult
    {
        public int? totalScore { get; set; }
        public int? relativeScore { get; set; }
        public PlayerData playerData { get; set; }
        public bool isFinished { get; set; }
        /// <summary>
        /// Holes played so far. It is null when the source gives no count.
        /// </summary>
        public int? thru { get; set; }
    }

    public class PlayerData
    {
        /// <summary>
        /// Each name string passes through StringTrimmerJsonConverter whenever Newtonsoft reads or
        /// writes it.
        /// </summary>
        [JsonConverter(typeof(Utility.StringTrimmerJsonConverter))]
        public string userName { get; set; }
        [JsonConverter(typeof(Utility.StringTrimmerJsonConverter))]
        public string name { get; set; }
        [JsonConverter(typeof(Utility.StringTrimmerJsonConverter))]
        public string fullName { get; set; }
    }
}
