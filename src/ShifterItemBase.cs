/*
 * Base for items that a shifter places and fills from a context object.
 */
using UnityEngine;

public abstract class ShifterItemBase : MonoBehaviour
{
	public abstract void Init(object itemContext);
}
