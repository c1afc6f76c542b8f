/*
 * Window offering one choice, where every exit leads back to the game menu. Back, the back press
 * and "nah" all run the same handler, which disallows the DevUs prompt and opens the game menu.
 * "Okay" first opens the DevUs page and then does the same. Listeners are added in Awake and
 * removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class DevUsWindow : UIWindowBase
{
    public const string WindowName = "DevUsWindow";

    [SerializeField]
    private Button _backButton;

    [SerializeField]
    private Button _okayButton;

    [SerializeField]
    private Button _nahButton;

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
        // The loading window is dismissed as soon as this one begins to show, not when showing
        // ends.
        GameUIController.HideLoadingWindow();
    }

    public override void OnBackPressed()
    {
        base.OnBackPressed();
        BackButtonHandler();
    }

    private void BackButtonHandler()
    {
        EntryPoint.Instance.DevUs.Disallow();
        EntryPoint.Instance.OpenGameMenuWindow(false);
    }

    private void NahButtonHandler()
    {
        BackButtonHandler();
    }

    private void OkayButtonHandler()
    {
        EntryPoint.Instance.DevUs.OpenPage();
        BackButtonHandler();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        _backButton.onClick.RemoveListener(BackButtonHandler);
        _okayButton.onClick.RemoveListener(OkayButtonHandler);
        _nahButton.onClick.RemoveListener(NahButtonHandler);
    }
}
