/*
 * Lets the user edit nick, character model and model color. On show it requests user public info
 * and fills the fields from it. The color slider and character selector then keep _modelColor and
 * _modelId current, and the nick field is copied into the indicator. Both leave buttons go through
 * LeaveWindowLogic, which validates the nick, sends the update, sets the leaderboard name and
 * opens either the game menu or the leaderboard. _busy stops a second leave while a request is
 * pending.
 */
using System.Text.RegularExpressions;

using UnityEngine;
using UnityEngine.UI;


public class ProfileWindow : UIWindowBase
{
    #region Consts

    public const string WindowName = "ProfileWindow";

    /// <summary>
    /// Matches any character in the Unicode Cyrillic block; ValidateUserNick rejects a nick that
    /// contains one.
    /// </summary>
    public const string CyrillicRegExpFormat = @"\p{IsCyrillic}";

    #endregion

    #region Inspector Variables

    [SerializeField] private CharacterSelector _characterSelector;

    [SerializeField] private InputField _nickField;
    [SerializeField] private Text _killsText;
    [SerializeField] private Text _deathsText;
    [SerializeField] private Text _indicatorNickText;
    [SerializeField] private Image _indicatorFill;

    [SerializeField] private Slider _colorSlider;
    [SerializeField] private Button _leaderButton;
    [SerializeField] private Button _backButton;
    [SerializeField] private HipeTooltip _hipeTooltip;
    #endregion

    #region Member Variables

    private string _modelId;
    private float _modelColor;

    /// <summary>
    /// Set when an update is sent and cleared on failure or when user info arrives. Success does
    /// not clear it; the info request on the next show does.
    /// </summary>
    private bool _busy;

    #endregion

    #region UIWindowBase implementation

    protected override void Awake()
    {
        base.Awake();

        _leaderButton.onClick.AddListener(LeaderButtonHandler);
        _backButton.onClick.AddListener(BackButtonHandler);

        _characterSelector.ItemSelected += OnItemSelected;

        _colorSlider.onValueChanged.AddListener(OnColorSliderValueChanged);

        // The indicator shows the nick as it is typed.
        _nickField.onValueChanged.AddListener(UpdateIndicatorNick);
    }

    private void UpdateIndicatorNick(string nick)
    {
        _indicatorNickText.text = nick;
    }

    public override void OnShowBegin()
    {
        base.OnShowBegin();

        // The loading window is hidden in the handler once the info arrives.
        EntryPoint.Instance.NetworkCommandChain.GetUserPublicInfo().Done(OnUserPublicInfoReceived);
        _hipeTooltip.StartHiping();
    }

    public override void OnBackPressed()
    {
        base.OnBackPressed();
        BackButtonHandler();
    }

    private void OnItemSelected(ItemInfo characterSelected)
    {
        _modelId = characterSelected.itemId;
    }

    private void OnColorSliderValueChanged(float value)
    {
        _modelColor = value;

        // The same color from the slider value goes to both the nick text and the fill.
        _indicatorNickText.color = ColorExtensions.ProjectFloatToColors(_modelColor);
        _indicatorFill.color = ColorExtensions.ProjectFloatToColors(_modelColor);
    }
    #endregion

    #region Private methods

    private void OnUserPublicInfoReceived(Lobby_GetUserPublicInfoEvent data)
    {
        var availableItems = AppearenceInfoHelper.GetCharacterAppearence(data.Bag);

        _nickField.text = data.Nick;

        _killsText.text = LocalizationManager.Instance.GetLocalization("window.profile.kills") + data.Kills;
        _deathsText.text = LocalizationManager.Instance.GetLocalization("window.profile.death") + data.Deaths;

        // The slider raises onValueChanged only when its value changes. The explicit call below
        // sets _modelColor and the indicator even when the value is unchanged.
        _colorSlider.value = data.ModelColor;

        // Set before Init so the selector starts on the saved model; a later selection overwrites
        // it through OnItemSelected.
        _modelId = data.ModelId;

        OnColorSliderValueChanged(data.ModelColor);

        _characterSelector.Init(availableItems, _modelId);

        _busy = false;
        GameUIController.HideLoadingWindow();
    }

    public override void OnHideEnd()
    {
        base.OnHideEnd();

        _characterSelector.Deinit();
        _hipeTooltip.StopHiping();
    }
    #endregion

    private void LeaveWindowLogic(bool leaveToMainWindow)
    {
        // Leave requests are ignored while an update is in flight.
        if (_busy)
            return;
        
        ApplyUserPublicInfo(leaveToMainWindow);
    }

    private void LeaderButtonHandler()
    {
        LeaveWindowLogic(false);
    }

    private void BackButtonHandler()
    {
        LeaveWindowLogic(true);
    }

    private void ApplyUserPublicInfo(bool leaveToMainWindow)
    {
        var userId = EntryPoint.Instance.UserModel.Id;
        var userNick = _nickField.text;
        var modelColor = _modelColor;
        var modelId = _modelId;

        // An invalid nick shows an error dialog, sends nothing and leaves _busy unchanged.
        if (!ValidateUserNick(userNick))
        {
            GameUIController.ShowConfirmationWindow("window.confirmation.update_user_data_error",
                                                    "window.confirmation.update_user_data_error_message",
                                                    null,
                                                    () => { });
            return;
        }

        GameUIController.ShowLoadingWindow();
        _busy = true;

        // The leaderboard name is set only after the server accepts the profile; if either step
        // rejects, the error is shown and the window can be left again.
        EntryPoint.Instance.NetworkCommandChain.UpdateUserPublicInfo(userNick, modelColor, modelId)
                                               .Then(eventData => EntryPoint.Instance.LeaderboardService.SetUserName(userNick))                                               
                                               .Done(() => OpenNextWindow(leaveToMainWindow), exception =>
                                               {
                                                   _busy = false;
                                                   GameUIController.HideLoadingWindow();
                                                   GameUIController.ShowConfirmationWindow("window.confirmation.update_user_data_error",
                                                                                           exception.Message, null, () => { });
                                               });
    }

    private void OpenNextWindow(bool leaveToMainWindow)
    {
        // true goes to the game menu (back button); false goes to the leaderboard (leader button).
        if (leaveToMainWindow)
        {
            EntryPoint.Instance.OpenGameMenuWindow(false);
        }
        else
        {
            GameUIController.ChangeWindow(LeaderboardWindow.WindowName);
        }
    }

    private bool ValidateUserNick(string source)
    {
        // "Alex" passes. Null or "" fails, and so does any nick with a Cyrillic letter. A nick of
        // only spaces passes, since only null or empty is checked.
        var cyrillicString = !string.IsNullOrEmpty(source) && Regex.IsMatch(source, CyrillicRegExpFormat);
        var forceEmptyAsInvalid = string.IsNullOrEmpty(source);
        
        return !(forceEmptyAsInvalid || cyrillicString);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        _leaderButton.onClick.RemoveListener(LeaderButtonHandler);
        _backButton.onClick.RemoveListener(BackButtonHandler);

        _characterSelector.ItemSelected -= OnItemSelected;

        _colorSlider.onValueChanged.RemoveListener(OnColorSliderValueChanged);

        _nickField.onValueChanged.RemoveListener(UpdateIndicatorNick);
    }
}
