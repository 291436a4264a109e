/*
 * An attack-range buff with a cone cleave: each activation adds the owner as a target, and every
 * entry counted by EnterUnit raises the extra attack range by fIncDist, up to fMaxDist. While the
 * buff holds, every normal attack that is not evaded runs PostAttackAction, which damages other
 * enemies within the owner's attack range and inside a forward cone of fSightAngle degrees. Tick
 * removes targets whose fForSeconds have passed, and a LeaveUnit that happens outside Active
 * resets the stack count. For a boss owner, PreAttack also shows an arc scaled by the current
 * extra range, which PostAttack turns off.
 */
using UnityEngine;

public class Skill_WideAttackBuff : Skill {

    static readonly string name_BoneName        = "Bip001/Bip001 Prop1";
    static readonly string name_AddDist         = "WideattackBuff_AddDist";
    static readonly string name_IncDist         = "WideattackBuff_IncDist";
    static readonly string name_SightAngle      = "WideattackBuff_SightAngle";
    static readonly string name_MaxDist         = "WideattackBuff_MaxDist";
    static readonly string name_ForSeconds      = "WideattackBuff_FS";

    CryptoFloat encryptedAddDist = new CryptoFloat( name_AddDist, 0.0f );
    float fAddDist {
        get { return encryptedAddDist.value;     }
        set { encryptedAddDist.value = value;  }
    }

    CryptoFloat encryptedIncDist = new CryptoFloat(name_IncDist, 0.0f);
    float fIncDist {        
        get { return encryptedIncDist.value;    }
        set { encryptedIncDist.value = value; }
    }

    CryptoFloat encryptedMaxDist = new CryptoFloat(name_MaxDist, 0.0f );
    float fMaxDist {
        get { return encryptedMaxDist.value;    }
        set { encryptedMaxDist.value = value; }
    }

    CryptoFloat encryptedSightAngle = new CryptoFloat(name_SightAngle, 0.0f );
    float fSightAngle {
        get { return encryptedSightAngle.value;    }
        set { encryptedSightAngle.value = value; }
    }

    CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0.0f );
    float fForSeconds {
        get { return encryptedForSeconds.value;    }
        set { encryptedForSeconds.value = value; }
    }

    /// <summary>
    /// Bone found under the owner's model by its path; the buff effect is attached to it in Active.
    /// </summary>
    Transform bone;

    /// <summary>
    /// Stack count raised in EnterUnit and reset in LeaveUnit when that call is not part of Active.
    /// </summary>
    int     iCurCount;
    Effect  effPrepare;

    /// <summary>
    /// True only during the AddTarget call in Active, so a LeaveUnit triggered there keeps the
    /// stack count.
    /// </summary>
    bool bAdding = false;
    int iEffIndex_Buff = 4064; 
    int iEffIndex_Damage = 2005; 

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);
        fAddDist        = 0.0f;
        fIncDist        = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel*1.0f);
        fSightAngle     = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel*1.0f);
        fForSeconds     = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel*1.0f);
        fMaxDist        = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel*1.0f);

        // FindChild is given the bone's full path under the model, so the lookup depends on the
        // model having that hierarchy.
        bone            = Owner.model.transform.FindChild(name_BoneName);

        int iParam; 
        if( int.TryParse( Res_Skill.Param5, out iParam) ){
            iEffIndex_Damage = iParam;
        }
        // An index of zero or below disables the hit effect; Param5 only replaces the default when
        // it parses as an integer.
        if( iEffIndex_Damage > 0 ) {
            PrecacheEffect(iEffIndex_Damage, 4);
        }

        if( int.TryParse( Res_Skill.Param6, out iParam) ){
            iEffIndex_Buff = iParam;
        }
        if( iEffIndex_Buff > 0 ) {
            PrecacheEffect(iEffIndex_Buff, 1);
        }

        EffectPool.instance.ForcePrecache( 26, 1 );
    }

    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC , float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC,fSkillLevel);
        TickTime        = 0.3f;
        TickTime_AutoAI = 0.3f;
    }

    public override bool IsUsableAI()
    {
        if (!base.IsUsableAI())
            return false;

        return Utility.Math.IsInRandom(0.7f, 1.0f);
    }

    public override bool Active()
    {
        if (!base.Active())
            return false;

        Effect fxBuff = null;
        if (iEffIndex_Buff > 0)
        {
            fxBuff = EffectPool.instance.GetEffect(iEffIndex_Buff, Owner.thisGameObject, false, false, false, 0.0f, 0.0f);
            if (fxBuff != null)
            {
                fxBuff.PlayEffect(bone, Vector3.zero, Vector3.zero, Vector3.one);
            }
        }


        // bAdding brackets AddTarget so LeaveUnit does not reset iCurCount while a new stack is
        // being added.
        bAdding       = true;
        AddTarget(Owner, fxBuff, Skill.EPlayEffectPosition.AttachBone);
        bAdding       = false;

        return true;
    }

    public override bool PreAttack(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, ref bool bPiercing, ref Skill sk, ref float fOrigDamage, ref int iStep)
    {
        if (!bEvasion)
        {
            if (sk == null || !sk.IsSkillAttack())
            {
                // Only boss owners show the arc, and only for normal attacks that were not evaded;
                // its X and Z scale equal the current extra range.
                if( Owner.res_Creature.Type == ResCreature.eType.Boss ) {
                    Skill.EPlayEffectPosition pos;
                    effPrepare = EffectPool.instance.CreateEffect(EffectNumber.eFX.SkillArc, Owner, out pos);
                    if (effPrepare != null)
                    {
                        effPrepare.PlayEffectScale(Owner.GetFeetPosition(), new Vector3(fAddDist, 1, fAddDist));
                    }
                }
            }
        } 
        return true;
    }
    public override bool PostAttack(Unit Attacker, Unit Victim, float fDamage, bool IsCritical, bool bEvasion, bool bPiercing, Skill sk, float fOrigDamage)
    {
        if (!bEvasion)
        {
            if (sk == null || !sk.IsSkillAttack())
            {
                PostAttackAction();
            }
        }
        // Any arc effect from PreAttack is turned off even when the attack was evaded or was a
        // skill attack.
        if (effPrepare != null)
        {
            effPrepare.TurnOffEffect(0.1f,false);
            effPrepare = null;
        }
        return true;
    }

    /// <summary>
    /// Cleaves the enemies around the owner's current target, each with the damage GC.GetDoT gives
    /// for that unit.
    /// </summary>
    void PostAttackAction()
    {
        Vector3 unitfeet        = Vector3.zero;
        // Half of the cone angle: with fSightAngle 120, units up to 60 degrees left or right of
        // the owner's facing are hit.
        float fHelfAngle        = fSightAngle * 0.5f;
        float fApplyingRange    = Owner.GetAttackRange();
        float fDamage           = 0.0f;
        float fOrigDamage       = 0.0f;
        bool IsCritical         = false;
        bool bEvasion           = false;
        bool bPiercing          = false;
        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
        {
            Unit ut = GC.GetCurrentAreaUnit(i);

            if( Owner.IsCanTarget(ut) == false ) 
                continue;

            // The owner's current target is skipped because the normal attack already hit it.
            if ((Owner.unitTarget == ut) || !(Owner.IsInRadius(ut.GetFeetPosition(), fApplyingRange)))
                continue;

            // The height difference is dropped, so the cone test uses only the horizontal
            // direction.
            unitfeet = new Vector3(ut.GetFeetPosition().x - Owner.GetFeetPosition().x, 0, ut.GetFeetPosition().z - Owner.GetFeetPosition().z);
            unitfeet.Normalize();
            if (Mathf.Abs(Vector3.Angle(unitfeet, Owner.tr.forward)) > fHelfAngle)
                continue;

            // A damage of zero or below skips the unit, so it gets no hit and no effect.
            fDamage         = GC.GetDoT(Owner, ut);
            fOrigDamage     = fDamage;
            
            if (fDamage <= 0.0f)
                continue;

            // The crit, evasion and piercing flags are passed by ref and are reset per victim,
            // so values set for one victim do not carry over to the next.
            IsCritical      = false;
            bEvasion        = false;
            bPiercing       = false;
            ut.TakeDamage(Owner, ref fDamage, ref IsCritical, ref bEvasion, ref bPiercing, this, ref fOrigDamage, 0, true);
            if (iEffIndex_Damage > 0)
            {
                Effect fx = EffectPool.instance.GetEffect(iEffIndex_Damage, ut.thisGameObject, true, false, true, 0.0f, 0.0f);
                if( fx )
                    fx.PlayEffect( ut.GetBip001Position() );
            }
        }
    }

    public override bool EnterUnit(Unit ut)
    {
        if( !base.EnterUnit(ut) ) {
            return false;
        }

        // Each entry adds fIncDist, capped at fMaxDist: with fIncDist 0.5 and fMaxDist 2, stacks 1
        // to 4 give 0.5, 1, 1.5 and 2, and later stacks stay at 2.
        fAddDist = Mathf.Min(fMaxDist, fIncDist * ++iCurCount);
        return true;
    }

    public override void LeaveUnit(Unit ut)
    {
        base.LeaveUnit(ut);

        // Leaving outside Active, for example through the expiry in Tick, resets the stack count
        // to zero.
        if (!bAdding)
        {
            iCurCount = 0;
        }
    }

    /// <summary>
    /// The extra range is the same for every unit asked about.
    /// </summary>
    public override float GetAddAttackRange_Value(Unit ut)
    {
        return fAddDist;
    }

    protected override void Tick()
    {
        if (Owner.isDied)
        {
            RemoveAllTargets();
            return;
        }

        for (int i = 0; i < Targets.Count; )
        {
            // RemoveTarget changes the list, so on success the index stays put and the entry that
            // moved into slot i is checked next.
            if (Targets[i].StartTime + fForSeconds < Time.time && RemoveTarget(Targets[i].Target))
            {
                continue ;
            }

            ++i;
        }
    }
}
