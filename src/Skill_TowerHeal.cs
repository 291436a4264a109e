/*
 * Heals allies that are not towers in the current area, up to iMaxCount per cast. IsUsable allows
 * a cast once any targetable unit is at or below 90% HP. Active heals targetable units in area
 * order, either at once through ActionHeal or later, when a projectile arrives and calls
 * HealCallback.
 */
using UnityEngine;

public class Skill_TowerHeal : Skill
{
	private static readonly string name_HealRate = "TowerHeal_HealRate";
	private static readonly string name_MaxCount = "TowerHeal_MaxCount";
	private CryptoFloat encryptedHealRate = new CryptoFloat(name_HealRate, 0f);
	private CryptoFloat encryptedMaxCount = new CryptoFloat(name_MaxCount, 0f);
	
	protected float fHealRate
	{
		get { return encryptedHealRate.value; }
		set { encryptedHealRate.value = value; }
	}
	
	protected int iMaxCount
	{
		get { return (int)encryptedMaxCount.value; }
		set { encryptedMaxCount.value = value; }
	}

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);
		
		fHealRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
		iMaxCount = (int)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);
	}
	
	public override void Init(ResSkill rs, Skill.ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
	{
		base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);
		
		TickTime = 0f;
		TickTime_AutoAI = 0.5f;
	}
	
	public override bool IsUsable()
	{
		if (false == base.IsUsable())
			return false;
		
		double Rate = 0d;
		for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
		{
			Unit target = GC.GetCurrentAreaUnit(i);
			if (true == Owner.IsCanTarget(target, true, true, false, true))
			{
				// A unit at 450 of 500 HP gives 0.9 and qualifies. Towers count here, although
				// Active skips them.
				Rate = target.GetHP() / target.GetMaxHP();
				if (Rate <= 0.9d)
					return true;
			}
		}
		
		return false;
	}
	
	public override bool IsUsableAI()
	{
		if (false == base.IsUsableAI())
			return false;
		
		return Utility.Math.IsInRandom(0.9f, 1f);
	}

	public override bool Active()
	{
		if (false == base.Active())
			return false;

		int Count = 0;
		for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
		{
			Unit target = GC.GetCurrentAreaUnit(i);
            if (target.res_Creature.Type == ResCreature.eType.TowerA ||
                target.res_Creature.Type == ResCreature.eType.TowerB)
            {
                continue;
            }

            if (true == Owner.IsCanTarget(target, true, true, false, true))
			{
				// Every targetable unit reached is healed whatever its HP, since the 90% rule is
				// only in IsUsable. With a bullet resource, the heal waits for the projectile's
				// callback.
				if (Res_Skill.BulletResID > 0)
				{
					Projectile pj = Singleton<ProjectilePool>.instance.GetProjectile(Res_Skill.BulletResID);

					pj.Play(Owner, target, Owner.GetSkillEventBoneLocation(0), this,
							Projectile.EDamageType.Callback, 0f, 0f, 1f, HealCallback, 0f);
				}
				else
				{
					ActionHeal(target);
				}
				Count++;
			}
			// The cap is tested after a unit is handled, so with iMaxCount 3 the loop ends right
			// after the third heal. Tower units hit continue before this test.
			if (Count >= iMaxCount)
				break;
		}
		
		return true;
	}
	
	private void ActionHeal(Unit InTargetAlly)
	{
		// The heal scales with the healed unit's own attack power, not the owner's. Attack power
		// 200 with Param1 at 30 heals 60.
		double healamount = InTargetAlly.GetAttackPower() * fHealRate;
		GC.Heal(Owner, InTargetAlly, healamount, this);
		Skill.EPlayEffectPosition p;
		Effect healeff = Singleton<EffectPool>.instance.CreateEffect(EffectNumber.eFX.Heal, InTargetAlly, out p);
		if (null != healeff)
			healeff.PlayEffect(InTargetAlly, p);
	}
	
	/// <summary>
	/// Only Target is used. ActionHeal reads the skill's own Owner member, which this parameter
	/// hides.
	/// </summary>
	public void HealCallback(Unit Owner, Unit Target)
	{
		ActionHeal(Target);
	}
}
