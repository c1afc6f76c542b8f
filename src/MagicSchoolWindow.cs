/*
 * Runs the magic upgrade screen. On each show it subscribes to grid clicks, initialises the grid
 * and preview, reads the user's bag and gold from DataContext, draws them and previews the first
 * Fire magic. A click stores the widget as the selection, refreshes the preview and shows a
 * tooltip that either offers an upgrade wired to BuyMagic or explains why none is possible.
 * BuyMagic sends the upgrade, fetches user info again and redraws from the server's bag and gold.
 * Those values sit in _userBag and _userGold, which the tooltip checks also read.
 */
using UnityEngine;
using UnityEngine.UI;

using Newtonsoft.Json;

using System.Collections.Generic;


public class MagicSchoolWindow : UIWindowBase
{
    #region Consts
    /// <summary>
    /// Sound channel and clip that PlaySound uses after an upgrade succeeds.
    /// </summary>
    public const string ClipName = "magic_opened";
    public const string ChannelName = "magic_channel";

    /// <summary>
    /// DataContext keys read in OnShowBegin: the bag entry must be a Dictionary&lt;string, int&gt;
    /// and the gold entry a boxed int.
    /// </summary>
    public const string UserBagPackingKey = "userBag";
    public const string UserGoldPackingKey = "userGold";

    public const string WindowName = "MagicSchoolWindow";
    #endregion

    #region Inspector Variables
    [SerializeField] private MagicGridController _magicGridController;
    [SerializeField] private MagicItemPreview _magicItemPreview;
    [SerializeField] private MagicTooltip _magicToolTip;
    [SerializeField] private Text _userGoldText;
    [SerializeField] private Button _backButton;

    /// <summary>
    /// Blocker shown by BlockUI while an upgrade request runs and hidden by UnblockUI.
    /// </summary>
    [SerializeField] private GameObject _mammyBlocker;
    #endregion

    #region Member Variables
    /// <summary>
    /// Set on each grid click and read by BuyMagic, which the tooltip offers only after a click has
    /// happened.
    /// </summary>
    private MagicWidget _selectedWidget;
    private Dictionary<string, int> _userBag;
    private int _userGold;
    #endregion

    #region UIWindowBase implementation

    protected override void Awake()
    {
        base.Awake();

        _backButton.onClick.AddListener(BackButtonHandler);
    }

    public override void OnShowBegin()
    {
        base.OnShowBegin();

        _magicGridController.Clicked += OnMagicWidgetClicked;

        _magicGridController.Init();
        _magicItemPreview.Init();

        // "as" gives null when the bag entry has another type, while the cast on the next line
        // throws when the gold entry is null or not a boxed int.
        _userBag = DataContext[UserBagPackingKey] as Dictionary<string, int>;
        _userGold = (int)DataContext[UserGoldPackingKey];

        ReloadView(_userBag, _userGold);

        // Preview starts on the first Fire magic whatever the bag holds, so the Fire list must
        // have at least one item.
        FocusOnFirstMagic();

        // Makes sure the blocker is off when the window opens.
        UnblockUI();
    }

    public override void OnBackPressed()
    {
        base.OnBackPressed();
        BackButtonHandler();
    }
    #endregion

    #region Private methods

    private void FocusOnFirstMagic()
    {
        var fireMagic = MagicInfoHelper.GetAllMagic()[MagicType.Fire];
        var firstMagic = fireMagic[0];
        _magicItemPreview.Refresh(firstMagic);
    }

    private void ReloadView(Dictionary<string, int> userBag, int userGold)
    {
        _magicGridController.Reload(MagicInfoHelper.GetAllMagic(), userBag);
        _userGoldText.text = LocalizationManager.Instance.GetMoneyFormat(userGold.ToString(), true);

        // Hiding here means no tooltip stays anchored to a widget after the grid redraws.
        _magicToolTip.Hide();
    }

