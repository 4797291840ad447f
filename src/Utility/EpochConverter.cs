using Newtonsoft.Json;

namespace DiscLeague.App.Utility;

/// <summary>
/// Reads Unix epoch milliseconds as a local DateTime and writes a DateTime back as epoch milliseconds.
/// </summary>
public class EpochConverter : JsonConverter<DateTime>
{
    public override DateTime ReadJson(JsonReader reader, Type objectType, DateTime existingValue, bool hasExistingValue, JsonSerializer serializer)
    {
        return DateTimeOffset.FromUnixTimeMilliseconds(Convert.ToInt64(reader.Value)).LocalDateTime;
    }

    public override void WriteJson(JsonWriter writer, DateTime value, JsonSerializer serializer)
    {
        writer.WriteValue(new DateTimeOffset(value).ToUnixTimeMilliseconds());
    }
}
