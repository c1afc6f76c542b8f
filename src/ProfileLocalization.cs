/*
 * Sets the profile window's fixed labels to localized text. Start runs once and looks up one
 * window.profile key per Text field through LocalizationManager. Nothing in this class sets the
 * labels again after that.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProfileLocalization : MonoBehaviour
{
    [SerializeField] private Text _headerText;
    [SerializeField] private Text _clickText;
    [SerializeField] private Text _nickText;
    [SerializeField] private Text _nickHint;
    [SerializeField] private Text _otherData;
    [SerializeField] private Text _colorData;

	void Start ()
	{
	    _headerText.text = LocalizationManager.Instance.GetLocalization("window.profile.header");
	    _clickText.text = LocalizationManager.Instance.GetLocalization("window.profile.click");
	    _nickText.text = LocalizationManager.Instance.GetLocalization("window.profile.nick");
	    _nickHint.text = LocalizationManager.Instance.GetLocalization("window.profile.nickhint");
	    _otherData.text = LocalizationManager.Instance.GetLocalization("window.profile.otherdata");
	    _colorData.text = LocalizationManager.Instance.GetLocalization("window.profile.colordata");
	}
}
