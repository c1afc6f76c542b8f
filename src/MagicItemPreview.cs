/*
 * Shows a magic item preview: default localized title and description, or a chosen item's details.
 */
using UnityEngine;
using UnityEngine.UI;

public class MagicItemPreview : MonoBehaviour
{
	[SerializeField]
	private Text _previewTitle;

	[SerializeField]
	private Text _previewDescription;

	[SerializeField]
	private Image _previewPicture;

	public void Init ()
	{
		// Only the texts are reset, and the picture keeps whatever sprite it had.
		_previewTitle.text = LocalizationManager.Instance.GetLocalization("soft.magic.default.title");
		_previewDescription.text = LocalizationManager.Instance.GetLocalization("soft.magic.default.description");
	}

	public void Refresh(ItemInfo itemInfo)
	{
		// The name is shown as stored, while the description is treated as a localization key.
		_previewTitle.text = itemInfo.itemName;
		_previewDescription.text = LocalizationManager.Instance.GetLocalization(itemInfo.itemDescription);
		_previewPicture.sprite = itemInfo.itemPicture;
	}
}
