/*
 * Finds an emoji sprite by comparing each asset name with the id in a linear scan, returning null
 * when none matches.
 */
using UnityEngine;

public class EmojiDataHolder : MonoBehaviour
{
    [SerializeField]
    private Sprite[] emojiSprites;

    public Sprite GetEmojiPicture(string emojiId)
    {
        for (int j = 0; j < emojiSprites.Length; j++)
        {
            var sprite = emojiSprites[j];
            if (sprite.name == emojiId)
            {
                return sprite;
            }
        }

        return null;
    }
}
