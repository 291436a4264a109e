/*
 * A passive counter skill. When the owner is hit by crowd control and both the cooldown and a
 * random roll allow it, the skill strikes the owner of the skill that caused the crowd control and
 * calls in a pre-spawned minion beside that unit. SetParameters creates the minion once and hides
 * it. StartSkill puts the owner in the target list, and EnterUnit and LeaveUnit hook and unhook
 * the owner's crowd-control delegate. delegate_CrowdControl stores the attacker and calls Action,
 * Active delivers the hit, and CalcSkillDamage scales the damage and calls DoSummon. Tick drops
 * the minion once its summon time has passed.
 */
using UnityEngine;
using System.Collections;

public class Skill_HawkAmbush : Skill
{
	private int iSummonIndex;
	private Minion utSummon = null;
	private CryptoFloat encryptedPlayRate = new CryptoFloat( name_PlayRate , 0.0f );
	private CryptoFloat encryptedDamageRate = new CryptoFloat( name_DamageRate , 0.0f );
	private CryptoFloat encryptedForSeconds = new CryptoFloat( name_ForSeconds , 0.0f );
	public static readonly string name_PlayRate = "HawkAmbush_PlayRate";
	public static readonly string name_DamageRate = "HawkAmbush_DamageRate";
	private static readonly string name_ForSeconds = "HawkAmbush_Seconds";
	private float fPlayRate { get{ return encryptedPlayRate.value; } set{ encryptedPlayRate.value = value; } }
	private float fDamageRate { get{ return encryptedDamageRate.value; } set{ encryptedDamageRate.value = value; } }
	private float fForSeconds { get{ return encryptedForSeconds.value; } set{ encryptedForSeconds.value = value; } }
	private float fDashSpeed = 10.0f;
	private bool bUseOwnerAttackPower=false;
	public override void SetParameters( float fSkillLevel )
	{
		base.SetParameters( fSkillLevel );
		
		this.fPlayRate		 = (float)Utility.MathEvaluator.Evaluate( Res_Skill.Param1 , fSkillLevel ) * 0.01f;
		this.fDamageRate	 = (float)Utility.MathEvaluator.Evaluate( Res_Skill.Param2 , fSkillLevel ) * 0.01f;
		this.fForSeconds	 = (float)Utility.MathEvaluator.Evaluate( Res_Skill.Param3 , fSkillLevel );
		// int.Parse throws if Param4 is not an integer. Param5 is optional, and only the value 1
		// enables bUseOwnerAttackPower.
		this.iSummonIndex = int.Parse( Res_Skill.Param4 );
		if( string.IsNullOrEmpty( Res_Skill.Param5 ) == false )
			this.bUseOwnerAttackPower = int.Parse( Res_Skill.Param5 ) == 1 ? true : false;
		
		// Effect 3108 is the one DelayDisappear plays when the minion leaves.
		Singleton<EffectPool>.instance.ForcePrecache( 3108 , 1 );
		
		// The minion is created once here rather than on each use. Spawn(false) keeps it out of
		// play until DoSummon brings it in.
		utSummon = (Minion)GC.Spawn( iSummonIndex , Owner.GetTeamIndex() , ResCreature.eType.Minion , Vector3.zero , Quaternion.identity , Owner , this );
		utSummon.Spawn( false );
		utSummon.userOwnerAttackPower = bUseOwnerAttackPower;
	}
	public override void Init( ResSkill rs , Skill.ESkillType InType , string strAnim ,
	                          Unit InOwner , GameController InGC , float fSkillLevel )
	{
		base.Init( rs , InType , strAnim , InOwner , InGC , fSkillLevel );
		
		TickTime = 0.5f; // 0.5초에 한번씩 체크한다.
		TickTime_AutoAI = 0.0f;
	}
	protected override void StartSkill()
	{
		// The FindTarget check stops the owner from being added a second time.
		if( FindTarget(Owner) == null )
			AddTarget( Owner , null , Skill.EPlayEffectPosition.Feet , true , false );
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
	public override bool EnterUnit( Unit ut )
	{
		if( base.EnterUnit( ut ) == false )
			return false;
		
		if( ut == Owner )
		{
			ut.delegate_CrowdControl += delegate_CrowdControl;
		}
		return true;
	}
	public override void LeaveUnit( Unit ut )
	{
		base.LeaveUnit( ut );
		
		if( ut == Owner )
		{
			ut.delegate_CrowdControl -= delegate_CrowdControl;
			return;
		}
		
		// Unity cannot start a coroutine on an inactive GameObject, so in that case the unit is
		// despawned at once instead of fading out.
		if( gameObject.activeSelf == false )
		{
			ut.Spawn( false );
			return;
		}
		
		coroutine = DelayDisappear( ut );
		StopCoroutine( coroutine );
		StartCoroutine( coroutine );
	}
	
	private bool delegate_CrowdControl( Unit Victim , Skill sk , float time )
	{
		if( IsUsableCoolTime() )
		{
			// The roll is made only when the cooldown is ready. A failed roll ends the handler
			// without a counterattack.
			if( Utility.Math.IsInRandom( fPlayRate , 1.0f ) == false ) // 확율로 못 킬 수도 있다.
				return false;
			
			if( Owner.IsCanTarget( Victim , true , false , true , true , false ) )
			{
				// The attacker is the owner of the skill that applied the crowd control. Action
				// and Active both return early if this has not been set.
				utCCAttacker = sk.owner;
				Action();
			}
		}
		// Returns false on every path, whether or not a counterattack was made.
		return false;
	}
	
	private Unit utCCAttacker;
	public override void Action()
	{
		if( utCCAttacker == null )
			return;
		
		base.Action();
	}
	public override bool Active()
	{
		if( base.Active() == false )
			return false;
		
		if( utCCAttacker == null || utSummon == null )
			return false;
		
		// If the skill has a bullet resource, the hit comes from a projectile fired from the
		// owner's first skill-event bone. Otherwise it is a direct attack at rate 1.0.
		if( Res_Skill.BulletResID > 0 )
		{
			Projectile bullet = Singleton<ProjectilePool>.instance.GetProjectile( Res_Skill.BulletResID );
			bullet.Play( Owner , utCCAttacker , Owner.GetSkillEventBoneLocation( 0 ) , this , Projectile.EDamageType.NormalDamage , 0.0f , 0.0f , 1.0f , null , 0.0f );
		}
		else
		{
			GC.Attack( Owner , utCCAttacker , this , 1.0f );
		}
		
		return true;
	}
	public override bool CalcSkillDamage( Unit Attacker , Unit Victim , ref float fDamage , ref bool IsCritical , ref bool bEvasion ,
	                                     out int iStep , ref float fOrigDamage )
	{
		// For example, a Param2 of 150 gives fDamageRate 1.5, which is passed with the victim to
		// GetSkillDamageRate_AddedProperty. The summon follows every damage calculation for this
		// skill.
		fDamage = fDamage * GetSkillDamageRate_AddedProperty( Victim , fDamageRate , out iStep );
		
		DoSummon(); // 소환시키고
		
		return true;
	}
	
	Vector3 GetSpawnPosition()
	{
		Vector3 vStartPos = utCCAttacker.GetFeetPosition();
		
		Vector3 vPos = Vector3.zero;
		float fRange = 10.0f;
		// Looks for a free position within 10 units of the attacker. If none is found, it uses a
		// point half a unit to the attacker's right.
		if( Owner.GetNearestPositionTarget( vStartPos , ref vPos , fRange , true , true ) )
			vStartPos = vPos;
		else
			vStartPos = utCCAttacker.GetFeetPosition() + utCCAttacker.tr.right * 0.5f;
		
		vStartPos.y += 0.2f; // 바닥이 지저분해서 조금 뛰운다
		
		return vStartPos;
	}
	private void DoSummon()
	{
		// The minion is moved and respawned only if it is hidden or dead. A live minion stays
		// where it is but still gets full HP back.
		if( utSummon.isSpawn == false || utSummon.isDied == true )
		{
			utSummon.SetPosition( GetSpawnPosition() );
			utSummon.Spawn( true );
			utSummon.ResetScale();
		}
		
		// 풀피로 복구
		utSummon.SetHP( utSummon.GetMaxHP() );
		
		AddTarget( utSummon , null , Skill.EPlayEffectPosition.Feet , false , true );
	}
	
	IEnumerator coroutine;
	IEnumerator DelayDisappear( Unit ut )
	{
		Effect eff = Singleton<EffectPool>.instance.GetEffect( 3108 , ut.thisGameObject , true , false , true , 0.0f , 0.0f );
		if( eff != null )
			eff.PlayEffect( ut.GetFeetPosition() );
		
		ut.TransformScale( Skill_Summon.fDiableScale );
		
		yield return new WaitForSeconds( Unit.BlendScaleLength );
		
		// If DoSummon added the unit back during the wait, the shrink is undone. Otherwise the
		// unit is despawned.
		if( FindTarget( ut ) != null )
		{
			ut.TransformScale( Skill_Summon.fInverseDiableScale );
		}
		else
			ut.Spawn( false );
	}
	protected override void Tick()
	{
		// When the owner is dead or not spawned, every target is dropped, including the owner
		// itself.
		if( owner.isDied || owner.isSpawn == false )
		{
			RemoveAllTargets();
			return;
		}
		
		for( int i=0 ; i < Targets.Count ; )
		{
			if( Targets[i].Target == Owner ) // 주인은 날리지 않는다.
			{
				++i;
				continue;
			}
			
			// The owner never expires. Other targets expire GetSummonTime(fForSeconds) seconds
			// after their StartTime.
			if( Targets[i].StartTime + GetSummonTime(fForSeconds) < Time.time )
			{
				// A successful removal shifts the next entry into index i, so i is not increased.
				if( RemoveTarget( Targets[i].Target ) )
					continue; // 컨텍이 폭파될 수 있으니...
			}
			
			++i;
		}
	}
}
