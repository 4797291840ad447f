/*
 * Wraps a Websocket.Client connection in a request–reply style of call. Each public call starts
 * the socket and performs the connect handshake in WaitUntilConnected. It then sends one request
 * and waits on a TaskCompletionSource that a message subscription completes. Outgoing messages are
 * JSON wrapped as a one-string array. Incoming data frames start with 'a', followed by a JSON
 * array whose first string is the payload. Each subscription is disposed once its task completes.
 * The task completes only when a matching frame arrives.
 */
using Blazored.LocalStorage;
using DiscLeague.App.Domain;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Web;
using Websocket.Client;

namespace DiscLeague.App.Data.UDisc
{
    public class UDiscWebsocketClient : IAsyncDisposable, IDisposable
    {
        private WebsocketClient Client { get; set; }
        /// <summary>
        /// A fixed socket path appended to the configured sync address.
        /// </summary>
        private readonly string _url = "/sockjs/212/148wsbxz/websocket";

        public UDiscWebsocketClient(string syncAddress)
        {
            Client = new WebsocketClient(new Uri(syncAddress + _url))
            {
                Name = "Udisc"
            };
        }

        public async Task<List<T>?> GetResponses<T, K>(UDiscRequest<K> request, int? take = null) where T : Identifiable
        {
            await Client.Start();
            if (!await WaitUntilConnected())
            {
                throw new Exception("Failed to connect to websocket");
            }


            return await WaitForAllResponses<T, K>(request, take);
        }

        public async Task<T?> GetResponse<T, K>(UDiscRequest<K> request) where T : class
        {
            await Client.Start();
            if (!await WaitUntilConnected())
            {
                throw new Exception("Failed to connect to websocket");
            }

            return await WaitForResponse<T, K>(request);
        }

        /// <summary>
        /// The subscription is made before Send, so a fast reply is not missed.
        /// </summary>
        private Task<T?> WaitForResponse<T, K>(UDiscRequest<K> request) where T : class
        {
            var singleResponseCompletionSource = new TaskCompletionSource<T?>();

            var subscription = Client.MessageReceived.Subscribe(msg =>
            {
                var result = msg.Text;

                // Completes on the first data frame containing "result", with null if that frame
                // does not deserialize. Later frames cannot change the outcome because
                // TrySetResult ignores repeats.
                if(result.StartsWith("a") && result.Contains("result"))
                {
                    var response = DeserializeResponse<MethodResponse<T>>(result);
                    singleResponseCompletionSource.TrySetResult(response?.result);
                }
            });

            Client.Send(FormatMessage(request));

            // Unsubscribes once the result is set, so later frames stop reaching this handler.
            singleResponseCompletionSource.Task.ContinueWith(_ => subscription.Dispose());
            return singleResponseCompletionSource.Task;
        }

        private Task<List<T>?> WaitForAllResponses<T, K>(UDiscRequest<K> request, int? take = null) where T : Identifiable
        {
            var multiResponseCompletionSource = new TaskCompletionSource<List<T>?>();
            // ConcurrentBag keeps no insertion order, so the returned list may not follow arrival
            // order.
            var list = new ConcurrentBag<T>();

            var subscription = Client.MessageReceived.Subscribe(msg =>
            {
                var result = msg.Text;
                if (result.StartsWith("a"))
                {
                    var r = DeserializeResponse<CollectionResponse<T?>>(result);
                    if (r?.fields is not null)
                    {
                        // Copies the frame's document id onto the item, so each returned event
                        // carries its Id.
                        r.fields.Id = r.id;
                        list.Add(r.fields);

                        // When take is null, the lifted comparison with null is false, so only the
                        // ready frame can finish the wait. With take 20, adding the twentieth item
                        // completes it.
                        if (list.Count() >= take)
                        {
                            multiResponseCompletionSource.TrySetResult(list.ToList());
                        }
                    }
                    else
                    {
                        // A frame without fields is tried as a ready message. It completes the
                        // task only if its first subscription id equals this request's id,
                        // returning whatever has been collected.
                        var d = DeserializeResponse<ReadyResponse>(result);
                        if (d?.CorrelationId?.Equals(request.id) is true)
                        {
                            multiResponseCompletionSource.TrySetResult(list.ToList());
                        }
                    }
                }
            });

            Client.Send(FormatMessage(request));

            multiResponseCompletionSource.Task.ContinueWith(_ => subscription.Dispose());
            return multiResponseCompletionSource.Task;
        }

        private T? DeserializeResponse<T>(string response) where T : class
        {
            // Reads the JSON string array after the 'a' and keeps its first string:
            // a["{\"msg\":\"ready\"}"] becomes {"msg":"ready"}.
            try
            {
                var cleaned = JsonConvert.DeserializeObject<string[]>(response.Substring(1))![0];
                return JsonConvert.DeserializeObject<T>(cleaned);
            }
            catch (Exception e)
            {
                // A frame that is not a string array, or whose payload does not fit T, is logged
                // and yields null, so handlers skip it.
                Console.WriteLine(e);
            }

            return null;
        }

        private Task<bool> WaitUntilConnected()
        {
            var websocketConnectedCompletionSource = new TaskCompletionSource<bool>();

            var initialMessage = new
            {
                msg = "connect",
                version = "1",
                support = new[] { "1", "pre2", "pre1" }
            };

            // Captured by the handler below, so any one of the first two data frames can set it.
            bool connected = false;
            int messagesReceived = 0;

            var subscription = Client.MessageReceived.Subscribe(msg =>
            {
                var result = msg.Text;
                if (!result.StartsWith("a"))
                    return;

                ++messagesReceived;
                var deserialized = DeserializeResponse<ConnectResponse>(result);

                if (deserialized?.msg == "connected" || deserialized?.reason == "Already connected")
                {
                    connected = true;
                }

                // Answers after the second data frame, with true if either of the two was a
                // connected or "Already connected" reply.
                if (messagesReceived >= 2)
                {
                    websocketConnectedCompletionSource.TrySetResult(connected);
                }
            });

            Client.Send(FormatMessage(initialMessage));
            websocketConnectedCompletionSource.Task.ContinueWith(_ => subscription.Dispose());
            return websocketConnectedCompletionSource.Task;
        }

        private string FormatMessage<T>(T obj) where T : class
        {
            var serializedMessage = JsonConvert.SerializeObject(obj);
            // Escapes the serialized JSON so it can sit inside a JSON string. {"msg":"connect"} is
            // sent as ["{\"msg\":\"connect\"}"].
            var escapedMessage = HttpUtility.JavaScriptStringEncode(serializedMessage);

            return $@"[""{escapedMessage}""]";
        }

        /// <summary>
        /// Stops the socket with a normal close before disposing it.
        /// </summary>
        public async ValueTask DisposeAsync()
        {
            if (Client is null)
                return;

            await Client.Stop(System.Net.WebSockets.WebSocketCloseStatus.NormalClosure, string.Empty);
            Client.Dispose();
        }

        /// <summary>
        /// Disposes without an explicit close. The `using var` declarations in
        /// UDiscLegacyDataService call this overload.
        /// </summary>
        public void Dispose()
        {
            Client.Dispose();
        }
    }
}
