/*
 * Lets the player pick a map and start a battle, or open the buddies window to choose fight
 * partners. Showing the window fills the map selector with the serialized maps, selects the first
 * one and starts the tooltip. The selector's ItemSelected event stores the chosen map index. Fight
 * turns that index into a scene type, puts the battle window instance and any ready buddies into a
 * dictionary, shows the loading window and asks the scene manager to change scene.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ChooseBattleWindow : UIWindowBase
{
    public const string WindowName = "ChooseBattleWindow";

    [SerializeField] private MapData[] _maps = default;

    [SerializeField] private MapSelector _mapSelector = default;

    [SerializeField] private Button _backButton = default;

    [SerializeField] private Button _fightButton = default;

    [SerializeField] private Button _inviteButton = default;

    [SerializeField] private HipeTooltip _hipeTooltip = default;

    /// <summary>
    /// Holds the Index of the last map reported by ItemSelected.
    /// </summary>
    private string _mapId;

    /*
     *          Events
     */
    
    protected override void Awake()
    {
        // mandatory
        base.Awake();
        
        // Add listeners
        _backButton.onClick.AddListener(BackButtonHandler);

        _fightButton.onClick.AddListener(FightButtonHandler);

        _inviteButton.onClick.AddListener(InviteButtonHandler);

        _mapSelector.ItemSelected += OnItemSelected;
    }

    private void InviteButtonHandler()
    {
        GameUIController.ChangeWindow(BuddiesWindow.WindowName);
    }

    private void OnItemSelected(MapData selectedMap)
    {
        _mapId = selectedMap.Index;
    }

    public override void OnShowBegin()
    {
        base.OnShowBegin();

        var mapDatas = _maps.ToList();
        // The first map's hash is the initial selection, so _maps must hold at least one entry or
        // the indexing throws.
        _mapSelector.Init(mapDatas, mapDatas[0].GetUniqueHash());

        _hipeTooltip.StartHiping();
    }

    /*
     *          Navigation functions
     */
    
    public override void OnBackPressed()
    {
        base.OnBackPressed();
        BackButtonHandler();
    }

    private void FightButtonHandler()
    {
        GameSceneType mapSceneType = GetMapTypeById(_mapId);

        var battleWindow = GameUIController.GetWindowInstance(BattleWindow.WindowName);

        var mapData = new Dictionary<string, object>
        {
            { "mapId", _mapId },
            { "battleWindow", battleWindow }
        };

        // ReadyBuddies is read from the buddies window instance, so toggles set there carry into
        // the battle; the key is added only when at least one buddy is ready.
        List<Sfs2X.Entities.Buddy> buddies = (GameUIController.GetWindowInstance(BuddiesWindow.WindowName) as BuddiesWindow).ReadyBuddies;
        if(buddies.Count > 0)
        {
            mapData.Add("buddies", buddies);
        }

        GameUIController.ShowLoadingWindow();
        EntryPoint.Instance.GameSceneManager.ChangeScene(mapSceneType, mapData);
    }

    private void BackButtonHandler()
    {
        EntryPoint.Instance.OpenGameMenuWindow(false);
    }

    /// <summary>
    /// Maps the string index "0" to "3" onto a battle scene, so "2" gives BattleTwo. Any other
    /// value, including null, gives GameSceneType.None.
    /// </summary>
    private GameSceneType GetMapTypeById(string mapId)
    {
        GameSceneType result = GameSceneType.None;
        
        switch (mapId)
        {
            case "0":
                result = GameSceneType.BattleZero;
                break;

            case "1":
                result = GameSceneType.BattleOne;
                break;

            case "2":
                result = GameSceneType.BattleTwo;
                break;

            case "3":
                result = GameSceneType.BattleThree;
                break;
        }

        return result;
    }

    public override void OnHideEnd()
    {
        base.OnHideEnd();
        // Selector and tooltip are stopped on hide, pairing with Init and StartHiping in
        // OnShowBegin.
        _mapSelector.Deinit();
        _hipeTooltip.StopHiping();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        _backButton.onClick.RemoveListener(BackButtonHandler);
        _fightButton.onClick.RemoveListener(FightButtonHandler);
        _inviteButton.onClick.RemoveListener(InviteButtonHandler);
        _mapSelector.ItemSelected -= OnItemSelected;
    }
}
