/*
 * Heals the unit that owns this skill's owner by a percentage of that unit's attack power, with a
 * heal effect, whenever Active succeeds.
 */
using UnityEngine;

public class Skill_HealSummoner : Skill
{
	private static readonly string name_HealRate="Skill_HealSummoner";
	private CryptoFloat encryptedRecoveryRate = new CryptoFloat( name_HealRate , 0.0f );
	private float fHealRate { get{ return encryptedRecoveryRate.value; } set{ encryptedRecoveryRate.value = value; } }
	
	private int iEffectHeal=0;
	public override void SetParameters( float fSkillLevel )
	{
		base.SetParameters( fSkillLevel );
		
		this.fHealRate = (float)Utility.MathEvaluator.Evaluate( Res_Skill.Param1 , fSkillLevel ) * 0.01f;
	}
	public override void Init( ResSkill rs , Skill.ESkillType InType , string strAnim ,
	                          Unit InOwner , GameController InGC , float fSkillLevel )
	{
		base.Init( rs , InType , strAnim , InOwner , InGC , fSkillLevel );
		
		TickTime = 0.0f;
	}
	public override bool Active()
	{
		// The check comes before base.Active, so without an owner the base activation never runs.
		if( Owner.GetOwner() == null ) // 주인이 날라가면 패스
			return false;
		
		if( base.Active() == false )
			return false;
		
		// For example, Param1 of 30 gives a rate of 0.3, so an owner with 400 attack is healed by
		// 120.
		double dHealAmount = Owner.GetOwner().GetAttackPower() * fHealRate;
		if( dHealAmount > 0 )
		{
			GC.Heal( Owner , Owner.GetOwner() , dHealAmount , this , null );
			
			Skill.EPlayEffectPosition pep;
			Effect effHeal = Singleton<EffectPool>.instance.CreateEffect( EffectNumber.eFX.Heal , Owner.GetOwner() , out pep );
			if( effHeal != null )
				effHeal.PlayEffect( Owner.GetOwner() , pep );
		}
		
		return true;
	}
}
