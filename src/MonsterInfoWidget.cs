/*
 * Shows the monster mode status text. After Init it shows a waiting message. A countdown plus a
 * message appears when the mode is about to start or when a key is being held. A grab message
 * appears when the mode starts or the key is lost, and the text is hidden once the mode finishes.
 * Countdowns run in Update, which subtracts frame time from _overallDelay and redraws only when
 * the seconds value changes. Handlers are registered in Init and removed in DeInit.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;
using System;

public class MonsterInfoWidget : MonoBehaviour
{
    public const float OneSecondDelay = 1.0f;
    [SerializeField]
    private Text _infoText;

    private float _overallDelay;
    private string _currentMessage;
    /// <summary>
    /// While false, Update does nothing.
    /// </summary>
    private bool _counterActive;
    /// <summary>
    /// Seconds field of the last drawn time; StartCountDown sets it to -1, which no real value
    /// matches.
    /// </summary>
    private int _secondsLeft;

    public void Init()
    {
        EventController.Instance.GetEvent<Battle_MonsterModeInitEvent>().Subscribe(OnMonsterModeInitReceiced);
        EventController.Instance.GetEvent<Battle_MonsterModeStartEvent>().Subscribe(OnMonsterModeStartReceived);
        EventController.Instance.GetEvent<Battle_MonsterKeyCountDownEvent>().Subscribe(OnMonsterKeyCountDownReceived);
        EventController.Instance.GetEvent<Battle_MonsterKeyLoseEvent>().Subscribe(OnMonsterKeyLoseReceived);
        EventController.Instance.GetEvent<Battle_MonsterModeFinishEvent>().Subscribe(OnMonsterModeFinishReceived);
        _infoText.text = LocalizationManager.Instance.GetLocalization("window.battle.monster_mode_wait");
        _infoText.gameObject.SetActive(true);
    }

    private void OnMonsterModeInitReceiced(Battle_MonsterModeInitEvent data)
    {
        _currentMessage = LocalizationManager.Instance.GetLocalization("window.battle.monster_mode_soon");
        StartCountDown(data.Delay);
    }

    private void OnMonsterModeStartReceived(Battle_MonsterModeStartEvent data)
    {
        StopCountDown();
        _infoText.text = LocalizationManager.Instance.GetLocalization("window.battle.monster_mode_grab");
    }

    private void OnMonsterModeFinishReceived(Battle_MonsterModeFinishEvent data)
    {
        StopCountDown();
        // Hides the text entirely; nothing here shows it again except Init.
        _infoText.gameObject.SetActive(false);
    }

    private void OnMonsterKeyLoseReceived(Battle_MonsterKeyLoseEvent data)
    {
        StopCountDown();
        _infoText.text = LocalizationManager.Instance.GetLocalization("window.battle.monster_mode_grab");
    }

    private void OnMonsterKeyCountDownReceived(Battle_MonsterKeyCountDownEvent data)
    {
        var infoTextAnotherPlayer = LocalizationManager.Instance.GetLocalization("window.battle.monster_mode_fight");
        var infoTextLocalPlayer = LocalizationManager.Instance.GetLocalization("window.battle.monster_mode_keep");

        var isSelf = EntryPoint.Instance.UserModel.Id == data.ActorId;

        // The player holding the key sees the keep message, and everyone else sees the fight
        // message.
        _currentMessage = isSelf ? infoTextLocalPlayer : infoTextAnotherPlayer;
        StartCountDown(data.Delay);
    }

    private void DisplayTimer(float time)
    {
        var t = TimeSpan.FromSeconds(time);

        // Only the seconds field is compared, so 61 s and 1 s look equal; a new countdown always
        // draws its first update.
        if (_secondsLeft == t.Seconds)
        {
            return;
        }

        _secondsLeft = t.Seconds;        
        // For example, 75.4 seconds shows as 01 : 15, with the current message on the next line.
        _infoText.text = string.Format("{0:00} : {1:00}\n{2}", t.Minutes, t.Seconds, _currentMessage);
    }

    private void Update()
    {
        if (!_counterActive)
        {
            return;
        }

        _overallDelay -= Time.deltaTime;
        DisplayTimer(_overallDelay);

        // Once the delay drops below zero the counter stops, and the last drawn text stays in
        // place.
        if (_overallDelay < 0f)
        {
            StopCountDown();
        }
    }

    private void StartCountDown(float time)
    {
        _overallDelay = time;
        _secondsLeft = -1;
        _counterActive = true;
    }

    private void StopCountDown()
    {
        _counterActive = false;                
    }

    public void DeInit()
    {
        EventController.Instance.GetEvent<Battle_MonsterModeInitEvent>().Unsubscribe(OnMonsterModeInitReceiced);
        EventController.Instance.GetEvent<Battle_MonsterModeStartEvent>().Unsubscribe(OnMonsterModeStartReceived);
        EventController.Instance.GetEvent<Battle_MonsterKeyCountDownEvent>().Unsubscribe(OnMonsterKeyCountDownReceived);
        EventController.Instance.GetEvent<Battle_MonsterKeyLoseEvent>().Unsubscribe(OnMonsterKeyLoseReceived);
        EventController.Instance.GetEvent<Battle_MonsterModeFinishEvent>().Unsubscribe(OnMonsterModeFinishReceived);
        // Also halts any running countdown, so Update stops redrawing.
        StopCountDown();
    }
}
