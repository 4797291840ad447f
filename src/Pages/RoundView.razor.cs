/*
 * Renders a live results page for one round. It loads the handicap leaderboard once, fetches the
 * round's scores, pairs each score with a handicap, and shows the rows in a sortable table ranked
 * by adjusted score. OnInitializedAsync loads the leaderboard before the first Recalculate so
 * handicaps can be resolved. It then finds the round and starts a one-second timer that counts
 * down and calls Recalculate every RefreshInterval seconds while auto-refresh is on. The timer,
 * the Refresh button, the auto-refresh switch and the handicap dialog all go through Recalculate,
 * which rebuilds Scores wholesale on each call.
 */
using DiscLeague.App.Components;
using DiscLeague.App.Data;
using DiscLeague.App.Data.UDisc;
using DiscLeague.App.Domain;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace DiscLeague.App.Pages;

///<inheritdoc/>
[Route("/round/{RoundId}")]
public class RoundView : ComponentBase, IDisposable
{
    /// <summary>
    /// RoundId passed via URI.
    /// </summary>
    [Parameter]
    public string RoundId { get; set; } = null!;

    /// <summary>
    /// Theme
    /// </summary>
    [CascadingParameter]
    protected MudTheme Theme { get; set; } = new MudTheme();

    /// <summary>
    /// Supplies the round list and the per-round scores. Scores are fetched again on every
    /// Recalculate.
    /// </summary>
    [Inject]
    private IUDiscDataService uDiscDataService { get; set; } = null!;

    /// <summary>
    /// Supplies the leaderboard, which is read only once during initialization. Refreshes re-fetch
    /// scores but not these handicaps.
    /// </summary>
    [Inject]
    private IRallalioDataService dataService { get; set; } = null!;

    [Inject]
    private IDialogService DialogService { get; set; } = null!;

    [Inject]
    private ISnackbar Snackbar { get; set; } = null!;

    /// <summary>
    /// When false, the timer handler returns early, so the countdown freezes and no automatic
    /// reload happens.
    /// </summary>
    private bool AutoRefresh = true;

    /// <summary>
    /// Stays null until the first Recalculate finishes, and BuildRenderTree shows a progress bar
    /// while it is null. Rows are ordered by Adjusted, then by total score.
    /// </summary>
    private List<AdjustedScore> Scores { get; set; } = null!;

    private List<UDiscScoresResult> UDiscScores { get; set; } = null!;

    private Domain.Leaderboard Leaderboard { get; set; } = null!;

    /// <summary>
    /// Handicaps entered by hand, keyed by the player's full name with the dictionary's default
    /// case-sensitive comparison. They live only as long as this component instance.
    /// </summary>
    private Dictionary<string, int> HandicapAdjustments { get; set; } = new();

    private UDiscEvent Round { get; set; } = null!;

    private bool Striped;

    /// <summary>
    /// Seconds left before the next automatic reload, shown in the badge on the Refresh button.
    /// Recalculate resets it to RefreshInterval.
    /// </summary>
    private int RefreshSeconds = RefreshInterval;
    private const int RefreshInterval = 60;

    /// <summary>
    /// Ticks every 1000 ms. It is started at the end of OnInitializedAsync and disposed together
    /// with the component.
    /// </summary>
    private System.Timers.Timer ReloadTimer = new(TimeSpan.FromSeconds(1).TotalMilliseconds);

    ///<inheritdoc/>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Round")));
        builder.CloseComponent();

        // During initialization Scores is assigned before Round, so this check comes first.
        if (Scores == null)
        {
            builder.OpenComponent<MudProgressLinear>(3);
            builder.AddAttribute(4, "Color", Color.Primary);
            builder.AddAttribute(5, "Indeterminate", true);
            builder.AddAttribute(6, "Class", "my-7");
            builder.CloseComponent();
            return;
        }

        // Round stays null when the id from the URI matches no round, or when GetRounds returns
        // null.
        if (Round == null)
        {
            builder.OpenComponent<MudText>(7);
            builder.AddAttribute(8, "Color", Color.Error);
            builder.AddAttribute(9, "ChildContent", (RenderFragment)(text => text.AddContent(10, "No round found for Id.")));
            builder.CloseComponent();

            builder.OpenComponent<MudButton>(12);
            builder.AddAttribute(13, "Href", "/");
            builder.AddAttribute(14, "Variant", Variant.Outlined);
            builder.AddAttribute(15, "EndIcon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M12 5.69l5 4.5V18h-2v-6H9v6H7v-7.81l5-4.5M12 3L2 12h3v8h6v-6h2v6h6v-8h3L12 3z\"/>");
            builder.AddAttribute(16, "Color", Color.Primary);
            builder.AddAttribute(17, "ChildContent", (RenderFragment)(text => text.AddContent(18, "Return home")));
            builder.CloseComponent();
            return;
        }

