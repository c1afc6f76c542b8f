/*
 * Whenever the horizontal selector moves, this shows the chosen character's name after a localized
 * prefix, together with its preview picture.
 */
using UnityEngine;
using UnityEngine.UI;


public class CharacterSelector : GUIHorizontalSelector<ItemInfo>
{
    [SerializeField]
    private Text _characterTitle;

    [SerializeField]
    private Image _characterPreview;


    protected override void LoadItem(ItemInfo content)
    {
        this._characterTitle.text = LocalizationManager.Instance.GetLocalization("window.profile.model") + content.itemName;
        this._characterPreview.sprite = content.itemPicture;
    }
}
