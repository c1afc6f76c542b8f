/*
 * Immutable pair of sender nick and emoji sprite handed to an emoji record widget.
 */
using UnityEngine;

public class EmojiRecordContext
{
    public string Nick { get; private set; }

    public Sprite Emoji { get; private set; }

    public EmojiRecordContext(string nick, Sprite emoji)
    {
        Nick = nick;
        Emoji = emoji;
    }
}
