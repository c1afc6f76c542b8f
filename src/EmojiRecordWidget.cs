/*
 * Shows one received emoji as the sender's nick and picture, filled from an EmojiRecordContext.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class EmojiRecordWidget : ShifterItemBase
{
    [SerializeField]
    private Text _nickText;

    [SerializeField]
    private Image _emojiPicture;

    #region Public
    public override void Init(object itemContext)
    {
        // A null or differently typed context fails the cast and throws, rather than leaving the
        // widget blank.
        var context = itemContext as EmojiRecordContext;

        var isCastingSuccessed = context != null;
        if (!isCastingSuccessed)
        {
            throw new Exception("EmojiRecordWidget: Casting from object to EmojiRecordContext failed.");
        }

        _nickText.text = context.Nick;
        _emojiPicture.sprite = context.Emoji;
    }
    #endregion
}
