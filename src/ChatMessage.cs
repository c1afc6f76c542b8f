/*
 * Shows one chat line with the sender's avatar, nick and text, and keeps the sender's actor id in
 * ActorId after Init.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChatMessage : MonoBehaviour
{
    [SerializeField]
    private Image _playerAvatar = null;
    [SerializeField]
    private Text _playerNick = null;
    [SerializeField]
    private Text _playerMessage = null;

    public int ActorId { get; private set; }

    public void Init(int actorId, Sprite avatar, string nick, string message)
    {
        ActorId = actorId;
        _playerAvatar.sprite = avatar;
        _playerNick.text = nick;
        _playerMessage.text = message;
    }
}
