/*
 * Shows a compact product preview for either a soft product, with price and an owned mark, or a
 * billing product, taking title and picture from the item info looked up by product id. Each Show
 * overload stores its product and then calls InternalRefresh, which fills the texts and image and
 * sets the wrapper alpha to 1. Hide only sets the alpha back to 0. A button press is forwarded
 * through Clicked with this widget as the argument.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ProductTinyPreviewWidget : MonoBehaviour
{
    #region Fields

    [SerializeField]
    private CanvasGroup _wrapper;

    [SerializeField]
    private Text _previewTitle;

    [SerializeField]
    private Image _previewImage;

    [SerializeField]
    private Text _previewPrice;

    [SerializeField]
    private Image _alreadyHaveMark;

    [SerializeField]
    private Button _actionButton;

    #endregion Fields

    #region Properties

    public SoftProduct AssociatedSoftProduct { get; private set; }

    public BillingProduct AssociatedBillingProduct { get; private set; }

    public ItemInfo AssociatedItemInfo { get; private set; }

    #endregion Properties

    #region Events

    /// <summary>
    /// The empty default handler lets Clicked(this) run even when nothing has subscribed.
    /// </summary>
    public event Action<ProductTinyPreviewWidget> Clicked = a => { };

    #endregion Events

    #region Public

    public void Show(SoftProduct softProduct, bool alreadyHave)
    {
        AssociatedSoftProduct = softProduct;
        AssociatedItemInfo = EntryPoint.Instance.ItemInfoProvider.GetItemInfo(softProduct.ProductId);
        _alreadyHaveMark.enabled = alreadyHave;
        InternalRefresh((int) AssociatedSoftProduct.Price);
    }

    public void Show(BillingProduct billingProduct)
    {
        AssociatedBillingProduct = billingProduct;
        AssociatedItemInfo = EntryPoint.Instance.ItemInfoProvider.GetItemInfo(billingProduct.ProductId);
        InternalRefresh(0);
    }

    public void Hide()
    {
        _wrapper.alpha = 0f;
    }

    #endregion Public

    #region Private

    private void Awake()
    {
        // Paired with the removal in OnDestroy.
        _actionButton.onClick.AddListener(ActionButtonHandler);
    }

    private void InternalRefresh(int price)
    {
        SetTitle();
        _previewPrice.text = LocalizationManager.Instance.GetMoneyFormat(price.ToString(), false);
        // The billing overload always passes 0, so its price text stays hidden.
        _previewPrice.enabled = price != 0;
        _previewImage.sprite = AssociatedItemInfo.itemPicture;
        _wrapper.alpha = 1f;
    }

    private void SetTitle()
    {
        // Only when a billing product has been assigned does the title go through money
        // formatting.
        if (AssociatedBillingProduct != null)
        {
            _previewTitle.text = LocalizationManager.Instance.GetMoneyFormat(AssociatedItemInfo.itemName, false);
        }
        else
        {
            _previewTitle.text = AssociatedItemInfo.itemName;
        }
    }

    private void ActionButtonHandler()
    {
        Clicked(this);
    }

    private void OnDestroy()
    {
        _actionButton.onClick.RemoveListener(ActionButtonHandler);
    }

    #endregion Private
}
