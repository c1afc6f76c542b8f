/*
 * Turns server responses that arrive through NetworkFacade into typed events published on the
 * shared EventController. The constructor subscribes to connection loss and binds one handler per
 * command name, and Dispose removes each binding with the same name and handler pair, so the two
 * lists must stay in step when a command is added or removed. Almost every handler wraps the raw
 * ISFSObject in a matching event class and publishes it unchanged. The effect handler instead
 * routes by effect type into one of two local events, and connection loss opens a confirmation
 * window instead of publishing anything.
 */
using Newtonsoft.Json;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using System;


public class NetworkEventDispatcher : IDisposable
{
    /// <summary>
    /// This is the source of both the connection-loss event and the command bindings, and it is
    /// held so Dispose can detach from the same instance.
    /// </summary>
    private readonly NetworkFacade _networkFacade;


    public NetworkEventDispatcher(NetworkFacade networkFacade)
    {
        this._networkFacade = networkFacade;

        // Connection loss is a plain event rather than a bound command, so it is subscribed
        // separately and removed first in Dispose.
        this._networkFacade.ConnectionLost += OnConnectionLost;

        // Each BindResponse pairs a server command name with a handler that takes the response
        // ISFSObject, and each pair is repeated verbatim in Dispose to undo the binding.
        this._networkFacade.BindResponse("getServerVersion", this.OnGetServerVersionAnswered);
        this._networkFacade.BindResponse("updateUserPublicInfo", this.OnUpdateUserPublicInfoAnswered);
        this._networkFacade.BindResponse("getUserPublicInfo", this.OnGetUserPublicInfoAnswered);
        // The buddy commands go to handlers named OnFriend and publish Lobby_Buddy events.
        this._networkFacade.BindResponse("buddyRequest", OnFriendRequestAnswered);
        this._networkFacade.BindResponse("buddyAccept", OnFriendAcceptAnswered);
        this._networkFacade.BindResponse("buddyReject", OnFriendRejectAnswered);
        this._networkFacade.BindResponse("flushPendingAccepts", OnFlushPendingAcceptsAnswered);

        // Inventory use is bound apart from the lobby info commands, but it still publishes a
        // Lobby event.
        this._networkFacade.BindResponse("useItemFromBag", this.OnUseItemFromBagReceived);

        // Battle
        this._networkFacade.BindResponse("location", this.OnChangePlayerLocationAnswered);
        // These player state commands publish Battle events, except effect, which is split by
        // type.
        this._networkFacade.BindResponse("hpChange", this.OnChangePlayerHPAnswered);
        this._networkFacade.BindResponse("playerDead", this.OnPlayerDeadEventReceived);
        this._networkFacade.BindResponse("playerRespawn", this.OnPlayerRespawnEventReceived);
        this._networkFacade.BindResponse("effect", this.OnPlayPlayerEffectReceived);
        this._networkFacade.BindResponse("playersSync", this.OnPlayersListReceived);
        this._networkFacade.BindResponse("throwWeapon", this.OnPlayerThrowReceived);

        // Weapon and chat commands, also published as Battle events.
        this._networkFacade.BindResponse("weaponsSync", this.OnWeaponsListReceived);
        this._networkFacade.BindResponse("weaponDelete", this.OnWeaponDeleteReceived);
        this._networkFacade.BindResponse("weaponRespawn", this.OnWeaponRespawnReceived);
        this._networkFacade.BindResponse("weaponChange", this.OnWeaponChangeReceived);
        this._networkFacade.BindResponse("publicMessage", this.OnUserPublicMessageReceived);

        // Monster mode commands, each with one handler and one Battle_MonsterMode or
        // Battle_MonsterKey event.
        this._networkFacade.BindResponse("monsterModeInit", this.OnMonsterModeInitReceived);
        this._networkFacade.BindResponse("monsterModeStart", this.OnMonsterModeStartReceived);
        this._networkFacade.BindResponse("monsterModeFinish", this.OnMonsterModeFinishReceived);
        this._networkFacade.BindResponse("monsterKeyCountDown", this.OnMonsterKeyCountDownReceived);
        this._networkFacade.BindResponse("monsterKeyLose", this.OnMonsterKeyLoseReceived);

        // Store
        this._networkFacade.BindResponse("confirmBillingProduct", this.OnGoldProductConfirmed);
        // Both store confirmations publish events that have neither the Lobby nor the Battle
        // prefix.
        this._networkFacade.BindResponse("confirmSoftProduct", this.OnSoftProductConfirmed);
    }

