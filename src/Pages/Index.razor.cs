/*
 * Home page component that loads the current year's rounds from the injected data service and lets
 * the user pick one and open it. OnInitializedAsync fills Rounds and picks a default selection,
 * and the render methods show a progress bar until Rounds is set, then a drop-down of rounds. Once
 * a round is selected, they also show a form with that round's details and a button. The button
 * runs Submit, which validates the form captured during rendering and then navigates to the chosen
 * round's page.
 */
using DiscLeague.App.Components;
using DiscLeague.App.Data.UDisc;
using DiscLeague.App.Domain;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace DiscLeague.App.Pages;

[Route("/")]
public class Index : ComponentBase
{
    [Inject] private NavigationManager NavigationManager { get; set; }
    [Inject] private IUDiscDataService uDiscDataService { get; set; }
    /// <summary>
    /// Backing field for the current choice; the setter only assigns, and the re-render after a
    /// change comes from the drop-down's event callback.
    /// </summary>
    private UDiscEvent _selected;
    
    public UDiscEvent selected
    {
        get => _selected;
        set
        {
            _selected = value;
        }
    }

    /// <summary>
    /// Stays null until the data service call in OnInitializedAsync returns, which is how
    /// BuildCardContent knows to show the loading bar; after that it holds a lazy LINQ query that
    /// is re-run, against the current clock, each time it is enumerated.
    /// </summary>
    public IEnumerable<UDiscEvent> Rounds { get; set; }

    protected override async Task OnInitializedAsync()
    {
        Rounds = await uDiscDataService.GetRounds(false);
        Rounds = Rounds.Where(s => s.startDate.Year == DateTime.Now.Year).OrderByDescending(s => s.startDate);
        // Default choice: a round starting today, else the nearest upcoming one (LastOrDefault
        // over future dates in descending order), else the most recent. With rounds on Mar 1, 8
        // and 15 and today Mar 10, Mar 15 is chosen; on Mar 20 no round is upcoming and Mar 15 is
        // chosen as the most recent; with no rounds this year it is null and no form renders.
        selected = Rounds.FirstOrDefault(s => s.startDate.Date == DateTime.Now.Date) ?? Rounds.LastOrDefault(s => s.startDate.Date > DateTime.Now.Date) ?? Rounds.FirstOrDefault();

    }

    /// <summary>
    /// Set by the reference capture in BuildCardContent, so it is null until a round has been
    /// selected and the form has rendered.
    /// </summary>
    MudForm form;

    async Task Submit()
    {
        await form.Validate();

        if (form.IsValid)
        {
            // forceLoad false keeps client-side navigation, and replace false adds a browser
            // history entry.
            NavigationManager.NavigateTo($"round/{selected.Id}", false, false);
        }
    }

    /// <summary>
    /// Sequence numbers are fixed per source position so the renderer can diff renders; 23 to 54
    /// are used inside BuildCardContent, which is why this method continues at 55.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "DiscLeague")));
        builder.CloseComponent();
        builder.AddMarkupContent(3, "\r\n\r\n");

        builder.OpenComponent<MudText>(4);
        builder.AddAttribute(5, "Typo", Typo.h6);
        builder.AddAttribute(6, "GutterBottom", true);
        builder.AddAttribute(7, "ChildContent", (RenderFragment)(text => text.AddContent(8, "Hello, Birdbrain!")));
        builder.CloseComponent();
        builder.AddMarkupContent(9, "\r\n");

        builder.OpenComponent<MudText>(10);
        builder.AddAttribute(11, "Class", "mb-8");
        builder.AddAttribute(12, "ChildContent", (RenderFragment)(text => text.AddContent(13, "The purpose of this app is automate the end of round leaderboard calculation.")));
        builder.CloseComponent();
        builder.AddMarkupContent(14, "\r\n");

        builder.OpenComponent<MudText>(15);
        builder.AddAttribute(16, "Class", "mb-8");
        builder.AddAttribute(17, "ChildContent", (RenderFragment)(text => text.AddContent(18, "This also enables players to see their round placement with handicaps applied.")));
        builder.CloseComponent();
        builder.AddMarkupContent(19, "\r\n\r\n");

        builder.OpenComponent<MudCard>(20);
        builder.AddAttribute(21, "Class", "mb-8");
        builder.AddAttribute(22, "ChildContent", (RenderFragment)BuildCardContent);
        builder.CloseComponent();
        builder.AddMarkupContent(55, "\r\n\r\n");

        builder.OpenComponent<RallalioDisclaimer>(56);
        builder.CloseComponent();
    }

    private void BuildCardContent(RenderTreeBuilder card)
    {
        if (Rounds == null)
        {
            card.OpenComponent<MudProgressLinear>(23);
            card.AddAttribute(24, "Color", Color.Primary);
            card.AddAttribute(25, "Indeterminate", true);
            card.AddAttribute(26, "Class", "my-7");
            card.CloseComponent();
        }
        else
        {
            card.OpenComponent<MudSelect<UDiscEvent>>(27);
            card.AddAttribute(28, "Label", "UDisc Rounds");
            card.AddAttribute(29, "Variant", Variant.Text);
            // Value plus ValueChanged give two-way binding; because the callback targets this
            // component, choosing an item updates selected and re-renders the card.
            card.AddAttribute(30, "Value", selected);
            card.AddAttribute(31, "ValueChanged", EventCallback.Factory.Create<UDiscEvent>(this, value => selected = value));
            card.AddAttribute(32, "ChildContent", (RenderFragment)(items =>
            {
                foreach (var round in Rounds)
                {
                    items.OpenComponent<MudSelectItem<UDiscEvent>>(33);
                    items.AddAttribute(34, "Value", round);
                    items.AddAttribute(35, "ChildContent", (RenderFragment)(item => item.AddContent(36, round.DisplayName)));
                    items.CloseComponent();
                }
            }));
            card.CloseComponent();
        }

        if (selected != null)
        {
            card.OpenComponent<MudForm>(37);
            card.AddAttribute(38, "Model", selected);
            card.AddAttribute(39, "ChildContent", (RenderFragment)(formContent =>
            {
                formContent.OpenComponent<MudCardContent>(40);
                formContent.AddAttribute(41, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenComponent<RoundInfo>(42);
                    content.AddAttribute(43, "Round", selected);
                    content.CloseComponent();
                }));
                formContent.CloseComponent();
            }));
            // The capture sits between the MudForm's open and close calls so it binds to that form
            // instance.
            card.AddComponentReferenceCapture(44, value => form = (MudForm)value);
            card.CloseComponent();
            card.AddMarkupContent(45, "\r\n        ");

            card.OpenComponent<MudCardActions>(46);
            card.AddAttribute(47, "ChildContent", (RenderFragment)(actions =>
            {
                actions.OpenComponent<MudButton>(48);
                actions.AddAttribute(49, "Variant", Variant.Filled);
                actions.AddAttribute(50, "Color", Color.Primary);
                actions.AddAttribute(51, "Class", "ml-auto");
                actions.AddAttribute(52, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Submit));
                actions.AddAttribute(53, "ChildContent", (RenderFragment)(button => button.AddContent(54, "Get Scores")));
                actions.CloseComponent();
            }));
            card.CloseComponent();
        }
    }
}
