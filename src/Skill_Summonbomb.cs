/*
 * Plants a timed bomb when the owner dies while its team still has living units, then deals area
 * damage at that spot once the timer runs out. The skill cannot be used directly; PostDied calls
 * Action, and Active places the bomb one unit in front of the enemy with the highest attack power
 * and starts the bombing effect. Tick shows the remaining time over that effect and calls Explode
 * when time is up. The bPlantBomb and bExplode flags, cleared in StartSkill, keep one plant and
 * one explosion per start. Both Explode and DisableSkill turn the bombing effect off.
 */
using UnityEngine;

public class Skill_Summonbomb : Skill
{
	float fBombSeconds;
	float fBombRadius;
	int iEffectBombing;
	int iEffectExplosionBomb;

	bool bPlantBomb;
	
	float fBombStartTime;
	Vector3 vBombPos;
	bool bExplode;
	Effect effBombing;

	static readonly string name_DamageRate = "Summonbomb_BA";
	static readonly string name_BombDamageRate = "BDamage_BA";

	CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0);
	CryptoFloat encryptedBombDamageRate = new CryptoFloat(name_BombDamageRate, 0);

	float fDamageRate { get { return encryptedDamageRate.value; } set { encryptedDamageRate.value = value; } }
	float fBombDamageRate { get { return encryptedBombDamageRate.value; } set { encryptedBombDamageRate.value = value; } }

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);
		fBombSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
		fBombRadius = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);
		// Param3 is a percentage, so 200 gives a 2.0 multiplier used by CalcSkillDamage.
		fBombDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel) * 0.01f;

		int tempInt = 0;
		if(int.TryParse(Res_Skill.Param4, out tempInt))
			iEffectBombing = tempInt;
		if(int.TryParse(Res_Skill.Param5, out tempInt))
			iEffectExplosionBomb = tempInt;
		
		PrecacheEffect(iEffectBombing, 1);
		PrecacheEffect(iEffectExplosionBomb, 1);
	}

	public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
	{
		base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

		TickTime = 1f;
		TickTime_AutoAI = 0f;
	}

	protected override void StartSkill()
	{
		AddTarget(Owner, null, Skill.EPlayEffectPosition.Feet);
		// Clearing both flags lets PostDied plant a new bomb after this start.
		bPlantBomb = false;
		bExplode = false;
	}

	public override bool IsUsable()
	{
		return false;
	}
	
	public override bool IsUsableAI()
	{
		return false;
	}
	
	public override bool Active()
	{
		if(!base.Active())
			return false;

		Unit utTarget = GC.FindTarget_HighestAttackPower(Owner, false, false);
		// With no enemy found nothing is planted and bPlantBomb keeps its value.
		if(utTarget == null)
			return false;
		
		// forward is a unit vector, so the bomb lies one unit in front of where the target faces.
		vBombPos = utTarget.GetFeetPosition() + utTarget.tr.forward;
		bPlantBomb = true;
		bExplode = false;
		fBombStartTime = Time.time;
		
		// A null parent leaves the bombing effect free-standing at vBombPos rather than following
		// a unit.
		effBombing = Singleton<EffectPool>.instance.GetEffect(iEffectBombing, null, false, false, true);
		if(effBombing != null)
			effBombing.PlayEffect(vBombPos);

		return true;
	}

	public override void DisableSkill()
	{
		if(effBombing != null)
		{
			effBombing.TurnOffEffect(0f);
			effBombing = null;
		}

		base.DisableSkill();
	}

	public override void PostDied(Unit Attacker, Unit Victim)
	{
		// Owner가 아니면 일단은 넘어가세.
		if(Victim != Owner)
			return;

		// Each flag blocks a second plant, and a team with no living unit gets no bomb.
		if(bPlantBomb)
			return;
	
		if(bExplode)
			return;

		if(GC.GetAliveUnitNum(Owner.GetRealTeamIndex()) == 0)
			return;

		Action();
	}
	
	public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
	{
		fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fBombDamageRate, out iStep);
		
		return true;
	}

	void Explode()
	{
		// Set first so Tick stops calling Explode and PostDied cannot plant again.
		bExplode = true;
		GC.AttackRadius(Owner, this, vBombPos, fBombRadius);

		// 폭발.
		Effect effExplode = Singleton<EffectPool>.instance.GetEffect(iEffectExplosionBomb, null, false, false, true);
		if(effExplode != null)
			effExplode.PlayEffect(vBombPos);

		// 모습을 감춘다.
		if(effBombing != null)
		{
			effBombing.TurnOffEffect(0f);
			effBombing = null;
		}
	}

	protected override void Tick()
	{
		if(!bPlantBomb)
			return;
	
		if(bExplode)
			return;
		
		// Example: started at 10 with 3 bomb seconds, at 11.5 the HUD shows 1.5 over the bombing
		// effect, and the first tick at 13 or later explodes.
		if(fBombStartTime + fBombSeconds > Time.time)
		{
			float fRemainTime = fBombSeconds - (Time.time - fBombStartTime);
			if(fRemainTime > 0f)
			{
				if(effBombing != null)
					Singleton<UnitDamageHUDManager>.instance.Active(Owner, effBombing.cachedTransform, fRemainTime);
			}
		}
		else
		{
			Explode();
		}
	}
}
