/*
 * Sets the sound settings labels to localized text once in Start. The effects and background
 * sliders share the same window.settings quiet and loud keys for their end labels, and each slider
 * has its own title key.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsLocalization : MonoBehaviour
{
    [SerializeField] private Text _headerText;
    [SerializeField] private Text _fxQuietText;
    [SerializeField] private Text _fxLoudText;
    [SerializeField] private Text _bgQuietText;
    [SerializeField] private Text _bgLoudText;
    [SerializeField] private Text _fxTitleText;
    [SerializeField] private Text _bgTitleText;

	void Start ()
	{
	    _headerText.text = LocalizationManager.Instance.GetLocalization("window.settings.header");
	    _fxQuietText.text = LocalizationManager.Instance.GetLocalization("window.settings.quiet");
	    _fxLoudText.text = LocalizationManager.Instance.GetLocalization("window.settings.loud");
	    _bgQuietText.text = LocalizationManager.Instance.GetLocalization("window.settings.quiet");
	    _bgLoudText.text = LocalizationManager.Instance.GetLocalization("window.settings.loud");
        _fxTitleText.text = LocalizationManager.Instance.GetLocalization("window.settings.fx_title");
        _bgTitleText.text = LocalizationManager.Instance.GetLocalization("window.settings.bg_title");
	}
}
