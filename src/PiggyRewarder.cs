/*
 * Counts, per actor id, the PlayerDead events that name it as ActorId, which is the id StatModel
 * credits with a kill. The count resets to zero when that actor respawns. Once a count passes
 * FragsThreshold, every further event plays a numbered clip. When the actor is the local user, a
 * localized message is also shown and then hidden again after ElvisTime seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class PiggyRewarder : MonoBehaviour 
{
    public const string ClipName = "piggy_reward_frag";
    public const string ChannelName = "piggy_reward";

    public const int FragsThreshold = 1;
    public const int FragsLimit = 11;
    public const float ElvisTime = 2.5f;

    [SerializeField]
    private CanvasGroup _activeGroup;
    [SerializeField]
    private Text _rewardText;

    private int _selfId;
    private PrimitiveTimer _piggyTimer = new PrimitiveTimer();
    /// <summary>
    /// Maps an actor id to the number of dead events since that actor's last respawn; an id not yet
    /// present starts at 1 on its first event.
    /// </summary>
    private Dictionary<int, int> _fragsMap = new Dictionary<int, int>();

    public void Init()
    {
        EventController.Instance.GetEvent<Battle_PlayerDeadEvent>().Subscribe(OnPlayerDead);
        EventController.Instance.GetEvent<Battle_PlayerRespawnEvent>().Subscribe(OnPlayerRespawn);
        _selfId = EntryPoint.Instance.UserModel.Id;
        Hide();
        _fragsMap.Clear();
    }

    private void OnPlayerRespawn(Battle_PlayerRespawnEvent data)
    {
        _fragsMap[data.Player.ActorId] = 0;
    }

    private void OnPlayerDead(Battle_PlayerDeadEvent data)
    {
        var actorId = data.ActorId;

        if (_fragsMap.ContainsKey(actorId))
        {
            _fragsMap[actorId]++;
        }
        else
        {
            _fragsMap[actorId] = 1;
        }
        
        var currentFrags = _fragsMap[actorId];

        var isSelf = _selfId == data.ActorId;
        if (isSelf)
        {
            UpdateText(currentFrags);
        }

        UpdateSound(currentFrags);
    }

    private void UpdateSound(int frags)
    {
        if (frags > FragsThreshold)
        {
            // Counts 2, 3 and so on map to indices 0, 1 and so on. The Min caps the index at 10,
            // so counts of 12 and more all use clip _10.
            int index = frags - FragsThreshold - 1;
            int clipIndex = Mathf.Min(index, FragsLimit - 1);
            EntryPoint.Instance.SoundManager.PlaySound(ChannelName, ClipName + "_" + clipIndex, false);
        }
    }

    private void UpdateText(int frags)
    {
        if (frags > FragsThreshold)
        {
            int index = frags - FragsThreshold - 1;
            int textIndex = Mathf.Min(index, FragsLimit - 1);
            // Uses the same index as the sound; for example, a count of 3 gives the key piggy_1.
            var textKey = string.Format("{0}_{1}", "piggy", textIndex);
            var text = LocalizationManager.Instance.GetLocalization(textKey);
            _rewardText.text = text;
            // Each shown message schedules Hide after ElvisTime seconds.
            _piggyTimer.FireAfter(ElvisTime, Hide);
            Show();
        }
        else
        {
            // A count of 1 or less hides any message still showing.
            Hide();
        }
    }

    private void Show()
    {
        _activeGroup.alpha = 1.0f;
        _activeGroup.blocksRaycasts = true;        
    }

    private void Hide()
    {
        _activeGroup.alpha = 0.0f;
        _activeGroup.blocksRaycasts = false;       
    }

    private void Update()
    {
        // The hide timer fires only while Update is being called.
        _piggyTimer.Update();
    }

    public void DeInit()
    {
        EventController.Instance.GetEvent<Battle_PlayerDeadEvent>().Unsubscribe(OnPlayerDead);
        EventController.Instance.GetEvent<Battle_PlayerRespawnEvent>().Unsubscribe(OnPlayerRespawn);
    }
}
