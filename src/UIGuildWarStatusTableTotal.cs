/*
 * Writes the summed attack and defence records into the four labels. Neither record may be null,
 * since their fields are read without checks.
 */
using UnityEngine;

/// <summary>
/// Totals row of the guild war status table.
/// </summary>
public class UIGuildWarStatusTableTotal : MonoBehaviour
{
	public UILabel LbAttackCount;
	public UILabel LbAttackStar;
	public UILabel LbDefenceCount;
	public UILabel LbDefenceStar;

	public void SetData(GuildWarStatusInfo.Record attack, GuildWarStatusInfo.Record defence)
	{
		LbAttackCount.text = attack.attackCount.ToString();
		LbAttackStar.text = attack.lootingStarCount.ToString();
		LbDefenceCount.text = defence.attackCount.ToString();
		LbDefenceStar.text = defence.lootingStarCount.ToString();
	}
}
