/*
 * Multi-hit frontal area attack. Action first picks the targetable unit closest to the centre of
 * all candidates, exposes it through GetLookatTarget, and then calls base.Action. Active either
 * runs AttackArea once or, when iAttackCount is above 1, starts DelayAttack. DelayAttack repeats
 * AttackArea every fDelay seconds while the owner's current skill is still this one. AttackArea
 * hits every passing unit in front of the owner, and CalcSkillDamage scales each hit and plays the
 * hit effect.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//삼연격
public class Skill_AllTripleAttack : Skill
{
    protected int iEffectDamage = 0;


    static readonly private string name_DamageRate = "Skill_AllTripleAttack";
    static readonly private string name_Count = "AllTripleAttack_Count";

    private CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0);
    protected float fDamageRate
    {
        get { return encryptedDamageRate.value; }
        set { encryptedDamageRate.value = value; }
    }

    private CryptoFloat encryptedCount = new CryptoFloat(name_Count, 0);
    /// <summary>
    /// The count is stored in a CryptoFloat and truncated toward zero on read, so a stored 3.7
    /// reads as 3.
    /// </summary>
    protected int iAttackCount
    {
        get { return (int)encryptedCount.value; }
        set { encryptedCount.value = value; }
    }

    protected float fDelay = 0;
    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        fDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
        // Param2 gives the number of hits and Param3 the pause in seconds after each hit.
        iAttackCount = (int)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);
        fDelay = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel);

        {
            int iEff = 0;
            if (int.TryParse(Res_Skill.Param4, out iEff))
            {
                iEffectDamage = iEff;
            }
        }

        PrecacheEffect(iEffectDamage, 1);
    }

    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

        // TickTime is zeroed after base.Init, so this skill does not keep the base value.
        TickTime = 0.0f;
    }

    public override bool IsUsableAI()
    {
        if (base.IsUsableAI() == false)
            return false;

        return Utility.Math.IsInRandom(0.9f, 1.0f);
    }

    Unit TargetEnemy = null;
    /// <summary>
    /// Reused list of candidate units, cleared on each SelectEnemy call. TargetEnemy stays null
    /// when no unit qualifies.
    /// </summary>
    List<Unit> enemies = new List<Unit>(100);

    //Center Target
    private void SelectEnemy()
    {
        TargetEnemy = null;
        enemies.Clear();

        Vector3 vTargetPos = Vector3.zero;
        for (int e = 0; e < GC.GetCurrentAreaUnitNum(); ++e)
        {
            Unit ut = GC.GetCurrentAreaUnit(e);
            // This filter differs from the one in AttackArea in its second flag, so the look-at
            // candidates can differ from the units actually hit.
            if (Owner.IsCanTarget(ut, false, false, false, true, false) == false)
            {
                continue;
            }
            enemies.Add(ut);
            vTargetPos += ut.GetFeetPosition();
        }

        if (enemies.Count > 0)
        {
            // Example: feet at x = 0, 4 and 10 average to about 4.67, so the unit at x = 4 is
            // chosen. On a tie the earlier unit is kept, because only a strictly smaller distance
            // replaces it.
            vTargetPos = vTargetPos / enemies.Count;

            float fMinDis = float.MaxValue;
            for (int e = 0; e < enemies.Count; ++e)
            {
                float fTmpDis = Vector3.Distance(enemies[e].GetFeetPosition(), vTargetPos);
                if (fMinDis > fTmpDis)
                {
                    fMinDis = fTmpDis;
                    TargetEnemy = enemies[e];
                }
            }

        }
    }


    public override Unit GetLookatTarget()
    {
        return TargetEnemy;
    }

    public override void Action()
    {

        // SelectEnemy runs before base.Action, so TargetEnemy is already updated when base.Action
        // runs.
        SelectEnemy();



        base.Action();
    }

    public override bool Active()
    {
        if (base.Active() == false)
            return false;

        // A count of 0 or 1 still attacks once, immediately.
        if (iAttackCount > 1)
        {
            StartCoroutine(DelayAttack());
        }
        else
        {
            AttackArea();
        }
        return true;
    }

    private IEnumerator DelayAttack()
    {
        for (int i = 0; i < iAttackCount; ++i)
        {
            // The loop ends early once the owner switches to another skill, and any remaining hits
            // are dropped.
            if (Owner.CurrentSkill != this)
            {
                break;
            }

            AttackArea();
            // The wait also follows the last hit, so the coroutine ends fDelay seconds after that
            // hit.
            yield return new WaitForSeconds(fDelay);
        }
        yield break;
    }

    private void AttackArea()
    {
        Vector3 vTmpDir;
        float dot;
        for (int e = 0; e < GC.GetCurrentAreaUnitNum(); ++e)
        {
            Unit ut = GC.GetCurrentAreaUnit(e);
            if (Owner.IsCanTarget(ut, false, true, false, true, false))
            {
                vTmpDir = (ut.GetFeetPosition() - Owner.GetFeetPosition());
                // A unit with a negative dot product lies behind the owner and is skipped. A unit
                // exactly to the side (dot 0) is still hit. The full 3D offset is used, so height
                // difference counts too.
                dot = Vector3.Dot(Owner.tr.forward, vTmpDir);
                if (dot < 0.0f)
                {
                    continue;
                }
                GC.Attack(Owner, ut, this);
            }
        }
    }


    public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
    {
        {
            fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);

            if (iEffectDamage > 0)
            {
                Effect eff = Singleton<EffectPool>.instance.GetEffect(iEffectDamage, Victim.thisGameObject);
                if (eff != null)
                {
                    eff.PlayEffect(Victim.GetBip001Position());
                }
            }
        }

        return true;
    }
}
