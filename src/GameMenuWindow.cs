using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Main menu of the lobby: battle, profile, shop, settings, logout and exit. Opened with
/// "afterAuthOpen" after a login, it first completes a new player's profile.
/// </summary>
public class GameMenuWindow : UIWindowBase
{
    [SerializeField] private Button _battleButton;
    [SerializeField] private Button _profileButton;
    [SerializeField] private Button _shopButton;
    [SerializeField] private Button _settingsButton;
    [SerializeField] private Button _logoutButton;
    [SerializeField] private Button _exitButton;
    [SerializeField] private Text _settingsText;

    protected override void Awake()
    {
        base.Awake();
        _battleButton.onClick.AddListener(BattleButtonHandler);
        _profileButton.onClick.AddListener(ProfileButtonHandler);
        _shopButton.onClick.AddListener(ShopButtonHandler);
        _settingsButton.onClick.AddListener(SettingsButtonHandler);
        _logoutButton.onClick.AddListener(LogoutButtonHandler);
        _exitButton.onClick.AddListener(ExitButtonHandler);

        // GameMenuLocalization has no settings label; the settings window's header names it.
        _settingsText.text = LocalizationManager.Instance.GetLocalization("window.settings.header");
    }

    /// <summary>
    /// The loading window shown by the login or the scene change stays up until the menu is ready.
    /// </summary>
    public override void OnShowBegin()
    {
        base.OnShowBegin();

        if (DataContext.ContainsKey("afterAuthOpen"))
        {
            GameUIController.ShowLoadingWindow();
            EntryPoint.Instance.NetworkCommandChain.GetUserPublicInfo().Done(PrepareNewPlayer);
        }
        else
        {
            GameUIController.HideLoadingWindow();
        }
    }

    /// <summary>
    /// A new account lacks the default look, which is bought here (its price is 0), and has the unset
    /// colour -1, which the profile's colour slider cannot show, so it gets a random one.
    /// </summary>
    private void PrepareNewPlayer(Lobby_GetUserPublicInfoEvent info)
    {
        if (!AppearenceInfoHelper.HaveDefaultAppearence(info.Bag))
        {
            AppearenceInfoHelper.BuyDefaultAppearence().Done(() =>
            {
                info.Bag.Add(PublicInfoHelper.DefaultModelId, 1);
                PrepareNewPlayer(info);
            });
        }
        else if (AppearenceInfoHelper.HaveDefaultModelColor(info.ModelColor))
        {
            float color = Random.Range(0, 100) / 100f;
            EntryPoint.Instance.NetworkCommandChain.UpdateUserPublicInfo(info.Nick, color, info.ModelId)
                                                   .Done(eventData => GameUIController.HideLoadingWindow());
        }
        else
        {
            GameUIController.HideLoadingWindow();
        }
    }

    public override void OnBackPressed()
    {
        base.OnBackPressed();
        ExitButtonHandler();
    }

    private void BattleButtonHandler()
    {
        GameUIController.ChangeWindow(ChooseBattleWindow.WindowName);
    }

    /// <summary>
    /// Profile and shop fetch the user's data on show and hide the loading window when it arrives.
    /// </summary>
    private void ProfileButtonHandler()
    {
        GameUIController.ShowLoadingWindow();
        GameUIController.ChangeWindow(ProfileWindow.WindowName);
    }

    private void ShopButtonHandler()
    {
        GameUIController.ShowLoadingWindow();
        GameUIController.ChangeWindow(ShopWindow.WindowName);
    }

    private void SettingsButtonHandler()
    {
        GameUIController.ChangeWindow(SettingsWindow.WindowName);
    }

    /// <summary>
    /// Forgets the saved credentials, so the next launch does not sign in again, and disconnects.
    /// </summary>
    private void LogoutButtonHandler()
    {
        EntryPoint.Instance.NetworkFacade.Disconnect();
        EntryPoint.Instance.UserModel.Clear();
        EntryPoint.Instance.UserModel.Save(() => GameUIController.ChangeWindow(AuthWindow.WindowName));
    }

    private void ExitButtonHandler()
    {
        EntryPoint.Instance.Exit();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        _battleButton.onClick.RemoveListener(BattleButtonHandler);
        _profileButton.onClick.RemoveListener(ProfileButtonHandler);
        _shopButton.onClick.RemoveListener(ShopButtonHandler);
        _settingsButton.onClick.RemoveListener(SettingsButtonHandler);
        _logoutButton.onClick.RemoveListener(LogoutButtonHandler);
        _exitButton.onClick.RemoveListener(ExitButtonHandler);
    }
}
