/*
 * Shortens text to a fixed length with an ellipsis, and fills one leaderboard row with position,
 * name and score.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextTrimmer
{
	public const string TrimPlacer = "...";

	public static string Trim(string source, int length)
	{
		if(source.Length <= length)
		{
			return source;
		}
		else
		{
			// The ellipsis counts toward the limit: Trim("abcdefghij", 8) keeps 5 characters and
			// returns "abcde...".
			return source.Substring(0, length - TrimPlacer.Length) + TrimPlacer;
		}
	}
}

public class LeaderboardEntryView : MonoBehaviour
{
	[SerializeField]
	private Text _position;

	[SerializeField]
	private Text _name;

	[SerializeField]
	private Text _score;

	public void Init(LeaderboardEntry entryModel)
	{
		// Position is zero-based in the model, so position 0 is shown as "1".
		_position.text = (entryModel.Position + 1).ToString();
		_name.text = entryModel.Name;
		_score.text = entryModel.Score.ToString();
	}

	public void Deinit()
	{
		
	}
}
