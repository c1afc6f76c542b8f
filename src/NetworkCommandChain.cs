/*
 * Wraps lobby request/response commands as RSG promises. The constructor subscribes to three lobby
 * event types. Each public method creates a new promise, sends the matching command for the
 * current user and returns that promise. The matching event handler later resolves the promise and
 * clears the field. Only one request of each kind is tracked, so a second call before the reply
 * replaces the first promise, and that first promise then never settles. Events that arrive with
 * no pending promise are ignored. Dispose removes the subscriptions.
 */
using System;
using RSG;

public class NetworkCommandChain : IDisposable {
    private NetworkFacade _networkFacade;

    private Promise<Lobby_GetUserPublicInfoEvent> _userPublicInfoPromise;
    private Promise<Lobby_UpdateUserPublicInfoEvent> _userPublicInfoUpdatePromise;
    private Promise<float> _serverVersionPromise;

    public NetworkCommandChain(NetworkFacade networkFacade) {
        EventController.Instance.GetEvent<Lobby_GetUserPublicInfoEvent>().Subscribe(OnGetUserPublicInfoReceived);
        EventController.Instance.GetEvent<Lobby_UpdateUserPublicInfoEvent>().Subscribe(OnUserPublicInfoUpdated);
        EventController.Instance.GetEvent<Lobby_GetServerVersionEvent>().Subscribe(OnGetServerVersionReceived);
        _networkFacade = networkFacade;
    }

    public IPromise<float> GetServerVersion() {
        // The promise is stored before the command is sent, so the reply handler can find it.
        _serverVersionPromise = new Promise<float>();

        int actorId = EntryPoint.Instance.UserModel.Id;
        Lobby_GetServerVersionCommand com = new Lobby_GetServerVersionCommand(actorId);
        _networkFacade.SendCommand(com);

        return _serverVersionPromise;
    }

    public IPromise<Lobby_GetUserPublicInfoEvent> GetUserPublicInfo() {
        _userPublicInfoPromise = new Promise<Lobby_GetUserPublicInfoEvent>();

        AskForUserPublicInfo();

        return _userPublicInfoPromise;
    }

    private void AskForUserPublicInfo() {
        int actorId = EntryPoint.Instance.UserModel.Id;
        // Passes the current user's id for both constructor arguments.
        Lobby_GetUserPublicInfoCommand com = new Lobby_GetUserPublicInfoCommand(actorId, actorId);
        _networkFacade.SendCommand(com);
    }

    private void OnGetUserPublicInfoReceived(Lobby_GetUserPublicInfoEvent data) {
        if (_userPublicInfoPromise != null) {
            _userPublicInfoPromise.Resolve(data);
            // Clearing the field means a later event of this type is ignored instead of resolving
            // a promise that has already settled.
            _userPublicInfoPromise = null;
        }
    }

    public IPromise<Lobby_UpdateUserPublicInfoEvent> UpdateUserPublicInfo(string nick, float modelColor, string modelId) {
        _userPublicInfoUpdatePromise = new Promise<Lobby_UpdateUserPublicInfoEvent>();

        ApplyUserPublicInfo(nick, modelColor, modelId);

        return _userPublicInfoUpdatePromise;
    }

    private void ApplyUserPublicInfo(string nick, float modelColor, string modelId) {
        int actorId = EntryPoint.Instance.UserModel.Id;
        Lobby_UpdateUserPublicInfoCommand com = new Lobby_UpdateUserPublicInfoCommand(actorId, nick, modelColor, modelId);
        _networkFacade.SendCommand(com);
    }

    private void OnUserPublicInfoUpdated(Lobby_UpdateUserPublicInfoEvent data) {
        if (_userPublicInfoUpdatePromise != null) {
            _userPublicInfoUpdatePromise.Resolve(data);
            _userPublicInfoUpdatePromise = null;
        }
    }

    private void OnGetServerVersionReceived(Lobby_GetServerVersionEvent data) {
        if (_serverVersionPromise != null) {
            // Only the version number is passed on, not the whole event.
            _serverVersionPromise.Resolve(data.ServerVersion);
            _serverVersionPromise = null;
        }
    }

    /// <summary>
    /// After Dispose, replies no longer reach the handlers, so any promise still pending stays
    /// unresolved.
    /// </summary>
    public void Dispose() {
        EventController.Instance.GetEvent<Lobby_GetUserPublicInfoEvent>().Unsubscribe(OnGetUserPublicInfoReceived);
        EventController.Instance.GetEvent<Lobby_UpdateUserPublicInfoEvent>().Unsubscribe(OnUserPublicInfoUpdated);
        EventController.Instance.GetEvent<Lobby_GetServerVersionEvent>().Unsubscribe(OnGetServerVersionReceived);
    }
}
