using Microsoft.AspNetCore.Components;

namespace DiscLeague.App.Pages;

public partial class Leaderboard : ComponentBase
{
    [Inject] public Data.IRallalioDataService dataService { get; set; }
    public Domain.Leaderboard Data { get; set; }
    private string searchString = "";

    protected override async Task OnInitializedAsync()
    {
        // Data stays null until this completes, so the markup shows the spinner instead of the
        // table until the leaderboard arrives.
        Data = await dataService.GetLeaderboard();
    }

    private bool FilterFunc(Domain.PlayerStanding player)
    {
        if (string.IsNullOrWhiteSpace(searchString))
            return true;
        // A player with a null Name, from an empty name cell, never matches a search.
        if (player.Name?.Contains(searchString, StringComparison.OrdinalIgnoreCase) is true)
            return true;
        return false;
    }
}
