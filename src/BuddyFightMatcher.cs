/*
 * Turns a buddy's message into an offer to join their battle. Init subscribes to buddy messages on
 * the connection, and DeInit removes that subscription, so the two calls must be paired. A message
 * that arrives in the lobby is stored and a confirmation window is shown. If the player accepts,
 * JoinBattle splits the stored text into prefix and map id, maps the id to a battle scene, and
 * shows the loading window. It then asks the scene manager to change scenes, passing the map id,
 * the battle window and the rebuilt full room name.
 */
using System;
using System.Collections.Generic;
using Sfs2X.Entities;

public class BuddyFightMatcher 
{
    /// <summary>
    /// Full room names take the form "prefix|mapId"; the same separator must be used by
    /// SimpleRoomResolver.
    /// </summary>
    public const char RoomSeparator = '|';

    private readonly GameSceneManager _sceneManager;
    private readonly NetworkFacade _connection;

    /// <summary>
    /// Only the latest message is kept, so a newer message replaces this value before the player
    /// answers an earlier prompt.
    /// </summary>
    private string _activeMessage;

    public BuddyFightMatcher(GameSceneManager sceneManager, NetworkFacade connection)
    {
        _sceneManager = sceneManager;
        _connection = connection;
    }

    public void Init()
    {
        _connection.BuddyMessageReceived += OnMessageReceived;
    }

    private void OnMessageReceived(string message, Buddy buddy)
    {
        // Messages that arrive outside the lobby are ignored and never stored.
        if (_sceneManager.CurrentSceneType != GameSceneType.Lobby) return;

        _activeMessage = message;

        GameUIController.ShowConfirmationWindow("window.buddies.join_battle_title",
            string.Format(LocalizationManager.Instance.GetLocalization("window.buddies.join_battle_message"),
                buddy.NickName),
            null,
            JoinBattle,
            () => { });
    }

    private void JoinBattle()
    {
        // The message must contain the separator, because parts[1] is read without a length check.
        // For example, "ab12c|2" gives the prefix "ab12c" and the map id "2".
        string[] parts = _activeMessage.Split(RoomSeparator);
        string roomPrefix = parts[0];
        string mapId = parts[1];

        GameSceneType mapSceneType = GetMapTypeById(mapId);
        UIWindowBase battleWindow = GameUIController.GetWindowInstance(BattleWindow.WindowName);

        // The full room name is rebuilt from its first two segments, so "ab12c|2" comes back
        // unchanged.
        Dictionary<string, object> data = new Dictionary<string, object>
        {
            {"mapId", mapId },
            {"battleWindow", battleWindow},
            {"fullRoomName", roomPrefix + RoomSeparator + mapId}
        };

        GameUIController.ShowLoadingWindow();
        EntryPoint.Instance.GameSceneManager.ChangeScene(mapSceneType, data);
    }

    /// <summary>
    /// Maps the ids "0" to "3" onto the four battle scenes. Any other id returns
    /// GameSceneType.None.
    /// </summary>
    private GameSceneType GetMapTypeById(string mapId)
    {
        GameSceneType mapSceneType = GameSceneType.None;
        switch (mapId) {
            case "0":
                mapSceneType = GameSceneType.BattleZero;
                break;
            case "1":
                mapSceneType = GameSceneType.BattleOne;
                break;
            case "2":
                mapSceneType = GameSceneType.BattleTwo;
                break;
            case "3":
                mapSceneType = GameSceneType.BattleThree; 
                break;
        }
        return mapSceneType;
    }

    public void DeInit()
    {
        _connection.BuddyMessageReceived -= OnMessageReceived;
    }
}
