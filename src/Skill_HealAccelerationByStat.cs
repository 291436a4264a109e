/*
 * A variant of the attack-triggered group heal in which each healed unit gets a percentage of one
 * of its own stats. PostAttack handles the owner's non-skill, non-evaded attacks when the cooldown
 * allows: it fills units with targetable units from the current area and calls Action. Active, if
 * the base allows, sorts that list with Skill_ChainHeal.CompareLowHPRate and heals up to iHealNum
 * of them. The units list is the state shared between the two calls, so Active uses whatever
 * PostAttack gathered last.
 */
using UnityEngine;
using System.Collections.Generic;

public class Skill_HealAccelerationByStat : Skill
{
	protected int iHealNum=5;
	ResSkill.eStatType statType=ResSkill.eStatType.Def;
	private static readonly string name_Heal="Skill_HealAccelerationByStat";
	private CryptoFloat encryptedHealAmount = new CryptoFloat( name_Heal , 0.0f );
	protected float fHealAmount{ get{ return encryptedHealAmount.value; } set{ encryptedHealAmount.value = value; } }
	
	public override void SetParameters( float fSkillLevel )
	{
		base.SetParameters( fSkillLevel );
		
		iHealNum = (int)Utility.MathEvaluator.Evaluate( Res_Skill.Param1 , fSkillLevel );
		// Param2 is a percentage, so 10 becomes 0.1.
		fHealAmount = (float)Utility.MathEvaluator.Evaluate( Res_Skill.Param2 , fSkillLevel ) * 0.01f;
		// Param3 names the stat and is parsed into eStatType. The stat used is the one chosen
		// here.
		statType = Utility.Game.ParseToEnum<ResSkill.eStatType>( Res_Skill.Param3 , true );
	}
	public override void Init( ResSkill rs , Skill.ESkillType InType , string strAnim ,
	                          Unit InOwner , GameController InGC , float fSkillLevel )
	{
		base.Init( rs , InType , strAnim , InOwner , InGC , fSkillLevel );
		
		TickTime = 0.0f;
		TickTime_AutoAI = 0.0f;
		
		// With this flag off, the skill does not apply the global cooldown.
		bSetGlobalCoolTime = false; // GlobalCoolTime 무시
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
	
	public override bool Active()
	{
		if( base.Active() == false )
			return false;
		
		if( units.Count > 0 )
		{
			units.Sort( Skill_ChainHeal.CompareLowHPRate );
			// For example, with a Def stat, defense 200 and rate 0.1 heal 20. Each unit uses its
			// own defense, so tougher units get larger heals.
			int iHealNumber = Mathf.Min( iHealNum , units.Count );
			for( int i=0 ; i < iHealNumber ; i++ )
			{
				double dHealAmt = 0.0;
				// An eStatType not listed below leaves dHealAmt at 0, and GC.Heal is still called
				// with that amount.
				switch( statType )
				{
				case ResSkill.eStatType.Atk:
					dHealAmt = units[i].GetAttackPower() * fHealAmount;
					break;
				case ResSkill.eStatType.AtkSpd:
					dHealAmt = CalculateGameManager.instance.GetCalculateGame().GetAttackSpeed( units[i] ) * fHealAmount;
					break;
				case ResSkill.eStatType.Def:
					dHealAmt = units[i].GetDefense() * fHealAmount;
					break;
				case ResSkill.eStatType.HitRating:
					dHealAmt = units[i].GetHitRating() * fHealAmount;
					break;
				case ResSkill.eStatType.MaxHP:
					dHealAmt = units[i].GetMaxHP() * fHealAmount;
					break;
				}
				
				// Heal
				GC.Heal( Owner , units[i] , dHealAmt , this , null );
				
				Skill.EPlayEffectPosition pep;
				Effect effHeal = Singleton<EffectPool>.instance.CreateEffect( EffectNumber.eFX.Heal , units[i] , out pep );
				if( effHeal != null )
					effHeal.PlayEffect( units[i] , pep );
			}
		}
		
		return true;
	}
	
	private List<Unit> units = new List<Unit>();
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
				
				// The list is rebuilt on every qualifying attack before Action, so Active never
				// heals units from an earlier scan.
				units.Clear();
				for( int i=0 ; i < GC.GetCurrentAreaUnitNum() ; i++ )
				{
					Unit utAlly = GC.GetCurrentAreaUnit( i );
					if( Owner.IsCanTarget( utAlly , true , true , false , true , true ) == false )
						continue;
					
					units.Add( utAlly );
				}
				
				Action();
			}
		}
		
		return true;
	}
}
