/*
 * A passive heal that fires on the owner's own attacks. After each non-skill attack that is not
 * evaded, once the cooldown allows, it heals up to iHealNum units the owner can target by the flat
 * amount fHealAmount. Candidates are gathered from the current area, sorted with
 * Skill_ChainHeal.CompareLowHPRate, and healed from the front of the list, each with a heal
 * effect. Action is empty, so all the work happens in PostAttack.
 */
using UnityEngine;
using System.Collections.Generic;

public class Skill_HealAcceleration : Skill
{
	protected int iHealNum=5;
	private static readonly string name_Heal="Skill_HealAcceleration_Heal";
	private CryptoFloat encryptedHealAmount = new CryptoFloat( name_Heal , 0.0f );
	protected float fHealAmount{ get{ return encryptedHealAmount.value; } set{ encryptedHealAmount.value = value; } }
	private List<Unit> units = new List<Unit>();
	
	public override void SetParameters( float fSkillLevel )
	{
		base.SetParameters( fSkillLevel );
		
		// Param1 is cast to int, which drops any fraction: 4.7 becomes 4. Param2 is used as a flat
		// heal, not a percentage.
		iHealNum = (int)Utility.MathEvaluator.Evaluate( Res_Skill.Param1 , fSkillLevel );
		fHealAmount = (float)Utility.MathEvaluator.Evaluate( Res_Skill.Param2 , fSkillLevel );
	}
	public override void Init( ResSkill rs , Skill.ESkillType InType , string strAnim ,
	                          Unit InOwner , GameController InGC , float fSkillLevel )
	{
		base.Init( rs , InType , strAnim , InOwner , InGC , fSkillLevel );
		
		TickTime = 0.0f;
		TickTime_AutoAI = 0.0f;
	}
	public override void Action()
	{
	}
	public override bool IsUsable()
	{
		bool bRV = true;
		return bRV;
	}
	public override bool IsUsableAI()
	{
		bool bRV = true;
		return bRV;
	}
	protected override void StartSkill()
	{
		AddTarget( Owner , null , Skill.EPlayEffectPosition.Feet , true , false );
	}
	public override bool IsSkillAttack()
	{
		return false;
	}
	
	public override bool PostAttack( Unit Attacker , Unit Victim , float fDamage , bool IsCritical , bool bEvasion , bool bPiercing , Skill sk , float fOrigDamage )
	{
		if( Attacker != Owner )
			return true;
		
		if( sk == null || sk.IsSkillAttack() == false ) // 스킬공격은 체크할 필요 없다.
		{
			if( bEvasion == false ) // 회피에 성공하면 체크할 필요 없다,
			{
				if( IsUsableCoolTime() == false ) // 남은 시간이 있다.
					return true;
				
				double dHealAmt = fHealAmount;
				
				units.Clear();
				for( int i=0 ; i < GC.GetCurrentAreaUnitNum() ; i++ )
				{
					Unit utAlly = GC.GetCurrentAreaUnit( i );
					if( Owner.IsCanTarget( utAlly , true , true , false , true , true ) == false )
						continue;
					
					units.Add( utAlly );
				}
				
				if( units.Count > 0 )
				{
					units.Sort( Skill_ChainHeal.CompareLowHPRate );
					
					// For example, with iHealNum 5 and only 3 candidates, all 3 are healed. With 8
					// candidates, only the first 5 after sorting are healed.
					int iHealNumber = Mathf.Min( iHealNum , units.Count );
					for( int i=0 ; i < iHealNumber ; i++ )
					{
						// Heal
						GC.Heal( Owner , units[i] , dHealAmt , this , null );
						
						Skill.EPlayEffectPosition pep;
						Effect effHeal = Singleton<EffectPool>.instance.CreateEffect( EffectNumber.eFX.Heal , units[i] , out pep );
						if( effHeal != null )
							effHeal.PlayEffect( units[i] , pep );
					}
					
					// StartTime is set only when at least one unit was healed. An attack with no
					// candidates leaves it unchanged.
					StartTime = Time.time;
				}
			}
		}

		return true;
	}
}
