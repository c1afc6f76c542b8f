/*
 * Connects the kill journal: the model turns each player-death event into killer and victim nicks,
 * and this controller wraps them in a context and adds it to the journal view. The view keeps at
 * most four records for three seconds each. DeInit unsubscribes before tearing down the model and
 * the view.
 */
using UnityEngine;

public class JournalController : MonoBehaviour
{
    [SerializeField]
    private JournalView _journalViewInstance;

    private JournalModel _journalModel;

    #region Unity
    public void Init()
    {
        _journalModel = new JournalModel();
        _journalModel.Init();
        _journalModel.JournalRecordAdded += OnJournalRecordAdded;

        _journalViewInstance.Init(JournalView.ExpirationTime, JournalView.RecordsLimit);
    }

    private void OnJournalRecordAdded(string killerNick, string victimNick)
    {
        var context = new JournalRecordContext(killerNick, victimNick);
        _journalViewInstance.AddItem(context);
    }

    public void DeInit()
    {
        _journalModel.JournalRecordAdded -= OnJournalRecordAdded;
        _journalModel.DeInit();

        _journalViewInstance.DeInit();
    }
    #endregion
}