    /// <summary>
    /// Every handler below follows one shape: build the event from the raw data, look up the
    /// EventController channel for that event type, and publish. Reading the data happens inside
    /// the event constructor.
    /// </summary>
    private void OnFriendRejectAnswered(ISFSObject data){
        var ev = new Lobby_BuddyRejectEvent(data);
        EventController.Instance.GetEvent<Lobby_BuddyRejectEvent>().Publish(ev);
    }

    private void OnFlushPendingAcceptsAnswered(ISFSObject data){
        var ev = new Lobby_FlushPendingAcceptsEvent(data);
        EventController.Instance.GetEvent<Lobby_FlushPendingAcceptsEvent>().Publish(ev);
    }

    private void OnFriendAcceptAnswered(ISFSObject data){
        var ev = new Lobby_BuddyAcceptEvent(data);
        EventController.Instance.GetEvent<Lobby_BuddyAcceptEvent>().Publish(ev);
    }

    private void OnFriendRequestAnswered(ISFSObject data){
        var ev = new Lobby_BuddyRequestEvent(data);
        EventController.Instance.GetEvent<Lobby_BuddyRequestEvent>().Publish(ev);
    }

    #region Battle Events Receivers

    /// <summary>
    /// Bound to throwWeapon; the throw is published as Battle_PlayerThrowEvent.
    /// </summary>
    private void OnPlayerThrowReceived(ISFSObject data)
    {
        var ev = new Battle_PlayerThrowEvent(data);
        EventController.Instance.GetEvent<Battle_PlayerThrowEvent>().Publish(ev);
    }

    #endregion Battle Events Receivers

    /// <summary>
    /// The answer to getServerVersion, published as Lobby_GetServerVersionEvent.
    /// </summary>
    private void OnGetServerVersionAnswered(ISFSObject data)
    {
        var ev = new Lobby_GetServerVersionEvent(data);
        EventController.Instance.GetEvent<Lobby_GetServerVersionEvent>().Publish(ev);
    }

    private void OnUseItemFromBagReceived(ISFSObject data)
    {
        var ev = new Lobby_UseItemFromBagEvent(data);
        EventController.Instance.GetEvent<Lobby_UseItemFromBagEvent>().Publish(ev);
    }

    /// <summary>
    /// Bound to confirmBillingProduct; the handler name says Gold and the event says Billing, but
    /// both refer to that one command.
    /// </summary>
    private void OnGoldProductConfirmed(ISFSObject data)
    {
        var ev = new ConfirmBillingProductEvent(data);
        EventController.Instance.GetEvent<ConfirmBillingProductEvent>().Publish(ev);
    }

    /// <summary>
    /// Bound to confirmSoftProduct and published as ConfirmSoftProductEvent.
    /// </summary>
    private void OnSoftProductConfirmed(ISFSObject data)
    {
        var ev = new ConfirmSoftProductEvent(data);
        EventController.Instance.GetEvent<ConfirmSoftProductEvent>().Publish(ev);
    }

    /// <summary>
    /// The answer to updateUserPublicInfo; getUserPublicInfo below has its own event type, so
    /// subscribers can tell the two apart.
    /// </summary>
    private void OnUpdateUserPublicInfoAnswered(ISFSObject data)
    {
        var ev = new Lobby_UpdateUserPublicInfoEvent(data);
        EventController.Instance.GetEvent<Lobby_UpdateUserPublicInfoEvent>().Publish(ev);
    }

    private void OnGetUserPublicInfoAnswered(ISFSObject data)
    {
        var ev = new Lobby_GetUserPublicInfoEvent(data);
        EventController.Instance.GetEvent<Lobby_GetUserPublicInfoEvent>().Publish(ev);
    }

    /// <summary>
    /// weaponChange, weaponRespawn and weaponDelete each publish their own Battle_Weapon event.
    /// </summary>
    private void OnWeaponChangeReceived(ISFSObject data)
    {
        var ev = new Battle_WeaponChangeEvent(data);
        EventController.Instance.GetEvent<Battle_WeaponChangeEvent>().Publish(ev);
    }

    private void OnWeaponRespawnReceived(ISFSObject data)
    {
        var ev = new Battle_WeaponRespawnEvent(data);
        EventController.Instance.GetEvent<Battle_WeaponRespawnEvent>().Publish(ev);
    }

