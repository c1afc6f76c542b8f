/*
 * Prompt that asks the user to rate the game. Back and "nah" both end in BackButtonHandler, which
 * disallows the prompt through RateUs and returns to the game menu; "nah" first opens the DevUs
 * page. "Okay" opens the rating page and shows a thanks dialog whose confirm callback is also
 * BackButtonHandler.
 */
using UnityEngine;
using UnityEngine.UI;

public class RateUsWindow : UIWindowBase
{
    public const string WindowName = "RateUsWindow";
    [SerializeField] private Button _backButton;
    [SerializeField] private Button _okayButton;
    [SerializeField] private Button _nahButton;

    protected override void Awake()
    {
        base.Awake();
        _backButton.onClick.AddListener(BackButtonHandler);
        _okayButton.onClick.AddListener(OkayButtonHandler);
        _nahButton.onClick.AddListener(NahButtonHandler);
    }

    public override void OnShowBegin()
    {
        base.OnShowBegin();
        // Hides a loading window left up by whatever opened this window.
        GameUIController.HideLoadingWindow();
    }

    public override void OnBackPressed()
    {
        base.OnBackPressed();
        BackButtonHandler();
    }

    private void BackButtonHandler()
    {
        // Every way out of this window passes through here, so each of them calls Disallow.
        EntryPoint.Instance.RateUs.Disallow();
        EntryPoint.Instance.OpenGameMenuWindow(false);
    }

    private void NahButtonHandler()
    {
        EntryPoint.Instance.DevUs.OpenPage();
        BackButtonHandler();
    }

    private void OkayButtonHandler()
    {
        EntryPoint.Instance.RateUs.OpenPage();
        GameUIController.ShowConfirmationWindow("window.rate_us.game_rated_thanks_title",
            "window.rate_us.game_rated_thanks_message",
            null,
            BackButtonHandler);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        _backButton.onClick.RemoveListener(BackButtonHandler);
        _okayButton.onClick.RemoveListener(OkayButtonHandler);
        _nahButton.onClick.RemoveListener(NahButtonHandler);
    }
}
