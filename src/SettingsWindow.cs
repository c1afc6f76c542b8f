/*
 * Volume settings screen. On show it loads the effects and background levels from PlayerPrefs, 0.5
 * if none are stored, into the sliders. Moving a slider only updates a field. On hide the levels
 * are saved, applied to SoundManager and the background music is restarted, so changes take effect
 * only once the window has finished hiding.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsWindow : UIWindowBase
{
    public const string WindowName = "SettingsWindow";

    /// <summary>
    /// PlayerPrefs keys, read in OnShowBegin and written in OnHideEnd.
    /// </summary>
    public const string FXLevelPackingKey = "fxLevel";
    public const string BGLevelPackingKey = "bgLevel";

    public const float DefaultFXLevel = 0.5f;
    public const float DefaultBGLevel = 0.5f;

    [SerializeField] private Slider _fxSlider;
    [SerializeField] private Slider _bgSlider;
    [SerializeField] private Button _backButton;

    private float _currentFXLevel;
    private float _currentBGLevel;

    protected override void Awake()
    {
        base.Awake();
        _backButton.onClick.AddListener(BackButtonHandler);

        _fxSlider.onValueChanged.AddListener(OnFXSliderValueChanged);
        _bgSlider.onValueChanged.AddListener(OnBGSliderValueChanged);
    }

    private void OnBGSliderValueChanged(float bgLevel)
    {
        _currentBGLevel = bgLevel;
    }

    private void OnFXSliderValueChanged(float fxLevel)
    {
        _currentFXLevel = fxLevel;
    }

    private void BackButtonHandler()
    {
        EntryPoint.Instance.OpenGameMenuWindow(false);
    }

    #region UIWindowBase implementation

    public override void OnShowBegin()
    {
        base.OnShowBegin();

        _currentFXLevel = PlayerPrefs.GetFloat(FXLevelPackingKey, DefaultFXLevel);
        _currentBGLevel = PlayerPrefs.GetFloat(BGLevelPackingKey, DefaultBGLevel);

        // Setting a slider raises its handler only when the value changes, and the handler writes
        // back the same level.
        _fxSlider.value = _currentFXLevel;
        _bgSlider.value = _currentBGLevel;
    }

    public override void OnBackPressed()
    {
        base.OnBackPressed();
        BackButtonHandler();
    }

    public override void OnHideEnd()
    {
        base.OnHideEnd();

        // Saved even when unchanged, so values read with the default are now stored.
        PlayerPrefs.SetFloat(FXLevelPackingKey, _currentFXLevel);
        PlayerPrefs.SetFloat(BGLevelPackingKey, _currentBGLevel);

        EntryPoint.Instance.SoundManager.SetVolume(VolumeLayer.Effect, _currentFXLevel);
        EntryPoint.Instance.SoundManager.SetVolume(VolumeLayer.Background, _currentBGLevel);

        // Restarted after both volumes are set.
        EntryPoint.Instance.BackgroundMusicController.RestartMusic();
    }
    #endregion

    protected override void OnDestroy()
    {
        base.OnDestroy();

        _backButton.onClick.RemoveListener(BackButtonHandler);

        _fxSlider.onValueChanged.RemoveListener(OnFXSliderValueChanged);
        _bgSlider.onValueChanged.RemoveListener(OnBGSliderValueChanged);
    }
}
