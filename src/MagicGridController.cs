using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The magic school's grid: one MagicWidget per spell, built from the prefab under the holder on the
/// first Reload and kept afterwards; re-raises the widgets' clicks while inited.
/// </summary>
public class MagicGridController : MonoBehaviour
{
    [SerializeField] private MagicWidget _magicWidgetPrefab;
    [SerializeField] private Transform _widgetHolder;

    public event Action<MagicWidget> Clicked = a => { };

    private readonly List<MagicWidget> _widgets = new List<MagicWidget>();

    public void Init()
    {
        _widgets.ForEach(widget => widget.Clicked += OnWidgetClicked);
    }

    /// <summary>
    /// Widgets follow the spells in map order, by type and then by list order.
    /// </summary>
    public void Reload(Dictionary<MagicType, List<ItemInfo>> allMagic, Dictionary<string, int> userBag)
    {
        List<ItemInfo> spells = allMagic.Values.SelectMany(typeSpells => typeSpells).ToList();
        while (_widgets.Count < spells.Count)
        {
            MagicWidget widget = Instantiate(_magicWidgetPrefab, _widgetHolder);
            widget.Clicked += OnWidgetClicked;
            _widgets.Add(widget);
        }

        for (int i = 0; i < spells.Count; i++)
        {
            _widgets[i].Reload(spells[i], GetMagicState(spells[i], userBag));
        }
    }

    /// <summary>
    /// A spell the user owns is Accessible and shows its picture; GetMagicState never says so.
    /// </summary>
    private MagicState GetMagicState(ItemInfo spell, Dictionary<string, int> userBag)
    {
        if (CommonInfoHelper.IsItemInBag(spell.itemId, userBag))
        {
            return MagicState.Accessible;
        }
        return MagicInfoHelper.GetMagicState(spell.itemId, userBag);
    }

    private void OnWidgetClicked(MagicWidget widget)
    {
        Clicked(widget);
    }

    public void Deinit()
    {
        _widgets.ForEach(widget => widget.Clicked -= OnWidgetClicked);
    }
}
