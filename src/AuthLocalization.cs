/*
 * Fills the sign-in screen's labels and input hints with localized strings when the component
 * starts, looking each one up in LocalizationManager by its "window.auth.*" key.
 */
using UnityEngine;
using UnityEngine.UI;

public class AuthLocalization : MonoBehaviour
{
    [SerializeField]
    private Text _headerText;
    [SerializeField]
    private Text _usernameText;
    [SerializeField]
    private Text _passwordText;
    [SerializeField]
    private Text _usernameHint;
    [SerializeField]
    private Text _passwordHint;
    [SerializeField]
    private Text _signInText;
    [SerializeField]
    private Text _guestText;

    /// <summary>
    /// Runs once, so LocalizationManager.Instance must already exist by Start; the texts are
    /// written only here and are not refreshed if the language changes later.
    /// </summary>
    private void Start()
    {
        _headerText.text = LocalizationManager.Instance.GetLocalization("window.auth.header");
        _usernameText.text = LocalizationManager.Instance.GetLocalization("window.auth.username");
        _passwordText.text = LocalizationManager.Instance.GetLocalization("window.auth.password");
        _usernameHint.text = LocalizationManager.Instance.GetLocalization("window.auth.usernamehint");
        _passwordHint.text = LocalizationManager.Instance.GetLocalization("window.auth.passwordhint");
        _signInText.text = LocalizationManager.Instance.GetLocalization("window.auth.signin");
        _guestText.text = LocalizationManager.Instance.GetLocalization("window.auth.guest");
    }
}
