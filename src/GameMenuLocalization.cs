/*
 * Fills the game menu's header and its battle, profile, shop, logout and exit labels from
 * window.gamemenu localization keys.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Assertions;

public class GameMenuLocalization : MonoBehaviour
{
    [SerializeField] private Text _headerText = default;
    
    [SerializeField] private Text _battleText = default;

    [SerializeField] private Text _profileText = default;

    [SerializeField] private Text _shopText = default;

    [SerializeField] private Text _logoutText = default;

    [SerializeField] private Text _exitText = default;

    /// <summary>
    /// Start runs once, when the object is first enabled and before its first Update; this
    /// component never sets the texts again afterwards.
    /// </summary>
    private void Start()
    {
        _headerText.text = LocalizationManager.Instance.GetLocalization("window.gamemenu.header");
        _battleText.text = LocalizationManager.Instance.GetLocalization("window.gamemenu.battle");
        _profileText.text = LocalizationManager.Instance.GetLocalization("window.gamemenu.profile");
        _shopText.text = LocalizationManager.Instance.GetLocalization("window.gamemenu.shop");
        _logoutText.text = LocalizationManager.Instance.GetLocalization("window.gamemenu.logout");
        _exitText.text = LocalizationManager.Instance.GetLocalization("window.gamemenu.exit");
    }
}
