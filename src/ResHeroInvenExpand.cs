/*
 * Holds hero inventory expansion limits and costs: max count, slots per expansion, gold and
 * crystal price arrays, and expansion item prices with slot counts.
 */
using UnityEngine;

[System.Serializable]
public class ResHeroInvenExpand
{
	public int iMaxCount;
	public int iExpandSlotCount;
	public int[] iSlotExpand_Gold;
	public int[] iSlotExpand_Crystal;
	public int iMaxCount_SlotExpandItem;
	public int[] iSlotExpandItem_Gold;
	public int[] iSlotExpandItem_Crystal;
    public int[] iSlotExpandItem_SlotCount;
}
