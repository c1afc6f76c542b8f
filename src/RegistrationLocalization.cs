/*
 * Sets the registration form's fixed labels to localized text once in Start, one
 * window.registration key per Text field. This covers the header, the username, password and
 * confirmation labels and their input hints, and the sign-up and reset button texts. Nothing here
 * refreshes them later.
 */
using UnityEngine;
using UnityEngine.UI;

public class RegistrationLocalization : MonoBehaviour
{
    [SerializeField] private Text _headerText;
    [SerializeField] private Text _usernameText;
    [SerializeField] private Text _usernameHint;
    [SerializeField] private Text _passwordText;
    [SerializeField] private Text _passwordHint;
    [SerializeField] private Text _confirmText;
    [SerializeField] private Text _confirmHint;
    [SerializeField] private Text _signupText;
    [SerializeField] private Text _resetText;

	void Start ()
	{
	    _headerText.text = LocalizationManager.Instance.GetLocalization("window.registration.header");
	    _usernameText.text = LocalizationManager.Instance.GetLocalization("window.registration.username");
	    _usernameHint.text = LocalizationManager.Instance.GetLocalization("window.registration.usernamehint");
	    _passwordText.text = LocalizationManager.Instance.GetLocalization("window.registration.password");
	    _passwordHint.text = LocalizationManager.Instance.GetLocalization("window.registration.passwordhint");
	    _confirmText.text = LocalizationManager.Instance.GetLocalization("window.registration.confirm");
	    _confirmHint.text = LocalizationManager.Instance.GetLocalization("window.registration.confirmhint");
	    _signupText.text = LocalizationManager.Instance.GetLocalization("window.registration.signup");
	    _resetText.text = LocalizationManager.Instance.GetLocalization("window.registration.reset");
	}
}
