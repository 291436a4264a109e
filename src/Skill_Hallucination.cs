/*
 * A timed zone skill. Action centres the zone on the mean feet position of the units the owner can
 * target. For fForSecond seconds, Tick keeps every living unit within fRadius of that point in the
 * target list and heals the ones on the owner's team every fHealTick seconds. While the zone runs,
 * the rating getters give same-team units a flat bonus and PreHeal reduces heals on units of other
 * teams. Init and the expiry path both go through DeActiveSkill, which sets both timers to zero;
 * Tick treats zero as inactive.
 */
using UnityEngine;

public class Skill_Hallucination : Skill
{
	/// <summary>
	/// Effect id read from Param7. It stays 0 when Param7 is not an integer, and 0 also leaves
	/// vEffectScale at its default of one.
	/// </summary>
	private int iSkillEffect=0;
	Effect Eff=null;
	/// <summary>
	/// Zone centre set in Action. Tick measures the radius from this point, and TurnOnEffect plays
	/// the effect here.
	/// </summary>
	Vector3 vStandardPos=Vector3.zero;
	private static readonly string strRadius="Skill_Hallucination_strRadius";
	private static readonly string strForSecond="Skill_Hallucination_strForSecond";
	private static readonly string strHealTick="Skill_Hallucination_strHealTick";
	private static readonly string strHealRate="Skill_Hallucination_strHealRate";
	private static readonly string strBuffRate="Skill_Hallucination_strBuffRate";
	private static readonly string strEnemyHealDecRate="Skill_Hallucination_strEnemyHealDecRate";
	private CryptoFloat encrypted_Radius = new CryptoFloat( strRadius, 0.0f );
	private float fRadius { get{ return encrypted_Radius.value; } set{ encrypted_Radius.value = value;} }
	private CryptoFloat encrypted_ForSecond = new CryptoFloat( strForSecond, 0.0f );
	private float fForSecond { get{ return encrypted_ForSecond.value; } set{ encrypted_ForSecond.value = value;} }
	private CryptoFloat encrypted_HealTick = new CryptoFloat( strHealTick, 0.0f );
	private float	fHealTick	{ get{ return encrypted_HealTick.value; } set{ encrypted_HealTick.value = value;} }
	private CryptoFloat encrypted_HealRate = new CryptoFloat( strHealRate, 0.0f );
	private float fHealRate { get{ return encrypted_HealRate.value; } set{ encrypted_HealRate.value = value;} }
	private CryptoFloat encrypted_BuffRate = new CryptoFloat( strBuffRate, 0.0f );
	private float fBuffRate { get{ return encrypted_BuffRate.value; } set{ encrypted_BuffRate.value = value;} }
	private CryptoFloat encrypted_EnemyHealDecRate = new CryptoFloat( strEnemyHealDecRate, 0.0f );
	private float fEnemyHealDecRate { get{ return encrypted_EnemyHealDecRate.value; } set{ encrypted_EnemyHealDecRate.value = value;} }
	/// <summary>
	/// Time.time when the zone started. A value of 0 means inactive, and Tick returns at once.
	/// </summary>
	private float fActiveTime=0.0f;
	/// <summary>
	/// Time of the last heal. It moves forward by exactly fHealTick, so heals stay on a fixed
	/// schedule counted from the start.
	/// </summary>
	private float fHealTime=0.0f;
	private Vector3 vEffectScale=Vector3.one;
	public override void Init( ResSkill rs , Skill.ESkillType InType , string strAnim ,
	                          Unit InOwner , GameController InGC , float fSkillLevel )
	{
		base.Init( rs , InType , strAnim , InOwner , InGC , fSkillLevel );
		
		DeActiveSkill();
	}
	public override void SetParameters( float fSkillLevel )
	{
		base.SetParameters( fSkillLevel );
		
		this.fRadius = (float)Utility.MathEvaluator.Evaluate( Res_Skill.Param1 , fSkillLevel );
		
		this.fForSecond = (float)Utility.MathEvaluator.Evaluate( Res_Skill.Param2 , fSkillLevel );
		this.fHealTick	= (float)Utility.MathEvaluator.Evaluate( Res_Skill.Param3 , fSkillLevel );
		// Param4 to Param6 are percentages, so an evaluated 20 becomes 0.2.
		this.fHealRate	= (float)Utility.MathEvaluator.Evaluate( Res_Skill.Param4 , fSkillLevel ) * 0.01f;
		
		this.fBuffRate	= (float)Utility.MathEvaluator.Evaluate( Res_Skill.Param5 , fSkillLevel ) * 0.01f;
		
		this.fEnemyHealDecRate = (float)Utility.MathEvaluator.Evaluate( Res_Skill.Param6 , fSkillLevel ) * 0.01f;
		
		int iVal=0;
		if( int.TryParse( Res_Skill.Param7 , out iVal ) )
		{
			this.iSkillEffect = iVal;
		}
		
		PrecacheEffect( iSkillEffect , 1 );
		
		if( iSkillEffect > 0 && fRadius > 0.0f )
		{
			// A radius of 3 scales the effect to (3,3,3), so its size matches the area Tick
			// checks.
			vEffectScale = Vector3.one * fRadius;
		}
	}
	public override bool IsUsable()
	{
		return base.IsUsable();
	}
	public override bool IsUsableAI()
	{
		bool bRV = false;
		if( base.IsUsableAI() )
		{
			bRV = Utility.Math.IsInRandom( 0.9f , 1.0f );
		}
		return bRV;
	}
	public override void Action()
	{
		vStandardPos = Vector3.zero;
		
		int InCount=0;
		for( int i=0 ; i < GC.GetCurrentAreaUnitNum() ; i++ )
		{
			Unit ut = GC.GetCurrentAreaUnit(i);
			if( Owner.IsCanTarget( ut , false , true , false , true , false ) == false )
				continue;
			
			vStandardPos += ut.GetFeetPosition();
			
			InCount++;
		}
		
		// If no unit can be targeted, the method returns before base.Action and the cast does not
		// go ahead.
		if( InCount <= 0 )
			return;
		
		// For example, two units at x=2 and x=6 give x=4. The height is then replaced with the
		// owner's, so the zone sits on the owner's ground level.
		vStandardPos /= (float)InCount;
		
		vStandardPos.y = Owner.GetFeetPosition().y;
		
		Owner.SetLookat( vStandardPos );
		
		// Clears the owner's current target, because the skill aims at the computed point rather
		// than at a unit.
		Owner.unitTarget = null;
		
		base.Action();
	}
	public override bool Active()
	{
		if( base.Active() == false )
			return false;
		
		fActiveTime = fHealTime = Time.time;
		
		// The old effect is released before a new one is taken, so a recast never leaves two
		// effects attached.
		TurnOffEffect();
		
		TurnOnEffect();
		
		return true;
	}
	private void TurnOffEffect()
	{
		if( Eff != null )
		{
			Eff.TurnOffEffect( 5.0f , true );
			Eff = null;
		}
	}
	private void TurnOnEffect()
	{
		Eff = Singleton<EffectPool>.instance.GetEffect( iSkillEffect , Owner.thisGameObject , false , false , true , 0.0f , 0.0f );
		if( Eff != null )
			Eff.PlayEffectScale( vStandardPos , vEffectScale );
	}
	private void DeActiveSkill()
	{
		RemoveAllTargets();
		
		vStandardPos = Vector3.zero;
		
		// Zeroing both times is what stops Tick until the next Active.
		fActiveTime = fHealTime = 0.0f;
		
		TurnOffEffect();
	}
	protected override void Tick()
	{	
		if( fActiveTime == 0.0f || fHealTime == 0.0f ) // 옵유효성 체크
			return;
		
		if( Owner.isDied ) // 주인이 죽으면 날아간다
		{
			DeActiveSkill();
			return;
		}
		
		// 손님들 갱신
		for( int i=0 ; i < GC.GetCurrentAreaUnitNum() ; i++ )
		{
			Unit ut = GC.GetCurrentAreaUnit(i);
			// A unit that leaves the radius or dies is removed on the same pass. Units still
			// inside are passed to AddTarget again on every Tick.
			if( ut.IsInRadius( vStandardPos , fRadius ) == false || ut.isDied )
			{
				RemoveTarget( ut );
				continue;
			}
			
			AddTarget( ut , null , Skill.EPlayEffectPosition.Feet , false , false );
		}
		
		// If fHealTick is 0, this test passes on every Tick. Otherwise a late Tick heals only once
		// and catches up on later Ticks.
		if( fHealTime + fHealTick <= Time.time )
		{
			// Heal 처리
			
			fHealTime += fHealTick;
			// The heal is based on the owner's attack power, not the target's. For example, attack
			// 500 and a rate of 0.2 heal 100 per tick.
			double dHealAmt = Owner.GetAttackPower() * fHealRate;
			if( dHealAmt > 0.0 )
			{
				for( int i=0 ; i < Targets.Count ; i++ )
				{
					if( Targets[i].Target.GetTeamIndex() != Owner.GetTeamIndex() ) // 적이면 패스
						continue;
					
					GC.Heal( Owner , Targets[i].Target , dHealAmt , this , null );
					
					Skill.EPlayEffectPosition pep;
					Effect effHeal = Singleton<EffectPool>.instance.CreateEffect( EffectNumber.eFX.Heal , Targets[i].Target , out pep );
					if( effHeal != null )
						effHeal.PlayEffect( Targets[i].Target , pep );
				}
			}
		}
		
		// Expiry is checked after the heal, so a heal that falls due on the last Tick still
		// happens.
		if( fActiveTime + fForSecond <= Time.time )
		{
			DeActiveSkill();
			return;
		}
	}
	public override float GetAddHitRate_Rating( Unit ut )
	{
		// Only units on the owner's team get fBuffRate. The other three rating getters follow the
		// same rule.
		if( Owner.GetTeamIndex() != ut.GetTeamIndex() )
			return 0.0f;
		return fBuffRate;
	}
	public override float GetAddEvasion_Rating( Unit ut )
	{
		if( Owner.GetTeamIndex() != ut.GetTeamIndex() )
			return 0.0f;
		return fBuffRate;
	}
	public override float GetAddCriticalStrike_Rating( Unit ut )
	{
		if( Owner.GetTeamIndex() != ut.GetTeamIndex() )
			return 0.0f;
		return fBuffRate;
	}
	public override float GetAddCriticalStrikeRate_Rating( Unit ut )
	{
		if( Owner.GetTeamIndex() != ut.GetTeamIndex() )
			return 0.0f;
		return fBuffRate;
	}
	public override bool PreHeal( Unit Healer , Unit Target , ref double fAmount , bool bIsCritical , Skill sk , Unit BloodSuckTarget )
	{
		if( Owner.GetTeamIndex() == Target.GetTeamIndex() ) // 같은 편이면 패스
			return true;
		
		// 치유량 감소
		fAmount -= fAmount * fEnemyHealDecRate;
		// For example, with a rate of 0.3 a heal of 1000 becomes 700. A rate above 1 would make
		// the amount negative, so it is clamped to 0.
		if( fAmount < 0.0 ) fAmount = 0.0;
		
		return true;
	}
}
