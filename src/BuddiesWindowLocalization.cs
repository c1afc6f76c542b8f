/*
 * Sets the buddies window's static labels from LocalizationManager, each from its own
 * window.buddies key. This covers the main header, the list header, the invite and update buttons,
 * and the invite form's labels and buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Assertions;

public class BuddiesWindowLocalization : MonoBehaviour
{
    [SerializeField] private Text _mainHeaderText = default;

    [SerializeField] private Text _buddiesListHeaderText = default;

    [SerializeField] private Text _inviteButtonText = default;

    [SerializeField] private Text _updateButtonText = default;

    [SerializeField] private Text _inviteFormBuddyCodeText = default;

    [SerializeField] private Text _inviteFormEmptyHolderText = default;

    [SerializeField] private Text _inviteFormInviteButtonText = default;

    [SerializeField] private Text _inviteFormCloseButtonText = default;
    
    /// <summary>
    /// All texts are set once, in Start; this component never refreshes them if the language
    /// changes later.
    /// </summary>
    private void Start()
    {
        _mainHeaderText.text = LocalizationManager.Instance.GetLocalization("window.buddies.main_header");
        _buddiesListHeaderText.text = LocalizationManager.Instance.GetLocalization("window.buddies.buddies_header");

        _inviteButtonText.text = LocalizationManager.Instance.GetLocalization("window.buddies.invite_button");
        _updateButtonText.text = LocalizationManager.Instance.GetLocalization("window.buddies.update_button");

        _inviteFormBuddyCodeText.text = LocalizationManager.Instance.GetLocalization("window.buddies.buddy_code");
        _inviteFormEmptyHolderText.text = LocalizationManager.Instance.GetLocalization("window.buddies.empty_holder");

        _inviteFormInviteButtonText.text = LocalizationManager.Instance.GetLocalization("window.buddies.invite_form_invite_button");
        _inviteFormCloseButtonText.text = LocalizationManager.Instance.GetLocalization("window.buddies.invite_form_close_button");
    }
}
