/*
 * Dashes to the enemy with the lowest max HP and applies a timed bleed. Action picks the target
 * through FindTarget. Active moves the owner in front of it and fires a projectile or a direct
 * attack. CalcSkillDamage scales that hit, registers the victim as a skill target with a bleeding
 * effect and shows a damage effect. TakeDamage adds a share of the original damage to each hit it
 * handles, and Tick drops each registered target once fForSeconds have passed since its start
 * time.
 */
using UnityEngine;
using Utility;

public class Skill_HPBleeding : Skill
{
    private static readonly string name_DamageRate = "Skill_HPBleeding_DamageRate";
    private static readonly string name_TickSeconds = "Skill_HPBleeding_TickSeconds";
    private static readonly string name_ForSeconds = "Skill_HPBleeding_Seconds";
    private static readonly string name_TickDamageRate = "Skill_HPBleeding_TickDamageRate";
    private int iEffectDamage;
    private int iEffectBleeding;
    private Unit TargetEnemy;

    private CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0f);
    private float fDamageRate
    {
        get { return encryptedDamageRate.value; }
        set { encryptedDamageRate.value = value; }
    }

    private CryptoFloat encryptedTickSeconds = new CryptoFloat(name_TickSeconds, 0f);
    private float fForSeconds
    {
        get { return encryptedForSeconds.value; }
        set { encryptedForSeconds.value = value; }
    }

    private CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0f);
    private float fTickSeconds
    {
        get { return encryptedTickSeconds.value; }
        set { encryptedTickSeconds.value = value; }
    }

    private CryptoFloat encryptedTickDamageRate = new CryptoFloat(name_TickDamageRate, 0f);
    private float fTickDamageRate
    {
        get { return encryptedTickDamageRate.value; }
        set { encryptedTickDamageRate.value = value; }
    }

    public override void SetParameters( float fSkillLevel )
    {
        base.SetParameters( fSkillLevel );
        fDamageRate         = (float)Utility.MathEvaluator.Evaluate( Res_Skill.Param1, fSkillLevel ) * 0.01f;    // 역회복 공식
        fForSeconds         = (float)Utility.MathEvaluator.Evaluate( Res_Skill.Param2, fSkillLevel );
        // Param3 is truncated to a whole number before becoming a fraction, so 12.7 gives 0.12.
        fTickDamageRate     = (int)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel) * 0.01f;

        int iParam          = 0;
        // Params 4 and 5 are effect indexes; a value that fails to parse leaves the previous index
        // in place.
        if( int.TryParse( Res_Skill.Param4, out iParam ) )
        {
            iEffectDamage = iParam;
        }
        if( int.TryParse( Res_Skill.Param5, out iParam ) )
        {
            iEffectBleeding = iParam;
        }

        PrecacheEffect(iEffectDamage, 1);
        PrecacheEffect(iEffectBleeding, 1);
    }

    /// <summary>
    /// Picks the targetable unit with the lowest max HP, skipping the owner's current target. The
    /// strict comparison keeps the first unit on ties: with max HPs 5000, 3000 and 3000, the first
    /// 3000 unit wins. The current target is returned only when no other unit qualifies.
    /// </summary>
    private Unit FindTarget()
    {
        double warriorHP        =  double.MaxValue;
        Unit oldTarget          =  null;
        for ( int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i )
        {
            Unit Ut = GC.GetCurrentAreaUnit(i);
            // 현재 타겟은 제외하고
            if( Ut == Owner.unitTarget )
            {
                continue;
            }
            if (!Owner.IsCanTarget(Ut, false, true, true, true, false))
            {
                continue;
            }

            double tempHP       = Ut.GetMaxHP();
            if ( tempHP < warriorHP )
            {
                oldTarget       = Ut;
                warriorHP       = tempHP;
            }
        }

        if( oldTarget == null && Owner.unitTarget != null && Owner.IsCanTarget( Owner.unitTarget, false, true,true,true,false ) )
        {
            return Owner.unitTarget;
        }
        return oldTarget;
    }
    public override void Action()
    {
        // With no target, base.Action is skipped, and Active returns false.
        TargetEnemy =  FindTarget();
        if (TargetEnemy == null)
        {
            return;
        }

        base.Action();
    }

    public override Unit GetLookatTarget()
    {
        return TargetEnemy;
    }

    public override bool Active()
    {
        if (!base.Active())
        {
            return false;
        }

        if (TargetEnemy == null)
        {
            return false;
        }
        Vector3 vDir    = TargetEnemy.GetFeetPosition() - Owner.GetFeetPosition() ;
        // The gap to close is the distance minus half the attack range and both radii, floored at
        // 0. A distance of 10, attack range 4 and radii 1 and 1 gives 10 − (2 + 1 + 1) = 6 units
        // of movement toward the target.
        float fSpace    = Mathf.Max( 0, ( vDir.magnitude - ( Owner.stat.AttackRange * 0.5f + Owner.GetRadius() + TargetEnemy.GetRadius() ) ) );
        Vector3 PosNext = Owner.GetFeetPosition() + (vDir.normalized * fSpace);

        Vector3 NearestPos = Vector3.zero;
        // The dash end is replaced by the nearest valid position within this radius when one is
        // found; otherwise it is used as computed.
        float fAIScanPositionRadius =  5f;
        // wait있는데까지 포지션 잡음.
        if (Owner.GetNearestPositionTarget(PosNext, ref NearestPos, fAIScanPositionRadius, true, true))
        {
            PosNext = NearestPos;
        }

        PosNext.y += 0.2f;  // 바닥에 붙어서 나가는 경우가 있음
        Owner.SetPosition( PosNext );

        if( Res_Skill.BulletResID > 0 )
        {
            Projectile p1           = Singleton<ProjectilePool>.instance.GetProjectile( Res_Skill.BulletResID );
            p1.Play( Owner, TargetEnemy, Owner.GetSkillEventBoneLocation( 0 ), this, Projectile.EDamageType.NormalDamage, 0f, 0f, 1f, null, 0f );
        }
        else
        {
            GC.Attack(Owner, TargetEnemy, this, 1f);
        }
        // The bleed target becomes the owner's regular target, so the next FindTarget skips it in
        // favour of another enemy if one is available.
        Owner.UnLockTarget();
        Owner.unitTarget = TargetEnemy;
        return true;
    }

    public override bool CalcSkillDamage( Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage )
    {
        fDamage *= GetSkillDamageRate_AddedProperty( Victim, fDamageRate, out iStep );
        // Registering the victim with AddTarget attaches the bleeding effect and puts it in
        // Targets, where Tick expires it after fForSeconds.
        Effect eff = Singleton<EffectPool>.instance.GetEffect( iEffectBleeding, Victim.thisGameObject, true, false, true, 0f, 0f );
        AddTarget( Victim, eff, EPlayEffectPosition.Feet, true, false );

        // The damage effect is taken without a parent and played at the victim's centre.
        Effect FX_DamageFormula = Singleton<EffectPool>.instance.GetEffect( iEffectDamage, null, false, false, true, 0f, 0f );
        if (FX_DamageFormula != null)
        {
            FX_DamageFormula.PlayEffect( Victim.GetCenterPosition() );
        }

        return true;
    }

    public override bool TakeDamage(Unit Attacker, Unit Victim, ref float fDamage, bool IsCritical, Skill sk, bool bEvasion, bool bPiercing, ref float fOriDamage, bool isDirectly )
    {
        // With 1000 original damage and fTickDamageRate 0.12, the hit grows by 120.
        fDamage         += fOriDamage * fTickDamageRate;
        return true;
    }

    protected override void Tick()
    {
        // The index stays put after a successful removal, so the slot is checked again; it
        // advances when the entry is kept or RemoveTarget returns false, so the loop cannot spin
        // forever.
        for( int i = 0; i < Targets.Count; )
        {
            if( Targets[ i ].StartTime + fForSeconds < Time.time )
            {
                if (RemoveTarget( Targets[ i ].Target ))
                {
                    continue;
                }
            }
            i++;
        }

    }

    /// <summary>
    /// 스킬을 사용할수 있는 상태인지
    /// </summary>
    /// <returns></returns>
    public override bool IsUsable()
    {
        if (!base.IsUsable())
        {
            return false;
        }
        // Adds a random gate through Math.IsInRandom on top of the base checks.
        return Math.IsInRandom(0.9f, 1f);
    }
}
