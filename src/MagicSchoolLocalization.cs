/*
 * Fills the magic window's header, preview and tree labels from fixed localization keys once, at
 * Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class MagicSchoolLocalization : MonoBehaviour
{
	[SerializeField]
	private Text _headerText;

	[SerializeField]
	private Text _previewText;

	[SerializeField]
	private Text _treeText;

	private void Start ()
	{
		_headerText.text = LocalizationManager.Instance.GetLocalization("window.magic.header");
		_previewText.text = LocalizationManager.Instance.GetLocalization("window.magic.preview");
		_treeText.text = LocalizationManager.Instance.GetLocalization("window.magic.tree");
	}
}
