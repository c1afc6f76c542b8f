/*
 * Shows one pager page of store products in a fixed set of preview widgets and marks the ones
 * already in the user's bag. It raises FocusChanged when a widget is clicked or a page is flipped.
 * Init subscribes to the pager and the widgets and DeInit removes both subscriptions, so the two
 * calls must be paired. The bag dictionary is kept by reference, so Refresh shows changes made to
 * it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ProductScroller : MonoBehaviour
{
    [SerializeField]
    ProductTinyPreviewWidget[] _previewWidgets;

    /// <summary>
    /// The empty handler lets FocusChanged be raised when there are no subscribers.
    /// </summary>
    public event Action<ProductTinyPreviewWidget> FocusChanged = a => { };

    ProductPager _pager;

    Dictionary<string, int> _userBag;

    public void Init(ProductPager pager, Dictionary<string, int> userBag)
    {
        _pager = pager;
        _pager.PageChanged += OnPageChanged;

        _userBag = userBag;

        OnPageChanged();

        // The first page is drawn before focus is set, so listeners see a widget that is already
        // filled.
        OnPreviewWidgetClicked(_previewWidgets[0]);

        PreviewsSubscribe();
    }

    public void Refresh()
    {
        OnPageChanged();
    }

    void PreviewsSubscribe()
    {
        for (int i = 0; i < _previewWidgets.Length; i++)
        {
            ProductTinyPreviewWidget w = _previewWidgets[i];
            w.Clicked += OnPreviewWidgetClicked;
        }
    }

    void OnPreviewWidgetClicked(ProductTinyPreviewWidget clickedPreviewWidget)
    {
        FocusChanged(clickedPreviewWidget);
    }

    void PreviewsUnsubscribe()
    {
        for (int i = 0; i < _previewWidgets.Length; i++)
        {
            ProductTinyPreviewWidget w = _previewWidgets[i];
            w.Clicked -= OnPreviewWidgetClicked;
        }
    }

    void OnPageChanged()
    {
        List<SoftProduct> currentProducts = _pager.CurrentPageContent;
        // Hiding every widget first leaves the spare widgets hidden when a page has fewer products
        // than widgets.
        ResetPreviewWidgets();
        FillPreviewWidgets(currentProducts);
    }

    void FillPreviewWidgets(List<SoftProduct> products)
    {
        int productsCount = products.Count;
        // A page must hold no more products than there are widgets, or the index runs past the
        // array.
        for (int i = 0; i < productsCount; i++)
        {
            SoftProduct productInfo = products[i];
            _previewWidgets[i].Show(productInfo, CommonInfoHelper.IsItemInBag(productInfo.ProductId, _userBag));
        }
    }

    void ResetPreviewWidgets()
    {
        for (int i = 0; i < _previewWidgets.Length; i++)
        {
            ProductTinyPreviewWidget w = _previewWidgets[i];
            w.Hide();
        }
    }

    /// <summary>
    /// Stops at LastPageIndex and 0, so FlipPage only ever gets an index inside the pager's range.
    /// The first widget of the new page takes focus, so the big preview shows what it would buy.
    /// </summary>
    public void FlipForward()
    {
        if (_pager.CurrentPageIndex == _pager.LastPageIndex)
            return;

        _pager.FlipPage(_pager.CurrentPageIndex + 1);
        OnPreviewWidgetClicked(_previewWidgets[0]);
    }

    public void FlipBackward()
    {
        if (_pager.CurrentPageIndex == 0)
            return;

        _pager.FlipPage(_pager.CurrentPageIndex - 1);
        OnPreviewWidgetClicked(_previewWidgets[0]);
    }

    public void DeInit()
    {
        PreviewsUnsubscribe();

        _pager.PageChanged -= OnPageChanged;
    }
}
