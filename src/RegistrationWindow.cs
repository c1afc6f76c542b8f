/*
 * Sign-up form. Register reads the three fields and requires a non-empty login and password and an
 * exactly matching confirmation. It then calls NetworkFacade.Register behind the loading window.
 * On success a dialog's confirm returns to AuthWindow; on failure the server's message is shown
 * and the fields are cleared. The fields are also cleared on each show and by the reset button.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class RegistrationWindow : UIWindowBase
{
    public const string WindowName = "RegistrationWindow";

    [SerializeField] private InputField _newLoginField;
    [SerializeField] private InputField _newPasswordField;
    [SerializeField] private InputField _confirmNewPassworField;
    [SerializeField] private Button _registerButton;
    [SerializeField] private Button _resetButton;
    [SerializeField] private Button _backButton;

    private NetworkFacade _connection;

    protected override void Awake()
    {
        base.Awake();
        _registerButton.onClick.AddListener(RegisterButtonHandler);
        _resetButton.onClick.AddListener(ResetButtonHandler);
        _backButton.onClick.AddListener(BackButtonHandler);
    }

    private void ResetButtonHandler()
    {
        ClearRegisterFields();
    }

    public override void OnShowBegin()
    {
        base.OnShowBegin();
        ClearRegisterFields();
        // Taken on each show, so Register needs OnShowBegin to have run first.
        _connection = EntryPoint.Instance.NetworkFacade;
    }

    public override void OnBackPressed()
    {
        base.OnBackPressed();
        BackButtonHandler();
    }

    private void RegisterButtonHandler()
    {
        var newLogin = _newLoginField.text;
        var newPassword = _newPasswordField.text;
        var confirmNewPassword = _confirmNewPassworField.text;

        // Ordinal comparison is exact and case-sensitive: "abc" and "ABC" count as a mismatch.
        var passwordsMatched = string.CompareOrdinal(newPassword, confirmNewPassword) == 0;

        // Every validation failure shows the same generic dialog, and its confirm clears all three
        // fields.
        if (!ValidateCredentials(newLogin) || !ValidateCredentials(newPassword) || !passwordsMatched)
        {
            GameUIController.ShowConfirmationWindow("window.confirmation.register_error", "window.confirmation.validation_error", null, ClearRegisterFields);
            return;
        }

        GameUIController.ShowLoadingWindow();

        _connection.Register(newLogin, newPassword)
                   .Done(OnRegistrationSuccess, OnRegistrationFail);
    }

    private void OnRegistrationSuccess()
    {
        GameUIController.HideLoadingWindow();
        GameUIController.ShowConfirmationWindow("window.confirmation.register_success", "window.confirmation.register_success_message", null, BackButtonHandler);
    }

    private void OnRegistrationFail(Exception exception)
    {
        GameUIController.HideLoadingWindow();
        // The server's exception message is shown as given.
        GameUIController.ShowConfirmationWindow("window.confirmation.register_error", exception.Message, null, ClearRegisterFields);
    }

    private void BackButtonHandler()
    {
        GameUIController.ChangeWindow(AuthWindow.WindowName);
    }

    private bool ValidateCredentials(string source)
    {
        // Only null or empty is rejected, so " " passes.
        return !string.IsNullOrEmpty(source);
    }

    private void ClearRegisterFields()
    {
        _newLoginField.text = string.Empty;
        _newPasswordField.text = string.Empty;
        _confirmNewPassworField.text = string.Empty;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        _registerButton.onClick.RemoveListener(RegisterButtonHandler);
        _resetButton.onClick.RemoveListener(ResetButtonHandler);
        _backButton.onClick.RemoveListener(BackButtonHandler);
    }
}
