// Test helper: the app as MauiProgram joins it, on the headless phone, driven as a finger would.
using System.Windows.Input;
using Microsoft.Extensions.DependencyInjection;
using Stubs;
using Stubs.Platform;
using SyleVel.D2CPlatform.Maui;
using SyleVel.D2CPlatform.MobileApps.Core.Helpers;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Authentication.Login;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests;

public sealed class Phone
{
    private static readonly List<string> Overrides = new();
    private readonly Window _window;
    private readonly StringWriter _printed = new();

    private Phone(Window window) => _window = window;

    public static Phone Start(params string[] settings) => Start(null, settings);

    /// <summary>
    /// A fresh backend (arranged before the app starts) and app; each setting ("Brand=JALTARIX",
    /// "FeatureFlags__RoadsideDay2=false") overrides the settings file as a D2C_ environment variable does.
    /// </summary>
    public static Phone Start(Action<Backend> arrange, params string[] settings)
    {
        HeadlessPlatform.Install();
        HeadlessPlatform.Settle();
        Backend.Reset();
        arrange?.Invoke(Backend.Current);
        App.ShouldCheckESign = true;
        App.BillingDetailsPaymentMethod = null;
        Overrides.ForEach(name => Environment.SetEnvironmentVariable(name, null));
        Overrides.Clear();
        foreach (var setting in settings)
        {
            var (name, value) = (setting.Split('=')[0], setting.Split('=')[1]);
            Overrides.Add("D2C_" + name);
            Environment.SetEnvironmentVariable("D2C_" + name, value);
        }

        var phone = new Phone(HeadlessPlatform.Run(() =>
        {
            var window = MauiProgram.CreateMauiApp().Services.GetRequiredService<IApplication>().CreateWindow(null);
            window.Created();
            window.Activated();
            return Task.FromResult((Window)window);
        }));
        Console.SetOut(TextWriter.Synchronized(phone._printed));
        HeadlessPlatform.Settle();
        return phone;
    }

    public static T Service<T>() => App.Services.GetRequiredService<T>();

    /// <summary>What the app and the phone printed since the start ("[phone] dial ...").</summary>
    public string Printed => _printed.ToString();

    public Page Top => (_window.Page.Navigation.ModalStack.LastOrDefault() ?? _window.Page) is NavigationPage navigation
        ? navigation.CurrentPage
        : _window.Page.Navigation.ModalStack.Last();

    public IReadOnlyList<Page> Stack => _window.Page.Navigation.NavigationStack;

    public T Vm<T>() => Assert.IsType<T>(Top.BindingContext);

    public PopUpConfigModel Popup => Top.BindingContext as PopUpConfigModel;

    /// <summary>The visible label texts of the page on top.</summary>
    public IEnumerable<string> Texts => Visible(Top).OfType<Label>().Select(label => label.Text);

    private static IEnumerable<Element> Visible(Element element) => element is VisualElement { IsVisible: false } ? [] :
        ((IVisualTreeElement)element).GetVisualChildren().OfType<Element>().SelectMany(Visible).Prepend(element);

    /// <summary>Taps the visible button with this text on the page on top, as a finger would.</summary>
    public Phone Press(string text)
    {
        var button = Visible(Top).OfType<Button>().Single(b => b.Text == text);
        return On(button.SendClicked);
    }

    public Phone SignIn(string user = "driver", string password = "Passw0rd!") => On(() =>
    {
        var login = Vm<LoginViewModel>();
        login.UserName = user;
        login.Password = password;
        login.SignInCommand.Execute().Subscribe();
    });

    public Phone Tap(ICommand command, object parameter = null) => On(() => command.Execute(parameter));

    /// <summary>Runs on the phone's UI thread, then waits for the app to settle.</summary>
    public Phone On(Action action) => On(() =>
    {
        action();
        return Task.CompletedTask;
    });

    public Phone On(Func<Task> work)
    {
        HeadlessPlatform.Run(work);
        HeadlessPlatform.Settle();
        return this;
    }
}
