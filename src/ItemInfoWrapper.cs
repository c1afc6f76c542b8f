/*
 * Pairs an ItemInfo with a count, both fixed at construction.
 */
using UnityEngine;

public class ItemInfoWrapper 
{
	public ItemInfoWrapper( ItemInfo itemInfo, int count )
	{
		ItemInfo = itemInfo;
		Count = count;
	}

	public ItemInfo ItemInfo { get; private set; }
	public int Count { get; private set; }
}