    /// <summary>
    /// The five monster mode handlers differ only in the event type they build.
    /// </summary>
    private void OnMonsterModeInitReceived(ISFSObject data)
    {
        var ev = new Battle_MonsterModeInitEvent(data);
        EventController.Instance.GetEvent<Battle_MonsterModeInitEvent>().Publish(ev);
    }

    private void OnMonsterModeStartReceived(ISFSObject data)
    {
        var ev = new Battle_MonsterModeStartEvent(data);
        EventController.Instance.GetEvent<Battle_MonsterModeStartEvent>().Publish(ev);
    }

    private void OnMonsterModeFinishReceived(ISFSObject data)
    {
        var ev = new Battle_MonsterModeFinishEvent(data);
        EventController.Instance.GetEvent<Battle_MonsterModeFinishEvent>().Publish(ev);
    }

    private void OnMonsterKeyCountDownReceived(ISFSObject data)
    {
        var ev = new Battle_MonsterKeyCountDownEvent(data);
        EventController.Instance.GetEvent<Battle_MonsterKeyCountDownEvent>().Publish(ev);
    }

    private void OnMonsterKeyLoseReceived(ISFSObject data)
    {
        var ev = new Battle_MonsterKeyLoseEvent(data);
        EventController.Instance.GetEvent<Battle_MonsterKeyLoseEvent>().Publish(ev);
    }

    private void OnWeaponDeleteReceived(ISFSObject data)
    {
        var ev = new Battle_WeaponDeleteEvent(data);
        EventController.Instance.GetEvent<Battle_WeaponDeleteEvent>().Publish(ev);
    }

    /// <summary>
    /// This is not a command binding. It runs on the ConnectionLost event, ignores the reason, and
    /// shows a confirmation window from two text keys, passing EntryPoint.Instance.Exit as a
    /// callback.
    /// </summary>
    private void OnConnectionLost(string reason)
    {
        GameUIController.ShowConfirmationWindow("window.confirmation.connection_lost",
            "window.confirmation.connection_lost_message", null, EntryPoint.Instance.Exit, null);
    }

    /// <summary>
    /// Bound to publicMessage and published as Battle_UserPublicMessageEvent.
    /// </summary>
    private void OnUserPublicMessageReceived(ISFSObject data)
    {
        var ev = new Battle_UserPublicMessageEvent(data);
        EventController.Instance.GetEvent<Battle_UserPublicMessageEvent>().Publish(ev);
    }

    #region Battle Events Receivers

    private void OnPlayerRespawnEventReceived(ISFSObject data)
    {
        var ev = new Battle_PlayerRespawnEvent(data);
        EventController.Instance.GetEvent<Battle_PlayerRespawnEvent>().Publish(ev);
    }

    /// <summary>
    /// playerDead and playerRespawn each get their own event type.
    /// </summary>
    private void OnPlayerDeadEventReceived(ISFSObject data)
    {
        var ev = new Battle_PlayerDeadEvent(data);
        EventController.Instance.GetEvent<Battle_PlayerDeadEvent>().Publish(ev);
    }

    /// <summary>
    /// Unlike the other handlers, this one does not publish the parsed Battle_PlayPlayerEffectEvent
    /// itself; it wraps it in one of two local events chosen by its effect type.
    /// </summary>
    private void OnPlayPlayerEffectReceived(ISFSObject data)
    {
        var ev = new Battle_PlayPlayerEffectEvent(data);

        // Attack, Emotion and Jump go to the self-effect event and Magic goes to the common-effect
        // event. Any other effect type falls through the switch, and nothing is published.
        switch (ev.Effect.EffectType)
        {
            case Battle_EffectType.Attack:
            case Battle_EffectType.Emotion:
            case Battle_EffectType.Jump:
                EventController.Instance.GetEvent<BattleLocal_PlayerSelfEffectEvent>().Publish(new BattleLocal_PlayerSelfEffectEvent(ev));
                break;
            case Battle_EffectType.Magic:
                EventController.Instance.GetEvent<BattleLocal_PlayerCommonEffectEvent>().Publish(new BattleLocal_PlayerCommonEffectEvent(ev));
                break;
        }
    }

    private void OnChangePlayerHPAnswered(ISFSObject data)
    {
        var ev = new Battle_PlayerHPChangedEvent(data);
        EventController.Instance.GetEvent<Battle_PlayerHPChangedEvent>().Publish(ev);
    }

