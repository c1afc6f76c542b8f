/*
 * Shifter list of received emoji records, capped at four and expiring after three seconds. Its
 * items are spawned from and recycled into an object pool, which DeInit disposes after the base
 * class has cleaned up.
 */
using UnityEngine;

public class EmojiReceiverView : ShifterBase
{
    public const int RecordsLimit = 4;
    public const float ExpirationTime = 3.0f;

    [SerializeField]
    private EmojiRecordWidget _emojiRecordWidgetPrefab;

    private ObjectPool _emojiRecordsPool = new ObjectPool();

    #region Public
    public override void DeInit()
    {
        base.DeInit();

        _emojiRecordsPool.Dispose();
    }

    protected override ShifterItemBase GetCleanItem()
    {
        return _emojiRecordsPool.Spawn(_emojiRecordWidgetPrefab.gameObject).GetComponent<EmojiRecordWidget>();
    }

    protected override void RemoveDirtyItem(ShifterItemBase dirtyItem)
    {
        dirtyItem.gameObject.Recycle();
    }
    #endregion
}
