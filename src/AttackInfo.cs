/*
 * Accumulates one hero's combat statistics for a battle: counts, sums and maxima for normal hits,
 * skill hits, heals and damage taken. It also records the attack power seen when damage is dealt.
 * The Add methods ignore non-positive amounts and evaded hits, and the averages are computed on
 * read from the sums and counts. GetText builds a debug string, and ToJsonObject packs a subset of
 * the fields for sending.
 */
using UnityEngine;
using System;

public class AttackInfo
{
	public long		uid;
	public int		heroIndex;
	/// <summary>
	/// -1 means nothing recorded yet, so any sampled attack power replaces it.
	/// </summary>
	public float	maxAP = -1f;
	/// <summary>
	/// Holds a running total of sampled attack power, not an average; apCount counts the samples.
	/// </summary>
	public double	avgAP;
	public float	maxPureAP = -1f;
	public int		apCount;
	public int		normalCount;
	public float	maxDamage;
	/// <summary>
	/// Smallest non-critical normal hit dealt; -1 means none yet.
	/// </summary>
	public float	minNormalD = -1f;
	public float	avgDamage
	{
		get
		{
			// Example: a sumDamage of 300 over 4 hits gives 75. With no hits it returns 0 instead
			// of dividing by zero.
			if (normalCount > 0)
				return sumDamage / (float)normalCount;
			return 0f;
		}
	}
	public int		skillCount;
	public float	maxSkillDamage;
	public float	maxDef = -1f;
	public float	maxPureDef = -1f;
	public string	maxSkillDamageName = string.Empty;
	public float	avgSkillDamage
	{
		get
		{
			if (skillCount > 0)
				return sumSkillDamage / (float)skillCount;
			return 0f;
		}
	}

	public int		healCount;
	public float	maxHeal;
	public float	avgHeal
	{
		get
		{
			if (healCount > 0)
				return sumHeal / (float)healCount;
			return 0f;
		}
	}
	public float	sumHeal;
	public float	sumDamage;
	public float	sumSkillDamage;
	public float	sumTakeDamage;

	public string GetText()
	{
		string rtn = string.Empty;

		rtn += Utility.Game.AppendString("uid : ", uid.ToString());
		rtn += Utility.Game.AppendString(" heroIndex : ", heroIndex.ToString());
		rtn += Utility.Game.AppendString(" normalCount : ", normalCount.ToString());
		rtn += Utility.Game.AppendString(" maxDamage : ", maxDamage.ToString());
		rtn += Utility.Game.AppendString(" avgDamage : ", avgDamage.ToString());
		rtn += Utility.Game.AppendString(" skillCount : ", skillCount.ToString());
		rtn += Utility.Game.AppendString(" maxSkillDamage : ", maxSkillDamage.ToString());
		rtn += Utility.Game.AppendString(" maxSkillDamageName : ", maxSkillDamageName.ToString());
		rtn += Utility.Game.AppendString(" avgSkillDamage : ", avgSkillDamage.ToString());
		rtn += Utility.Game.AppendString(" healCount : ", healCount.ToString());
		rtn += Utility.Game.AppendString(" maxHeal : ", maxHeal.ToString());
		rtn += Utility.Game.AppendString(" avgHeal : ", avgHeal.ToString());
		rtn += Utility.Game.AppendString(" sumTakeDamage : ", sumTakeDamage.ToString());
		return rtn;
	}

	public JSONObject ToJsonObject()
	{
		var jsonData = JSONObject.Create();
		// uid is sent as a double. Convert.ToInt32 rounds the float maxima to the nearest integer.
		jsonData.AddField(packet_string.hero_seq, (double)uid);
		jsonData.AddField(packet_string.hero_index, heroIndex);
		jsonData.AddField(packet_string.normalCount, normalCount);
		jsonData.AddField(packet_string.maxDamage, Convert.ToInt32(maxDamage));
		jsonData.AddField(packet_string.avgDamage, avgDamage);
		jsonData.AddField(packet_string.avgSkillDamage, avgSkillDamage);
		jsonData.AddField(packet_string.avgHeal, avgHeal);
		jsonData.AddField(packet_string.skillCount, skillCount);
		jsonData.AddField(packet_string.maxSkillDamage, Convert.ToInt32(maxSkillDamage));
		jsonData.AddField(packet_string.maxSkillDamageName, maxSkillDamageName);
		jsonData.AddField(packet_string.healCount, healCount);
		jsonData.AddField(packet_string.maxHeal, Convert.ToInt32(maxHeal));
		return jsonData;
	}

