/*
 * Shows the player's buddy list and any pending invite, sends buddy requests by numeric id, and
 * tracks which buddies are marked for the next fight. Showing the window or pressing update sends
 * a flush-pending-accepts command, moves every row into a hidden pool and waits for the flush
 * event. That handler then requests the user's public info and rebuilds the list from pooled or
 * newly instantiated rows. Row toggles raise events that add or remove entries in ReadyBuddies by
 * name, and ChooseBattleWindow reads that list when a fight starts.
 */
using System;
using System.Collections.Generic;
using Sfs2X;
using Sfs2X.Entities;
using Sfs2X.Entities.Variables;
using UnityEngine;
using UnityEngine.UI;

public class BuddiesWindow : UIWindowBase
{
    public const string WindowName = "BuddiesWindow";

    [SerializeField] private WidgetAnimator _inviteFormAnimator = default;

    /// <summary>
    /// Toggled together with the form animation, so the invite form only catches clicks while it is
    /// shown.
    /// </summary>
    [SerializeField] private CanvasGroup _inviteFormGroup = default;

    [SerializeField] private BuddyElement _buddyElementPrefab = default;

    /// <summary>
    /// Parent of released BuddyElement rows kept for reuse; GetBuddyElementTransform takes rows
    /// from here before it instantiates new ones.
    /// </summary>
    [SerializeField] private Transform _buddyFreeTransform = default;

    /// <summary>
    /// Parent of the visible rows; ClearBuddyList moves every child back to the free pool.
    /// </summary>
    [SerializeField] private Transform _buddyListTransform = default;

    [SerializeField] private Button _backButton = default;

    [SerializeField] private Button _openInviteButton = default;

    [SerializeField] private Button _closeInviteButton = default;

    [SerializeField] private Button _updateButton = default;

    [SerializeField] private Button _inviteButton = default;

    [SerializeField] private InputField _inviteField = default;

    [SerializeField] private Text _yourIdText = default;

    /// <summary>
    /// Stored by ShowInvites; its Nick is sent with each buddy request.
    /// </summary>
    private Lobby_GetUserPublicInfoEvent _lastPublicInfoEventData;

    /// <summary>
    /// Cleared when a refresh starts and set again at the end of ShowInvites, so repeated clicks
    /// cannot stack flush subscriptions or start overlapping rebuilds.
    /// </summary>
    private bool _updateAllowed = true;

    /// <summary>
    /// Buddies whose fight toggle is on, unique by Name; read by ChooseBattleWindow when a fight
    /// starts.
    /// </summary>
    public List<Buddy> ReadyBuddies { get; private set; }

    /*
     *          EVENTS
     */

    protected override void Awake()
    {
        // mandatory
        base.Awake();
        
        // Add listeners
        _backButton.onClick.AddListener(BackButtonHandler);
        _openInviteButton.onClick.AddListener(OpenInviteButtonHandler);
        _closeInviteButton.onClick.AddListener(CloseInviteButtonHandler);
        _updateButton.onClick.AddListener(UpdateButtonHandler);
        _inviteButton.onClick.AddListener(InviteButtonHandler);

        // Created once, and refreshes never clear it, so selections survive re-showing the window
        // and rebuilt rows restore their toggle from it.
        ReadyBuddies = new List<Buddy>();
    }

    public override void OnShowBegin()
    {
        base.OnShowBegin();
        // Hidden immediately, so the form starts closed every time the window opens, with no
        // visible close animation.
        _inviteFormAnimator.AnimateImmediate(AnimationEvent.OnElementHide);
        _inviteFormGroup.blocksRaycasts = false;

        int myId = EntryPoint.Instance.UserModel.Id;
        // The localized text is used as a format string with the user id as its only argument.
        _yourIdText.text = string.Format(LocalizationManager.Instance.GetLocalization("window.buddies.your_id"), myId);
        
        // Every show starts a refresh, unless one is still pending, in which case the call does
        // nothing.
        UpdateButtonHandler();
    }

    /*
     *          UI Handlers
     */
    
