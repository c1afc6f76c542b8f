/*
 * Shows the local player's kill count from the stat model as gold. The text is updated and the
 * show animation replayed only when that number changes, and a zero count shows a localized
 * no-gold text instead of a digit.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WalletWidget : MonoBehaviour
{
    [SerializeField]
    private Text _text;
    [SerializeField]
    private WidgetAnimator _animator;

    private StatModel _statModel;
    private int _selfPlayerId;
    private int _currentGold;

    public void Init(StatModel statModel)
    {
        _statModel = statModel;
        _statModel.StatChanged += OnStatChanged;
        _selfPlayerId = EntryPoint.Instance.UserModel.Id;
    }

    private void OnStatChanged(List<StatEntry> data)
    {
        var selfStatEntry = data.Find(statEntry => statEntry.Id == _selfPlayerId);

        // Skips when the player has no row or the count is unchanged; since _currentGold starts at
        // 0, an initial count of 0 draws nothing.
        if (selfStatEntry == null || _currentGold == selfStatEntry.Kills)
        {
            return;
        }

        _currentGold = selfStatEntry.Kills;
        _text.text = string.Format("{0}", _currentGold == 0 ? LocalizationManager.Instance.GetLocalization("window.battle.no_gold") : _currentGold.ToString());

        _animator.Animate(AnimationEvent.OnElementShow);
    }

    public void DeInit()
    {
        _statModel.StatChanged -= OnStatChanged;
    }
}