    private void OnMagicWidgetClicked(MagicWidget clickedWidget)
    {
        _selectedWidget = clickedWidget;
        _magicItemPreview.Refresh(clickedWidget.AssociatedItemInfo);

        HandleToolTip(clickedWidget);
    }

    private void HandleToolTip(MagicWidget selectedWidget)
    {
        var magicState = MagicInfoHelper.GetMagicState(selectedWidget.AssociatedItemInfo.itemId, _userBag);
        // No tooltip for this state.
        if (magicState == MagicState.NoMagic)
        {
            _magicToolTip.Hide();
            return;
        }

        var tooltipLocalization = string.Empty;
        // When no upgrade is possible, the out value holds the localization key for the reason;
        // only the else branch uses it.
        var isUpgradeAvailable = MagicInfoHelper.IsUpgradeAvailable(selectedWidget.AssociatedItemInfo, _userBag, _userGold, out tooltipLocalization);
        if (isUpgradeAvailable)
        {
            // Upgrade possible: confirm label, price, BuyMagic as the action, button clickable.
            _magicToolTip.Show(LocalizationManager.Instance.GetLocalization("window.magic.confirm"),
                               GetItemPrice(selectedWidget.AssociatedItemInfo),
                               BuyMagic,
                               selectedWidget.transform,
                               false);
        }
        else
        {
            // Upgrade not possible: the reason is shown and the button is disabled, so the empty
            // action never runs.
            _magicToolTip.Show(LocalizationManager.Instance.GetLocalization(tooltipLocalization), 
                               GetItemPrice(selectedWidget.AssociatedItemInfo),
                               () => { }, 
                               selectedWidget.transform,
                               true);
        }
    }

    private string GetItemPrice(ItemInfo item)
    {
        var price = CommonInfoHelper.GetItemInfoPrice(item.itemId);
        return LocalizationManager.Instance.GetMoneyFormat(price.ToString(), true);
    }

    /// <summary>
    /// The blocker stays up until fresh user info arrives, or until either promise rejects.
    /// </summary>
    private void BuyMagic()
    {
        BlockUI();

        var currentMagicId = _selectedWidget.AssociatedItemInfo.itemId;
        // The magic before the selected one is sent together with its id.
        var previousMagicId = MagicInfoHelper.GetPrevMagic(currentMagicId);

        // Upgrade first, then fetch fresh user info, then apply it. A rejection in either step
        // goes to the rejection handler, which only lifts the blocker and leaves the view as it
        // was.
        EntryPoint.Instance.MagicBroker.UpgradeMagic(currentMagicId, previousMagicId)
                                       .Then(() => EntryPoint.Instance.NetworkCommandChain.GetUserPublicInfo())
                                       .Then(eventData => OnUserPublicInfoReceived(eventData), exception => UnblockUI());
    }

    private void BlockUI()
    {
        _mammyBlocker.SetActive(true);
    }

    private void UnblockUI()
    {
        _mammyBlocker.SetActive(false);
    }

    private void OnUserPublicInfoReceived(Lobby_GetUserPublicInfoEvent data)
    {
        // Server values replace the local copies, so later tooltip checks use the new bag and
        // gold.
        _userBag = data.Bag;
        _userGold = data.Gold;

        ReloadView(_userBag, _userGold);

        PlaySound();

        UnblockUI();
    }

    private void PlaySound()
    {
        EntryPoint.Instance.SoundManager.PlaySound(ChannelName, ClipName);
    }
    #endregion

    public override void OnHideEnd()
    {
        base.OnHideEnd();

        // Matches the subscription in OnShowBegin, so showing the window again does not add a
        // second handler.
        _magicGridController.Clicked -= OnMagicWidgetClicked;
        _magicGridController.Deinit();
    }

    private void BackButtonHandler()
    {
        // Loading window goes up before the switch to the shop.
        GameUIController.ShowLoadingWindow();
        GameUIController.ChangeWindow(ShopWindow.WindowName);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        _backButton.onClick.RemoveListener(BackButtonHandler);
    }
}
