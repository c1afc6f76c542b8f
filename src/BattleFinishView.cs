/*
 * Draws the winner's picture, nick, kills, deaths and reward when BattleFinishModel announces
 * them. It turns the exit button click into the ExitButtonClicked event that the owning controller
 * handles. Init and Deinit must be paired so the model and button handlers are removed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class BattleFinishView : MonoBehaviour
{
    [SerializeField]
    private Image _winnerImage = null;
    [SerializeField]
    private Text _winnerNick = null;
    [SerializeField]
    private Text _winnerKills = null;
    [SerializeField]
    private Text _winnerDeath = null;
    [SerializeField]
    private Text _winnerMoney = null;
    [SerializeField]
    private Button _exitButton = null;

    public event Action ExitButtonClicked = () => { };

    private BattleFinishModel _battleFinishModel = null;
    private BattleWindow _battleWindow = null;

    public void Init(BattleFinishModel battleFinishModel)
    {
        _battleFinishModel = battleFinishModel;

        _exitButton.onClick.AddListener(OnExitButtonPressed);
        _battleFinishModel.WinnerAnnounced += OnWinnerAnnounced;
    }

    private void OnExitButtonPressed()
    {
        ExitButtonClicked();
    }

    private void OnWinnerAnnounced(StatEntry winner)
    {
        DrawWinner(winner);
    }

    private void DrawWinner(StatEntry winner)
    {
        // The picture comes from the item info for the winner's ModelId, not from the stat entry
        // itself.
        _winnerImage.sprite = EntryPoint.Instance.ItemInfoProvider.GetItemInfo(winner.ModelId).itemPicture;
        _winnerNick.text = winner.Nick;
        _winnerKills.text = winner.Kills.ToString();
        _winnerDeath.text = winner.Deaths.ToString();
        // The reward text is the kill count plus a red rich-text multiplier, e.g. 7 kills gives "7
        // <color=red>x2</color>".
        _winnerMoney.text = string.Format("{0} <color=red>x2</color>", winner.Kills);
    }

    public void Deinit()
    {
        _exitButton.onClick.RemoveListener(OnExitButtonPressed);
        _battleFinishModel.WinnerAnnounced -= OnWinnerAnnounced;
    }
}
