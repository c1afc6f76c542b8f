/*
 * Shows the end-of-match panel. After Init it waits for the monster-mode finish event and looks
 * the winner up by id in the shared StatModel. It hands the winner to BattleFinishModel for the
 * view to draw, then animates the panel in, reveals the extra elements and plays applause. Init
 * hides everything first, and Deinit removes the subscriptions.
 */
using System.Collections.Generic;
using UnityEngine;

public class BattleFinishController : MonoBehaviour
{
    public const string ApplaudChanelName = "applaud";
    public const string ApplaudClipName = "battle";

    [SerializeField]
    private WidgetAnimator _widgetAnimator = null;
    [SerializeField]
    private BattleFinishView _view = null;
    [SerializeField]
    private List<GameObject> _customElements = null;

    private BattleFinishModel _model = null;
    private StatModel _stat = null;
    private BattleWindow _battleWindow = null;

    public void Init(BattleWindow battleWindow, StatModel stat)
    {
        EventController.Instance.GetEvent<Battle_MonsterModeFinishEvent>().Subscribe(OnBattleFinishEventReceived);
        _view.ExitButtonClicked += OnExitButtonClicked;

        _stat = stat;
        _battleWindow = battleWindow;
        _model = new BattleFinishModel();
        _view.Init(_model);

        // Hidden at once, without playing the hide animation, so the panel starts out invisible.
        _widgetAnimator.AnimateImmediate(AnimationEvent.OnElementHide);

        SetCustomElementsVisibility(false);
    }

    private void OnExitButtonClicked()
    {
        // Applause is stopped by channel name, the same channel it was started on in
        // OnBattleFinishEventReceived, before the battle is left.
        EntryPoint.Instance.SoundManager.StopSound(ApplaudChanelName);
        _battleWindow.LeaveBattleForce();
    }

    private void SetCustomElementsVisibility(bool state)
    {
        foreach (GameObject element in _customElements)
        {
            element.SetActive(state);
        }
    }

    private void OnBattleFinishEventReceived(Battle_MonsterModeFinishEvent eventData)
    {
        // The winner is matched on stat entry Id against the event's WinnerId, using the stats as
        // they are when the event arrives.
        StatEntry winner = _stat.CurrentStat.Find((statEntry) => statEntry.Id == eventData.WinnerId);
        _model.SetWinner(winner);

        _widgetAnimator.Animate(AnimationEvent.OnElementShow);

        SetCustomElementsVisibility(true);

        EntryPoint.Instance.SoundManager.PlaySound(ApplaudChanelName, "applaud_battle", false);
    }

    public void Deinit()
    {
        EventController.Instance.GetEvent<Battle_MonsterModeFinishEvent>().Unsubscribe(OnBattleFinishEventReceived);
        _view.ExitButtonClicked -= OnExitButtonClicked;
        _view.Deinit();
    }
}
