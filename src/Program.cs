/*
 * Sets up and runs the Blazor WebAssembly client. It mounts App and the head outlet and registers
 * an HttpClient rooted at the host's base address. The app's own services then come from
 * AddServices.
 */
using Blazored.LocalStorage;
using DiscLeague.App;
using DiscLeague.App.Data;
using DiscLeague.App.Data.UDisc;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using MudBlazor.Services;

var builder = WebAssemblyHostBuilder.CreateDefault(args);
builder.RootComponents.Add<App>("#app");
builder.RootComponents.Add<HeadOutlet>("head::after");

builder.Services.AddScoped(sp => new HttpClient { BaseAddress = new Uri(builder.HostEnvironment.BaseAddress) });
// StandIn.AddServices calls this same method with its own HttpClient and configuration, so the app
// and the page tests get the same registrations.
Program.AddServices(builder.Services);

await builder.Build().RunAsync();

public partial class Program
{
    /// <summary>
    /// The app's own services and the libraries they use; the host adds the HttpClient and the configuration.
    /// </summary>
    public static void AddServices(IServiceCollection services)
    {
        services.AddBlazoredLocalStorage();
        services.AddMudServices();
        services.AddScoped<ILocalStorageRepository, LocalStorageRepository>();
        services.AddScoped<IRallalioDataService, RallalioDataService>();
        services.AddScoped<IUDiscDataService, UDiscDataService>();
    }
}
