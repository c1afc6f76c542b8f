/*
 * Pages SoftProduct lists three at a time through PagerBase.
 */
using System.Collections.Generic;


public class ProductPager : PagerBase<SoftProduct>
{
    public const int PageSize = 3;


    public ProductPager(List<SoftProduct> dataSource) : base(dataSource, PageSize)
    {
    }
}