    private void InviteButtonHandler()
    {
        // Invalid input opens a confirmation window, with ClearInputField passed as one of its
        // callbacks.
        if (!ValidateBuddyCode(_inviteField.text))
        {
            GameUIController.ShowConfirmationWindow
            (
                "window.required_field_empty_title", 
                "window.required_field_empty_message", 
                null, 
                ClearInputField
            );
            return;
        }
        
        int myId = EntryPoint.Instance.UserModel.Id;
        // int.Parse cannot fail here because ValidateBuddyCode already checked that the text
        // parses.
        Lobby_BuddyRequestCommand requestCommand = new Lobby_BuddyRequestCommand(myId, int.Parse(_inviteField.text), _lastPublicInfoEventData.Nick);
        EntryPoint.Instance.NetworkFacade.SendCommand(requestCommand);
        
        HideInviteForm();
    }

    /// <summary>
    /// Returns false for empty text, non-integers, the player's own id, or an id already stored in
    /// the $buddyId variable of any Sfs2X buddy. For example, "42" passes only when no buddy
    /// carries 42. Buddies without that variable are skipped.
    /// </summary>
    private bool ValidateBuddyCode(string buddyCode)
    {
        if (string.IsNullOrEmpty(buddyCode)) return false;

        int invitedId;
        if (!int.TryParse(buddyCode, out invitedId)) return false;
        if (EntryPoint.Instance.UserModel.Id == invitedId) return false;

        List<Sfs2X.Entities.Buddy> buddies = EntryPoint.Instance.NetworkFacade.BuddyList;
        foreach (Sfs2X.Entities.Buddy buddy in buddies)
        {
            BuddyVariable myIdInBuddy = buddy.GetVariable("$buddyId");
            if (myIdInBuddy != null)
            {
                if (myIdInBuddy.GetIntValue() == invitedId) return false;
            }
        }

        return true;
    }
    
    private void CloseInviteButtonHandler()
    {
        HideInviteForm();
    }

    private void OpenInviteButtonHandler()
    {
        OpenInviteForm();
    }

    private void OpenInviteForm()
    {
        _inviteFormAnimator.Animate(AnimationEvent.OnElementShow);
        _inviteFormGroup.blocksRaycasts = true;
        // The field is cleared on every open, so text from an earlier attempt does not carry over.
        ClearInputField();
    }

    private void ClearInputField()
    {
        _inviteField.text = string.Empty;
    }

    private void HideInviteForm()
    {
        _inviteFormAnimator.Animate(AnimationEvent.OnElementHide);
        _inviteFormGroup.blocksRaycasts = false;
    }
    
    private void UpdateButtonHandler()
    {
        if (_updateAllowed)
        {
            // The button stays disabled until ShowInvites enables it again.
            _updateAllowed = false;
            _updateButton.interactable = false;
            // Subscribing before the command is sent means the reply event is caught even if it
            // fires at once.
            EventController.Instance.GetEvent<Lobby_FlushPendingAcceptsEvent>().Subscribe(OnFlushDone);
            FlushPendingAccepts();
            // Rows return to the pool now, and the list stays empty until the public info arrives.
            ClearBuddyList();
        }
    }

    private void OnFlushDone(Lobby_FlushPendingAcceptsEvent data)
    {
        // A one-shot handler: it unsubscribes itself, so each refresh has exactly one live
        // subscription.
        EventController.Instance.GetEvent<Lobby_FlushPendingAcceptsEvent>().Unsubscribe(OnFlushDone);
        FillInvitesList();
    }
    
    private void FillInvitesList()
    {
        // The buddy list is read before the asynchronous public-info request, and rows are built
        // from it once Done fires.
        List<Buddy> buddies = EntryPoint.Instance.NetworkFacade.BuddyList;
        EntryPoint.Instance.NetworkCommandChain.GetUserPublicInfo().Done(publicInfo => 
        {
            ShowInvites(publicInfo, buddies);
        });
    }

    /*
     *          Data Logic 
     */

    private void FlushPendingAccepts()
    {
        int myId = EntryPoint.Instance.UserModel.Id;
        EntryPoint.Instance.NetworkFacade.SendCommand(new Lobby_FlushPendingAcceptsCommand(myId));
    }

