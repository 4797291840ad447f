using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace DiscLeague.App.Tests;

/// <summary>
/// Starts stubs/ScoresServer in-process on a free port of 127.0.0.1, with the data it ships.
/// </summary>
public sealed class StandIn : IAsyncLifetime
{
    private WebApplication app = null!;

    public IConfiguration Configuration { get; private set; } = null!;

    public async Task InitializeAsync()
    {
        app = ScoresServer.Program.Create(["--urls", "http://127.0.0.1:0", "--contentRoot", AppContext.BaseDirectory]);
        await app.StartAsync();
        var address = app.Urls.First();
        Configuration = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["SpreadsheetAddress"] = address,
            ["ScoresProxyAddress"] = address,
            ["LiveSyncAddress"] = address.Replace("http://", "ws://"),
        }).Build();
    }

    public Task DisposeAsync() => app.DisposeAsync().AsTask();

    /// <summary>
    /// The program's services, with the configuration pointed at the stand-in.
    /// </summary>
    public void AddServices(IServiceCollection services)
    {
        services.AddSingleton(Configuration);
        services.AddScoped(_ => new HttpClient());
        Program.AddServices(services);
    }
}
