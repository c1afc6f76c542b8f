/*
 * Fills one scoreboard row from a stat entry and shows the self flag only when the entry's Id is
 * the local user's.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatItem : MonoBehaviour
{
    [SerializeField]
    private Text _nick;
    [SerializeField]
    private Text _kills;
    [SerializeField]
    private Text _deaths;
    [SerializeField]
    private Image _selfFlag;

    public void Init(StatEntry statEntry)
    {
        _nick.text = statEntry.Nick;
        _kills.text = statEntry.Kills.ToString();
        _deaths.text = statEntry.Deaths.ToString();

        _selfFlag.enabled = EntryPoint.Instance.UserModel.Id == statEntry.Id;
    }
}
