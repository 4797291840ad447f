namespace DiscLeague.App.Domain;

/// <summary>
/// Base of everything kept in per-type lists by LocalStorageRepository and filled from the live-sync socket.
/// </summary>
public abstract class Identifiable
{
    public string Id { get; set; } = string.Empty;
}
