/*
 * Makes the owner leap to defend its team. Each Tick subscribes UnitTakeDamage to the damage
 * delegate of every living unit on the owner's team, and each unit is registered once. When such a
 * unit is hit at or below the fHpRate HP ratio, the owner retargets the attacker and calls Action.
 * Action faces the attacker and dashes to attack range over fJumpTime. Active then attacks the
 * stored target, and CalcSkillDamage scales the damage and plays the hit effect. IsUsableAI always
 * returns false.
 */
using UnityEngine;
using System.Collections.Generic;

public class Skill_LeapAttack : Skill
{
    private static readonly string name_JumpTime = "Skill_LeapAttack_JumpTime";
    private static readonly string name_DamageRate = "Skill_TargetWideDownsize_DamageRate";

    int iEffIndex_Damage = 0;

    Vector3 vTargetPos;
    Unit TargetEnemy;

    CryptoFloat encryptedJumpTime = new CryptoFloat(name_JumpTime, 0f);
    float fJumpTime
    {
        get { return encryptedJumpTime.value; }
        set { encryptedJumpTime.value = value; }
    }

    CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0f);
    float fDamageRate
    {
        get { return encryptedDamageRate.value; }
        set { encryptedDamageRate.value = value; }
    }

    float fHpRate = 0.5f;

    List<Unit> registeredUnits = new List<Unit>();

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        // Param1 and Param2 are percentages turned into fractions. For example, 30 makes fHpRate
        // 0.3, and 200 makes a damage multiplier of 2.0. Param3 is the jump duration, which
        // divides the dash distance in DashStart.
        fHpRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
        fDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * 0.01f;
        fJumpTime = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel);
        // If Param4 fails to parse, the effect id is reset to 0, and CalcSkillDamage treats 0 as
        // no effect.
        if (!int.TryParse(Res_Skill.Param4, out iEffIndex_Damage))
            iEffIndex_Damage = 0;

        Singleton<EffectPool>.instance.ForcePrecache(iEffIndex_Damage, 1);
    }

    public override void Init(ResSkill rs, Skill.ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

        TickTime = 0.5f;
    }

    public override void Action()
    {
        // Without a current target, base.Action is skipped and the skill does not start.
        if (Owner.unitTarget == null)
            return;

        TargetEnemy = Owner.unitTarget;

        Owner.SetLookat(TargetEnemy.GetFeetPosition());

        DashStart();

        base.Action();
    }

    public override Unit GetLookatTarget()
    {
        return TargetEnemy;
    }

    void DashStart()
    {
        Vector3 vDist = TargetEnemy.GetFeetPosition() - Owner.GetFeetPosition();
        // The dash stops short of the target by the owner's attack range. A target 10 units away
        // with an attack range of 2 gives an 8-unit dash, and with fJumpTime 0.5 that is a speed
        // of 16.
        float fRange = vDist.magnitude - Owner.GetAttackRange();
        Vector3 vTarget = Owner.GetFeetPosition() + vDist.normalized * fRange;
        float fSpeed = fRange / fJumpTime;

        Owner.Dash(vTarget, 0f, DashController.eCurveType.Custom3, fSpeed, DashEnd_Callback);

        vTargetPos = vTarget;
    }
    
    public override bool IsUsable()
    {
        if (!base.IsUsable())
            return false;

        if (Owner.unitTarget == null)
            return false;

        return true;
    }

    public override bool IsUsableAI()
    {
        return false;
    }

    public override bool Active()
    {
        if (!base.Active())
            return false;

        GC.Attack(Owner, TargetEnemy, this);

        return true;
    }

    public override void SkillEnd()
    {
        base.SkillEnd();

        // Ending the skill also ends any dash still in progress.
        Owner.DashEnd();
    }
    
    void DashEnd_Callback(Unit ut)
    {
        // When the dash lands, it passes the unit here, and that unit's movement and target search
        // are switched off.
        ut.canMove = false;
        ut.canSearch = false;
    }

    public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage,
                                            ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
    {
        fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);

        if (iEffIndex_Damage > 0)
        {
            Effect ef = Singleton<EffectPool>.instance.GetEffect(iEffIndex_Damage, Victim.thisGameObject);
            if (ef != null)
            {
                ef.PlayEffect(Owner.GetBip001Position());
            }
        }

        return true;
    }

    
    public void UnitTakeDamage(Unit Attacker, Unit Victim, float fDamage, bool bCrit, bool bEvasion, bool bPiercing, Skill sk, float fOrigDamage)
    {
        if (Owner.isDied || !Owner.isSpawn)
            return;

        // Only damage to a unit on the owner's own team triggers the leap.
        if (Victim.GetTeamIndex() != Owner.GetTeamIndex())
            return;

        // The leap triggers at or below the threshold. With fHpRate 0.3, a unit at 250/1000 (0.25)
        // passes, while one at 400/1000 returns here.
        float fHp_Rate = (float)(Victim.GetHP() / Victim.GetMaxHP());
        if (fHp_Rate > fHpRate)
            return;

        if (!IsUsable())
            return;

        if (!Owner.IsCanTarget(Victim, true))
            return;

        // The attacker becomes the owner's target, because Action reads unitTarget to pick what to
        // dash at.
        Owner.UnLockTarget();
        Owner.unitTarget = Attacker;

        Action();
    }

    bool IsRegistered(Unit ut)
    {
        for (int i = 0; i < registeredUnits.Count; i++)
        {
            if (registeredUnits[i] == ut)
                return true;
        }
        return false;
    }

    protected override void Tick()
    {
        // A dead or unspawned owner drops its targets and registers no new units.
        if (owner.isDied || !owner.isSpawn)
        {
            RemoveAllTargets();
            return;
        }

        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
        {
            Unit ut = GC.GetCurrentAreaUnit(i);
            if (ut.GetTeamIndex() != Owner.GetTeamIndex() || ut.isDied || !ut.isSpawn)
                continue;

            // The registry keeps each unit subscribed only once; a second += would make
            // UnitTakeDamage run twice per hit.
            if (IsRegistered(ut))
                continue;

            ut.delegate_TakeDamage += this.UnitTakeDamage;

            registeredUnits.Add(ut);
        }
    }
}
