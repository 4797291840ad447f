using Newtonsoft.Json;

namespace DiscLeague.App.Utility;

/// <summary>
/// Trims surrounding whitespace from a string when it is read and when it is written.
/// </summary>
public class StringTrimmerJsonConverter : JsonConverter<string>
{
    public override string? ReadJson(JsonReader reader, Type objectType, string? existingValue, bool hasExistingValue, JsonSerializer serializer)
    {
        return (reader.Value as string)?.Trim();
    }

    public override void WriteJson(JsonWriter writer, string? value, JsonSerializer serializer)
    {
        writer.WriteValue(value?.Trim());
    }
}
