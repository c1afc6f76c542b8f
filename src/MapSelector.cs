/*
 * Defines map entries for the horizontal selector, and a selector that shows each map's localized
 * title, description and image.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


[Serializable]
public class MapData : IContentSelectorItem
{
    public string Index;

    public Sprite Sprite;

    public string Title;

    public string Description;


    /// <summary>
    /// Index doubles as the hash that Init compares against targetHash to pick the starting map.
    /// </summary>
    public string GetUniqueHash()
    {
        return this.Index;
    }
}

public class MapSelector : GUIHorizontalSelector<MapData>
{
    [SerializeField]
    private Text _mapTitle;

    [SerializeField]
    private Text _mapDescription;

    [SerializeField]
    private Image _mapImage;


    protected override void LoadItem(MapData content)
    {
        this._mapTitle.text = LocalizationManager.Instance.GetLocalization(content.Title);
        this._mapDescription.text = LocalizationManager.Instance.GetLocalization(content.Description);
        this._mapImage.sprite = content.Sprite;
    }
}
