/*
 * Splits a list into fixed-size pages and tracks the current one, raising PageChanged whenever
 * FlipPage moves to a valid page.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class PagerBase<T>
{
    private List<T> _dataSource;

    private int _pageSize;

    private int _currentPageIndex;

    public event Action PageChanged = () => { };
    

    public PagerBase(List<T> dataSource, int pageSize)
    {
        this._dataSource = dataSource;
        this._pageSize = pageSize;
        this._currentPageIndex = 0;
    }

    public List<T> CurrentPageContent
    {
        get
        {
            // With 7 items and page size 3, page 2 starts at 6; 7 >= 9 is false, so GetRange takes
            // 7 - 6 = 1 item.
            var startIndex = this._currentPageIndex * this._pageSize;
            var isFullPage = this._dataSource.Count >= startIndex + this._pageSize;
            return this._dataSource.GetRange(startIndex, isFullPage ? this._pageSize : this._dataSource.Count - this._currentPageIndex * this._pageSize);
        }
    }

    public int CurrentPageIndex
    {
        get
        {
            return this._currentPageIndex;
        }
    }

    public int LastPageIndex
    {
        get
        {
            // This is ceiling division minus one: 7 items at size 3 give (7 + 2) / 3 - 1 = 2. An
            // empty list gives -1, so every FlipPage call then throws.
            return (this._dataSource.Count + this._pageSize - 1) / this._pageSize - 1;
        }
    }

    public void FlipPage(int targetPageIndex)
    {
        var isPageOutOfBounds = targetPageIndex < 0 || targetPageIndex > LastPageIndex;
        if (!isPageOutOfBounds)
        {
            this._currentPageIndex = targetPageIndex;
            this.PageChanged();
        }
        else
        {
            throw new Exception("PagerBase: page does not exist.");
        }
    }
}