    private void ShowInvites(Lobby_GetUserPublicInfoEvent publicInfo, List<Buddy> buddies)
    {
        _lastPublicInfoEventData = publicInfo;
        
        bool hasInvites = publicInfo.HasInvite;
        if (hasInvites)
        {
            // The invite row is built from the public info rather than from an Sfs2X buddy, and it
            // shows accept and reject buttons.
            BuddyElement buddyElement = GetBuddyElementTransform().GetComponent<BuddyElement>();
            buddyElement.Init(publicInfo.InviteLogin, publicInfo.InviteNick, _buddyFreeTransform);
        }

        foreach (Buddy buddy in buddies)
        {
            // Buddies named "empty" get no row.
            if (buddy.Name == "empty")
            {
                continue;
            }

            BuddyElement buddyElement = GetBuddyElementTransform().GetComponent<BuddyElement>();
            // Subscribed for each row; ClearBuddyList unsubscribes before pooling, so reused rows
            // do not pile up handlers.
            buddyElement.BuddyReadyStatusChanged += OnBuddyReadyStatusChanged;
            // A buddy kept in ReadyBuddies from an earlier refresh has its toggle switched on
            // again.
            bool isAlreadyInList = ReadyBuddies.Find(listBuddy =>
            {
                return string.Equals(listBuddy.Name, buddy.Name);
            }) != null;
            buddyElement.Init(buddy, _buddyFreeTransform, isAlreadyInList);
        }
        
        // The refresh is complete, so the update button works again.
        _updateAllowed = true;
        _updateButton.interactable = true;
    }

    /// <summary>
    /// On true, adds the buddy only if no entry has the same name; on false, removes every entry
    /// with that name, so duplicates cannot build up.
    /// </summary>
    private void OnBuddyReadyStatusChanged(Buddy buddy, bool isReady)
    {
        if (isReady)
        {
            bool isAlreadyInList = ReadyBuddies.Find(listBuddy =>
            {
                return string.Equals(listBuddy.Name, buddy.Name);
            }) != null;

            if (!isAlreadyInList)
            {
                ReadyBuddies.Add(buddy);
            }
        }
        else
        {
            ReadyBuddies.RemoveAll(listBuddy =>
            {
                return string.Equals(listBuddy.Name, buddy.Name);
            });
        }
    }
    
    /*
     *          BuddyElement logic
     */

    private Transform GetBuddyElementTransform()
    {
        // Reuses the first pooled row by reactivating it and moving it under the list.
        if (_buddyFreeTransform.childCount > 0)
        {
            Transform result = _buddyFreeTransform.GetChild(0);
            result.gameObject.SetActive(true);
            result.transform.SetParent(_buddyListTransform);
            return result;
        }

        // other way - create new instance
        BuddyElement element = Instantiate(_buddyElementPrefab, _buddyListTransform);
        return element.transform;
    }

    private void ClearBuddyList()
    {
        // Always takes child 0, because SetParent removes it from the list and the next row shifts
        // to index 0; the loop ends when the list is empty.
        while (_buddyListTransform.childCount > 0)
        {
            Transform buddyElementTransform = _buddyListTransform.GetChild(0);
            buddyElementTransform.GetComponent<BuddyElement>().BuddyReadyStatusChanged -= OnBuddyReadyStatusChanged;
            // DeInit removes the row's own button and toggle listeners before it is parked.
            buddyElementTransform.GetComponent<BuddyElement>().DeInit();
            buddyElementTransform.SetParent(_buddyFreeTransform);
            buddyElementTransform.gameObject.SetActive(false);
        }
    }

    /*
     *          Navigation functions
     */

    public override void OnBackPressed()
    {
        base.OnBackPressed();
        BackButtonHandler();
    }
    
    private void BackButtonHandler()
    {
        // Both the back button and the system back action lead to the battle selection window.
        GameUIController.ChangeWindow(ChooseBattleWindow.WindowName);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Removes the same listeners that Awake added.
        _backButton.onClick.RemoveListener(BackButtonHandler);
        _openInviteButton.onClick.RemoveListener(OpenInviteButtonHandler);
        _closeInviteButton.onClick.RemoveListener(CloseInviteButtonHandler);
        _updateButton.onClick.RemoveListener(UpdateButtonHandler);
        _inviteButton.onClick.RemoveListener(InviteButtonHandler);
    }
}
