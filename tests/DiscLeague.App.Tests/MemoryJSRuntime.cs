/*
 * Backs Blazored.LocalStorage with a dictionary by answering the getItem, setItem and removeItem
 * interop calls it makes. Repository registers this runtime as a singleton in a new service
 * provider and wraps that provider's ILocalStorageService in a LocalStorageRepository.
 */
using Blazored.LocalStorage;
using DiscLeague.App.Data;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;

namespace DiscLeague.App.Tests;

/// <summary>
/// The browser's localStorage in memory, answering the calls that Blazored.LocalStorage makes.
/// </summary>
public class MemoryJSRuntime : IJSRuntime
{
    private readonly Dictionary<string, string> items = new();

    /// <summary>
    /// Each call builds a new provider and so a new runtime, which means every repository starts
    /// with empty storage.
    /// </summary>
    public static LocalStorageRepository Repository() => new(new ServiceCollection().AddBlazoredLocalStorage()
        .AddSingleton<IJSRuntime, MemoryJSRuntime>().BuildServiceProvider().GetRequiredService<ILocalStorageService>());

    public ValueTask<TValue> InvokeAsync<TValue>(string identifier, object?[]? args) => InvokeAsync<TValue>(identifier, default, args);

    public ValueTask<TValue> InvokeAsync<TValue>(string identifier, CancellationToken cancellationToken, object?[]? args)
    {
        // Every call handled here passes the key as its first argument.
        var key = (string)args![0]!;
        switch (identifier)
        {
            case "localStorage.getItem":
                // A missing key comes back as null.
                return ValueTask.FromResult((TValue)(object?)items.GetValueOrDefault(key)!);
            case "localStorage.setItem":
                items[key] = (string)args[1]!;
                break;
            case "localStorage.removeItem":
                items.Remove(key);
                break;
            default:
                // Any other interop call throws, so a call this class does not answer fails the
                // test instead of quietly returning a default.
                throw new NotSupportedException(identifier);
        }
        return ValueTask.FromResult(default(TValue)!);
    }
}
