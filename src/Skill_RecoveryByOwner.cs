/*
 * Passive aura that, at a fixed interval, heals every unit in the current area that the owner can
 * target and that stands within a radius of the owner's feet. The heal amount comes from one stat
 * of the stat source picked in Init, scaled by a rate from SetParameters. Action does nothing and
 * both usability checks return false, so all of the work happens in Tick.
 */
using UnityEngine;

//스킬 사용자로 부터 회복 시키는 스킬 (ex: 다크엘프 )


public class Skill_RecoveryByOwner : Skill
{
	/// <summary>
	/// Time.time at or after which the next heal may run. Because it starts at zero, the first Tick
	/// heals at once.
	/// </summary>
	float fNextTick;

	CryptoFloat	encryptedRadius = new CryptoFloat(strRadius, 0.0f);
	private static readonly string	strRadius = "Skill_RecoveryByOwner_strRadius";
	float fRadius
	{
		get	{ return encryptedRadius.value; }
		set	{ encryptedRadius.value = value; }
	}
	
	CryptoFloat	encryptedTickSecond = new CryptoFloat(strTickSecond, 0.0f);
	private static readonly string	strTickSecond = "Skill_RecoveryByOwner_strTickSecond";
	float fTickSecond
	{
		get	{ return encryptedTickSecond.value; }
		set	{ encryptedTickSecond.value = value; }
	}

	CryptoFloat	encryptedStat = new CryptoFloat(strStat, 0.0f);
	private static readonly string	strStat = "Skill_RecoveryByOwner_strStat";
	/// <summary>
	/// Selects which stat the heal is based on. It is kept in a float and truncated back to an int
	/// on read.
	/// </summary>
	int iStat
	{
		get	{ return (int)encryptedStat.value; }
		set	{ encryptedStat.value = value; }
	}

	CryptoFloat	encryptedRate = new CryptoFloat(strRate, 0.0f);
	private static readonly string	strRate = "Skill_RecoveryByOwner_strRate";
	float fRate
	{
		get	{ return encryptedRate.value; }
		set	{ encryptedRate.value = value; }
	}

	Unit	StatTarget;

	public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
	{
		base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

		TickTime_AutoAI = 0f;

		// A summon with a non-null owner draws its heal amount from that owner's stats instead of
		// its own.
		StatTarget = Owner;

		if (Owner.isSummon && Owner.GetOwner() != null)
			StatTarget = Owner.GetOwner();
	}

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);

		fRadius = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
		fTickSecond = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);

		int iTmp = 0;
		// If Param3 is not a whole number, iStat keeps its prior value, which starts at 0 (attack
		// power).
		if (int.TryParse(Res_Skill.Param3, out iTmp))
			iStat = iTmp;

		// Param4 is a percentage, so an evaluated 15 becomes a rate of 0.15.
		fRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel) * 0.01f;
	}

	public override void Action()
	{
	}
	public override bool IsUsable()
	{
		return false;
	}
	public override bool IsUsableAI()
	{
		return false;
	}

	protected override void Tick()
	{
		base.Tick();

		if (Owner.isDied)
			return;

		if (fNextTick > Time.time)
			return;

		// The next tick is scheduled from the current time rather than from the old fNextTick, so
		// a late frame pushes later ticks back instead of bunching them together.
		fNextTick = Time.time + fTickSecond;

		double dHeal = 0.0f;
		// 0 uses attack power, 1 defense and 2 max HP. Any other value leaves dHeal at 0, so the
		// check below skips the tick. Example: attack power 2000 with fRate 0.15 heals 300 on each
		// qualifying unit.
		switch( iStat )
		{
		case 0:
			dHeal = StatTarget.GetAttackPower();
			break;
		case 1:
			dHeal = StatTarget.GetDefense(); 	
			break;
		case 2:
			dHeal = StatTarget.GetMaxHP();
			break;
		}

		dHeal *= fRate;

		if (dHeal <= 0f)
			return;

		for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
		{
			Unit ut = GC.GetCurrentAreaUnit(i);

			if (!Owner.IsCanTarget(ut, true, true, false, true, false))
				continue;

			if (!ut.IsInRadius(Owner.GetFeetPosition(), fRadius))
				continue;
			
			GC.Heal(Owner, ut, dHeal, this);


			Skill.EPlayEffectPosition effPos;
			Effect eff = Singleton<EffectPool>.instance.CreateEffect(EffectNumber.eFX.Heal, ut, out effPos);
			if (eff != null)
				eff.PlayEffect(ut, effPos);
		}
	}
}
