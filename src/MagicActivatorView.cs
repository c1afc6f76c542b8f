/*
 * Keeps the magic buttons in step with the local player's bag, life and magic use. It redraws the
 * buttons only from the first bag update after Init or after the local player respawns; later bag
 * updates are ignored. Using a magic blocks its button for fifteen seconds, and the local player's
 * death blocks all of them. Clicking a button reports its item id through MagicActivated. Init and
 * Deinit add and remove the same handlers.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class MagicActivatorView : MonoBehaviour
{
    public const float MagicBlockingTime = 15.0f;

    public event Action<string> MagicActivated = delegate { };

    [SerializeField]
    private List<MagicActivatorWidget> _magicActiveWidgets;

    private UserBagController _userBagController;
    private MagicController _magicController;

    /// <summary>
    /// Bag snapshot taken at the last redraw; only the redraw reads it.
    /// </summary>
    private Dictionary<string, int> _bagAfterRespawn;
    /// <summary>
    /// True means the next bag update redraws the buttons; it is cleared as soon as that redraw
    /// happens.
    /// </summary>
    private bool _forceActivatorUpdate;

    #region Internal
    public void Init(MagicController magicController, UserBagController userBagController)
    {
        _magicController = magicController;
        _userBagController = userBagController;

        _forceActivatorUpdate = true;

        _magicController.MagicUsed += OnMagicUsed;
        _userBagController.BagUpdated += OnBagUpdated;
        EventController.Instance.GetEvent<Battle_PlayerRespawnEvent>().Subscribe(OnPlayerRespawnEventReceived);
        EventController.Instance.GetEvent<Battle_PlayerDeadEvent>().Subscribe(OnPlayerDeadEventReceived);

        _magicActiveWidgets.ForEach(magicItem => magicItem.Clicked += MagicActiveWidgetClicked);
    }

    private void OnBagUpdated(Dictionary<string, int> currentBag)
    {
        if (_forceActivatorUpdate)
        {
            // Example: Init sets the flag, the first update draws and clears it, a second update
            // is skipped, and a respawn of the local player sets it again.
            _bagAfterRespawn = currentBag;
            _forceActivatorUpdate = false;
            var magicMap = MagicInfoHelper.GetCharacterMagic(_bagAfterRespawn);
            DrawMagicView(magicMap);
        }
    }

    private void OnMagicUsed(string magicId, Vector3 magicPosition)
    {
        // Picks the widget whose current item id equals the id of the magic that was used.
        var item = _magicActiveWidgets.Find(magicItem => magicItem.MagicInfo.itemId == magicId);
        item.UseBlock(MagicBlockingTime);
    }

    private void OnPlayerRespawnEventReceived(Battle_PlayerRespawnEvent data)
    {
        var isThisPlayerEvent = data.Player.ActorId == EntryPoint.Instance.UserModel.Id;
        if (isThisPlayerEvent)
        {
            _forceActivatorUpdate = true;
        }
    }

    private void OnPlayerDeadEventReceived(Battle_PlayerDeadEvent data)
    {
        var isThisPlayerEvent = data.TargetId == EntryPoint.Instance.UserModel.Id;
        if (isThisPlayerEvent)
        {
            _magicActiveWidgets.ForEach(magicActiveWidget => magicActiveWidget.DeadBlock());
        }
    }

    private void MagicActiveWidgetClicked(ItemInfo magicItem)
    {
        MagicActivated(magicItem.itemId);
    }

    private void DrawMagicView(Dictionary<MagicType, ItemInfoWrapper> magicMap)
    {
        foreach (var magicWidget in _magicActiveWidgets)
        {
            var currentMagic = magicMap[magicWidget.MagicType];
            var fakeMagic = MagicInfoHelper.CreateFakeMagic();
            // With no entry for the type, the widget gets a placeholder from CreateFakeMagic and
            // is marked missing. An entry with count 0 keeps its real info but is also marked
            // missing.
            var itemInfo = currentMagic != null ? currentMagic.ItemInfo : fakeMagic;
            var isMagicExists = currentMagic != null && currentMagic.Count != 0;
            magicWidget.Init(itemInfo, isMagicExists);
        }
    }

    public void Deinit()
    {
        EventController.Instance.GetEvent<Battle_PlayerRespawnEvent>().Unsubscribe(OnPlayerRespawnEventReceived);
        EventController.Instance.GetEvent<Battle_PlayerDeadEvent>().Unsubscribe(OnPlayerDeadEventReceived);

        _magicController.MagicUsed -= OnMagicUsed;
        _userBagController.BagUpdated -= OnBagUpdated;
        _magicActiveWidgets.ForEach(magicItem => magicItem.Clicked -= MagicActiveWidgetClicked);
    }
    #endregion
}
