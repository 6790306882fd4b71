/*
 * Signs in with a wrong password and expects an alert on the login screen, then with the default
 * credentials and expects a greeting on the dashboard as the only page.
 */
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Authentication.Login;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Dashboard;

namespace Tests;

public class SignInTests
{
    [Fact]
    public void WrongPasswordIsRefusedAndTheRightOneOpensTheDashboard()
    {
        var phone = Phone.Start().SignIn(password: "wrong");
        var login = phone.Vm<LoginViewModel>();
        Assert.True(login.ShowAlertMessage);
        Assert.False(string.IsNullOrEmpty(login.AlertMessage));

        phone.SignIn();
        Assert.Equal("Welcome back, Dana", phone.Vm<DashboardViewModel>().WelcomeMessage);
        Assert.Single(phone.Stack);
    }
}
