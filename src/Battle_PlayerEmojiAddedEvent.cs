/*
 * Carries an actor id and an emoji sprite that are passed in directly rather than parsed from
 * network data.
 */
using UnityEngine;

public class Battle_PlayerEmojiAddedEvent {

    public int ActorId { get; private set; }
    public Sprite EmojiSprite { get; private set; }

    public Battle_PlayerEmojiAddedEvent(int actorId,Sprite emojiSprite) {
        ActorId = actorId;
        EmojiSprite = emojiSprite;
    }
}
