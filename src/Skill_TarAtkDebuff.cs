/*
 * Hits enemies either inside a circle around the owner's target or along a forward strip from the
 * owner, and lowers their attack power while they remain targets. Action copies the target, Active
 * calls AttackRadius, and each hit reaches CalcSkillDamage, which scales the damage, plays the hit
 * effect and registers the victim. GetAddAttackPower_Rating returns the same negative rating for
 * any unit, and Tick drops each victim after fForSeconds.
 */
using UnityEngine;

public class Skill_TarAtkDebuff : Skill
{
	static readonly string name_ForSeconds = "TarAtkDebuff_ForSeconds";
	static readonly string name_AtkPower = "TarAtkDebuff_atkpwr";
	static readonly string name_DamageRate = "TarAtkDebuff_Damage";
	static readonly string name_DamageRadius = "TarAtkDebuff_Radius";
	static readonly string name_DamageLength = "TarAtkDebuff_Length";

	CryptoFloat encryptedDamageRadius = new CryptoFloat(name_DamageRadius, 0);
	CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0);
	CryptoFloat encryptedDamageLength = new CryptoFloat(name_DamageLength, 0);
	CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0);
	CryptoFloat encryptedAtkPower = new CryptoFloat(name_AtkPower, 0);

	float fDamageRadius { get { return encryptedDamageRadius.value; } set { encryptedDamageRadius.value = value; } }
	float fDamageRate { get { return encryptedDamageRate.value; } set { encryptedDamageRate.value = value; } }
	float fDamageLength { get { return encryptedDamageLength.value; } set { encryptedDamageLength.value = value; } }
	float fForSeconds { get { return encryptedForSeconds.value; } set { encryptedForSeconds.value = value; } }
	float fDecAttackPower { get { return encryptedAtkPower.value; } set { encryptedAtkPower.value = value; } }


	Unit TargetEnemy;
	
	int iEffectDamage;

	float fWidth = 0.5f;
	public override void SetParameters (float fSkillLevel)
	{
		base.SetParameters (fSkillLevel);
		fDamageRadius = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
		fDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * 0.01f;
		fDamageLength = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel);
		// Capped by the owner's sight, so the AI range check and the forward strip both use the
		// shorter value.
		fDamageLength = Mathf.Min(fDamageLength, Owner.GetSight ());
		fForSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel);
		// The -0.01 turns a Param5 of 20 into -0.2.
		fDecAttackPower = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param5, fSkillLevel) * -0.01f;
		int tempInt;
		if(int.TryParse(Res_Skill.Param6, out tempInt))
			iEffectDamage = tempInt;

		if(iEffectDamage > 0)
			Singleton<EffectPool>.instance.ForcePrecache(iEffectDamage, 3);
		
		// Param7 is the full width of the strip; half of it replaces the 0.5 default.
		fWidth = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param7, fSkillLevel)*0.5f;
	}

	public override void Init (ResSkill rs, Skill.ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
	{
		base.Init (rs, InType, strAnim, InOwner, InGC, fSkillLevel);
	}

	public override bool IsUsableAI ()
	{
		if(!base.IsUsableAI())
			return false;
		
		if(Owner.unitTarget == null)
			return false;

		if(Vector3.Distance(Owner.GetFeetPosition(), Owner.unitTarget.GetFeetPosition()) > fDamageLength)
			return false;

		return Utility.Math.IsInRandom(0.9f, 1f);
	}

	public override void Action ()
	{
		if(Owner.unitTarget == null)
			return;
		
		TargetEnemy = Owner.unitTarget;
		base.Action ();
	}
	
	public override Unit GetLookatTarget ()
	{
		return TargetEnemy;
	}

	public override float GetAddAttackPower_Rating(Unit ut)
	{
		return fDecAttackPower;
	}
	public override bool Active ()
	{
		if(!base.Active ())
			return false;

		if(TargetEnemy == null)
			return false;

		AttackRadius();

		return true;
	}
	
	private void AttackRadius()
	{
		Vector3 center = TargetEnemy.GetFeetPosition();
		float radius = fDamageRadius;
		
		// Once normalized, start is the owner's forward direction used for the projection below.
		Vector3 start = Owner.tr.forward * fDamageLength;
		Vector3 end = Owner.GetFeetPosition() + start;
		end.y = 0f;
		Vector3 from = Owner.GetFeetPosition();
		// Heights are zeroed so the strip test works on the ground plane.
		from.y = 0f;
		start.Normalize();
		
		for(int i=0; i<GC.GetCurrentAreaUnitNum(); i++)
		{
			Unit target = GC.GetCurrentAreaUnit(i);
			
			if(Owner.GetTeamIndex() == target.GetTeamIndex())
				continue;
			
			// Units near the target are hit by the circle test and all others get the strip test,
			// so no unit is hit twice in one call.
			if(target.IsInRadius(center, radius))
			{
				GC.Attack(Owner, target, this, 1);
			}
			// 전방 레이 방식의 경우.
			else
			{
				// target이 지나간 위치면.
				Vector3 targetPos = target.GetFeetPosition();
				targetPos.y = 0f;
				Vector3 eye = targetPos - from;
				
				// Example: owner at the origin facing +z, length 6, target at (1, 0, 4): fdot is
				// 4, inside 0 to 6, the projection is (0, 0, 4) and the distance 1, so a target
				// radius of 0.6 plus a width of 0.5, 1.1 in all, is hit.
				float fdot = Vector3.Dot(start, eye);
				
				if(fdot < 0 || fdot > fDamageLength)
					continue;
				
				Vector3 proj = Owner.tr.forward * fdot;
				float distance = Vector3.Distance(eye, proj);

				if(distance < (target.GetRadius()+fWidth))
				{
					GC.Attack(Owner, target, this, 1);
				}
			}
		}
	}

	public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
	{
		fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);

		if(iEffectDamage > 0)
		{
			Effect eff = Singleton<EffectPool>.instance.GetEffect(iEffectDamage, Victim.thisGameObject, true, false, true);
			if(eff != null)
				eff.PlayEffect(Victim.GetCenterPosition());
		}

		// Each victim is registered so Tick can time out its debuff after fForSeconds.
		AddTarget(Victim, null, Skill.EPlayEffectPosition.Feet, true);
		
		return true;
	}

	protected override void Tick()
	{
		// The index only advances when nothing was removed, as a removal shifts the list.
		for(int i=0; i<Targets.Count; ) 
		{
			if(Targets[i].StartTime + fForSeconds < Time.time && RemoveTarget(Targets[i].Target))
				continue;
			i++;
		}
	}
}
