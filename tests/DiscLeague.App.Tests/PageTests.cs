using AngleSharp.Dom;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;

namespace DiscLeague.App.Tests;

/// <summary>
/// Each page opened through the app's router and layout, with the program's services against the stand-in.
/// </summary>
public class PageTests : BunitContext, IClassFixture<StandIn>, IAsyncLifetime
{
    private const string Week2 = "round/sample-disc-golf-club-week-2-wk2b";

    public PageTests(StandIn standIn)
    {
        // In loose mode, interop calls that have no setup return default values instead of failing
        // the render.
        JSInterop.Mode = JSRuntimeMode.Loose;
        // The first page of a run also waits for the stand-in's first answers.
        DefaultWaitTimeout = TimeSpan.FromSeconds(10);
        standIn.AddServices(Services);
    }

    // MudBlazor's services are disposed asynchronously only.
    Task IAsyncLifetime.InitializeAsync() => Task.CompletedTask;

    /// <summary>
    /// xUnit calls this after each test, and it releases the context together with its services.
    /// </summary>
    Task IAsyncLifetime.DisposeAsync() => DisposeAsync().AsTask();

    private NavigationManager Navigation => Services.GetRequiredService<NavigationManager>();

    private IRenderedComponent<App> Open(string uri)
    {
        Navigation.NavigateTo(uri);
        // Navigating first means the router's first render already shows the page for uri.
        return Render<App>();
    }

    // A dialog or a page may still be rendering, so the button is waited for.
    private static void Click(IRenderedComponent<App> app, string text)
    {
        app.WaitForAssertion(() => Assert.Contains(app.FindAll("button"), b => b.TextContent.Trim() == text));
        // When several buttons share the text, the last one in markup order is clicked.
        app.FindAll("button").Last(b => b.TextContent.Trim() == text).Click();
    }

    /// <summary>
    /// Reads the current markup on each call, so calling it after a re-render returns the new rows.
    /// </summary>
    private static List<string[]> Rows(IRenderedComponent<App> app) =>
        app.FindAll("tbody tr").Select(row => row.QuerySelectorAll("td").Select(cell => cell.TextContent.Trim()).ToArray()).ToList();

    [Fact]
    public void The_app_starts_on_the_rounds_page_with_links_to_both_pages()
    {
        var app = Open("/");

        Assert.Contains("Hello, Birdbrain!", app.Markup);
        Assert.Equal(["Rounds", "Leaderboard"], app.FindAll("header a").Select(a => a.TextContent.Trim()));
        Assert.Equal(["/", "leaderboard"], app.FindAll("header a").Select(a => a.GetAttribute("href")));
    }

    [Fact]
    public void The_rounds_page_lists_this_years_rounds_selects_todays_and_gets_its_scores()
    {
        var app = Open("/");
        var index = app.FindComponent<Pages.Index>();
        // Waiting until selected is set lets the page's load finish before its rounds are read.
        app.WaitForAssertion(() => Assert.NotNull(index.Instance.selected));

        var labels = index.Instance.Rounds.Select(r => r.selectorLabel).ToList();
        Assert.Contains("Week 3", labels);
        Assert.DoesNotContain("Season Opener", labels);
        Assert.Equal("Week 3", index.Instance.selected.selectorLabel);
        Assert.Contains("Hilltop Woods", app.Markup);

        Click(app, "Get Scores");
        app.WaitForAssertion(() => Assert.EndsWith("/round/sample-disc-golf-club-week-3-wk3c", Navigation.Uri));
    }

