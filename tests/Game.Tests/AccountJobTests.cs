using UnityEngine;
using Xunit;

/// <summary>
/// The start-up and account jobs, played through the game as the host builds it against the
/// in-process stand-in server.
/// </summary>
public class AccountJobTests
{
    /// <summary>
    /// Needs AuthWindow on screen. Both password fields get the same text, so validation passes.
    /// The helper returns on AuthWindow after accepting the success dialog, ready for a login.
    /// </summary>
    private static void Register(GameDriver game, string login, string password)
    {
        game.Type("click _registerButton");
        game.WaitFor("RegistrationWindow:");
        game.Type("type _newLoginField " + login, "type _newPasswordField " + password,
            "type _confirmNewPassworField " + password, "click RegistrationWindow/_registerButton");
        game.WaitFor(GameDriver.Text("window.confirmation.register_success"));
        game.Type("click _acceptButton");
        game.WaitFor("AuthWindow:");
    }

    [Fact]
    public void LaunchShowsSplashThenLoadingThenAuthWindow()
    {
        using (var game = new GameDriver())
        {
            game.WaitFor("SplashScreenController: [_skipButton]");
            game.Type("click _skipButton");
            game.WaitFor("LoadingWindow: \"" + GameDriver.Text("window.loading.loading"));
            game.WaitFor("AuthWindow:");
        }
    }

    [Fact]
    public void RegisterValidatesThenCreatesTheAccount()
    {
        using (var game = new GameDriver())
        {
            game.ToAuthWindow();
            // The passwords "one" and "two" differ, so validation fails before anything reaches
            // the server.
            game.Type("click _registerButton", "type _newLoginField bob", "type _newPasswordField one",
                "type _confirmNewPassworField two", "click RegistrationWindow/_registerButton");
            game.WaitFor(GameDriver.Text("window.confirmation.validation_error"));
            game.Type("click _acceptButton");
            game.WaitFor("_newLoginField=\"\" _newPasswordField=\"\" _confirmNewPassworField=\"\"");
            Assert.Null(game.Server.FindAccountByLogin("bob"));

            game.Type("click _backButton");
            game.WaitFor("AuthWindow:");
            Register(game, "bob", "one");
            Assert.Equal("one", game.Server.FindAccountByLogin("bob").Password);
        }
    }

    [Fact]
    public void LoginChecksFieldsAndPasswordThenOpensTheMenu()
    {
        using (var game = new GameDriver())
        {
            game.ToAuthWindow();
            Register(game, "carol", "secret");
            game.Type("click _loginButton");
            game.WaitFor(GameDriver.Text("window.confirmation.validation_error"));
            // The account exists, so only the wrong password makes the server reject this login.
            game.Type("click _acceptButton", "type _loginField carol", "type _passwordField wrong", "click _loginButton");
            // The dialog's title is followed by the opening quote of its message, which shows that
            // the login error appears with a message.
            game.WaitFor("\"" + GameDriver.Text("window.confirmation.login_error") + "\" \"");
            game.WaitFor("[_acceptButton]");
            game.Type("click _acceptButton");
            game.WaitFor("_loginField=\"\" _passwordField=\"\"");
            game.Type("type _loginField carol", "type _passwordField secret", "click _loginButton");
            game.WaitFor("GameMenuWindow:");
        }
    }

