/*
 * Response shapes deserialized from the websocket's data frames by UDiscWebsocketClient, each
 * carrying the msg discriminator.
 */
using DiscLeague.App.Domain;
using System.Collections.Generic;
using System.Linq;

namespace DiscLeague.App.Data.UDisc
{
    public abstract class UDiscResponse
    {
        public string msg { get; set; }
    }

    public class ReadyResponse : UDiscResponse
    {
        public List<string> subs { get; set; }
        /// <summary>
        /// The first subscription id in a ready frame. It is null when subs is missing or empty.
        /// </summary>
        public string CorrelationId => subs?.FirstOrDefault();
    }

    public class ConnectResponse : UDiscResponse
    {
        public string reason { get; set; }
    }

    public class CollectionResponse<T> : UDiscResponse
        where T : Identifiable
    {
        public string collection { get; set; }
        public string id { get; set; }
        /// <summary>
        /// The id on the frame, not inside fields, is the document id. UDiscWebsocketClient copies
        /// it into fields.Id.
        /// </summary>
        public T fields { get; set; }
    }

    public class MethodResponse<T> : UDiscResponse where T : class
    {
        public string id { get; set; }
        public T result { get; set; }
    }
}
