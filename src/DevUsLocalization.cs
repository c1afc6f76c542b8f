/*
 * Fills the window's header, message and two button labels with localized strings looked up by
 * fixed keys, once, in Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class DevUsLocalization : MonoBehaviour
{
    [SerializeField]
    private Text _headerText;

    [SerializeField]
    private Text _messageText;

    [SerializeField]
    private Text _okayButtonText;

    [SerializeField]
    private Text _nahButtonText;

    private void Start()
    {
        // Nothing in this class sets these texts again after Start.
        _headerText.text = LocalizationManager.Instance.GetLocalization("window.dev_us.header");
        _messageText.text = LocalizationManager.Instance.GetLocalization("window.dev_us.message");
        _okayButtonText.text = LocalizationManager.Instance.GetLocalization("window.dev_us.okay");
        _nahButtonText.text = LocalizationManager.Instance.GetLocalization("window.dev_us.nah");
    }
}
