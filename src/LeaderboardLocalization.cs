/*
 * Fills the leaderboard header and the "no leaders" label from localization keys once, at Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardLocalization : MonoBehaviour
{
	[SerializeField]
	private Text _headerText;

	[SerializeField]
	private Text _noLeadersFound;

	private void Start ()
	{
		_headerText.text = LocalizationManager.Instance.GetLocalization("window.leaderboard.header");
		_noLeadersFound.text = LocalizationManager.Instance.GetLocalization("window.leaderboard.no_leaders");
	}
}