        builder.OpenComponent<MudExpansionPanels>(19);
        builder.AddAttribute(20, "ChildContent", (RenderFragment)(panels =>
        {
            panels.OpenComponent<MudExpansionPanel>(21);
            panels.AddAttribute(22, "TitleContent", (RenderFragment)(title =>
            {
                title.OpenComponent<MudText>(23);
                title.AddAttribute(24, "Color", Color.Primary);
                title.AddAttribute(25, "ChildContent", (RenderFragment)(text => text.AddContent(26, Round.DisplayName)));
                title.CloseComponent();
            }));
            panels.AddAttribute(27, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<RoundInfo>(28);
                content.AddAttribute(29, "Round", Round);
                content.CloseComponent();
            }));
            panels.CloseComponent();
        }));
        builder.CloseComponent();

        // Sort labels use the AdjustedScore selectors given in the header. Until a label is
        // clicked, rows keep the order Recalculate gave them.
        builder.OpenComponent<MudTable<AdjustedScore>>(31);
        builder.AddAttribute(32, "Items", Scores);
        builder.AddAttribute(33, "Hover", true);
        builder.AddAttribute(34, "Dense", true);
        builder.AddAttribute(35, "Elevation", 0);
        builder.AddAttribute(36, "Breakpoint", Breakpoint.None);
        builder.AddAttribute(37, "FixedHeader", true);
        builder.AddAttribute(38, "Striped", Striped);
        builder.AddAttribute(39, "RowStyleFunc", new Func<AdjustedScore, int, string>(RowStyleFunc));
        builder.AddAttribute(40, "Height", "500px");
        builder.AddAttribute(41, "ToolBarContent", (RenderFragment)(toolbar =>
        {
            // An empty score list means nobody has a score yet, so the counts give way to a
            // not-started message.
            if (Scores.Any())
            {
                toolbar.OpenComponent<MudText>(42);
                toolbar.AddAttribute(43, "Class", "d-inline-flex");
                toolbar.AddAttribute(44, "Typo", Typo.h5);
                toolbar.AddAttribute(45, "ChildContent", (RenderFragment)(text =>
                {
                    text.AddContent(46, Scores.Count(s => s.Score.isFinished));
                    text.AddContent(47, " of ");
                    text.AddContent(48, Scores.Count);
                    text.AddContent(49, " players finished");
                }));
                toolbar.CloseComponent();

                // Counts the rows whose handicap could not be resolved, which RowStyleFunc also
                // highlights.
                if (Scores.Any(s => !s.Handicap.HasValue))
                {
                    toolbar.OpenComponent<MudSpacer>(50);
                    toolbar.CloseComponent();

                    toolbar.OpenComponent<MudAlert>(52);
                    toolbar.AddAttribute(53, "Class", "d-inline-flex pa-2");
                    toolbar.AddAttribute(54, "Severity", Severity.Warning);
                    toolbar.AddAttribute(55, "ChildContent", (RenderFragment)(text =>
                    {
                        text.AddContent(56, Scores.Count(s => !s.Handicap.HasValue));
                        text.AddContent(57, " Players have no handicap");
                    }));
                    toolbar.CloseComponent();
                }
            }
            else
            {
                toolbar.OpenComponent<MudText>(58);
                toolbar.AddAttribute(59, "Typo", Typo.h5);
                toolbar.AddAttribute(60, "ChildContent", (RenderFragment)(text => text.AddContent(61, "Round not started yet.")));
                toolbar.CloseComponent();
            }
        }));
        builder.AddAttribute(62, "HeaderContent", (RenderFragment)(header =>
        {
            // Each header consumes sequence through sequence+5, so the starting numbers step by 7:
            // 63, 70, 77 and so on.
            AddSortHeader(header, 63, "Raw", x => x.Score.relativeScore);
            AddSortHeader(header, 70, "Player", x => x.Score.playerData.fullName);
            // Sorts by the integer Place rather than the Placing text, so tied players still sort
            // in their list order.
            AddSortHeader(header, 77, "Place", x => x.Place);
            AddSortHeader(header, 84, "Adjusted", x => x.Adjusted);
            AddSortHeader(header, 91, "Total", x => x.Score.totalScore);
            AddSortHeader(header, 98, "Thru", x => x.Score.thru);
            AddSortHeader(header, 105, "Handicap", x => x.Handicap);
        }));
        builder.AddAttribute(111, "RowTemplate", (RenderFragment<AdjustedScore>)(context => row =>
        {
            // AddCell consumes four sequence numbers per cell, and the starting numbers step by 5.
            AddCell(row, 112, "Raw", context.Score.relativeScore);
            AddCell(row, 117, "Player", context.Score.playerData.fullName);
            // Shows Placing, which carries the T prefix for tied players.
            AddCell(row, 122, "Place", context.Placing);
            AddCell(row, 127, "Adjusted", context.Adjusted);
            AddCell(row, 132, "Total", context.Score.totalScore);
            // Finished players show F instead of the number of holes played.
            AddCell(row, 137, "Thru", context.Score.isFinished ? "F" : (object)context.Score.thru);

            row.OpenComponent<MudTd>(142);
            row.AddAttribute(143, "DataLabel", "Handicap");
            row.AddAttribute(144, "ChildContent", (RenderFragment)(cell =>
            {
                // A known handicap is shown as plain text. Otherwise an edit button lets the user
                // enter one for this player.
                if (context.Handicap.HasValue)
                {
                    cell.AddContent(145, context.Handicap);
                    return;
                }

                cell.OpenComponent<MudIconButton>(146);
                cell.AddAttribute(147, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M3 17.25V21h3.75L17.81 9.94l-3.75-3.75L3 17.25zM20.71 7.04c.39-.39.39-1.02 0-1.41l-2.34-2.34c-.39-.39-1.02-.39-1.41 0l-1.83 1.83 3.75 3.75 1.83-1.83z\"/>");
                cell.AddAttribute(148, "Color", Color.Inherit);
                cell.AddAttribute(149, "Size", Size.Small);
                cell.AddAttribute(150, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenEditHandicapDialog(context)));
                cell.CloseComponent();
            }));
            row.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenElement(152, "div");
        builder.AddAttribute(153, "class", "d-flex flex-wrap mt-4");

        builder.OpenComponent<MudSwitch<bool>>(154);
        builder.AddAttribute(155, "Color", Color.Tertiary);
        builder.AddAttribute(156, "Value", Striped);
        builder.AddAttribute(157, "ValueChanged", EventCallback.Factory.Create<bool>(this, (bool value) => Striped = value));
        builder.AddAttribute(158, "ChildContent", (RenderFragment)(text => text.AddContent(159, "Striped")));
        builder.CloseComponent();

        builder.OpenComponent<MudSwitch<bool>>(161);
        builder.AddAttribute(162, "Color", Color.Tertiary);
        builder.AddAttribute(163, "Value", AutoRefresh);
        // Routed through AutoRefreshChanged so that switching on also triggers a reload.
        builder.AddAttribute(164, "ValueChanged", EventCallback.Factory.Create<bool>(this, AutoRefreshChanged));
        builder.AddAttribute(165, "ChildContent", (RenderFragment)(text => text.AddContent(166, "Auto-refresh")));
        builder.CloseComponent();

        builder.OpenComponent<MudBadge>(168);
        builder.AddAttribute(169, "Color", Color.Default);
        builder.AddAttribute(170, "Overlap", true);
        builder.AddAttribute(171, "Bordered", true);
        // Shows the countdown that the timer handler decrements each second.
        builder.AddAttribute(172, "Content", RefreshSeconds);
        builder.AddAttribute(173, "ContentChanged", EventCallback.Factory.Create<int>(this, (int value) => RefreshSeconds = value));
        builder.AddAttribute(174, "ChildContent", (RenderFragment)(badge =>
        {
            badge.OpenComponent<MudButton>(175);
            badge.AddAttribute(176, "Variant", Variant.Outlined);
            badge.AddAttribute(177, "StartIcon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M17.65 6.35C16.2 4.9 14.21 4 12 4c-4.42 0-7.99 3.58-7.99 8s3.57 8 7.99 8c3.73 0 6.84-2.55 7.73-6h-2.08c-.82 2.33-3.04 4-5.65 4-3.31 0-6-2.69-6-6s2.69-6 6-6c1.66 0 3.14.69 4.22 1.78L13 11h7V4l-2.35 2.35z\"/>");
            badge.AddAttribute(178, "Color", Color.Default);
            badge.AddAttribute(179, "Size", Size.Small);
            // Manual reload: Recalculate resets the countdown and shows the Reloaded snackbar.
            badge.AddAttribute(180, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Recalculate()));
            badge.AddAttribute(181, "ChildContent", (RenderFragment)(text => text.AddContent(182, "Refresh")));
            badge.CloseComponent();
        }));
        builder.CloseComponent();

        builder.CloseElement();

        builder.OpenElement(184, "div");
        builder.AddAttribute(185, "class", "d-flex flex-wrap mt-4");
        builder.OpenComponent<MudText>(186);
        builder.AddAttribute(187, "Color", Color.Info);
        builder.AddAttribute(188, "ChildContent", (RenderFragment)(text => text.AddContent(189, "Note that the handicaps applied for this round are the current handicaps supplied by RallalioStats LLC. If viewing an old round, the handicaps and adjusted score will not match from that day.")));
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// Emits a MudTh wrapping a sort label, using sequence through sequence+5. Callers must space
    /// their starting numbers at least six apart.
    /// </summary>
    private static void AddSortHeader(RenderTreeBuilder builder, int sequence, string title, Func<AdjustedScore, object> sortBy)
    {
        builder.OpenComponent<MudTh>(sequence);
        builder.AddAttribute(sequence + 1, "ChildContent", (RenderFragment)(th =>
        {
            th.OpenComponent<MudTableSortLabel<AdjustedScore>>(sequence + 2);
            th.AddAttribute(sequence + 3, "SortBy", sortBy);
            th.AddAttribute(sequence + 4, "ChildContent", (RenderFragment)(label => label.AddContent(sequence + 5, title)));
            th.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Emits a labelled MudTd holding the value, using sequence through sequence+3.
    /// </summary>
    private static void AddCell(RenderTreeBuilder builder, int sequence, string label, object? value)
    {
        builder.OpenComponent<MudTd>(sequence);
        builder.AddAttribute(sequence + 1, "DataLabel", label);
        builder.AddAttribute(sequence + 2, "ChildContent", (RenderFragment)(cell => cell.AddContent(sequence + 3, value)));
        builder.CloseComponent();
    }

    ///<inheritdoc/>
    protected override async Task OnInitializedAsync()
    {
        // Loaded before the first Recalculate so ResolveHandicap can match players against it. A
        // null leaderboard leaves every handicap unresolved unless it is set by hand.
        Leaderboard = await dataService.GetLeaderboard();

        // firstLoad suppresses the Reloaded snackbar on the initial fetch.
        await Recalculate(true);

        var rounds = await uDiscDataService.GetRounds(false);
        // Matches the round by exact Id equality with the route value.
        Round = rounds?.FirstOrDefault(s => s.Id.Equals(RoundId));

        // The timer raises this on a thread-pool thread, so UI work goes through InvokeAsync.
        // Starting from 60, sixty ticks take the countdown to 0, and the tick after that resets it
        // and starts a reload. That gives about 61 seconds between automatic reloads.
        ReloadTimer.Elapsed += (source, e) =>
        {
            // semaphore is true while a timer-started reload is in flight. Ticks during that time
            // neither count down nor start another reload.
            if (!AutoRefresh || semaphore)
            {
                return;
            }

            if (RefreshSeconds <= 0)
            {
                RefreshSeconds = RefreshInterval;
                semaphore = true;
                InvokeAsync(async () =>
                {
                    // The finally block clears the flag even when the fetch throws, so later ticks
                    // can reload again.
                    try { await Recalculate(); }
                    finally { semaphore = false; }
                });
            }
            else
            {
                RefreshSeconds--;
            }
            // Re-renders so the badge shows the new countdown value.
            InvokeAsync(StateHasChanged);
        };
        ReloadTimer.Start();
    }

    private bool semaphore = false;

    /// <summary>
    /// Pairs one raw score with its handicap. Adjusted is fixed at construction, so a changed
    /// handicap needs a new instance, which Recalculate always creates.
    /// </summary>
    class AdjustedScore
    {
        public UDiscScoresResult Score { get; private set; } = null!;
        public int? Handicap { get; set; }
        public int? Adjusted { get; private set; }
        public string Placing { get; set; } = "";
        public int Place { get; set; }

        public AdjustedScore(UDiscScoresResult score, int? handicap)
        {
            Score = score;
            Handicap = handicap;
            // Example: a relativeScore of -2 with a handicap of 3 gives -5. A null handicap leaves
            // -2, and a null relativeScore counts as 0.
            Adjusted = score.relativeScore.GetValueOrDefault() - handicap.GetValueOrDefault();
        }
    }

    /// <summary>
    /// Fetches the round's scores, wraps each one with its resolved handicap, sorts by adjusted and
    /// then total score, and assigns places.
    /// </summary>
    private async Task Recalculate(bool firstLoad = false)
    {
        RefreshSeconds = RefreshInterval;

        var scores = await uDiscDataService.GetScores(RoundId);
        UDiscScores = scores.ToList();

        Scores = UDiscScores.Select(s => new AdjustedScore(s, ResolveHandicap(s.playerData))).OrderBy(s => s.Adjusted).ThenBy(s => s.Score.totalScore).ToList();
        var i = 1;
        // Only adjusted values shared by two or more players form a tie group.
        var ties = Scores.GroupBy(s => s.Adjusted).Where(g => g.Count() > 1);
        // Example: adjusted values -3, -1, -1, 2 give Place 1, 2, 3, 4 and Placing 1, T2, T2, 4.
        // Both tied players take the list position of the first row in their group.
        foreach (var score in Scores)
        {
            var tie = ties.FirstOrDefault(s => s.Key.Equals(score.Adjusted));
            var first = tie?.First();
            if (first == null)
            {
                score.Placing = $"{i}";
            }
            else
            {
                var firstPosition = Scores.IndexOf(first) + 1;
                score.Placing = $"T{firstPosition}";
            }
            // Place is always the unique row position. The table sorts by it instead of by the
            // Placing text.
            score.Place = i;
            i++;
        }

        // Only reloads after the first one announce themselves.
        if (!firstLoad)
        {
            Snackbar.Add("Reloaded", Severity.Info);
        }
    }

    private int? ResolveHandicap(PlayerData player)
    {
        // A manually entered handicap, keyed by full name, takes priority over the leaderboard,
        // and applies even when the leaderboard is missing or empty.
        if (HandicapAdjustments.ContainsKey(player.fullName))
        {
            return HandicapAdjustments[player.fullName];
        }

        var players = Leaderboard?.Players;
        if (players == null || !players.Any())
        {
            // A missing or empty leaderboard means no handicap unless one was entered by hand.
            return null;
        }

        // Compares upper-cased names so that matching ignores case. A leaderboard player matches
        // on either the score's fullName or its name, blank leaderboard names are skipped, and the
        // first match wins.
        foreach (var p in players.Where(p => !string.IsNullOrWhiteSpace(p.Name)))
        {
            var name = p.Name.ToUpperInvariant();
            if (name.Equals(player.fullName.ToUpperInvariant()) || name.Equals(player.name.ToUpperInvariant()))
            {
                return p.Handicap;
            }
        }

        return null;
    }

    /// <summary>
    /// Manually overridden rows get the light palette's Info color, and rows with no handicap get
    /// its Warning color. All other rows are left unstyled.
    /// </summary>
    private string RowStyleFunc(AdjustedScore score, int index)
    {
        if (HandicapAdjustments.ContainsKey(score.Score.playerData.fullName))
        {
            return $"background-color:{Theme.PaletteLight.Info}";
        }
        return (score.Handicap.HasValue) ? "" : $"background-color:{Theme.PaletteLight.Warning}";
    }

    async Task OpenEditHandicapDialog(AdjustedScore r)
    {
        // Waits for the dialog to close. A non-canceled result's Data is cast to int.
        var result = await DialogService.Show<HandicapEditDialog>().Result;

        if (!result.Canceled)
        {
            var name = r.Score.playerData.fullName;
            // The old entry is removed first because Dictionary.Add throws on an existing key, so
            // a second edit replaces the earlier value.
            if (HandicapAdjustments.ContainsKey(name))
            {
                HandicapAdjustments.Remove(name);
            }

            HandicapAdjustments.Add(name, (int)result.Data);

            // Recalculate rebuilds every row, so the new handicap changes Adjusted, order and
            // places all at once.
            await Recalculate();
        }
    }

    void IDisposable.Dispose()
    {
        // Disposes the timer the component created when it was constructed.
        ReloadTimer?.Dispose();
    }

    /// <summary>
    /// Turning auto-refresh on reloads immediately, which also restarts the countdown. Turning it
    /// off only sets the flag, so the badge stays at its current count.
    /// </summary>
    public async Task AutoRefreshChanged(bool autoRefresh)
    {
        AutoRefresh = autoRefresh;
        if (autoRefresh)
        {
            await Recalculate();
        }
    }
}