	public void AddHeal(float fAmount)
	{
		// Zero and negative heals are not counted.
		if (fAmount <= 0f)
			return;

		this.healCount++;
		this.sumHeal += (float)fAmount;

		if (maxHeal < fAmount)
			maxHeal = fAmount;
	}
	/// <summary>
	/// 적에게 타격받는 정보 집계
	/// </summary>
	/// <param name="fDamage">F damage.</param>
	/// <param name="bEvasion">If set to <c>true</c> b evasion.</param>
	/// <param name="bCritical">If set to <c>true</c> b critical.</param>
	public void AddTakeDamage(Unit ut, float fDamage, bool bEvasion, bool bCritical)
	{
		// Evaded or non-positive hits add nothing. The unit and the critical flag are not used
		// here.
		if (fDamage <= 0f || bEvasion)
			return;

		this.sumTakeDamage += (float)fDamage;
	}
	/// <summary>
	/// 스킬 데미지 집계
	/// </summary>
	/// <param name="fDamage">F damage.</param>
	/// <param name="skillName">Skill name.</param>
	public void AddSkillDamage(Unit ut, float fDamage, Skill sk, bool bTakeDamage = false)
	{
		if (fDamage <= 0f)
			return;

		// Attack power is sampled only when this hero deals the damage. maxAP tracks
		// GetAttackPower, while maxPureAP tracks the base stat.
		if (bTakeDamage == false)
		{
			float fCalcAp = ut.GetAttackPower();
			this.avgAP += (double)fCalcAp;
			apCount++;
			if (fCalcAp > maxAP)
				this.maxAP = fCalcAp;
			fCalcAp = ut.stat.AttackPower;
			if (fCalcAp > maxPureAP)
				this.maxPureAP = fCalcAp;
		}

		this.skillCount++;
		this.sumSkillDamage += (float)fDamage;

		// The skill name changes only on a strict increase, so ties keep the first skill that
		// reached the maximum.
		if (maxSkillDamage < fDamage)
		{
			this.maxSkillDamage = fDamage;
			this.maxSkillDamageName = sk.Res_Skill.ClassName;
		}

	}
	/// <summary>
	/// 일반 타격 데미지 집계
	/// </summary>
	/// <param name="fDamage">F damage.</param>
	/// <param name="bEvasion">If set to <c>true</c> b evasion.</param>
	/// <param name="bCritical">If set to <c>true</c> b critical.</param>
	public void AddNormalDamage(Unit ut, float fDamage, bool bEvasion, bool bCritical, bool bTakeDamage = false)
	{
		if (fDamage <= 0f || bEvasion)
			return;

		// Critical hits are left out of the attack power samples and minNormalD, but still count
		// toward normalCount, sumDamage and maxDamage.
		if (bCritical == false && bTakeDamage == false)
		{
			float fCalcAp = ut.GetAttackPower();
			this.avgAP += (double)fCalcAp;
			apCount++;
			if (fCalcAp > maxAP)
				this.maxAP = fCalcAp;
			fCalcAp = ut.stat.AttackPower;
			if (fCalcAp > maxPureAP)
				this.maxPureAP = fCalcAp;

			if (fDamage > 0)
			{
				if (minNormalD < 0f || minNormalD > fDamage)
					minNormalD = fDamage;
			}
		}

		this.normalCount++;
		this.sumDamage += (float)fDamage;
		if (maxDamage < fDamage)
			this.maxDamage = fDamage;
	}
}