    /// <summary>
    /// playersSync and weaponsSync deliver whole lists, which are published as the ListUpdated
    /// events.
    /// </summary>
    private void OnPlayersListReceived(ISFSObject data)
    {
        var ev = new Battle_PlayersListUpdatedEvent(data);
        EventController.Instance.GetEvent<Battle_PlayersListUpdatedEvent>().Publish(ev);
    }

    private void OnWeaponsListReceived(ISFSObject data)
    {
        var ev = new Battle_WeaponsListUpdatedEvent(data);
        EventController.Instance.GetEvent<Battle_WeaponsListUpdatedEvent>().Publish(ev);
    }

    /// <summary>
    /// Bound to location and published as Battle_PlayerLocationChangedEvent.
    /// </summary>
    private void OnChangePlayerLocationAnswered(ISFSObject data)
    {
        var ev = new Battle_PlayerLocationChangedEvent(data);
        EventController.Instance.GetEvent<Battle_PlayerLocationChangedEvent>().Publish(ev);
    }

    #endregion Battle Events Receivers

    /// <summary>
    /// Undoes the constructor in the same order, and the handlers stay bound until this is called.
    /// Passing the method groups again creates delegates equal to the bound ones, because C#
    /// delegates compare by target and method.
    /// </summary>
    public void Dispose()
    {
        // Delegate equality lets this new method-group delegate detach the one added in the
        // constructor.
        this._networkFacade.ConnectionLost -= OnConnectionLost;
        // Each UnbindResponse repeats a name and handler from the constructor, so keep this list
        // in step with the bindings there.
        this._networkFacade.UnbindResponse("getServerVersion", this.OnGetServerVersionAnswered);
        this._networkFacade.UnbindResponse("updateUserPublicInfo", this.OnUpdateUserPublicInfoAnswered);
        this._networkFacade.UnbindResponse("getUserPublicInfo", this.OnGetUserPublicInfoAnswered);
        this._networkFacade.UnbindResponse("buddyRequest", OnFriendRequestAnswered);
        this._networkFacade.UnbindResponse("buddyAccept", OnFriendAcceptAnswered);
        this._networkFacade.UnbindResponse("buddyReject", OnFriendRejectAnswered);
        this._networkFacade.UnbindResponse("flushPendingAccepts", OnFlushPendingAcceptsAnswered);

        this._networkFacade.UnbindResponse("useItemFromBag", this.OnUseItemFromBagReceived);

        // Battle
        this._networkFacade.UnbindResponse("location", this.OnChangePlayerLocationAnswered);
        this._networkFacade.UnbindResponse("hpChange", this.OnChangePlayerHPAnswered);
        this._networkFacade.UnbindResponse("playerDead", this.OnPlayerDeadEventReceived);
        this._networkFacade.UnbindResponse("playerRespawn", this.OnPlayerRespawnEventReceived);
        this._networkFacade.UnbindResponse("effect", this.OnPlayPlayerEffectReceived);
        this._networkFacade.UnbindResponse("playersSync", this.OnPlayersListReceived);
        this._networkFacade.UnbindResponse("throwWeapon", this.OnPlayerThrowReceived);

        this._networkFacade.UnbindResponse("weaponsSync", this.OnWeaponsListReceived);
        this._networkFacade.UnbindResponse("weaponDelete", this.OnWeaponDeleteReceived);
        this._networkFacade.UnbindResponse("weaponRespawn", this.OnWeaponRespawnReceived);
        this._networkFacade.UnbindResponse("weaponChange", this.OnWeaponChangeReceived);
        this._networkFacade.UnbindResponse("publicMessage", this.OnUserPublicMessageReceived);

        this._networkFacade.UnbindResponse("monsterModeInit", this.OnMonsterModeInitReceived);
        this._networkFacade.UnbindResponse("monsterModeStart", this.OnMonsterModeStartReceived);
        this._networkFacade.UnbindResponse("monsterModeFinish", this.OnMonsterModeFinishReceived);
        this._networkFacade.UnbindResponse("monsterKeyCountDown", this.OnMonsterKeyCountDownReceived);
        this._networkFacade.UnbindResponse("monsterKeyLose", this.OnMonsterKeyLoseReceived);

        // Store
        this._networkFacade.UnbindResponse("confirmBillingProduct", this.OnGoldProductConfirmed);
        this._networkFacade.UnbindResponse("confirmSoftProduct", this.OnSoftProductConfirmed);
    }
}
