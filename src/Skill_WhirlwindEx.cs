/*
 * Extends the whirlwind with damage that grows while it spins. SkillAction only plays AniName, and
 * Active then starts AniName with "-1" appended as the moving loop. Each full second that the
 * owner is alive with targets raises fCurDamageLevel by one. CalcSkillDamage adds fIncDamageRate
 * per level to the base rate and plays a hit effect.
 */
using UnityEngine;
using Utility;

public class Skill_WhirlwindEx : Skill_Whirlwind
{
	CryptoFloat encryptedIncDamageRate = new CryptoFloat(name_IncDamageRate, 0);
	float fIncDamageRate					// 데미지 증가비율
	{
		get { return encryptedIncDamageRate.value; }
		set { encryptedIncDamageRate.value = value; }
	}

	CryptoFloat encryptedCurDamageLevel = new CryptoFloat(name_CurDamageLevel, 0);
	float fCurDamageLevel
	{
		get { return encryptedCurDamageLevel.value; }
		set { encryptedCurDamageLevel.value = value; }
	}

	static readonly string name_IncDamageRate = "WhirlwindEx_IncDamageRate";
	static readonly string name_CurDamageLevel = "WhirlwindEx_CurDamageLevel";

	int iEffIndex_Damage = 2007;
	
	float fTickIncDamageRateTime = -1;
	
	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);

		int iVal = 0;
		// An unparseable Param7 leaves the index at 0, which turns off both the precache and the
		// hit effect.
		if (int.TryParse(Res_Skill.Param7, out iEffIndex_Damage) == false)
		{
			iEffIndex_Damage = iVal;
		}
		
		if (iEffIndex_Damage > 0)
		{
			EffectPool.instance.ForcePrecache(iEffIndex_Damage, 3);
		}
		
		fIncDamageRate = (float)MathEvaluator.Evaluate(Res_Skill.Param8, fSkillLevel) * 0.01f;
	}
	
	protected override void SkillAction(string AniName)
	{
		Owner.SkillAction(AniName, this, 0);
	}
	
	public override bool Active()
	{
		if (base.Active() == false)
		{
			return false;
		}
		
		// The shared StringBuilder is emptied before building the loop name and again after it is
		// used.
		Utility.Game.sharedSB.Length = 0;
		Utility.Game.sharedSB.Append(AniName);
		Utility.Game.sharedSB.AppendFormat("-1");
		
		Owner.SkillMovingLoopAction(Utility.Game.sharedSB.ToString(), this, fForSeconds + 1f);
		
		Utility.Game.sharedSB.Length = 0;
		
		fTickIncDamageRateTime = Time.time;
		fCurDamageLevel = 0f;
		
		return true;
	}
	
	public override void SkillEnd()
	{
		base.SkillEnd();
		fCurDamageLevel = 0f;
	}
	
	public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
	{
		// With a base rate of 1.0 (Param1 of 100) and an increase of 0.1 (Param8 of 10), three
		// seconds of spinning give level 3 and a rate of 1.3.
		float fApplyDamageRate = fDamageRate + fIncDamageRate * fCurDamageLevel;
		fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fApplyDamageRate, out iStep);
		
		if (iEffIndex_Damage > 0)
		{
			Effect e = EffectPool.instance.GetEffect(iEffIndex_Damage, Victim.thisGameObject);
			if (e != null)
			{
				e.PlayEffect(Victim.GetBip001Position());
			}
		}
		
		return true;
	}

	protected override void Tick()
	{
		base.Tick();
		
		if (Owner.isDied == false && Targets.Count > 0)
		{
			// The level grows one step per second, counted from Active. It stops rising once the
			// owner dies or no targets remain, and SkillEnd resets it to zero.
			if (fTickIncDamageRateTime + 1f < Time.time)
			{
				fTickIncDamageRateTime += 1f;
				fCurDamageLevel += 1f;
			}
		}
	}
}
