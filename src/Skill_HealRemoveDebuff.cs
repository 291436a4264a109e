/*
 * A group support skill that first removes debuffs from every unit the owner can target in the
 * current area and then heals them after a delay. Active plays the optional skill effect on each
 * unit, passes iRemoveDebuffCount to RemoveDebuff_Random, and shows a purify effect when that call
 * reports a removal. It then starts DelayHealRoutinue. The coroutine heals by a percentage of one
 * of the owner's stats, chosen by iStatType, and scans the area again once the delay ends.
 * IsUsableAI uses the skill more often the more allies are below 75% health.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

public class Skill_HealRemoveDebuff : Skill
{
	private static readonly string name_HealRate="SHealRate";
	private static readonly string name_RemoveDebuffCount="SRemoveDebuffCount";
	private CryptoFloat encryptedHealRate = new CryptoFloat( name_HealRate , 0.0f );
	private CryptoFloat encryptedRemoveDebuffCount = new CryptoFloat( name_RemoveDebuffCount , 0.0f );
	private float fHealRate { get{ return encryptedHealRate.value; } set{ encryptedHealRate.value = value; } }
	/// <summary>
	/// The count is stored as a CryptoFloat and cast back to int when read, which drops any
	/// fraction.
	/// </summary>
	private int iRemoveDebuffCount { get{ return (int)encryptedRemoveDebuffCount.value; } set{ encryptedRemoveDebuffCount.value = value; } }
	
	private int iStatType; // 0:Atk , 1:DEF , 2:MaxHP
	
	private int iEffectSkill=0;
	private float fDelayHealTime=0.0f;
	public override void SetParameters( float fSkillLevel )
	{
		base.SetParameters( fSkillLevel );
		
		fHealRate = (float)Utility.MathEvaluator.Evaluate( Res_Skill.Param1 , fSkillLevel ) * 0.01f;
		
		// int.Parse throws if Param2 is not an integer. Values outside 0 to 2 make the heal amount
		// 0.
		iStatType = int.Parse( Res_Skill.Param2 );
		iRemoveDebuffCount = (int)Utility.MathEvaluator.Evaluate( Res_Skill.Param3 , fSkillLevel );
		
		int iVal=0;
		if( int.TryParse( Res_Skill.Param4 , out iVal ) )
		{
			this.iEffectSkill = iVal;
		}
		PrecacheEffect( iEffectSkill , 3 );
		
		float fVal=0.0f;
		// The invariant culture means Param5 is read with a dot as the decimal separator whatever
		// the device locale. If parsing fails, the delay stays 0.
		if( float.TryParse( Res_Skill.Param5 , NumberStyles.Float, CultureInfo.InvariantCulture, out fVal ) )
		{
			this.fDelayHealTime = fVal;
		}
		
		// Effect 1024 is precached three times alongside the skill effect.
		Singleton<EffectPool>.instance.ForcePrecache( 1024 , 3 );
	}
	public override void Init( ResSkill rs , Skill.ESkillType InType , string strAnim ,
	                          Unit InOwner , GameController InGC , float fSkillLevel )
	{
		base.Init( rs , InType , strAnim , InOwner , InGC , fSkillLevel );
		
		TickTime = 0.0f;
		TickTime_AutoAI = 0.3f;
	}
	public override bool Active()
	{
		if( base.Active() == false )
			return false;
		
		int iCurRD = this.iRemoveDebuffCount;
		
		for( int i=0 ; i < GC.GetCurrentAreaUnitNum() ; i++ )
		{
			Unit AllyUnit = GC.GetCurrentAreaUnit( i );
			if( Owner.IsCanTarget( AllyUnit , true , true , false , true , false ) == false )
				continue;
			
			if( iEffectSkill > 0 )
			{
				Effect effSkill = Singleton<EffectPool>.instance.GetEffect(
					iEffectSkill , AllyUnit.thisGameObject , true , false , true , 0.0f , 0.0f );
				if( effSkill != null )
					effSkill.PlayEffect( AllyUnit.GetFeetPosition() );
			}
			
			bool bRemove = AllyUnit.RemoveDebuff_Random( iCurRD );
			if( bRemove )
			{
				Skill.EPlayEffectPosition pep;
				Effect eff = Singleton<EffectPool>.instance.CreateEffect( EffectNumber.eFX.Purify , AllyUnit , out pep );
				if( eff != null )
					eff.PlayEffect( AllyUnit , pep );
			}
		}
		
		StartCoroutine( DelayHealRoutinue() );
		
		return true;
	}
	IEnumerator DelayHealRoutinue()
	{
		// Waits one frame before the delay, so even a zero delay heals after Active has returned.
		yield return null;
		
		yield return new WaitForSeconds( fDelayHealTime );
		
		double dHealAmount = 0.0;
		// The heal uses the owner's stat, worked out once for every ally. For example, attack 300
		// and a rate of 0.25 heal each ally by 75.
		switch( iStatType )
		{
		case 0:
			dHealAmount = Owner.GetAttackPower() * fHealRate;
			break;
		case 1:
			dHealAmount = Owner.GetDefense() * fHealRate;
			break;
		case 2:
			dHealAmount = Owner.GetMaxHP() * fHealRate;
			break;
		}
		
		// The ally list is read again after the delay, so units that arrived or became
		// untargetable during the wait are handled by the new scan.
		for( int i=0 ; i < GC.GetCurrentAreaUnitNum() ; i++ )
		{
			Unit AllyUnit = GC.GetCurrentAreaUnit( i );
			if( Owner.IsCanTarget( AllyUnit , true , true , false , true , false ) == false )
				continue;
			
			if( dHealAmount > 0.0 )
			{
				// Heal
				GC.Heal( Owner , AllyUnit , dHealAmount , this , null );
				
				Skill.EPlayEffectPosition pep;
				Effect effHeal = Singleton<EffectPool>.instance.CreateEffect( EffectNumber.eFX.Heal , AllyUnit , out pep );
				if( effHeal != null )
					effHeal.PlayEffect( AllyUnit , pep );
			}
		}
	}
	public override bool IsUsableAI()
	{
		if( base.IsUsableAI() == false )
			return false;
		
		// The AI uses the skill only when IsNoneOrSameProperty accepts the owner's current target.
		if( IsNoneOrSameProperty( Owner.unitTarget ) == false )
			return false;
		
		// HP가 75% 미만인 아군 수에 따라 확률로 사용한다.
		int iCount=0;
		float fRatio = 0.75f;
		for( int i=0 ; i < GC.GetCurrentAreaUnitNum() ; i++ )
		{
			Unit ut = GC.GetCurrentAreaUnit( i );
			if( Owner.IsCanTarget( ut , true , true , false , true , false ) == false )
				continue;
			
			// For example, 600 HP out of 1000 is 0.6, so the ally counts. 750 out of 1000 is
			// exactly 0.75 and does not.
			if( ut.GetHP() / ut.GetMaxHP() >= fRatio )
				continue;
			
			++iCount;
		}
		// Two or more hurt allies roll with 0.7 and exactly one rolls with 0.4. With none, the AI
		// does not use the skill.
		if( iCount >= 2 )
			return Utility.Math.IsInRandom( 0.7f , 1.0f );
		else if( iCount >= 1 )
			return Utility.Math.IsInRandom( 0.4f , 1.0f );
		
		return false;
	}
}
