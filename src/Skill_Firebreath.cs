/*
 * Breathes on every targetable unit inside a cone in front of the owner, damaging each one and
 * applying a negative defence rating for a set time. IsUsable and Active both test units by
 * distance against fAtkRadius and by the horizontal angle from the owner's facing, limited to half
 * of fSightAngle. Active hits each unit in the cone with a projectile or a direct attack.
 * CalcSkillDamage then scales the damage, plays the hit effect and passes the victim to AddTarget.
 * EnterUnit shows a defence-debuff effect on the unit, and Tick drops targets whose time has run
 * out.
 */
using UnityEngine;

public class Skill_Firebreath : Skill
{
	float fDamageRate
    {
        get { return encryptedDamageRate.value; }
        set { encryptedDamageRate.value = value; }
    }
	float fAtkRadius
    {
        get { return encryptedAtkRadius.value; }
        set { encryptedAtkRadius.value = value; }
    }
	float fDecDefRate
    {
        get { return encryptedDecDefRate.value; }
        set { encryptedDecDefRate.value = value; }
    }
	float fSightAngle
    {
        get { return encryptedSightAngle.value; }
        set { encryptedSightAngle.value = value; }
    }
	float fForSeconds
    {
        get { return encryptedForSeconds.value; }
        set { encryptedForSeconds.value = value; }
    }

	int iEffIndex_Damage;

    #region CRYPT

    static readonly string name_DamageRate = "Firebreath_DamageRate";
    static readonly string name_AttackRadius = "Firebreath_AtkRadius";
    static readonly string name_DecDefenceRate = "Firebreath_DecDefRate";
    static readonly string name_SightAngle = "Firebreath_SightAngle";
    static readonly string name_ForSeconds = "Firebreath_FS";

  CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0);
  CryptoFloat encryptedAtkRadius = new CryptoFloat(name_AttackRadius, 0);
  CryptoFloat encryptedDecDefRate = new CryptoFloat(name_DecDefenceRate, 0);
  CryptoFloat encryptedSightAngle = new CryptoFloat(name_SightAngle, 0);
  CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0);

  #endregion

  public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);

		// Param1 is a percentage, so 120 gives a multiplier of 1.2 in CalcSkillDamage.
		fDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel)*0.01f;
		fSightAngle = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);
		fAtkRadius = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel);		
		fForSeconds = (int)Utility.MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel);
		// Multiplying by -0.01 turns a table value of 20 into -0.2, so GetAddDefense_Rating
		// reports a reduction.
		fDecDefRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param5, fSkillLevel)*-0.01f;	
		
		int iValue = 0;
		if(int.TryParse(Res_Skill.Param6, out iValue))
		{	
			iEffIndex_Damage = iValue;
		}
		if(iEffIndex_Damage> 0)
		{
			PrecacheEffect(iEffIndex_Damage, 2);
		}
		
		Singleton<EffectPool>.instance.ForcePrecache(1505, 2);
	}

	public override bool IsUsable()
	{
		if(!base.IsUsable())	
			return false;
		
		Vector3 vDirection = Vector3.zero;	
		// The table angle is the full cone width, so 90 allows up to 45 degrees either side of the
		// owner's facing.
		float fValueAngle = fSightAngle*0.5f;
		for(int i=0; i<GC.GetCurrentAreaUnitNum(); i++)
		{
			Unit ut = GC.GetCurrentAreaUnit(i);
			if(Owner.IsCanTarget(ut, false, true, false, true) && Owner.IsInRadius(ut.GetFeetPosition(), fAtkRadius))
			{
				// Y is zeroed so that height differences do not affect the angle test.
				vDirection = new Vector3(ut.GetFeetPosition().x - Owner.GetFeetPosition().x , 0 , ut.GetFeetPosition().z - Owner.GetFeetPosition().z);
				vDirection.Normalize();
				if(Mathf.Abs(Vector3.Angle(vDirection, Owner.tr.forward)) <= fValueAngle)
				{
					// A single unit in the cone is enough to allow the cast.
					return true;
				}
			}
		}

		return false;		
	}
	
	public override bool IsUsableAI()
	{
		if(!base.IsUsableAI())	
			return false;
	
		return Utility.Math.IsInRandom(0.7f, 1f);
	}

	public override bool Active()
	{
		if(base.Active()==false)
			return false;
			
		Vector3 vDirection = Vector3.zero;	
		float fValueAngle = fSightAngle*0.5f;
		for(int i=0; i<GC.GetCurrentAreaUnitNum(); i++)
		{
			Unit ut = GC.GetCurrentAreaUnit(i);
			// The last IsCanTarget argument differs from the one in IsUsable, so the units hit
			// here can differ from those that made the skill usable.
			if(Owner.IsCanTarget(ut, false, true, false, false) && Owner.IsInRadius(ut.GetFeetPosition(), fAtkRadius))
			{
				vDirection = new Vector3(ut.GetFeetPosition().x - Owner.GetFeetPosition().x , 0 , ut.GetFeetPosition().z - Owner.GetFeetPosition().z);
				vDirection.Normalize();
				if(Mathf.Abs(Vector3.Angle(vDirection, Owner.tr.forward)) <= fValueAngle)
				{
					if(Res_Skill.BulletResID>0)
					{
						Projectile pro = Singleton<ProjectilePool>.instance.GetProjectile(Res_Skill.BulletResID);
						// Each unit in the cone gets its own projectile, launched from the owner's
						// skill event bone.
						pro.Play(Owner, ut, Owner.GetSkillEventBoneLocation(), this, Projectile.EDamageType.NormalDamage, 0, 0, 1f, null);
					}
					else
					{
						GC.Attack(Owner, ut, this);
					}
				}
			}
		}
		// Returns true even when no unit was in the cone at this moment.
		return true;
	}
	
	public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
	{
		// Scales the damage in place through the ref parameter before the effect and target
		// registration below.
		fDamage *= GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);
 
		if(iEffIndex_Damage > 0)
		{
			Effect eff = Singleton<EffectPool>.instance.GetEffect(iEffIndex_Damage, Victim.thisGameObject, true, false, true, 0, 0);
			if(eff!= null)
			{
				eff.PlayEffect(Victim.GetFeetPosition());
			}
		}		
		
		// Every damaged victim is passed to AddTarget; Tick later checks Targets entries against
		// fForSeconds using their StartTime.
		AddTarget(Victim, null, EPlayEffectPosition.Feet, true);

		return true;
	}

	public override bool EnterUnit(Unit ut)
	{
		if(!base.EnterUnit(ut))
			return false;

		// CreateEffect overwrites this value through its out parameter and it is passed straight
		// back to PlayEffect.
		EPlayEffectPosition PrevPos = EPlayEffectPosition.Feet;
		Effect eff = Singleton<EffectPool>.instance.CreateEffect(EffectNumber.eFX.DebuffDef, ut, out PrevPos);
		if(eff!=null)
			eff.PlayEffect(ut, PrevPos);
        
		return true;
	}

	public override float GetAddDefense_Rating (Unit ut)
	{
		// Returns the same negative rate whichever unit is passed in.
		return fDecDefRate;
	}
	
	protected override void Tick()
	{
		// Because of the && short-circuit, RemoveTarget is called only for expired entries, and
		// after a successful removal the same index is checked again instead of advancing. With
		// fForSeconds 5, an entry started at time 10 qualifies on the first Tick after time 15.
		for(int i =0 ; i < Targets.Count ; )
		{
			if(Targets [i].StartTime + fForSeconds < Time.time && RemoveTarget(Targets [i].Target) )
			{
				continue ;
			}
			
			i++ ;
		}
	}
}
