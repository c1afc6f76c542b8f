/*
 * Sets the shop's header, title, user money and buy money labels to localized text once in Start,
 * one window.shop key per Text field.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopLocalization : MonoBehaviour 
{
    [SerializeField] private Text _headerText;
    [SerializeField] private Text _titleText;
    [SerializeField] private Text _userMoneyText;
    [SerializeField] private Text _buyMoneyText;

	private void Start () 
    {
        _headerText.text = LocalizationManager.Instance.GetLocalization("window.shop.header");
        _titleText.text = LocalizationManager.Instance.GetLocalization("window.shop.title");
        _userMoneyText.text = LocalizationManager.Instance.GetLocalization("window.shop.usermoney");
        _buyMoneyText.text = LocalizationManager.Instance.GetLocalization("window.shop.buymoney");
	}
}
