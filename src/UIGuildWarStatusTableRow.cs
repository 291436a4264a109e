using UnityEngine;

/// <summary>
/// One opponent guild's row in the guild war status table: the attacks and looted stars of the
/// selected guild against it (attack) and of it against the selected guild (defence).
/// </summary>
public class UIGuildWarStatusTableRow : MonoBehaviour
{
	public enum BattleType
	{
		Attack,
		Defence,
	}

	public UIGuildCrest uiCrest;
	public UILabel LbAttackCount;
	public UILabel LbAttackStar;
	public UILabel LbDefenceCount;
	public UILabel LbDefenceStar;

	GuildWarStatusInfo.Record attack;
	GuildWarStatusInfo.Record defence;

	public void SetData(GuildCrestInfo crest, GuildWarStatusInfo.Record InAttack, GuildWarStatusInfo.Record InDefence)
	{
		attack = InAttack;
		defence = InDefence;
		uiCrest.SetData(crest);
		LbAttackCount.text = attack == null ? "0" : attack.attackCount.ToString();
		LbAttackStar.text = attack == null ? "0" : attack.lootingStarCount.ToString();
		LbDefenceCount.text = defence == null ? "0" : defence.attackCount.ToString();
		LbDefenceStar.text = defence == null ? "0" : defence.lootingStarCount.ToString();
	}

	/// <summary>Adds this row's attack or defence record to the total.</summary>
	public void SumRecord(GuildWarStatusInfo.Record total, BattleType type)
	{
		GuildWarStatusInfo.Record record = type == BattleType.Attack ? attack : defence;
		if (record == null) return;
		total.attackCount += record.attackCount;
		total.lootingStarCount += record.lootingStarCount;
	}
}
