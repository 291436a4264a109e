/*
 * Raises a directional shield for the owner. Action turns the owner toward the centre of the
 * targetable units. Active fixes the shield direction from the owner's facing, spawns the shield
 * effect, starts a coroutine that sweeps a push plane forward, and sets the end time. While the
 * shield lasts, Tick sorts area units by which side of the shield plane they stand on: allies
 * behind it become targets of this skill, and enemies behind it go into BehindEnemies, whose hits
 * TakeDamage leaves unreduced. When the owner dies or time runs out, Tick clears the targets and
 * all shield state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Utility;

public class Skill_GyeolgyeofIron : Skill
{
    private static readonly string name_ShieldSeconds = "ShieldSeconds_GI";
    private CryptoFloat encryptedShieldSeconds = new CryptoFloat(name_ShieldSeconds, 0f);
    private float fShieldSeconds
    {
        get { return encryptedShieldSeconds.value; }
        set { encryptedShieldSeconds.value = value; }
    }

    private static readonly string name_DecDamageRate = "DecDamageRate_GI";
    private CryptoFloat encryptedDecDamageRate = new CryptoFloat(name_DecDamageRate, 0f);
    private float fDecDamageRate
    {
        get { return encryptedDecDamageRate.value; }
        set { encryptedDecDamageRate.value = value; }
    }

    private static readonly string name_Resist                 = "Resist_GI";                // 강인(기절, 빙결, 석화, 마비)
    private CryptoFloat encryptedResist = new CryptoFloat( name_Resist, 0f );
    private float fResistCC
    {
        get { return encryptedResist.value; }
        set { encryptedResist.value = value; }
    }

    private static readonly string name_DebuffResist           = "DebuffResist_GI";         // 내성(저주, 공포, 이감)
    private CryptoFloat encryptedDebuffResist = new CryptoFloat( name_DebuffResist, 0f );
    private float fDebuffResist
    {
        get { return encryptedDebuffResist.value; }
        set { encryptedDebuffResist.value = value; }
    }

    /// <summary>
    /// Effect pool index of the shield visual, precached once in SetParameters and fetched in
    /// CreateShield.
    /// </summary>
    private const int iEffIndex_Shield = 3540;
    private Vector3 vShieldForwardDir;
    /// <summary>
    /// Sideways offset along the owner's right axis, added to both the shield point and the sweep
    /// base. Right and forward are taken from the same transform in the same frame, so the offset
    /// is perpendicular to vShieldForwardDir and changes none of the dot-product side tests.
    /// </summary>
    private const float fArea = 100f;
    private float ForwardDistance = 3f;
    private float BackDisatance = 2f;
    private Vector3 vShieldRight;
    /// <summary>
    /// Zero while no shield is up; Tick uses a positive value to turn the effect off only once.
    /// </summary>
    private float fEndTime;
    private Effect FX_Shield;
    private static readonly string name_DamageRate = "DamageRate_GI";
    private CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0f);
    private float fDamageRate
    {
        get { return encryptedDamageRate.value; }
        set { encryptedDamageRate.value = value; }
    }

    /// <summary>
    /// Also true while fEndTime is 0, so before the first Active, Tick keeps taking its clearing
    /// branch.
    /// </summary>
    private bool isEnd
    {
        get { return fEndTime < Time.time; }
    }

    /// <summary>
    /// Enemies currently behind the shield plane, maintained by Tick; TakeDamage skips the
    /// reduction for attackers in this list.
    /// </summary>
    private List<Unit> BehindEnemies = new List<Unit>();
    /// <summary>
    /// Units already attacked during the current sweep, so each takes one hit per sweep even though
    /// its momentum is set every frame.
    /// </summary>
    private List<Unit> HitUnits = new List<Unit>();

    #region Public_Methods
    /// <summary>
    /// Params 2–4 and 7 are percentages turned into fractions, so 30 becomes 0.3; params 1, 5 and 6
    /// are seconds and distances used as they are.
    /// </summary>
    public override void SetParameters( float fSkillLevel )
    {
        base.SetParameters( fSkillLevel );
        fShieldSeconds      = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
        fDecDamageRate      = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * 0.01f; // 받는 피해량x% 감소
        fResistCC          = (float)Utility.MathEvaluator.Evaluate( Res_Skill.Param3, fSkillLevel ) * 0.01f; // CC기 내성 x% 증가
        fDebuffResist       = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel) * 0.01f;   // 디버프 내성 x% 증가
        ForwardDistance     = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param5, fSkillLevel);
        BackDisatance       = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param6, fSkillLevel);
        fDamageRate         = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param7, fSkillLevel) * 0.01f;
        Singleton<EffectPool>.instance.ForcePrecache(iEffIndex_Shield, 1);
    }

    public override bool IsUsableAI()
    {
        if ( !base.IsUsableAI() )
        {
            return false;
        }

        return Utility.Math.IsInRandom( 0.9f, 1f );
    }

    /// <summary>
    /// 스킬 시전시 액션에 의해서 호출됨.
    /// </summary>
    public override void Action()
    {
        base.Action();
        Vector3 vLookats = Vector3.zero;
        int iCount = 0;
        // Sums the feet positions of the targetable units so the owner can face their average;
        // with none, the owner keeps its current facing.
        for( int i=0;i< GC.GetCurrentAreaUnitNum(); i++)
        {
            Unit ut = GC.GetCurrentAreaUnit( i );
            if( !Owner.IsCanTarget( ut, false, true, false, true, false ) )
            {
                continue;
            }
            
            vLookats += ut.GetFeetPosition();
            iCount++;
        }

        if( iCount <= 0 )
        {
            return;
        }
        vLookats /= iCount;
        // Flattens the look point to the owner's height so the turn stays horizontal.
        vLookats.y = Owner.GetFeetPosition().y;
        Owner.SetLookat( vLookats );
        Owner.unitTarget = null;
    }

    /// <summary>
    /// 스킬 발동시에 ActionSkill 에 의해서 호출됨.
    /// </summary>
    public override bool Active()
    {
        if (!base.Active())
        {
            return false;
        }
        // The facing is captured once, before CreateShield and the coroutine read it; the shield
        // keeps this direction even if the owner turns later.
        vShieldForwardDir = Owner.tr.forward;
        CreateShield();
        StartCoroutine( DoKnockbackEnemies());
        fEndTime = Time.time + fShieldSeconds;
        return true;
    }

    public override bool TakeDamage(Unit Attacker, Unit Victim, ref float fDamage, bool IsCritical, Skill sk, bool bEvasion, bool bPiercing, ref float fOriDamage, bool isDirectly )
    {
        // Hits from enemies standing behind the shield pass through unchanged.
        if( ExistBehindEnemiesList( Attacker ) )
        {
            return true;
        }
        // Reduction is based on the original damage: with 1000 original damage and fDecDamageRate
        // 0.3, 300 is subtracted.
        fDamage -= fOriDamage * fDecDamageRate;

        return true;
    }
    #endregion

    #region Private_Methods
    IEnumerator DoKnockbackEnemies()
    {
        HitUnits.Clear();
        Vector3 vBase = Owner.GetFeetPosition() + ( Owner.tr.right * fArea );
        // The push plane starts BackDisatance behind the base and ends ForwardDistance ahead of
        // it, both along the fixed shield direction.
        Vector3 vMoveStart = (( -1f * vShieldForwardDir ) * BackDisatance) + vBase;
        Vector3 vMoveEnd = ( vShieldForwardDir * ForwardDistance) + vBase;

        // The sweep begins 0.7 seconds after activation.
        yield return new WaitForSeconds( 0.7f );
        while ( true)
        {
            bool HasBehind = false;
            for ( int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
            {
                Unit ut = GC.GetCurrentAreaUnit( i );
                if( !Owner.IsCanTarget( ut, false, true, false, true, false ) )
                {
                    continue;
                }

                Vector3 vTargetDir = ut.GetFeetPosition() - vMoveStart;
                // A negative dot product means the unit stands behind the moving plane, so the
                // plane pushes it forward.
                float fBehindDot = Vector3.Dot( vShieldForwardDir, vTargetDir );
                if( fBehindDot < 0 )
                {
                    DoKnockbackMomentum( ut );
                    HasBehind = true;
                }
            }

            // The sweep stops only once the plane has reached its end and no unit is left behind
            // it; until then, units at the end are still pushed every frame.
            if( vMoveStart == vMoveEnd && !HasBehind )
            {
                HitUnits.Clear();
                yield break;
            }

            if( vMoveStart != vMoveEnd )
            {
                // The plane moves 20 units per second: with BackDisatance 2 and ForwardDistance 3,
                // the 5-unit sweep takes 0.25 seconds.
                vMoveStart = Vector3.MoveTowards( vMoveStart, vMoveEnd, Time.deltaTime * 20f );
            }
            yield return null;
        }
        
    }

    /// <summary>
    /// Returns zero, while DoKnockbackMomentum calls base.GetMomentum directly to get the push
    /// force.
    /// </summary>
    public override float GetMomentum( float fVictimWeight )
    {
        return 0;
    }

    private void DoKnockbackMomentum( Unit Victim)
    {
        // A non-positive force means no push and no attack for this unit.
        float fKnockbackForce = base.GetMomentum( Victim.weight);
        if( fKnockbackForce <= 0 )
        {
            return;
        }
        Victim.momentum = vShieldForwardDir * fKnockbackForce;
        for( int i=0;i< HitUnits.Count; i++)
        {
            if( HitUnits[ i ] == Victim )
            {
                return;
            }
        }
        HitUnits.Add( Victim );

        // The attack's damage is scaled in CalcSkillDamage.
        GC.Attack( Owner, Victim, this, 1f );
    }

    public override bool CalcSkillDamage( Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage )
    {
        // Scales the sweep hit by fDamageRate through GetSkillDamageRate_AddedProperty.
        fDamage *= GetSkillDamageRate_AddedProperty( Victim, fDamageRate, out iStep );
        return true;
    }

    protected override void Tick()
    {
        if( owner.isDied || isEnd )
        {
            RemoveAllTargets();
            // The effect is turned off only on the first frame after the shield ends; zeroing
            // fEndTime keeps later frames from repeating it.
            if( fEndTime > 0f )
            {
                TurnOffEffect();
            }
            fEndTime = 0f;
            return;
        }
        for( int i=0;i< GC.GetCurrentAreaUnitNum(); i++)
        {
            Unit ut = GC.GetCurrentAreaUnit( i );
            TargetElement tgElem =  FindTarget( ut );
            // Living allies behind the shield become targets, and allies that leave, or that die,
            // are removed.
            if (!ut.isDied && ut.GetTeamIndex() == Owner.GetTeamIndex() && IsBehindShield(ut) )
            {
                if( tgElem == null )
                {
                    AddTarget( ut, null, EPlayEffectPosition.Feet, false, false );
                }
            }
            else
            {
                if( tgElem != null )
                {
                    RemoveTarget( ut );
                }
            }

            // Enemies behind the shield are added once; those that move in front of it or die are
            // dropped.
            if( !ut.isDied && ut.GetTeamIndex() != Owner.GetTeamIndex() && IsBehindShield(ut))
            {
                if( !ExistBehindEnemiesList(ut) )
                {
                    BehindEnemies.Add( ut );
                }
            }
            else
            {
                if( ExistBehindEnemiesList( ut ) )
                {
                    BehindEnemies.Remove( ut );
                }
            }
        }
    }
    private void CreateShield()
    {
        // The point the shield boundary passes through, 1.5 units ahead of the owner's feet along
        // the shield direction.
        vShieldRight = Owner.GetFeetPosition() + ( Owner.tr.right * fArea ) + ( vShieldForwardDir * 1.5f );
        if (FX_Shield == null)
        {
            FX_Shield = Singleton<EffectPool>.instance.GetEffect( iEffIndex_Shield, Owner.thisGameObject, false, false, false, 0f, 0f );
            if (FX_Shield != null)
            {
                FX_Shield.PlayEffect( Owner.GetFeetPosition(), Quaternion.LookRotation( vShieldForwardDir, Vector3.up ) );
            }
        }
    }

    private bool IsBehindShield(Unit ut )
    {
        // Behind means on the negative side of the plane through vShieldRight, facing
        // vShieldForwardDir.
        float fBehindDot = Vector3.Dot( vShieldForwardDir, ut.GetFeetPosition() - vShieldRight );

        if (fBehindDot < 0)
        {
            return true;
        }

        return false;
    }

    private bool ExistBehindEnemiesList( Unit ut )
    {
        int i = 0;
        for (; i< BehindEnemies.Count; ++i)
        {
            if (BehindEnemies[i] == ut)
            {
                break;
            }
        }
        // The index reaches Count only when no entry matched.
        return i < BehindEnemies.Count;
    }

    private void TurnOffEffect()
    {
        if (FX_Shield != null)
        {
            FX_Shield.TurnOffEffect( 0f, false );
            FX_Shield = null;
        }

        // Resets the direction and both lists, so nothing from this shield carries over to the
        // next activation.
        vShieldForwardDir = Vector3.zero;
        vShieldRight = Vector3.zero;
        HitUnits.Clear();
        BehindEnemies.Clear();
    }

    public override float GetAddResistDebuff_Value( Unit ut )
    {
        return fDebuffResist;
    }

    /// <summary>
    /// The same CC resist value is returned for freezing, paralysis, petrifaction, stun, distract,
    /// airborne and oppression.
    /// </summary>
    public override float GetAddResistFreezing_Value( Unit ut )
    {
        return fResistCC;
    }

    public override float GetAddResistParalysis_Value( Unit ut )
    {
        return fResistCC;
    }
    public override float GetAddResistPetrifaction_Value( Unit ut )
    {
        return fResistCC;
    }
    public override float GetAddResistStun_Value( Unit ut )
    {
        return fResistCC;
    }
    public override float GetAddResistDistract_Value( Unit ut )
    {
        return fResistCC;
    }
    public override float GetAddResistAirborne_Value( Unit ut )
    {
        return fResistCC;
    }
    public override float GetAddResistOppression_Value( Unit ut )
    {
        return fResistCC;
    }
    #endregion  
}
