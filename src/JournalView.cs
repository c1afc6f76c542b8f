/*
 * Shifter list of kill records capped at four entries with a three-second expiry. Records are
 * spawned from and recycled into a pool, which DeInit disposes after the base class cleanup.
 */
using UnityEngine;

public class JournalView : ShifterBase
{
    public const int RecordsLimit = 4;
    public const float ExpirationTime = 3.0f;

    [SerializeField]
    private JournalRecord _journalRecordPrefab;

    private ObjectPool _journalRecordsPool = new ObjectPool();

    #region Public
    public override void DeInit()
    {
        base.DeInit();

        _journalRecordsPool.Dispose();
    }

    protected override ShifterItemBase GetCleanItem()
    {
        return _journalRecordsPool.Spawn(_journalRecordPrefab.gameObject).GetComponent<JournalRecord>();
    }

    protected override void RemoveDirtyItem(ShifterItemBase dirtyItem)
    {
        dirtyItem.gameObject.Recycle();
    }
    #endregion
}
