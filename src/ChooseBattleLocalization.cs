/*
 * Sets the battle selection window's header, fight and change labels from their
 * window.choosebattle keys, once, in Start.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Assertions;

public class ChooseBattleLocalization : MonoBehaviour
{
    [SerializeField] private Text _headerText = default;
    
    [SerializeField] private Text _fightText = default;

    [SerializeField] private Text _changeText = default;

    private void Start()
    {
        _headerText.text = LocalizationManager.Instance.GetLocalization("window.choosebattle.header");
        _fightText.text = LocalizationManager.Instance.GetLocalization("window.choosebattle.fight");
        _changeText.text = LocalizationManager.Instance.GetLocalization("window.choosebattle.change");
    }
}
