/*
 * An aura that keeps each targetable unit within fMaxDistVal of the owner in the skill's target
 * list. Each tick it rescans the current area, adding units that come into range and removing
 * those that leave it or stop being targetable. A dead owner clears all targets. PreHeal cuts any
 * heal amount it is handed by the fraction fDecHealRate and always returns true.
 */
using UnityEngine;

public class Skill_cruelvinus : Skill
{ 
	private static readonly string name_DistVal = "Skill_cruelvinus_DistVal";
	private static readonly string name_DecHealRate = "Skill_cruelvinus_HealRate";

	private CryptoFloat encryptedDistVal = new CryptoFloat(name_DistVal, 0f);
	
	protected float fMaxDistVal
	{
		get { return encryptedDistVal.value; }
		set { encryptedDistVal.value = value; }
	}
	
	private CryptoFloat encryptedDecHealRate = new CryptoFloat(name_DecHealRate, 0f);
	
	protected float fDecHealRate
	{
		get { return encryptedDecHealRate.value; }
		set { encryptedDecHealRate.value = value; }
	}
	
	public override void	SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);
		fMaxDistVal = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
		// Param2 is a percentage: 30 becomes 0.3, so PreHeal turns a heal of 200 into 200 - 60 =
		// 140.
		fDecHealRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * 0.01f;
	}
	
	public override void Init( ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
	{
		base.Init( rs, InType, strAnim, InOwner, InGC, fSkillLevel);
		TickTime = 2;
		TickTime_AutoAI = 0f;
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
	
	protected override void StartSkill()
	{
	}
	
	public override bool IsSkillAttack()
	{
		return false;
	}
	
	public override bool PreHeal (Unit InHelper, Unit InTarget, ref double fHealAmount, bool IsCritical, Skill sk, Unit BloodSuckTarget)
	{
		fHealAmount = fHealAmount - (fHealAmount * fDecHealRate);
		return true;
	}
	
	protected override void Tick ()
	{
		if (owner.isDied == true)
		{
			RemoveAllTargets();
			return;
		}

		for( int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
		{
			Unit Victim = GC.GetCurrentAreaUnit( i);
			// The target is looked up before the targetability check so that units which became
			// untargetable are also removed.
			Skill.TargetElement TgtElem = FindTarget(Victim);
			if ( Owner.IsCanTarget(Victim, false, true, false, true, false) == false)
			{
				if ( TgtElem != null)
					RemoveTarget(Victim);

				continue;
			}

			float fDist = Vector3.Distance( Owner.GetFeetPosition(), Victim.GetFeetPosition());
			if ( fDist <= fMaxDistVal)
			{
				if ( TgtElem == null)
					AddTarget(Victim, null, EPlayEffectPosition.Feet, true, false);
			}
			else
			{
				if ( TgtElem != null)
					RemoveTarget(Victim);
			}
		}
	}
}
