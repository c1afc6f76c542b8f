/*
 * Drives the sign-in window: it checks the typed credentials or asks for guest access through the
 * network facade, then on success fills and saves the user model, starts billing and the
 * leaderboard, and opens the game menu. Guest and password sign-in share the same success and
 * failure handlers. Every network failure hides the loading window and shows an error dialog with
 * ClearLoginFields as its callback. The facade is fetched each time the window is shown, so the
 * handlers rely on OnShowBegin having run first.
 */
using RSG;
using System;
using UnityEngine;
using UnityEngine.UI;

public class AuthWindow : UIWindowBase
{
    public const string WindowName = "AuthWindow";

    [SerializeField]
    private InputField _loginField = null;
    [SerializeField]
    private InputField _passwordField = null;
    [SerializeField]
    private Button _guestButton = null;
    [SerializeField]
    private Button _loginButton = null;
    [SerializeField]
    private Button _exitButton = null;
    [SerializeField]
    private Button _registerButton = null;

    private NetworkFacade _connection = null;

    /// <summary>
    /// Listeners added here are removed in OnDestroy; keep the two lists in step when adding a
    /// button.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        _guestButton.onClick.AddListener(GuestButtonHandler);
        _loginButton.onClick.AddListener(LoginButtonHandler);
        _exitButton.onClick.AddListener(ExitButtonHandler);
        _registerButton.onClick.AddListener(RegisterButtonHandler);
    }

    private void RegisterButtonHandler()
    {
        GameUIController.ChangeWindow("RegistrationWindow");
    }

    public override void OnShowBegin()
    {
        base.OnShowBegin();

        ClearLoginFields();

        _connection = EntryPoint.Instance.NetworkFacade;
        GameUIController.HideLoadingWindow();
    }

    public override void OnBackPressed()
    {
        base.OnBackPressed();
        ExitButtonHandler();
    }

    private void GuestButtonHandler()
    {
        JoinAsGuest();
    }

    private void JoinAsGuest()
    {
        GameUIController.ShowLoadingWindow();
        // On success the loading window is left up; on this path only OnLoginFailed hides it.
        _connection.GuestAccess().Done(OnLoginSuccess, OnLoginFailed);
    }

    private void LoginButtonHandler()
    {
        string login = _loginField.text;
        string password = _passwordField.text;

        // Only emptiness is checked, so any non-empty login and password, even whitespace, are
        // sent to the server.
        if (!ValidateCredentials(login) || !ValidateCredentials(password))
        {

            GameUIController.ShowConfirmationWindow("window.confirmation.login_error",
               "window.confirmation.validation_error", null, ClearLoginFields);
            return;
        }

        GameUIController.ShowLoadingWindow();
        _connection.Login(login, password).Done(OnLoginSuccess, OnLoginFailed);
    }

    private void OnLoginSuccess()
    {
        // The model is initialized from the facade's UserData and must finish saving before
        // billing and the leaderboard start in OnModelSaved.
        EntryPoint.Instance.UserModel.Init(_connection.UserData);
        EntryPoint.Instance.UserModel.Save(OnModelSaved);
    }

    private void OnModelSaved()
    {
        var userModel = EntryPoint.Instance.UserModel;
        // Billing starts first, then the leaderboard connects under the user's Id; the lobby opens
        // only if both succeed, and a failure of either shows the login error.
        EntryPoint.Instance
            .InitBillingManager()
            .Then(() => EntryPoint.Instance.LeaderboardService.ConnectWithUniqueId(userModel.Id.ToString()))
            .Done(() =>
            {
                EntryPoint.Instance.OpenGameMenuWindow(true);
            },
            OnLoginFailed);
    }

    private void OnLoginFailed(Exception exception)
    {
        GameUIController.HideLoadingWindow();
        // The exception text becomes the dialog body as is, and it may come from the login call,
        // billing or the leaderboard connection.
        GameUIController.ShowConfirmationWindow("window.confirmation.login_error",
            exception.Message, null, ClearLoginFields);
    }

    private void ExitButtonHandler()
    {
        EntryPoint.Instance.Exit();
    }

    private bool ValidateCredentials(string source)
    {
        return !string.IsNullOrEmpty(source);
    }

    private void ClearLoginFields()
    {
        _loginField.text = string.Empty;
        _passwordField.text = string.Empty;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        _guestButton.onClick.RemoveListener(GuestButtonHandler);
        _loginButton.onClick.RemoveListener(LoginButtonHandler);
        _exitButton.onClick.RemoveListener(ExitButtonHandler);
        _registerButton.onClick.RemoveListener(RegisterButtonHandler);
    }
}
