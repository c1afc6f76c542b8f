/*
 * Displays a large preview of a selected product (its name, picture and formatted price) and
 * raises Clicked with that preview when the buy button is pressed, so Refresh must run first to
 * set the Preview the button reports.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ProductHugePreviewWidget : MonoBehaviour {
    [SerializeField]
    private Text _previewTitle;
    [SerializeField]
    private Image _previewImage;
    [SerializeField]
    private Text _previewPrice;

    [SerializeField]
    private Button _buyButton;

    /// <summary>
    /// Defaulting to an empty delegate lets BuyButtonHandler invoke Clicked without a null check
    /// when nothing has subscribed.
    /// </summary>
    public event Action<ProductTinyPreviewWidget> Clicked = delegate { };

    public ProductTinyPreviewWidget Preview { get; private set; }

    void Awake() {
        _buyButton.onClick.AddListener (BuyButtonHandler);
    }

    public void Refresh(ProductTinyPreviewWidget clickedPreview, int userGold, bool alreadyPurchased) {
        Preview = clickedPreview;
        _previewTitle.text = Preview.AssociatedItemInfo.itemName;
        _previewPrice.text = LocalizationManager.Instance.GetMoneyFormat(Preview.AssociatedSoftProduct.Price.ToString(), true);
        _previewImage.sprite = Preview.AssociatedItemInfo.itemPicture;
        // Buying needs enough gold and no prior purchase: with 100 gold and a price of 120, or any
        // price once already purchased, the button is disabled.
        _buyButton.interactable = IsPurchasePossible(userGold, (int)Preview.AssociatedSoftProduct.Price) && !alreadyPurchased;
    }

    private bool IsPurchasePossible(int userGold, int productPrice) {
        return userGold >= productPrice;
    }

    private void BuyButtonHandler() {
        Clicked (Preview);
    }

    void OnDestroy() {
        _buyButton.onClick.RemoveListener (BuyButtonHandler);
    }
}
