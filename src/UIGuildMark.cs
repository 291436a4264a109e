/*
 * Builds a guild emblem from three sprites. The pattern, background and outline names come from
 * GuildMarkItem format strings filled with the given indices, and the pattern is tinted from
 * MarkColorTable.
 */
using UnityEngine;

public class UIGuildMark : MonoBehaviour
{
	public UISprite SpMark;

	public UISprite SpBG;

	public UISprite SpLine;

	public void SetData(int MarkIndex, int BgIndex, int LineIndex, int ColorIndex)
	{
		Utility.Game.sharedSB.Length = 0;
		Utility.Game.sharedSB.AppendFormat(GuildMarkItem.MarkName, MarkIndex);
		SpMark.spriteName = Utility.Game.sharedSB.ToString();
		Utility.Game.sharedSB.Length = 0;
		// Clamps the colour index into the table's range. With 8 colours, -3 becomes 0 and 99
		// becomes 7.
		ColorIndex = Mathf.Max(0, Mathf.Min(GuildMarkItem.MarkColorTable.Length - 1, ColorIndex));
		SpMark.color = GuildMarkItem.MarkColorTable[ColorIndex];
		Utility.Game.sharedSB.AppendFormat(GuildMarkItem.BGName, BgIndex);
		SpBG.spriteName = Utility.Game.sharedSB.ToString();
		Utility.Game.sharedSB.Length = 0;
		Utility.Game.sharedSB.AppendFormat(GuildMarkItem.LineName, LineIndex);
		SpLine.spriteName = Utility.Game.sharedSB.ToString();
		Utility.Game.sharedSB.Length = 0;
		// The component disables itself once the sprites are set.
		base.enabled = false;
	}
}
