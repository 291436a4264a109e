/*
 * Counters a crowd-control effect on the owner. The CC is removed, a dummy copy of the owner takes
 * the hit in its place, and the owner dashes at the attacker and strikes it. SetParameters spawns
 * the hidden dummy; StartSkill subscribes delegate_CrowdControl and DiedCallback, and DisableSkill
 * unsubscribes them. The handler saves the attacker in TargetEnemy, redirects enemies from the
 * owner to the dummy and starts the dash. DashEnd_Callback then freezes the owner and calls
 * Action, and Active attacks TargetEnemy once and clears it.
 */
using UnityEngine;
using Utility;

public class Skill_CCClearAttack : Skill
{
    public static readonly string name_ForSeconds = "CCClearAttack_ForSeconds";
    public static readonly string name_DamageRate = "CCClearAttack_DMGRate";

    private float fForSeconds
    { get { return encryptedForSeconds.value; } set { encryptedForSeconds.value = value; } }
    private float fDamageRate
    { get { return encryptedDamageRate.value; } set { encryptedDamageRate.value = value; } }

    private CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0f);
    private CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0f);

    /// <summary>
    /// This default is replaced by Param2 in SetParameters.
    /// </summary>
    private float fDashSpeed = 20f;
    private int iEffectDamage;
    private int iEffectDisappear;
    private Unit dummy;
    private Unit TargetEnemy;
    private Skill takeSk;

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        // Param1 is a percentage, so 150 becomes a 1.5 damage multiplier.
        fDamageRate = (float)MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
        fDashSpeed = (float)MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);

        int temp = 0;

        // A failed parse leaves the earlier effect index in place.
        if (int.TryParse(Res_Skill.Param3, out temp))
        {
            iEffectDamage = temp;
        }

        if (int.TryParse(Res_Skill.Param4, out temp))
        {
            iEffectDisappear = temp;
        }

        PrecacheEffect(iEffectDamage, 1);
        PrecacheEffect(iEffectDisappear, 1);

        // The dummy shares the owner's creature index and team. It waits hidden at the origin
        // (Spawn(false)) until a CC triggers it.
        dummy = GC.Spawn(Owner.res_Creature.Index, Owner.GetTeamIndex(), ResCreature.eType.Dummy, Vector3.zero, Quaternion.identity, Owner, this);
        dummy.Spawn(false);
    }

    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);
        TickTime = 0f;
        TickTime_AutoAI = 0f;
    }
    protected override void StartSkill()
    {
        base.StartSkill();

        Owner.delegate_CrowdControl += delegate_CrowdControl;
        GC.UnitDiedCallbacks += DiedCallback;
    }

    void DiedCallback(Unit ut)
    {
        // Ignores every death except the dummy's.
        if(ut != dummy || dummy == null)
            return;

        dummy.Spawn(false);

        // The disappear effect has no parent, so it plays at the dummy's last feet position.
        Effect eff = Singleton<EffectPool>.instance.GetEffect(iEffectDisappear, null, false, false, false, 0f, 0f);
        if (eff)
        {
            eff.PlayEffect(dummy.GetFeetPosition());
        }
    }

    public override void DisableSkill()
    {
        // Handlers are detached only while bIsDisable is still false, before base.DisableSkill
        // runs.
        if (false == bIsDisable)
        {
            Owner.delegate_CrowdControl -= delegate_CrowdControl;
            GC.UnitDiedCallbacks -= DiedCallback;
        }

        base.DisableSkill();
    }

    private bool delegate_CrowdControl(Unit Victim, Skill sk, float time)
    {
        //Victim이 Owner인건지 확인

        if (Owner != Victim)
        {
            // Each failed check returns false before ResetCrowdControl is reached, so the CC stays
            // on the owner.
            return false;
        }

        if (Owner == null || Owner.isDied)
        {
            return false;
        }

        if(false == IsUsableCoolTime())
            return false;

        if(sk == null || sk.owner == null)
        {
            return false;
        }

        //Setting Skill
        takeSk = sk;

        //Setting Attacker
        TargetEnemy = sk.owner;

        //Owner에 붙어있는 CC 제거
        Owner.ResetCrowdControl();
        
        
        //Setting dummy
        dummy.SetPosition(Owner.GetFeetPosition());
        // The dummy appears where the owner stands, faces the owner's forward direction, has full
        // HP and carries the same CC the owner just lost.
        dummy.SetLookat(Owner.GetFeetPosition()+Owner.tr.forward);
        dummy.ResetScale();
        dummy.Spawn(true);
        dummy.SetHP(dummy.GetMaxHP());
        dummy.SetCrowdControl(takeSk, Time.time);

        //Dummy에 대한 타겟팅
        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i)
        {
            Unit LoopUnit = GC.GetCurrentAreaUnit(i);
            if (LoopUnit == Owner)
            {
                continue;
            }
            if (LoopUnit.GetTeamIndex() == Owner.GetTeamIndex())
            {
                continue;
            }

            // Only enemies currently locked on the owner are redirected to the dummy; other
            // enemies keep their targets.
            if (LoopUnit.unitTarget == Owner)
            {
                LoopUnit.UnLockTarget();
                LoopUnit.unitTarget = dummy;
            }
        }
        
        //Owner Navi Update
        Vector3 vDir = TargetEnemy.GetFeetPosition() - Owner.GetFeetPosition();
        // The travel distance is the gap minus half the attack range and both radii. Example:
        // units 10 apart, attack range 4 and radii 0.5 and 1 give 10 - (2 + 0.5 + 1) = 6.5, so the
        // owner stops 3.5 from the enemy. A negative result moves the owner away instead.
        float fAttackRange = vDir.magnitude - ((Owner.GetAttackRange() * 0.5f) + Owner.GetRadius() + TargetEnemy.GetRadius());
        Vector3 vMoveto = Owner.GetFeetPosition() + vDir.normalized * fAttackRange;

        //Setting Navi
        Vector3 vNearPos = Vector3.zero;
        float findRange = 5f;
        // A valid position found within 5 units replaces the raw point.
        if (Owner.GetNearestPositionTarget(vMoveto, ref vNearPos, findRange, true, false))
        {
            vMoveto = vNearPos;
        }

        //Dash
        Owner.UnLockTarget();
        Owner.unitTarget = TargetEnemy;
        Owner.SetLookat(TargetEnemy.GetFeetPosition());

        // When the dash finishes, DashEnd_Callback starts the strike.
        Owner.Dash(vMoveto, 0f, DashController.eCurveType.Basic, fDashSpeed, DashEnd_Callback, null, null);

        return true;
    }

    public override Unit GetLookatTarget()
    {
        return TargetEnemy;
    }

    public override bool Active()
    {
        if(false==base.Active())
            return false;

        // Without a stored attacker, meaning no CC has triggered since the last Active, no attack
        // is made.
        if(TargetEnemy == null)
        {
            return false;
        }

        Projectile proj;
        // A positive BulletResID fires a projectile from skill bone 0; otherwise damage is dealt
        // at once.
        if (Res_Skill.BulletResID > 0)
        {
            proj = Singleton<ProjectilePool>.instance.GetProjectile(Res_Skill.BulletResID);
            proj.Play(Owner, TargetEnemy, Owner.GetSkillEventBoneLocation(0), this, Projectile.EDamageType.NormalDamage, 0f, 0f, 1f, null, 0f);
        }
        else
        {
            GC.Attack(Owner, TargetEnemy, this, 1f);
        }

        //Remove temporal variables
        TargetEnemy = null;
        // After this, Active returns false and GetLookatTarget returns null until another CC sets
        // TargetEnemy.
        takeSk = null;

        return true;
    }

    public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
    {
        // GetSkillDamageRate_AddedProperty combines fDamageRate with the victim's property
        // adjustment and outputs iStep.
        fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);

        // The damage effect is parented to the victim and plays at its center.
        Effect eff = Singleton<EffectPool>.instance.GetEffect(iEffectDamage, Victim.thisGameObject, false, false, true, 0f, 0f);

        if (eff)
        {
            eff.PlayEffect(Victim.GetCenterPosition());
        }

        return true;
    }

    public override void SkillEnd()
    {
        base.SkillEnd();

        // Ends any dash still running when the skill ends.
        Owner.DashEnd();
    }

    private void DashEnd_Callback(Unit ut)
    {
        // Stops movement and target search before Action begins the strike.
        ut.canMove = false;
        ut.canSearch = false;
        
        Action();
    }
}
