// The headless phone: starts the app on the platform stand-ins, shows the page on top as text and taps what the user types.
using System.Reflection;
using Microsoft.Extensions.DependencyInjection;
using Stubs.Platform;
using SyleVel.D2CPlatform.Maui;

HeadlessPlatform.Install();
// Builds the app, creates its window and takes it through Created and Activated on the platform;
// the window returned here is what Top and Back read pages from.
var window = HeadlessPlatform.Run(() =>
{
    var app = MauiProgram.CreateMauiApp().Services.GetRequiredService<IApplication>();
    var created = app.CreateWindow(null);
    created.Created();
    created.Activated();
    return Task.FromResult((Window)created);
});
// SendTapped is not public, so it is looked up once by reflection and invoked for "tap" on views
// that carry a tap recognizer.
var sendTapped = typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.NonPublic);
// Controls of the page last shown, in print order; the number a user types is a 1-based index into
// this list.
var controls = new List<View>();
while (true)
{
    try
    {
        // An exception from the app is printed as its base message and the loop goes on, so one
        // failure does not end the session.
        HeadlessPlatform.Settle();
    }
    catch (Exception e)
    {
        Console.WriteLine($"[phone] the app failed: {e.GetBaseException().Message}");
    }
    HeadlessPlatform.Run(() => Show(Top()));
    // The prompt appears only at a console; with redirected input each line is echoed instead, so
    // the output reads as a transcript.
    if (!Console.IsInputRedirected)
    {
        Console.Write("> ");
    }
    var line = Console.ReadLine()?.Trim();
    if (Console.IsInputRedirected && line != null)
    {
        Console.WriteLine($"> {line}");
    }
    if (line == null || line == "quit")
    {
        break;
    }
    // At most three words, so "type 2 hello world" keeps "hello world" whole as the text.
    var words = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
    // A missing, non-numeric or out-of-range number gives null, which only "back" accepts; any
    // other command then falls to the help line.
    var control = words.Length > 1 && int.TryParse(words[1], out var n) && n >= 1 && n <= controls.Count ? controls[n - 1] : null;
    // Cases are tried in order, so a Button is clicked through SendClicked even when it also has a
    // tap recognizer.
    HeadlessPlatform.Run(() => (words.FirstOrDefault(), control) switch
    {
        ("tap", Button button) => Done(button.SendClicked),
        ("tap", View item) when item.GestureRecognizers.OfType<TapGestureRecognizer>().Any() => Done(() => sendTapped.Invoke(item.GestureRecognizers.OfType<TapGestureRecognizer>().First(), new object[] { item, null })),
        ("tap", RadioButton radio) => Done(() => radio.IsChecked = true),
        ("type", Entry entry) => Done(() => entry.Text = words.Length > 2 ? words[2] : ""),
        ("toggle", Switch toggle) => Done(() => toggle.IsToggled = !toggle.IsToggled),
        ("back", _) => Back(),
        _ => Done(() => Console.WriteLine("commands: tap N | type N text | toggle N | back | quit")),
    });
}

Page Top()
{
    var page = window.Page.Navigation.ModalStack.LastOrDefault() ?? window.Page;
    return page is NavigationPage navigation ? navigation.CurrentPage : page;
}

// The page on top gets the back press first; only when it leaves it unhandled and a modal is open
// is that modal popped.
async Task Back()
{
    var modal = window.Page.Navigation.ModalStack.LastOrDefault();
    if (!(modal ?? window.Page).SendBackButtonPressed() && modal != null)
    {
        await window.Page.Navigation.PopModalAsync();
    }
}

Task Show(Page page)
{
    controls.Clear();
    Console.WriteLine($"==== {page.Title} ====");
    Walk(page);
    return Task.CompletedTask;
}

void Walk(IVisualTreeElement element)
{
    if (element is VisualElement { IsVisible: false })
    {
        return;
    }
    switch (element)
    {
        case Label label when !string.IsNullOrWhiteSpace(label.Text ?? label.FormattedText?.ToString()):
            Console.WriteLine($"  {label.Text ?? label.FormattedText.ToString()}");
            return;
        case Button button:
            Console.WriteLine($"  [{Add(button)}] {button.Text}{(button.IsEnabled ? "" : " (disabled)")}");
            return;
        case Entry entry:
            var text = entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text;
            Console.WriteLine($"  [{Add(entry)}] entry: {(string.IsNullOrEmpty(text) && !string.IsNullOrEmpty(entry.Placeholder) ? $"({entry.Placeholder})" : text)}");
            return;
        case RadioButton radio:
            Console.WriteLine($"  [{Add(radio)}] ({(radio.IsChecked ? "x" : " ")}) {radio.Content}");
            return;
        case Switch toggle:
            Console.WriteLine($"  [{Add(toggle)}] switch {(toggle.IsToggled ? "on" : "off")}");
            return;
        // Any other tappable view is one control labelled by its visible labels, e.g. "Policy |
        // Active"; its children are not walked, so they get no numbers of their own.
        case View item when item.GestureRecognizers.OfType<TapGestureRecognizer>().Any():
            var texts = item.GetVisualTreeDescendants().OfType<Label>().Where(l => l.IsVisible && !string.IsNullOrWhiteSpace(l.Text)).Select(l => l.Text);
            Console.WriteLine($"  [{Add(item)}] > {string.Join(" | ", texts)}");
            return;
    }
    foreach (var child in element.GetVisualChildren())
    {
        Walk(child);
    }
}

// Returns the new count as the control's number: the third control added prints as [3], and "tap
// 3" later finds it at controls[2].
int Add(View control)
{
    controls.Add(control);
    return controls.Count;
}

// Runs the action at once and returns a finished task, so plain actions fit the same switch arms
// as the async Back.
static Task Done(Action action)
{
    action();
    return Task.CompletedTask;
}
