/*
 * Grants a timed evasion bonus to a random set of targetable units that are not towers. Active
 * picks up to iMaxCount of them and registers each in Targets with an effect. GetAddEvasion_Value
 * supplies the bonus, and Tick removes each entry once fForSeconds have passed since its
 * StartTime.
 */
using UnityEngine;
using System.Collections.Generic;

public class Skill_TowerEvasion : Skill
{
	private static readonly string name_MaxCount = "TowerEvasion_MaxCount";
	private static readonly string name_ForSeconds = "TowerEvasion_FS";
	private static readonly string name_IncRate = "TowerEvasion_IncRate";
	private CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0f);
	private CryptoFloat encryptedMaxCount = new CryptoFloat(name_MaxCount, 0f);
	private CryptoFloat encryptedIncRate = new CryptoFloat(name_IncRate, 0f);

	protected float fForSeconds
	{
		get { return encryptedForSeconds.value; }
		set { encryptedForSeconds.value = value; }
	}

	protected int iMaxCount
	{
		get { return (int)encryptedMaxCount.value; }
		set { encryptedMaxCount.value = value; }
	}
	
	protected float fIncRate
	{
		get { return encryptedIncRate.value; }
		set { encryptedIncRate.value = value; }
	}

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);
		
		// Param1 is truncated to the target cap and Param2 is the duration in seconds. Param3 is a
		// percentage, so 15 gives a 0.15 bonus. One pooled effect is precached for each possible
		// target.
		iMaxCount = (int)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
		fForSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);
		fIncRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel) * 0.01f;
		Singleton<EffectPool>.instance.ForcePrecache(1032, iMaxCount);
	}

	public override void Init(ResSkill rs, Skill.ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
	{
		base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);
		
		TickTime = 0.5f;
		TickTime_AutoAI = TickTime;
	}
	
	public override bool IsUsableAI()
	{
		if (base.IsUsableAI())
			return true;
		
		return Utility.Math.IsInRandom(0.9f, 1f);
	}

	public override bool IsUsable()
	{
		if (false == base.IsUsable())
			return false;
		
		// Towers are not skipped here as they are in Active. An area whose only targetable units
		// are towers passes this check, while Active then buffs no one.
		for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
		{
			Unit target = GC.GetCurrentAreaUnit(i);
			if (true == Owner.IsCanTarget(target, true, true, false, true))
				return true;
		}
		
		return false;
	}

	public override float GetAddEvasion_Value(Unit ut)
	{
		return fIncRate;
	}
	
	public override bool Active()
	{
		if (false == base.Active())
			return false;
		
		List<Unit> TempList = new List<Unit>();
		for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
		{
			Unit target = GC.GetCurrentAreaUnit(i);
            if (target.res_Creature.Type == ResCreature.eType.TowerA ||
                target.res_Creature.Type == ResCreature.eType.TowerB)
            {
                continue;
            }

            if (true == Owner.IsCanTarget(target, true, true, false, true))
				TempList.Add(target);
		}
		
		// Picks are random and never repeat. Each pick comes from the first TempList.Count - i
		// slots, and then the last unused entry is copied into the picked slot. With [A,B,C,D] and
		// a cap of 2, picking B leaves [A,D,C,D], so the second pick is A, D or C.
		int Count = Mathf.Min(TempList.Count, iMaxCount);
		int index = 0;
		Skill.EPlayEffectPosition ep = Skill.EPlayEffectPosition.AttachBone;
		Effect effInc = null;
		for (int i = 0; i < Count; i++)
		{
			int pick = Random.Range(0, TempList.Count - i);
			effInc = Singleton<EffectPool>.instance.CreateEffect(EffectNumber.eFX.Evasion, TempList[pick], out ep);
			AddTarget(TempList[pick], effInc, ep);
			index++;
			TempList[pick] = TempList[TempList.Count - index];
		}
		TempList.Clear();
		
		return true;
	}

	protected override void Tick()
	{
		for (int i = 0; i < Targets.Count; )
		{
			// After a successful removal i stays the same, so the entry that now sits at slot i is
			// checked next.
			if (Targets[i].StartTime + fForSeconds < Time.time)
			{
				if (true == RemoveTarget(Targets[i].Target))
					continue;
			}
			i++;
		}
	}
}
