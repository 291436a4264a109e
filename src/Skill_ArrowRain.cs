/*
 * Attacks every targetable unit in the area, optionally after fDelay. It also plays a falling
 * effect at the average position of targetable units, optionally after fDelayFallEffect. Action
 * first picks as look-at target the unit nearest that average, then Active starts the two steps
 * independently, as coroutines or at once. CalcSkillDamage scales each hit by fDamageRate and
 * plays a per-victim effect. PlayAreaEffect is virtual and can be overridden.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Skill_ArrowRain : Skill
{
	protected float fDamageRate 	{	get	{	return encryptedDamageRate.value;		}	set{ encryptedDamageRate.value = value;	}}
	private static readonly string name_DamageRate = "Skill_ArrowRain";
		
	
    private CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0f);

	protected int iEffectFall;
	protected int iEffectDamage;
	
	protected float fDelay;
	protected float fDelayFallEffect;

	/// <summary>
	/// Reused between casts and cleared each time in SelectEnemy.
	/// </summary>
	List<Unit> enemies = new List<Unit>();

	
	Unit TargetEnemy = null;

	
	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);
		fDamageRate 	= (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1,fSkillLevel)*0.01f;	
		fDelayFallEffect = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2,fSkillLevel);
		int l;
		if (int.TryParse(Res_Skill.Param3, out l))
		{
			iEffectFall = l;	
		}
		PrecacheEffect(iEffectFall,1);
		
		fDelay = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param4,fSkillLevel);
		if (int.TryParse(Res_Skill.Param5, out l))
		{
			iEffectDamage = l;				
		}
		
		if(iEffectDamage >0)
		{
			Singleton<EffectPool>.instance.ForcePrecache(iEffectDamage,3);		
		}
	}
	
	public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
	{
		base.Init(rs,InType, strAnim,InOwner,InGC,fSkillLevel);
		
		TickTime = 0f;
	}
	
	public override bool IsUsableAI()
	{
		if(!base.IsUsableAI())	return false;
		
		return Utility.Math.IsInRandom(0.9f,1f);	
	}
	
	void SelectEnemy()
	{
		TargetEnemy = null;
		enemies.Clear();		
		
		Vector3 pos = Vector3.zero;		
		for(int i=0;i<GC.GetCurrentAreaUnitNum();i++)
		{
			Unit ut = GC.GetCurrentAreaUnit(i);
			
			if(!Owner.IsCanTarget(ut,false,false)) continue;
			
			enemies.Add(ut);
			pos+=ut.GetFeetPosition();
		}
		if(enemies.Count>0)
		{
			// Units at x=0 and x=4 give a centre at x=2, each 2 away. Because of the strict
			// comparison, the first one encountered wins.
			pos/=enemies.Count;
			float fnear = float.MaxValue;
			for(int i=0;i<enemies.Count;i++)
			{
				float d = Vector3.Distance(enemies[i].GetFeetPosition(),pos);
				if(fnear>d)
				{
					fnear = d;
					TargetEnemy = enemies[i];
				}
			}
		}		
	}
	
	public override Unit GetLookatTarget()
	{
		// Null when SelectEnemy found no targetable unit.
		return TargetEnemy;
	}
	
	public override void Action()	
	{
		SelectEnemy();
		
		base.Action();
	}
	
	public override bool Active ()
	{
		if(!base.Active()) return false;			
		
		// The attack and the effect have separate delays. A zero or negative delay runs the step
		// in this call.
		if(fDelay>0)
		{			
			StartCoroutine(DelayAttack());
		}
		else
		{
			AttackArea();			
		}
		
		if(fDelayFallEffect>0)
		{			
			StartCoroutine(DelayEffect());
		}
		else
		{
			PlayAreaEffect();			
		}
		
		
		return true;
	}
	
	IEnumerator DelayEffect()
	{
		yield return new WaitForSeconds(fDelayFallEffect);
		PlayAreaEffect();
	}
	
	IEnumerator DelayAttack()
	{
		yield return new WaitForSeconds(fDelay);		
		// Units are gathered when the delay ends, not at cast time, so units that appeared or left
		// in the meantime are counted accordingly.
		AttackArea();				
	}

	protected virtual void PlayAreaEffect()
	{
		if(iEffectFall>0)
		{
			// The centre is recomputed here rather than taken from SelectEnemy, so it reflects
			// positions when the effect plays.
			Vector3 pos = Vector3.zero;
			int iNum = 0;		
			for(int i=0;i<GC.GetCurrentAreaUnitNum();i++)
			{
				Unit ut = GC.GetCurrentAreaUnit(i);				
				
				if(!Owner.IsCanTarget(ut,false,false)) continue;	
				
				pos+=ut.GetFeetPosition();
				iNum ++;	
					
			}
			
			Effect fx = Singleton<EffectPool>.instance.GetEffect(iEffectFall, null, false, false, false,0,0);	
			// Plays only when at least one unit was counted, which also avoids dividing by zero.
			if(fx!=null && iNum >0)
			{
				pos/=(float)iNum;
				fx.PlayEffect(pos);
			}
		}
	}
	
	void AttackArea()
	{
		for(int i=0;i<GC.GetCurrentAreaUnitNum();i++)
		{
			Unit ut = GC.GetCurrentAreaUnit(i);				
			
			if(!Owner.IsCanTarget(ut,false,true)) continue;					
			
			// Each unit gets its own projectile, or a direct attack with factor 1.
			if(Res_Skill.BulletResID >0)
			{
				Projectile p = Singleton<ProjectilePool>.instance.GetProjectile(Res_Skill.BulletResID);				
				p.Play(Owner,ut,Owner.GetSkillEventBoneLocation(0),this,Projectile.EDamageType.NormalDamage);
			}
			else
			{
				GC.Attack(Owner,ut,this,1f);	
			}
		}
	}

	public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep,ref float fOrigDamage)
	{
		fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim,fDamageRate, out iStep);
				
		// A hit effect is played only for a positive id and a non-null pooled instance.
		if(iEffectDamage>0)
		{
			Effect fx = Singleton<EffectPool>.instance.GetEffect(iEffectDamage, Victim.thisGameObject, true, false, true,0,0);			
			if(fx != null)
			{
				fx.PlayEffect(Victim.GetCenterPosition());
			}
		}
		return true;
	}
}
