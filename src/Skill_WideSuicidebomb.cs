/*
 * Turns the owner into a proximity bomb. Each tick it scans the units in the current area that the
 * owner can target. As soon as one stands within fMinRadius, DoAction damages every targetable
 * unit within fBombRadius and plays the explosion effect on each of them. The tick then plays the
 * same effect at the owner's feet and kills the owner. SetParameters evaluates the radii and the
 * rate from the skill resource at the skill level, StartSkill makes the owner its own target, and
 * a dead owner only clears its targets.
 */
using UnityEngine;

//*************************************************************************
// Declaration Class
//*************************************************************************

public class Skill_WideSuicidebomb : Skill
{
	private static readonly string name_MinRadius = "Skill_WideSuicidebomb_MinRadius";
	private static readonly string name_BombRadius = "Skill_WideSuicidebomb_BombRadius";
	private static readonly string name_DamageRate = "Skill_WideSuicidebomby_DamageRate";

	private CryptoFloat encryptedMinRadius = new CryptoFloat(name_MinRadius, 0f);
	
	private float fMinRadius
	{
		get { return encryptedMinRadius.value; }
		set { encryptedMinRadius.value = value; }
	}
	
	private CryptoFloat encryptedBombRadius = new CryptoFloat(name_BombRadius, 0f);
	
	private float fBombRadius
	{
		get { return encryptedBombRadius.value; }
		set { encryptedBombRadius.value = value; }
	}

	private CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0f);
	
	private float fDamageRate
	{
		get { return encryptedDamageRate.value; }
		set { encryptedDamageRate.value = value; }
	}
	
	private int iEffIndex_Explode = 2002;
	
	public override void	SetParameters(float fSkillLevel)				
	{
		base.SetParameters(fSkillLevel);
		fMinRadius = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
		fBombRadius = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);
		// Param3 is a percentage: 50 becomes 0.5, so each victim is dealt half of the owner's max
		// HP as the raw damage handed to TakeDamage.
		fDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel) * 0.01f;
		
		int i;
		// Param4 replaces the default explosion effect index only when it parses as an integer,
		// and an index of zero or below skips the precache.
		if (int.TryParse(Res_Skill.Param4, out i))
		{
			iEffIndex_Explode = i;
		}
		if (iEffIndex_Explode > 0)
		{
			Singleton<EffectPool>.instance.ForcePrecache(iEffIndex_Explode, 4);
		}
	}
	
	public override void Init( ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
	{
		base.Init( rs, InType, strAnim, InOwner, InGC, fSkillLevel);
		
		TickTime_AutoAI = 0.0f;
		TickTime = 0.3f;
	}
	
	protected override void StartSkill()
	{
		base.StartSkill();
		AddTarget( Owner, null, EPlayEffectPosition.Feet, true, false);
	}
	
	public override void Action()
	{
	}
	
	public override bool IsUsable()
	{
		return true;
	}
	public override bool IsUsableAI()
	{
		return true;
	}
	
	public override bool IsSkillAttack()
	{
		return false;
	}
	
	protected override void Tick()
	{
		if (owner.isDied == true)
		{
			RemoveAllTargets();
			return;
		}
		
		bool IsActive = false;
		for( int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
		{
			Unit Victim = GC.GetCurrentAreaUnit( i);
			if ( Owner.IsCanTarget(Victim, false, true, false, true, false) == false)
				continue;
			
			float fDist = Vector3.Distance( Owner.GetFeetPosition(), Victim.GetFeetPosition());
			// Only the first unit found inside fMinRadius triggers the blast, while DoAction
			// reaches everyone inside fBombRadius, so the trigger range and the blast range are
			// set independently.
			if (fDist <= fMinRadius)
			{
				DoAction();
				IsActive = true;
				break;
			}
		}
		
		if (true == IsActive)
		{
			Effect effect = Singleton<EffectPool>.instance.GetEffect( iEffIndex_Explode);
			if (effect != null)
			{
				effect.PlayEffect( Owner.GetFeetPosition());
			}
			
			// The owner's own explosion plays after the per-victim effects from DoAction, and the
			// owner dies in the same tick that triggered the blast.
			Owner.Died();
		}
	}
	
	private void DoAction()
	{
		for( int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
		{
			Unit Victim = GC.GetCurrentAreaUnit( i);
			if ( Owner.IsCanTarget(Victim, false, true, false, true, false) == false)
				continue;
			
			float fDist = Vector3.Distance( Owner.GetFeetPosition(), Victim.GetFeetPosition());
			if (fDist <= fBombRadius)
			{
				// Damage scales with the bomber's max HP, and fOrigDamage starts at the same value
				// so TakeDamage receives both by reference.
				float fDamage = (float)(Owner.GetMaxHP() * fDamageRate);
				float fOrigDamage = fDamage;
				bool IsCritical=false;
				bool bEvasion=false;
				bool bBreakableRoot = false;
				Victim.TakeDamage(Owner, ref fDamage, ref IsCritical, ref bEvasion, ref bBreakableRoot, this, ref fOrigDamage);
				
				Effect effect = Singleton<EffectPool>.instance.GetEffect( iEffIndex_Explode);
				if (effect != null)
				{
					effect.PlayEffect( Victim.GetFeetPosition());
				}
			}
		}
	}
}
