/*
 * Shows the top five players plus the local player's row, with a countdown to the next reset. On
 * show it subscribes the countdown, then requests the top entries and then the self entry. When
 * that chain succeeds or fails it hides the loading window. Row views come from a pool: busy rows
 * are recycled into the free list before each redraw, so rows are reused across showings. On hide
 * the countdown is unsubscribed and stopped, matching the subscription made on show.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardWindow : UIWindowBase
{
	public const int LeaderboardEntryCount = 5;
	public const string WindowName = "LeaderboardWindow";

	[SerializeField]
	private Button _backButton;

	[SerializeField]
	private Transform _entriesAhchor;

	[SerializeField]
	private LeaderboardEntryView _selfEntryInstance;

	[SerializeField]
	private LeaderboardEntryView _entryPrefab;

	[SerializeField]
	private Text _noLeadersFound;

	[SerializeField]
	private Text _timeleftText;

	/// <summary>
	/// Set in DrawLeaderboard and read later by FillLeaderboard and DrawSelfEntry.
	/// </summary>
	private int _currentLeadersCount;

	private PrimitiveTickerHour _timeLeftTicker = new PrimitiveTickerHour();

	private List<LeaderboardEntryView> _busyEntries = new List<LeaderboardEntryView>();
	private List<LeaderboardEntryView> _freeEntries = new List<LeaderboardEntryView>();

	protected override void Awake()
	{
		base.Awake();
		_backButton.onClick.AddListener(BackButtonHandler);
	}

	protected override void Update()
	{
		base.Update();
		_timeLeftTicker.Update();
	}

	public override void OnShowBegin()
	{
		base.OnShowBegin();
		// Paired with the unsubscribe in OnHideEnd, so each showing adds exactly one handler.
		_timeLeftTicker.Ticked += OnTimeLeftTicked;

		HandleOpenWindow();
	}

	private void OnTimeLeftTicked(string tickMessage)
	{
		string template = LocalizationManager.Instance.GetLocalization("window.leaders.reset_in");
		// The localized template receives the ticker's message in its {0} slot.
		_timeleftText.text = string.Format(template, tickMessage);
	}

	private void HandleOpenWindow()
	{
		ILeaderboardService leaderboard = EntryPoint.Instance.LeaderboardService;
		// The self entry is requested only after the top list is drawn, so _currentLeadersCount is
		// already set when DrawSelfEntry reads it.
		leaderboard.GetLeaderboard(GameConstants.LeaderboardStatistic, LeaderboardEntryCount)
			.Then(entries => 
			{ 
				DrawLeaderboard(entries); 
			})
			.Then(entries => leaderboard.GetSelfLeaderboard(GameConstants.LeaderboardStatistic))
			.Then(entry => 
			{ 
				DrawSelfEntry(entry);
			})
			.Done(
				entry => { GameUIController.HideLoadingWindow(); }, 
				error => { GameUIController.HideLoadingWindow(); });
	}

	private void DrawSelfEntry(LeaderboardEntry entry)
	{
		//there could not be leads and in this cse we don't have self entry also
		_selfEntryInstance.gameObject.SetActive(_currentLeadersCount != 0 && entry.Score != 0);
		// Init runs even when the row is hidden, so the row always holds the latest data.
		_selfEntryInstance.Init(entry);
	}

	private void DrawLeaderboard(LeaderboardResult result)
	{
		List<LeaderboardEntry> lboardEntries = result.Players;

		_currentLeadersCount = lboardEntries.Count;
		// Recycles the rows from the previous showing before new ones are taken from the pool.
		ClearLeaderboard();
		FillLeaderboard(lboardEntries);
		StartTicking(result.TimeLeft);
	}

	private void StartTicking(TimeSpan timeLeft)
	{
		_timeLeftTicker.SetTicking((float)timeLeft.TotalSeconds);
	}

	private void FillLeaderboard(List<LeaderboardEntry> leaderboardEntries)
	{
		foreach (var entry in leaderboardEntries)
		{
			LeaderboardEntryView blancEntry = GetFreeEntry();
			blancEntry.Init(entry);
		}
			
		_noLeadersFound.gameObject.SetActive(_currentLeadersCount == 0);
	}
	
	private LeaderboardEntryView GetFreeEntry()
	{
		LeaderboardEntryView entryInstance;
		if (_freeEntries.Count > 0)
		{
			entryInstance = _freeEntries[_freeEntries.Count - 1];
			entryInstance.gameObject.SetActive(true);
			_freeEntries.Remove(entryInstance);
		}
		else
		{
			// New rows reset their local transform so they sit at the anchor's origin with unit
			// scale.
			entryInstance = Instantiate(_entryPrefab, _entriesAhchor);
			entryInstance.transform.localPosition = Vector3.zero;
			entryInstance.transform.localRotation = Quaternion.identity;
			entryInstance.transform.localScale = Vector3.one;
		}
		_busyEntries.Add(entryInstance);

		return entryInstance;
	}

	private void RecycleEntry(LeaderboardEntryView entry)
	{
		entry.gameObject.SetActive(false);
		_busyEntries.Remove(entry);
		_freeEntries.Add(entry);
	}

	private void ClearLeaderboard()
	{
		// Walks backwards because RecycleEntry removes items from _busyEntries during the loop.
		for (int i = _busyEntries.Count - 1; i >= 0; --i)
		{
			_busyEntries[i].Deinit();
			RecycleEntry(_busyEntries[i]);
		}
		_selfEntryInstance.Deinit();
		_busyEntries.Clear();
	}

	public override void OnBackPressed()
	{
		base.OnBackPressed();
		BackButtonHandler ();
	}

	private void BackButtonHandler()
	{
		// The loading window is shown before the switch, for the profile window to hide later.
		GameUIController.ShowLoadingWindow();
		GameUIController.ChangeWindow(ProfileWindow.WindowName);
	}

	public override void OnHideEnd()
	{
		base.OnHideEnd();
		_timeLeftTicker.Ticked -= OnTimeLeftTicked;
		_timeLeftTicker.StopTicking();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		_backButton.onClick.RemoveListener(BackButtonHandler);
	}
}
