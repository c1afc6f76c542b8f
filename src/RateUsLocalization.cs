/*
 * Sets the rate-us dialog's header, message and both button labels to localized text once in
 * Start, one window.rate_us key per Text field.
 */
using UnityEngine;
using UnityEngine.UI;

public class RateUsLocalization : MonoBehaviour
{
    [SerializeField] private Text _headerText;
    [SerializeField] private Text _messageText;
    [SerializeField] private Text _okayButtonText;
    [SerializeField] private Text _nahButtonText;

	void Start ()
	{
	    _headerText.text = LocalizationManager.Instance.GetLocalization("window.rate_us.header");
	    _messageText.text = LocalizationManager.Instance.GetLocalization("window.rate_us.message");
	    _okayButtonText.text = LocalizationManager.Instance.GetLocalization("window.rate_us.okay");
	    _nahButtonText.text = LocalizationManager.Instance.GetLocalization("window.rate_us.nah");
	}
}
