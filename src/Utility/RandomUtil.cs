namespace DiscLeague.App.Utility;

public static class RandomUtil
{
    private const string Characters = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

    /// <summary>
    /// A random string of letters and digits, e.g. the id of a websocket request.
    /// </summary>
    public static string String(int length)
    {
        return new string(Enumerable.Range(0, length).Select(_ => Characters[Random.Shared.Next(Characters.Length)]).ToArray());
    }
}
