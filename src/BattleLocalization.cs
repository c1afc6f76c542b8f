/*
 * Sets the battle screen's labels from "window.battle.*" localization keys when the component
 * starts: stat table headers, chat hint, send button and winner panel texts.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleLocalization : MonoBehaviour
{
    [SerializeField]
    private Text _nickText;
    [SerializeField]
    private Text _killsText;
    [SerializeField]
    private Text _deathText;

    [SerializeField]
    private Text _chatHint;
    [SerializeField]
    private Text _sendText;

    [SerializeField]
    private Text _winnerText;
    [SerializeField]
    private Text _exitText;

    /// <summary>
    /// LocalizationManager.Instance must be ready before Start; the texts are written once and not
    /// updated if the language changes afterward.
    /// </summary>
    private void Start()
    {
        _winnerText.text = LocalizationManager.Instance.GetLocalization("window.battle.winner");
        _exitText.text = LocalizationManager.Instance.GetLocalization("window.battle.exit");
        _nickText.text = LocalizationManager.Instance.GetLocalization("window.battle.nick");
        _killsText.text = LocalizationManager.Instance.GetLocalization("window.battle.kills");
        _deathText.text = LocalizationManager.Instance.GetLocalization("window.battle.death");
        _chatHint.text = LocalizationManager.Instance.GetLocalization("window.battle.chathint");
        _sendText.text = LocalizationManager.Instance.GetLocalization("window.battle.send");
    }
}