    [Fact]
    public void UnreachableLeaderboardAfterLoginShowsTheLoginErrorOnTheNextStartAndAtSignIn()
    {
        using (var game = new GameDriver())
        {
            game.ToMenuAsGuest();
            game.Start();
            // The leaderboard is cut only after the second run's EntryPoint exists, so the second
            // run's automatic login with the saved guest credentials is the one that meets the
            // failure.
            game.WaitUntil(() => EntryPoint.Instance != null, "the game");
            GameDriver.CutLeaderboard();
            game.WaitFor("\"" + GameDriver.Text("window.confirmation.login_error") + "\" \"The leaderboard cannot be reached\"");
            game.WaitFor("[_acceptButton]");
            game.Type("click _acceptButton");
            game.WaitFor("AuthWindow:");
            Register(game, "dave", "secret");
            game.Type("type _loginField dave", "type _passwordField secret", "click _loginButton");
            // A manual login with fresh credentials hits the same leaderboard failure and again
            // ends on cleared login fields rather than the menu.
            game.WaitFor("\"" + GameDriver.Text("window.confirmation.login_error") + "\" \"The leaderboard cannot be reached\"");
            game.WaitFor("[_acceptButton]");
            game.Type("click _acceptButton");
            game.WaitFor("_loginField=\"\" _passwordField=\"\"");
            // Only the output of the second run is searched, so the menu reached in the first run
            // does not count.
            Assert.DoesNotContain("GameMenuWindow:", game.Output.Substring(game.Output.LastIndexOf("SplashScreenController")));
        }
    }

    [Fact]
    public void GuestIsRegisteredAndLoggedIn()
    {
        using (var game = new GameDriver())
        {
            game.ToMenuAsGuest();
            // The guest's generated login is read from the game's user model and must match an
            // account on the server.
            var login = EntryPoint.Instance.UserModel.GetValue<string>(BTOUserModel.Route_UserLogin);
            Assert.NotNull(game.Server.FindAccountByLogin(login));
        }
    }

    [Fact]
    public void SavedCredentialsLogInOnTheNextStart()
    {
        using (var game = new GameDriver())
        {
            game.ToMenuAsGuest();
            game.Start();
            game.WaitFor("GameMenuWindow:");
            // With saved guest credentials, the second run goes straight to the menu without
            // showing AuthWindow.
            Assert.DoesNotContain("AuthWindow:", game.Output.Substring(game.Output.LastIndexOf("SplashScreenController")));
        }
    }

    [Fact]
    public void LogoutReturnsToAuthAndForgetsTheCredentials()
    {
        using (var game = new GameDriver())
        {
            game.ToMenuAsGuest();
            game.Type("click _logoutButton");
            game.WaitFor("AuthWindow:");
            game.Start();
            // After logout, the next start stops at AuthWindow, because the credentials are no
            // longer saved.
            game.WaitFor("AuthWindow:");
            Assert.DoesNotContain("GameMenuWindow:", game.Output.Substring(game.Output.LastIndexOf("SplashScreenController")));
        }
    }

    [Fact]
    public void LostConnectionShowsTheDialogThatExits()
    {
        using (var game = new GameDriver())
        {
            game.ToMenuAsGuest();
            game.Server.Stop();
            game.WaitFor(GameDriver.Text("window.confirmation.connection_lost_message"));
            game.Type("click _acceptButton");
            Assert.True(Engine.QuitRequested);
        }
    }

    [Fact]
    public void ExitFromAuthWindowAndFromMenuEndsTheGame()
    {
        using (var game = new GameDriver())
        {
            game.ToAuthWindow();
            game.Type("click _exitButton");
            Assert.True(Engine.QuitRequested);
            // A quit request does not stop the driver, so the same test can start again and exit
            // from the menu as well.
            game.Start();
            game.ToMenuAsGuest();
            game.Type("click GameMenuWindow/_exitButton");
            Assert.True(Engine.QuitRequested);
        }
    }

    [Fact]
    public void SavedCredentialsWithoutServerEndInTheConnectionErrorThatExits()
    {
        using (var game = new GameDriver())
        {
            game.ToMenuAsGuest();
            game.Server.Stop();
            game.Start();
            game.WaitFor(GameDriver.Text("window.confirmation.connection_error_message"));
            game.WaitFor("[_acceptButton]");
            // The connection-error dialog offers only accept. The search starts at the last "--
            // screen --", so it covers the latest screen and not earlier dialogs.
            Assert.DoesNotContain("[_declineButton]", game.Output.Substring(game.Output.LastIndexOf("-- screen --")));
            game.Type("click _acceptButton");
            Assert.True(Engine.QuitRequested);
        }
    }
}
