// Stand-in for the three outside services that DiscLeague.App reads, so the app runs and is tested on
// this machine: the league spreadsheet's CSV export, the scores proxy (events and leaderboards as JSON)
// and the live-sync websocket (SockJS framing). It keeps the league sheet, the events, their pars and
// each player's hole scores in data/, and computes totals, relative scores, thru and finished from them
// on every request, so an edited data file shows at the next request.
using System.Net.WebSockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace DiscLeague.ScoresServer;

public record League(string id, string slug, List<Event> events);

/// <summary>
/// An event starts startDays from today at startTime; scores holds each player's strokes per hole,
/// null for a hole not yet played.
/// </summary>
public record Event(string _id, string shortId, string name, string courseName, string layoutName, int startDays, string startTime, int[] pars, Dictionary<string, int?[]> scores);

public record Score(string name, int total, int relative, int thru, bool finished);

public static class Program
{
    private static readonly JsonSerializerOptions Frames = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    public static void Main(string[] args) => Create(args).Run();

    public static WebApplication Create(string[] args)
    {
        var app = WebApplication.CreateBuilder(args).Build();
        var data = Path.Combine(app.Environment.ContentRootPath, "data");
        app.UseWebSockets();
        app.Use((context, next) =>
        {
            context.Response.Headers.AccessControlAllowOrigin = "*";
            return next();
        });

        // The sheet as CSV: every cell in double quotes, header row first, no newline after the last row.
        app.MapGet("/spreadsheets/d/{id}/gviz/tq", (string sheet) => string.Join('\n',
            File.ReadAllLines(Path.Combine(data, sheet + ".csv")).Where(line => line.Length > 0)
                .Select(line => string.Join(',', line.Split(',').Select(cell => $"\"{cell}\"")))));

        app.MapGet("/leagues/{slug}/events-in-series", (string slug, int limit) =>
        {
            var events = Leagues(data).Where(l => l.slug == slug).SelectMany(l => l.events).OrderByDescending(e => e.startDays).Take(limit);
            IEnumerable<object> Listed(Func<int, bool> when) => events.Where(e => when(e.startDays))
                .Select(e => new { e._id, e.shortId, e.name, startDate = StartDate(e), location = new { e.courseName } });
            return new { leagueEvents = new { eventsToday = Listed(d => d == 0), pastEvents = Listed(d => d < 0), upcomingEvents = Listed(d => d > 0) } };
        });

        // The app builds the id as its own slug, a hyphen and the event's shortId.
        app.MapGet("/events/{id}/leaderboard", (string id) =>
            Leagues(data).SelectMany(l => l.events).FirstOrDefault(e => id.EndsWith("-" + e.shortId)) is { } found
                ? Results.Ok(new { roundEntryResults = Scores(found).Select(s => new { s.name, isComplete = s.finished, thruHoleCount = s.thru, eventScore = s.total, relativeEventScore = s.relative }) })
                : Results.NotFound());

        app.Map("/sockjs/{server}/{session}/websocket", async context =>
        {
            using var socket = await context.WebSockets.AcceptWebSocketAsync();
            await SendAsync(socket, "o");
            try
            {
                while (await ReceiveAsync(socket) is { } text)
                {
                    foreach (var message in JsonSerializer.Deserialize<string[]>(text)!)
                    {
                        await AnswerAsync(socket, JsonNode.Parse(message)!, data);
                    }
                }
            }
            catch (WebSocketException)
            {
                // The client dropped the socket without a close handshake.
            }
        });

        return app;
    }

    private static List<League> Leagues(string data) =>
        JsonSerializer.Deserialize<List<League>>(File.ReadAllText(Path.Combine(data, "leagues.json")))!;

    private static DateTime StartDate(Event e) => DateTime.Today.AddDays(e.startDays).Add(TimeSpan.Parse(e.startTime));

    private static IEnumerable<Score> Scores(Event e) => e.scores.Select(player =>
    {
        var played = player.Value.Select((strokes, hole) => (strokes, par: e.pars[hole])).Where(h => h.strokes is not null).ToList();
        var total = played.Sum(h => h.strokes!.Value);
        return new Score(player.Key, total, total - played.Sum(h => h.par), played.Count, played.Count == e.pars.Length);
    });

    private static async Task AnswerAsync(WebSocket socket, JsonNode message, string data)
    {
        switch ((string?)message["msg"])
        {
            case "connect":
                await SendDataAsync(socket, new { server_id = "0" });
                await SendDataAsync(socket, new { msg = "connected", session = Guid.NewGuid().ToString("N") });
                break;
            case "sub" when (string?)message["name"] == "eventsForLeague":
                var leagueId = (string?)message["params"]?[0];
                foreach (var e in Leagues(data).Where(l => l.id == leagueId).SelectMany(l => l.events))
                {
                    await SendDataAsync(socket, new
                    {
                        msg = "added", collection = "events", id = e._id,
                        fields = new
                        {
                            e.name, e.shortId, e.courseName, e.layoutName,
                            startDate = new DateTimeOffset(StartDate(e)).ToUnixTimeMilliseconds(),
                            rounds = new[] { new { startTimeString = StartDate(e).ToString("h:mm tt") } },
                        },
                    });
                }
                await SendDataAsync(socket, new { msg = "ready", subs = new[] { (string?)message["id"] } });
                break;
            case "method" when (string?)message["method"] == "events.scorecardEntriesForEvent":
                var eventId = (string?)message["params"]?[0]?["id"];
                var scores = Leagues(data).SelectMany(l => l.events).Where(e => e._id == eventId).SelectMany(Scores);
                await SendDataAsync(socket, new
                {
                    msg = "result", id = (string?)message["id"],
                    result = scores.Select(s => new { totalScore = s.total, relativeScore = s.relative, playerData = new { userName = s.name, s.name, fullName = s.name }, isFinished = s.finished, s.thru }),
                });
                break;
        }
    }

    private static async Task<string?> ReceiveAsync(WebSocket socket)
    {
        var buffer = new byte[4096];
        using var message = new MemoryStream();
        WebSocketReceiveResult result;
        do
        {
            result = await socket.ReceiveAsync(buffer, CancellationToken.None);
            if (result.MessageType == WebSocketMessageType.Close)
            {
                await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, null, CancellationToken.None);
                return null;
            }
            message.Write(buffer, 0, result.Count);
        } while (!result.EndOfMessage);
        return Encoding.UTF8.GetString(message.ToArray());
    }

    // A SockJS data frame: "a" and a JSON array holding the message as one JSON string.
    private static Task SendDataAsync(WebSocket socket, object message) =>
        SendAsync(socket, "a" + JsonSerializer.Serialize(new[] { JsonSerializer.Serialize(message, Frames) }, Frames));

    private static Task SendAsync(WebSocket socket, string frame) =>
        socket.SendAsync(Encoding.UTF8.GetBytes(frame), WebSocketMessageType.Text, true, CancellationToken.None);
}