    [Fact]
    public void The_leaderboard_shows_the_sheets_players_and_the_search_narrows_them()
    {
        var app = Open("/leaderboard");
        // The sheet's empty row is kept as a nameless player; its one-cell note row is skipped.
        app.WaitForAssertion(() => Assert.Contains("6 total players", app.Markup));
        // The table's virtualized rows render after the count.
        app.WaitForAssertion(() => Assert.Equal(6, Rows(app).Count));
        // In both rows the fourth cell is the third divided by the fifth (120 / 6 = 20 and 30 / 2
        // = 15); the nameless row shows 0 there.
        Assert.Equal(["Alice Archer", "4", "120", "20", "6"], Rows(app)[0]);
        Assert.Equal(["Eve Eagle", "", "30", "15", "2"], Rows(app)[4]);
        Assert.Equal(["", "", "", "0", ""], Rows(app)[5]);

        app.Find("input").Change("bird");
        // The rows are waited for again because the table re-renders after the search changes.
        app.WaitForAssertion(() => Assert.Equal(["Ben Birdie"], Rows(app).Select(r => r[0])));
    }

    [Fact]
    public void The_round_page_applies_handicaps_and_places_ties()
    {
        var app = Open(Week2);
        app.WaitForAssertion(() => Assert.Contains("6 of 6 players finished", app.Markup));

        var rows = Rows(app);
        Assert.Equal(["Alice Archer", "Cara Chains", "Ben Birdie", "Dan Drive", "Eve Eagle", "Finn Fairway"], rows.Select(r => r[1]));
        // Cara and Ben share -1 and both show T2, and the next place is 4, so a two-way tie uses
        // up two places.
        Assert.Equal(["1", "T2", "T2", "4", "5", "6"], rows.Select(r => r[2]));
        Assert.Equal(["-3", "-1", "-1", "1", "3", "5"], rows.Select(r => r[3]));
        Assert.Contains("2 Players have no handicap", app.Markup);
    }

    [Fact]
    public void A_round_id_that_names_no_round_shows_a_way_home()
    {
        var app = Open("round/renamed-round-wk2b");
        app.WaitForAssertion(() => Assert.Contains("No round found for Id.", app.Markup));
        Assert.Equal("/", app.FindAll("a").Single(a => a.TextContent.Contains("Return home")).GetAttribute("href"));
    }

    [Fact]
    public void Refresh_reloads_the_scores_and_the_striped_switch_stripes_the_table()
    {
        var app = Open(Week2);
        app.WaitForAssertion(() => Assert.Contains("6 of 6 players finished", app.Markup));
        Assert.DoesNotContain("Reloaded", app.Markup);

        Click(app, "Refresh");
        app.WaitForAssertion(() => Assert.Contains("Reloaded", app.Markup));

        app.FindAll("input[type=checkbox]")[0].Change(true);
        Assert.NotNull(app.Find(".mud-table-striped"));
    }

    [Fact]
    public void The_handicap_dialog_applies_its_value_on_ok_and_changes_nothing_on_cancel()
    {
        var app = Open(Week2);
        app.WaitForAssertion(() => Assert.Contains("6 of 6 players finished", app.Markup));
        IElement EveRow() => app.FindAll("tbody tr").Single(r => r.TextContent.Contains("Eve Eagle"));

        EveRow().QuerySelector("button")!.Click();
        Click(app, "Cancel");
        // The count is checked only once the dialog is gone, and Cancel leaves it at 2.
        app.WaitForAssertion(() => Assert.Empty(app.FindAll(".mud-dialog")));
        Assert.Contains("2 Players have no handicap", app.Markup);

        EveRow().QuerySelector("button")!.Click();
        app.WaitForElement(".mud-dialog input").Change("5");
        Click(app, "OK");
        app.WaitForAssertion(() => Assert.Contains("1 Players have no handicap", app.Markup));

        // Eve's score drops from 3 to 3 - 5 = -2, which moves her from fifth to second and pushes
        // the -1 tie to T3.
        Assert.Equal(["3", "Eve Eagle", "2", "-2", "32", "F", "5"], Rows(app)[1]);
        Assert.Equal(["1", "2", "T3", "T3", "5", "6"], Rows(app).Select(r => r[2]));
        Assert.Contains(new MudTheme().PaletteLight.Info.ToString(), EveRow().GetAttribute("style"));
    }
}
