/*
 * Area strike aimed at the centre of every enemy in the current area. Action calls SelectEnemy,
 * which collects the targetable units, averages their feet positions into BombLocation and picks
 * the unit nearest that point as TargetEnemy. If no unit qualifies, the base action is skipped.
 * Active later plays the bomb effect at BombLocation and deals radius damage there, either at once
 * or after fDelayDamage seconds through a coroutine, and CalcSkillDamage scales each hit by
 * fDamageRate.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Utility;

public class Skill_NuclearBomb : Skill
{
	private int iEffectBomb;
    private float fDelayDamage;

    CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0f);
    CryptoFloat encryptedDamageRadius = new CryptoFloat(name_DamageRadius, 0f);

    private static readonly string name_DamageRate = "Skill_Lorddignity_Damage";
    private static readonly string name_DamageRadius = "Skill_Lorddignity_Radius";
    
    private float fDamageRate
    {
        get
        {
            return encryptedDamageRate.value;
        }
        set
        {
            encryptedDamageRate.value = value;
        }
    }
    
    private float fDamageRadius
    {
        get
        {
            return encryptedDamageRadius.value;
        }
        set
        {
            encryptedDamageRadius.value = value;
        }
    }

	private Vector3 BombLocation;
	private List<Unit> enemies = new List<Unit>();
	private Unit TargetEnemy;
	
	public override void SetParameters ( float fSkillLevel )
	{
		base.SetParameters ( fSkillLevel );
		
		// Param1 is a percentage turned into a fraction; Param2 (radius) and Param3 (delay in
		// seconds) are used as evaluated.
		fDamageRate = (float)MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
		fDamageRadius = (float)MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);
        fDelayDamage = (float)MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel);
		int iValue;
		// If Param4 is not an integer, iEffectBomb keeps its previous value, which is 0 on the
		// first call.
		if ( int.TryParse (Res_Skill.Param4, out iValue) == true )
		{
			iEffectBomb = iValue;
		}
		PrecacheEffect ( iEffectBomb, 1 );
	}
	
	public override void Init ( ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel )
	{
		base.Init( rs, InType, strAnim, InOwner, InGC, fSkillLevel );
		TickTime = 0.0f;
	}

	private void SelectEnemy()
	{
		// Both are reset so a call with no valid unit leaves TargetEnemy null, which Action uses
		// to abort.
		TargetEnemy = null;
		enemies.Clear ();
		Vector3 vEnemyCenter = Vector3.zero;
		for ( int i=0; i<GC.GetCurrentAreaUnitNum(); ++i )
		{
			Unit utTarget = GC.GetCurrentAreaUnit(i);
			if (	Owner.IsCanTarget( utTarget, false, false, false, true, false ) == false )
                continue;

            enemies.Add(utTarget);
            vEnemyCenter += utTarget.GetFeetPosition();
		}

        if (enemies.Count > 0)
        {
            // Enemies at x=0 and x=4 give a centre at x=2. Only a strictly smaller distance
            // replaces the pick, so on a tie the earliest unit in the list wins.
            vEnemyCenter /= enemies.Count;

            float MinDist = float.MaxValue;
            for (int i = 0; i < enemies.Count; ++i)
            {
                float fDist = Vector3.Distance(enemies[i].GetFeetPosition(), vEnemyCenter);
                if (MinDist > fDist)
                {
                    MinDist = fDist;
                    TargetEnemy = enemies[i];
                }
            }

            // BombLocation changes only when at least one enemy was found; otherwise it keeps its
            // last value.
            BombLocation = vEnemyCenter;
        }
	}
	
	public override void Action(  )
	{
		SelectEnemy ();
		if ( TargetEnemy == null )
			return;
		base.Action ();
	}
	
	public override Unit GetLookatTarget ()
	{
		return TargetEnemy;
	}

	public override bool Active ()
	{
		if ( base.Active () == false )
			return false;
		
		Effect FX = Singleton<EffectPool>.instance.GetEffect( iEffectBomb );
		if ( FX != null )
		{
			FX.PlayEffect ( BombLocation);
		}

        // A zero or negative delay damages immediately in the same call.
        if (fDelayDamage <= 0.0f)
        {
            GC.AttackRadius(Owner, this, BombLocation, fDamageRadius);
        }
        else
        {
            // The coroutine reads BombLocation when the wait ends, so a SelectEnemy run during the
            // delay moves where the damage lands.
            StartCoroutine(DelayDamage());
        }

		return true;
	}

    IEnumerator DelayDamage()
    {
        yield return new WaitForSeconds(fDelayDamage);
        GC.AttackRadius(Owner, this, BombLocation, fDamageRadius);
    }

	public override bool CalcSkillDamage ( Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage )
	{
		// fDamage is multiplied by what GetSkillDamageRate_AddedProperty returns for this victim
		// and fDamageRate; that call also supplies iStep.
		fDamage = fDamage * GetSkillDamageRate_AddedProperty (Victim, fDamageRate, out iStep);
		return true;
	}
}
