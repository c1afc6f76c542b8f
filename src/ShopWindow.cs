/*
 * Runs the shop screen. On show it fills the billing preview widgets and asks the server for the
 * user's public info. When that info arrives, it stores the gold and bag and sets up the product
 * scroller and the next/previous buttons. Focus changes in the scroller refresh the huge preview.
 * Clicking the huge preview buys a soft product, and for appearance products also updates the
 * user's appearance on the server. Tiny billing previews buy gold, and local gold and bag copies
 * are adjusted after each purchase without asking the server again.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using RSG;

public class ShopWindow : UIWindowBase
{
	public const string MoneyChannelName = "money";
	public const string MoneySoundName = "coins";
	public const string WindowName = "ShopWindow";
	
	[SerializeField] private Button _magicSchoolButton;
	[SerializeField] private ProductScroller _productScroller;
	[SerializeField] private ProductHugePreviewWidget _hugePreview;
	[SerializeField] private ProductTinyPreviewWidget[] _billingPreviewWidgets;
	[SerializeField] private Button _nextProductButton;
	[SerializeField] private Button _prevProductButton;
	[SerializeField] private Button _backButton;
	[SerializeField] private Text _userGoldText;
	[SerializeField] private WidgetAnimator _motivatorAnimator;
	[SerializeField] private WidgetAnimator _userGoldAnimator;
	[SerializeField] private WidgetAnimator _magicSchoolAnimator;
	/// <summary>
	/// Gates the two self-restarting animation callbacks; StopMotivator clears it so a completion
	/// that fires after the window hides does not start another cycle.
	/// </summary>
	private bool _loop;
	private IStoreFront _storeFront;
	/// <summary>
	/// Seeded from the server's info, then adjusted locally by purchases; it feeds the gold text,
	/// the huge preview and the magic school window.
	/// </summary>
	private int _userGold;
	/// <summary>
	/// Set in OnUserPublicInfoReceived; the bag, nick and model color read by the purchase, preview
	/// and magic school handlers come from this object.
	/// </summary>
	private Lobby_GetUserPublicInfoEvent _userInfo;

	/// <summary>
	/// These two button listeners stay for the component's lifetime and are removed in OnDestroy,
	/// unlike the per-show subscriptions that OnHideEnd removes.
	/// </summary>
	protected override void Awake ()
	{
		base.Awake ();
		_magicSchoolButton.onClick.AddListener (MagicSchoolButtonHandler);
		_backButton.onClick.AddListener (BackButtonHandler);
	}

	public override void OnShowBegin ()
	{
		base.OnShowBegin ();
		// The store front is fetched again on every show and then used by both purchase paths.
		_storeFront = EntryPoint.Instance.StoreFront;

		_hugePreview.Clicked += OnHugePreviewClicked;
		InitBillingPreviewWidgets(_storeFront.GetBillingProducts());
		// The scroller and the navigation buttons are wired only when this request completes, not
		// during OnShowBegin itself.
		EntryPoint.Instance.NetworkCommandChain.GetUserPublicInfo().Done(OnUserPublicInfoReceived);
		
		StartMotivator();
	}

	public override void OnBackPressed ()
	{
		base.OnBackPressed ();
		BackButtonHandler();
	}

	/// <summary>
	/// Each animator gets its completion handler before the animation starts, and that handler
	/// starts the same animation again, which makes the loop.
	/// </summary>
	private void StartMotivator()
	{
		_loop = true;
		_motivatorAnimator.Subscribe(AnimationEvent.OnElementShow, OnMotivatorLoopCompleted);
		_motivatorAnimator.Animate(AnimationEvent.OnElementShow);
		_magicSchoolAnimator.Subscribe(AnimationEvent.OnElementShow, OnMagicSchoolLoopComplete);
		_magicSchoolAnimator.Animate(AnimationEvent.OnElementShow);
	}

	private void OnMotivatorLoopCompleted()
	{
		if (_loop)
		{
			_motivatorAnimator.Animate(AnimationEvent.OnElementShow);
		}
	}

	private void OnMagicSchoolLoopComplete()
	{
		if (_loop)
		{
			_magicSchoolAnimator.Animate(AnimationEvent.OnElementShow);
		}
	}

	/// <summary>
	/// _loop is cleared before unsubscribing so that a callback already in flight does not restart
	/// the animation.
	/// </summary>
	private void StopMotivator()
	{
		_loop = false;
		_motivatorAnimator.Unsubscribe(AnimationEvent.OnElementShow, OnMotivatorLoopCompleted);
		_magicSchoolAnimator.Unsubscribe(AnimationEvent.OnElementShow, OnMagicSchoolLoopComplete);
	}

	/// <summary>
	/// Hands the current bag and locally tracked gold to the magic school window, keyed by that
	/// window's packing constants.
	/// </summary>
	private void MagicSchoolButtonHandler ()
	{
		var dict = new Dictionary<string, object>
		{
			{MagicSchoolWindow.UserBagPackingKey, _userInfo.Bag},
			{MagicSchoolWindow.UserGoldPackingKey, _userGold}
		};
		GameUIController.ChangeWindow(MagicSchoolWindow.WindowName, dict);
	}

	/// <summary>
	/// Pairs product i with widget i, so the widget array must be at least as long as the product
	/// list; any extra widgets are left untouched.
	/// </summary>
	private void InitBillingPreviewWidgets (List<BillingProduct> billingProducts)
	{
		var count = billingProducts.Count;
		for (int i = 0; i < count; i++)
		{
			var product = billingProducts [i];
			var preview = _billingPreviewWidgets [i];
			preview.Show (product);
			preview.Clicked += OnTinyBillingPreviewClicked;
		}
	}

	private void OnTinyBillingPreviewClicked (ProductTinyPreviewWidget preview)
	{
		BillingProductPurchase (preview.AssociatedBillingProduct);
	}

	private void OnHugePreviewClicked (ProductTinyPreviewWidget preview)
	{
		SoftProductPurchase (preview.AssociatedSoftProduct);
	}

	/// <summary>
	/// The buy request goes out first. For appearance products, ApplyAppearence is chained so
	/// success is reported only after the server update. A rejection at either step ends in
	/// ProductPurchaseFailedCallback.
	/// </summary>
	private void SoftProductPurchase (SoftProduct product)
	{
		var promiseListener = _storeFront.BuySoftProduct (product.ProductId);
		var appearenceProductList = AppearenceInfoHelper.GetAllAppearence();
		bool containsAppearence = appearenceProductList.Contains (product);

		if (containsAppearence) 
		{
			promiseListener = promiseListener.Then((boughtProduct) => 
				{
					return ApplyAppearence(boughtProduct);
				});
		}
		
		promiseListener.Done (SoftPurchaseSuccess, ProductPurchaseFailedCallback);
	}

	/// <summary>
	/// Wraps the network update in a promise that yields the same product, so the chain keeps its
	/// SoftProduct type. It resends the current nick and color with the product id as the new
	/// appearance.
	/// </summary>
	private IPromise<SoftProduct> ApplyAppearence(SoftProduct appearence)
	{
		SoftProduct newAppearenceProduct = appearence;

		var applyAppearencePromise = new Promise<SoftProduct>();
		EntryPoint.Instance.NetworkCommandChain.UpdateUserPublicInfo(_userInfo.Nick, _userInfo.ModelColor, appearence.ProductId).Done((eventData) =>
				{
					// The promise resolves when the update completes and rejects when it fails.
					applyAppearencePromise.Resolve(newAppearenceProduct);
				}, applyAppearencePromise.Reject);
		return applyAppearencePromise;
	}
	
	private void BillingProductPurchase (BillingProduct product)
	{
		_storeFront.BuyBillingProduct (product.ProductId).Done (BillingPurchaseSuccess, ProductPurchaseFailedCallback);
	}

	/// <summary>
	/// Reverses the subscriptions made in OnShowBegin and OnUserPublicInfoReceived, so a later show
	/// does not attach duplicate handlers.
	/// </summary>
	public override void OnHideEnd ()
	{
		base.OnHideEnd ();

		_productScroller.FocusChanged -= OnScrolledFocusChanged;
		_productScroller.DeInit();

		_hugePreview.Clicked -= OnHugePreviewClicked;

		ResetBillingPreviewWidgets ();

		_nextProductButton.onClick.RemoveAllListeners();
		_prevProductButton.onClick.RemoveAllListeners();

		StopMotivator();
	}

	/// <summary>
	/// Only the click handlers are detached; the widgets keep the products they were shown with.
	/// </summary>
	private void ResetBillingPreviewWidgets ()
	{
		for (int i = 0; i < _billingPreviewWidgets.Length; i++) {
			var preview = _billingPreviewWidgets [i];
			preview.Clicked -= OnTinyBillingPreviewClicked;
		}
	}

	private void OnUserPublicInfoReceived (Lobby_GetUserPublicInfoEvent data)
	{
		_userInfo = data;
		_userGold = _userInfo.Gold;
		UpdateUserGoldWidget (_userGold);

		var appearenceProductList = new List<SoftProduct>();
		appearenceProductList.AddRange(AppearenceInfoHelper.GetAllAppearence());
		var pager = new ProductPager(appearenceProductList);
		_productScroller.FocusChanged += OnScrolledFocusChanged;
		_productScroller.Init(pager, _userInfo.Bag);

		_nextProductButton.onClick.AddListener (NextProductButtonHandler);
		_prevProductButton.onClick.AddListener (PrevProductButtonHandler);
		
		GameUIController.HideLoadingWindow();
	}

	/// <summary>
	/// Ownership is checked against the locally held bag, which MarkProductAsPurchasedLocally
	/// updates after a soft purchase.
	/// </summary>
	private void OnScrolledFocusChanged (ProductTinyPreviewWidget focusPreview)
	{
		_hugePreview.Refresh (focusPreview, _userGold, CommonInfoHelper.IsItemInBag(focusPreview.AssociatedSoftProduct.ProductId, _userInfo.Bag));
	}

	private void PrevProductButtonHandler ()
	{
		_productScroller.FlipBackward ();
	}

	private void NextProductButtonHandler ()
	{
		_productScroller.FlipForward ();
	}

	/// <summary>
	/// The exception is discarded; the user sees a generic error dialog whose confirm action does
	/// nothing.
	/// </summary>
	private void ProductPurchaseFailedCallback (Exception exception)
	{
		GameUIController.ShowConfirmationWindow(
			"window.confirmation.purchase_error", 
			"window.confirmation.purchase_error_message", 
			null, 
			() => { }, 
			null );
	}

	/// <summary>
	/// The bag and gold are updated before the dialog appears, while the scroller and preview
	/// refresh waits until the user confirms.
	/// </summary>
	private void SoftPurchaseSuccess (SoftProduct product)
	{
		MarkProductAsPurchasedLocally(product.ProductId);
		UpdateUserGoldWidget (_userGold);
		
		var itemInfo = EntryPoint.Instance.ItemInfoProvider.GetItemInfo(product.ProductId);

		GameUIController.ShowConfirmationWindow(
			"window.confirmation.purchase_success", 
			String.Format(LocalizationManager.Instance.GetLocalization("window.confirmation.purchase_success_message"), itemInfo.itemName), 
			null, 
			() => 
			{
				_productScroller.Refresh();
				OnScrolledFocusChanged(_hugePreview.Preview);
			}, 
			null);
	}

	/// <summary>
	/// The purchased amount is added to the local gold, then the text and the huge preview are
	/// refreshed with the new total.
	/// </summary>
	private void BillingPurchaseSuccess (BillingProduct product)
	{
		_userGold = (int)((SafeInt)_userGold + product.Amount);
		UpdateUserGoldWidget (_userGold);
		OnScrolledFocusChanged(_hugePreview.Preview);
		// tweening
		_userGoldAnimator.Animate(AnimationEvent.OnElementShow);
		// Play sound (coins)
		EntryPoint.Instance.SoundManager.PlaySound(MoneyChannelName, "money_coins", false);
	}
	
	/// <summary>
	/// The bag entry is added only if it is missing, but the price is always subtracted; for
	/// example, 500 gold and a price of 120 leave 380.
	/// </summary>
	private void MarkProductAsPurchasedLocally (string purchasedProductId)
	{
		if (!_userInfo.Bag.ContainsKey (purchasedProductId)) 
		{
			_userInfo.Bag.Add (purchasedProductId, 1);
		}
		int itemPrice = CommonInfoHelper.GetItemInfoPrice(purchasedProductId);
		_userGold -= itemPrice;
	}

	private void UpdateUserGoldWidget (int userGold)
	{
		_userGoldText.text = LocalizationManager.Instance.GetMoneyFormat(userGold.ToString(), true);
	}

	/// <summary>
	/// Both the on-screen back button and OnBackPressed route here.
	/// </summary>
	private void BackButtonHandler ()
	{
		EntryPoint.Instance.OpenGameMenuWindow(false);
	}

	protected override void OnDestroy ()
	{
		base.OnDestroy ();
		_magicSchoolButton.onClick.RemoveListener (MagicSchoolButtonHandler);
		_backButton.onClick.RemoveListener (BackButtonHandler);
	}
}
