/*
 * Request messages for the websocket protocol. UDiscRequest gives each message a random id and a
 * params array. Subclasses set msg to "sub" for a named subscription or "method" for a remote
 * call. UDiscWebsocketClient serializes these with Newtonsoft and wraps them in a string array
 * before sending.
 */
using System;

namespace DiscLeague.App.Data.UDisc
{
	/// <summary>
	/// Subscribes to "eventsForLeague" with the league identifier as its only parameter.
	/// </summary>
	public class RoundRequest : UDiscSubRequest<string>
    {
        public RoundRequest(string leagueIdentifier) : base("eventsForLeague", leagueIdentifier){ }
    }

    public class ScoresRequest : UDiscMethodRequest
    {
        /// <summary>
        /// Calls the scorecard method with a single anonymous object parameter, {id: eventId}.
        /// </summary>
        public ScoresRequest(string eventId) : base("events.scorecardEntriesForEvent", new { id = eventId })
        {}
    }

    public class UDiscSubRequest<T> : UDiscRequest<T>
    {
        public string name { get; private set; }
        public override string msg { get; set; }

        public UDiscSubRequest(string Name, params T[] Params) : base(Params)
        {
            name = Name;
            msg = "sub";
        }
    }

    public class UDiscMethodRequest : UDiscRequest<object>
    {
        public string method { get; private set; }
        public override string msg { get; set; }

        public UDiscMethodRequest(string Method, params object[] Params) : base(Params)
        {
            method = Method;
            msg = "method";
        }
    }

    public abstract class UDiscRequest<T>
    {
        public string id { get; private set; }
        /// <summary>
        /// The @ prefix allows the C# keyword as a name, and it serializes as "params".
        /// </summary>
        public T[] @params { get; private set; }
        public abstract string msg { get; set; }

        public UDiscRequest(params T[] Params)
        {
            // The 17-character random id is what WaitForAllResponses compares against the first
            // subs entry of a ready frame.
            id = Utility.RandomUtil.String(17);
            @params = Params;
        }
    }
}
