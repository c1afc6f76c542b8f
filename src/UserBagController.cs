/*
 * Tracks how many of each item the local user holds during a battle. Init requests the user's
 * public info and stores its bag twice: as the initial bag and as a working copy. Using an item
 * decrements the working copy, and the local user's respawn restores the copy from the initial
 * bag. Each change raises BagUpdated with the working dictionary.
 */
using System;
using System.Collections.Generic;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;

public class UserBagController
{
    public event Action<Dictionary<string, int>> BagUpdated = _ => { };

    private Dictionary<string, int> _initialUserBag;
    private Dictionary<string, int> _userBag;    

    public void Init()
    {
        EntryPoint.Instance.NetworkCommandChain.GetUserPublicInfo().Done(OnUserPublicInfoReceived);
        EventController.Instance.GetEvent<Battle_PlayerRespawnEvent>().Subscribe(OnPlayerRespawnEventReceived);
    }

    public void UseItemFromBag(string itemId)
    {
        int foundItemCount;
        // Unknown ids, and calls made before the bag arrives, do nothing and raise no update.
        if (_userBag != null && _userBag.TryGetValue(itemId, out foundItemCount))
        {
            // A count already at zero stays at zero, but BagUpdated is still raised.
            if (foundItemCount != 0)
            {
                foundItemCount--;
                _userBag[itemId] = foundItemCount;                
            }
            BagUpdated(_userBag);
        }
    }

    private void OnPlayerRespawnEventReceived(Battle_PlayerRespawnEvent data)
    {
        // Before the bag arrives there is nothing to restore; its arrival fills it.
        if (data.Player.ActorId == EntryPoint.Instance.UserModel.Id && _initialUserBag != null)
        {
            _userBag = new Dictionary<string, int>(_initialUserBag);
            BagUpdated(_userBag);
        }
    }

    private void OnUserPublicInfoReceived(Lobby_GetUserPublicInfoEvent data)
    {
        _initialUserBag = data.Bag;
        // A separate copy, so decrements never touch the initial bag used for respawns.
        _userBag = new Dictionary<string, int>(_initialUserBag);
        BagUpdated(_userBag);
    }
	
	public void Deinit()
	{
		EventController.Instance.GetEvent<Battle_PlayerRespawnEvent>().Unsubscribe(OnPlayerRespawnEventReceived);
	}
}
