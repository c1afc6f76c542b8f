/*
 * One row of the buddy list, reused through a pool of inactive objects. Init with an Sfs2X buddy
 * shows its nickname, its online state and a fight toggle whose changes raise
 * BuddyReadyStatusChanged. Init with an invite login and nick shows accept and reject buttons
 * instead. Accepting or rejecting sends a command and returns the row to the free pool. DeInit
 * removes the listeners that either Init added, so a pooled row can be set up again without
 * stacking handlers.
 */
using Sfs2X.Entities.Variables;
using System;
using UnityEngine;
using UnityEngine.UI;

public class BuddyElement : MonoBehaviour
{
    /// <summary>
    /// Nicknames are cut to this length by TextTrimmer before display.
    /// </summary>
    public const int MaxNickSize = 16;

    /// <summary>
    /// The empty default delegate lets the event be raised without a null check when nothing has
    /// subscribed.
    /// </summary>
    public event Action<Sfs2X.Entities.Buddy, bool> BuddyReadyStatusChanged = delegate { };

    [SerializeField] private Text _buddyName = default;

    [SerializeField] private Text _positiveButtonText = default;

    [SerializeField] private Text _negativeButtonText = default;

    /*
     * Invite buttons
     */

    [SerializeField] private Button _positiveButton = default;

    [SerializeField] private Button _negativeButton = default;

    /*
     * Fight buttons
     */

    [SerializeField] private Toggle _fightWithToggle = default;

    [SerializeField] private Toggle _onlineToggle = default;

    /// <summary>
    /// Pool parent given by Init; ReleaseToPool moves the row back here.
    /// </summary>
    private Transform _freePool;

    public bool WannaFightWith { get; private set; }

    public Sfs2X.Entities.Buddy AssociatedBuddy { get; private set; }

    /// <summary>
    /// Filled only for invite rows; buddy rows reset it to an empty string.
    /// </summary>
    public string ArtificialLogin { get; private set; }

    public string ArtificialNick { get; private set; }

    public void Init(Sfs2X.Entities.Buddy buddy, Transform freePool, bool isAlreadyInBattleList)
    {
        AssociatedBuddy = buddy;
        ArtificialLogin = string.Empty;
        ArtificialNick = string.Empty;

        _freePool = freePool;

        // The shown name comes from the reserved Sfs2X nickname variable, not from Buddy.Name.
        string buddyNick = AssociatedBuddy.GetVariable(ReservedBuddyVariables.BV_NICKNAME).Value.ToString();

        _buddyName.text = TextTrimmer.Trim(buddyNick, MaxNickSize);

        // Enable / disable fights
        _positiveButton.gameObject.SetActive(false);
        _negativeButton.gameObject.SetActive(false);
        _fightWithToggle.gameObject.SetActive(true);
        _onlineToggle.gameObject.SetActive(true);

        // The listener is attached before isOn is set, so restoring the state can fire
        // OnToggleValueChanged. Unity invokes it only when the value differs from the pooled row's
        // previous toggle state.
        _fightWithToggle.onValueChanged.AddListener(OnToggleValueChanged);
        _fightWithToggle.isOn = isAlreadyInBattleList;
        
        _onlineToggle.isOn = AssociatedBuddy.IsOnline;
    }

    private void OnToggleValueChanged(bool isOn)
    {
        WannaFightWith = isOn;
        BuddyReadyStatusChanged(AssociatedBuddy, isOn);
    }

    public void Init(string inviteLogin, string inviteNick, Transform freePool)
    {
        AssociatedBuddy = null;
        ArtificialLogin = inviteLogin;
        ArtificialNick = inviteNick;

        _freePool = freePool;

        _buddyName.text = TextTrimmer.Trim(ArtificialNick, MaxNickSize);

        // Enable / disable fights
        _positiveButton.gameObject.SetActive(true);
        _negativeButton.gameObject.SetActive(true);
        _fightWithToggle.gameObject.SetActive(false);
        _onlineToggle.gameObject.SetActive(false);

        _positiveButton.onClick.AddListener(PositiveButtonHandler);

        _negativeButton.onClick.AddListener(NegativeButtonHandler);
    }

    private void PositiveButtonHandler()
    {
        // send commands etc
        int myId = EntryPoint.Instance.UserModel.Id;
        // Accept and reject commands carry only the player's own id.
        Lobby_BuddyAcceptCommand acceptCommand = new Lobby_BuddyAcceptCommand(myId);
        EntryPoint.Instance.NetworkFacade.SendCommand(acceptCommand);

        // separate function call
        ReleaseToPool();
    }

    private void NegativeButtonHandler()
    {
        // send commands etc

        int myId = EntryPoint.Instance.UserModel.Id;
        Lobby_BuddyRejectCommand rejectCommand = new Lobby_BuddyRejectCommand(myId);
        EntryPoint.Instance.NetworkFacade.SendCommand(rejectCommand);

        // separate function call
        ReleaseToPool();
    }

    /// <summary>
    /// Listeners are removed first, so the next Init on this pooled row starts without old
    /// handlers.
    /// </summary>
    private void ReleaseToPool()
    {
        DeInit();
        gameObject.SetActive(false);
        transform.SetParent(_freePool);
    }

    /// <summary>
    /// Removes the listeners of both Init variants; removing one that was never added does nothing.
    /// </summary>
    public void DeInit()
    {
        _positiveButton.onClick.RemoveListener(PositiveButtonHandler);
        _negativeButton.onClick.RemoveListener(NegativeButtonHandler);
        _fightWithToggle.onValueChanged.RemoveListener(OnToggleValueChanged);
    }
}
