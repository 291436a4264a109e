/*
 * Gives the owner a self buff whose HP-regen rate scales with its current HP fraction. StartSkill
 * adds the owner as the target, and GetAddHpRegen_Rate returns the HP fraction divided by fHPRate,
 * times fHealRate.
 */
using UnityEngine;

public class Skill_IncTakeHealAmount : Skill {

  private static readonly string name_HPRate = "Skill_IncTakeHealAmount_HPRate";


  private CryptoFloat encryptedHPRate = new CryptoFloat(name_HPRate, 0);

  private float fHPRate
  {
    set { encryptedHPRate.value = value; }
    get { return encryptedHPRate.value; }

  }

  private static readonly string name_HealRate = "Skill_IncTakeHealAmount_HealRate";


  private CryptoFloat encryptedHealRate = new CryptoFloat(name_HealRate, 0);

  private float fHealRate
  {
    set { encryptedHealRate.value = value; }
    get { return encryptedHealRate.value; }

  }

	public override void SetParameters( float fSkillLevel )
	{
		base.SetParameters(fSkillLevel);
		// Both values come in percent and are scaled by 0.01.
		fHPRate     = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1,fSkillLevel)*0.01f;
		fHealRate   = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2,fSkillLevel)*0.01f;
	}

	public override void Init( ResSkill rs,   ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel )
	{
		base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel );
		TickTime = 0.0f;
		TickTime_AutoAI = 0.0f;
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
		AddTarget( Owner,null, EPlayEffectPosition.Feet, true );
	}
	public override bool IsSkillAttack()
	{
		return false;
	}

	
	public override float GetAddHpRegen_Rate( Unit ut )
	{
		// Example: 500 of 1000 HP gives 0.5. With fHPRate 0.1 and fHealRate 0.02, the bonus is 0.5
		// / 0.1 * 0.02 = 0.1, so it falls as HP drops. An fHPRate of 0 makes the float division
		// give infinity or NaN.
		float fRate = (float)(Owner.GetHP()/Owner.GetMaxHP());
		return fRate/fHPRate*fHealRate;
	}

}
