/*
 * Base for left/right carousels. Init stores the item list and selects the item whose unique hash
 * matches, and the two buttons step the index down or up with wraparound. Each selection change
 * calls the subclass's LoadItem to show the item and then raises ItemSelected.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public abstract class GUIHorizontalSelector<T> : MonoBehaviour, IContentSelector<T> where T : IContentSelectorItem
{
    public event Action<T> ItemSelected = (item) => { };

    [SerializeField]
    private Button _left;

    [SerializeField]
    private Button _right;

    private List<T> _content;

    private int _currentItemIndex;


    private void Awake()
    {
        this._left.onClick.AddListener(LeftButtonHandler);
        this._right.onClick.AddListener(RightButtonHandler);
    }

    public virtual void Init(List<T> content, string targetHash)
    {
        this._content = content;
        this._currentItemIndex = this.GetItemIndexByHash(targetHash);
        this.UpdateSelection();
    }

    private int GetItemIndexByHash(string hash)
    {
        for(var i = 0; i < this._content.Count; ++i)
        {
            if(this._content[i].GetUniqueHash() == hash)
            {
                return i;
            }
        }
        // When no item's hash matches, the first item is selected.
        return 0;
    }

    protected abstract void LoadItem(T content);

    private void LeftButtonHandler()
    {
        this._currentItemIndex--;
        this.UpdateSelection();
    }
    private void RightButtonHandler()
    {
        this._currentItemIndex++;
        this.UpdateSelection();
    }

    private int CircleIndex(int index, int count)
    {
        // In C#, % keeps the dividend's sign, so adding count lifts negatives: index -1 with 3
        // items gives ((-1 % 3) + 3) % 3 = 2, the last item.
        return ((index % count) + count) % count;
    }

    private void UpdateSelection()
    {
        // The content must not be empty, because a count of zero makes the modulo throw.
        this._currentItemIndex = this.CircleIndex(this._currentItemIndex, this._content.Count);
        var content = this._content[this._currentItemIndex];

        this.LoadItem(content);
        this.ItemSelected(content);
    }

    public virtual void Deinit()
    {
    }

    private void OnDestroy()
    {
        this._left.onClick.RemoveListener(LeftButtonHandler);
        this._right.onClick.RemoveListener(RightButtonHandler);
    }
}
