/*
 * A skill that spreads a set number of attacks over the enemies around its owner, nearest first.
 * Action collects each targetable unit in the current area and sorts them by distance with
 * DistanceCompare. It then pads the list by cycling so that it holds at least iMaxCount entries.
 * Each later Active call attacks the next entry, or a living unit if that entry has died.
 * CalcSkillDamage scales the damage and plays a hit effect and a mark effect on the victim.
 * SkillEnd clears the list and the index.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Skill_TripleInorder : Skill
{
    private static readonly string name_DamageRate = "Skill_TripleInorder_DamageRate";
    private static readonly string name_Count = "Skill_TripleInorder_Count";
    private static readonly string name_TickSeconds = "Skill_TripleInorder_TickSeconds";

    CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0);
    CryptoFloat encryptedCount = new CryptoFloat(name_Count, 0);

    protected float fDamageRate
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

    /// <summary>
    /// Attacks in one use, from Param2 truncated to an integer; the wrapper holds it as a float.
    /// </summary>
    protected int iMaxCount
    {
        get
        {
            return (int)encryptedCount.value;
        }

        set
        {
            encryptedCount.value = value;
        }
    }

    private int iEffIndex_Dmg;   //공격할 때 추가로 출력할 이펙트 인덱스
    private int iEffIndex_Mark;   //적에게 표식으로 붙이는 이펙트 인덱스


    /// <summary>
    /// Effect indices that fail to parse keep their previous value; positive ones are precached
    /// with one instance each.
    /// </summary>
    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        fDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
        iMaxCount = (int)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);

        int iTempInt;
        if (int.TryParse(Res_Skill.Param3, out iTempInt))
            iEffIndex_Mark = iTempInt;

        if (iEffIndex_Mark > 0)
            Singleton<EffectPool>.instance.ForcePrecache(iEffIndex_Mark, 1);

        if (int.TryParse(Res_Skill.Param4, out iTempInt))
            iEffIndex_Dmg = iTempInt;

        if (iEffIndex_Dmg > 0)
            Singleton<EffectPool>.instance.ForcePrecache(iEffIndex_Dmg, 1);
    }

    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

        //tick은 쓰지 않음
        TickTime = 0.0f;
    }

    /// <summary>
    /// Ordered attack list built by Action; after padding it can hold the same unit more than once.
    /// </summary>
    private List<Unit> PickUnitList = new List<Unit>();
    /// <summary>
    /// Position in PickUnitList for the next Active call.
    /// </summary>
    private int iCurTargetIndex = 0;
    /// <summary>
    /// Unit currently attacked and faced; it is kept across Active calls so that a dead entry can
    /// fall back to the previous target while that target lives.
    /// </summary>
    Unit TaregtEnemy;

    public override void Action()
    {
        // State from any earlier use is cleared first, so a use that finds no targets leaves an
        // empty list.
        PickUnitList.Clear();
        iCurTargetIndex = 0;
        TaregtEnemy = null;

        // The fourth targeting flag is true here but false in IsUsable, so the two checks need not
        // agree.
        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
        {
            Unit ut = GC.GetCurrentAreaUnit(i);
            if (Owner.IsCanTarget(ut, false, true, true, true, false))
                PickUnitList.Add(ut);
        }

        // With no targetable unit the base action is skipped; this also keeps
        // UpdateTargetEnemyList from taking a modulo by zero.
        if (PickUnitList.Count <= 0)
            return;

        DistanceCompare fsComp = new DistanceCompare();
        fsComp.Owner = Owner;
        // Sorted by squared distance between feet and the owner, nearest first.
        PickUnitList.Sort(fsComp);

        UpdateTargetEnemyList();

        base.Action();
    }

    public override Unit GetLookatTarget()
    {
        return TaregtEnemy;
    }

    public override bool Active()
    {
        if (!base.Active())
            return false;

        if (PickUnitList.Count == 0)
            return false;

        // If the scheduled unit has died, the current target is kept while it lives. Otherwise the
        // loop takes the last living unit in the list, and if none lives no attack is made.
        if (!PickUnitList[iCurTargetIndex].isDied)
        {
            TaregtEnemy = PickUnitList[iCurTargetIndex];
        }
        else
        {
            if (TaregtEnemy == null || TaregtEnemy.isDied)
            {
                for (int i = 0; i < PickUnitList.Count; i++)
                {
                    if (!PickUnitList[i].isDied)
                    {
                        TaregtEnemy = PickUnitList[i];
                    }
                }
            }
        }

        // The index moves on even when no attack is made, so each call uses up one list entry.
        iCurTargetIndex++;

        if (TaregtEnemy != null)
        {
            Owner.SetLookat(TaregtEnemy.GetFeetPosition());

            if (Res_Skill.BulletResID > 0)
            {
                // A positive splash radius switches the projectile to radius damage with that
                // radius.
                float fRadius = Owner.GetSplashDamageRadius();

                Projectile.EDamageType eDamageType = Projectile.EDamageType.NormalDamage;
                if (fRadius > 0)
                    eDamageType = Projectile.EDamageType.RadiusDamage;

                Projectile pj = Singleton<ProjectilePool>.instance.GetProjectile(Res_Skill.BulletResID);
                pj.Play(Owner, TaregtEnemy, Owner.GetSkillEventBoneLocation(0), this, eDamageType, fRadius);
            }
            else
            {
                GC.Attack(Owner, TaregtEnemy, this);
            }
        }

        return true;
    }

    public override bool IsUsable()
    {
        if (!base.IsUsable())
            return false;

        // Usable as soon as one unit in the current area passes the targeting check.
        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
        {
            Unit ut = GC.GetCurrentAreaUnit(i);
            if (Owner.IsCanTarget(ut, false, true, false, true, false))
                return true;
        }

        return false;
    }

    public override bool IsUsableAI()
    {
        if (!base.IsUsableAI())
            return false;

        // Once the base check passes, the AI uses the skill on 80% of checks.
        return Utility.Math.IsInRandom(0.8f);
    }

    public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
    {
        fDamage *= GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);

        // Both effects are played at the victim's Bip001 position, hit effect first, each only
        // when its index is positive.
        if (iEffIndex_Dmg > 0)
        {
            Effect ef = Singleton<EffectPool>.instance.GetEffect(iEffIndex_Dmg, Victim.thisGameObject, true);
            if (ef != null)
            {
                ef.PlayEffect(Victim.GetBip001Position());
            }
        }

        if (iEffIndex_Mark > 0)
        {
            Effect ef = Singleton<EffectPool>.instance.GetEffect(iEffIndex_Mark, Victim.thisGameObject, true);
            if (ef != null)
            {
                ef.PlayEffect(Victim.GetBip001Position());
            }
        }

        return true;
    }

    public override void SkillEnd()
    {
        base.SkillEnd();

        PickUnitList.Clear();
        iCurTargetIndex = 0;
    }

    /// <summary>
    /// Pads the list by repeating it from the start until it holds iMaxCount entries. Example:
    /// units A and B with iMaxCount 5 give A, B, A, B, A. A list that is already long enough stays
    /// as it is.
    /// </summary>
    private void UpdateTargetEnemyList()
    {
        if (PickUnitList.Count < iMaxCount)
        {
            int iCount = PickUnitList.Count;

            for (int i = PickUnitList.Count; i < iMaxCount; i++)
            {
                PickUnitList.Add(PickUnitList[i % iCount]);
            }
        }
    }

    /// <summary>
    /// Orders units by the squared distance of their feet from Owner; with no Owner set, all units
    /// compare as equal.
    /// </summary>
    private class DistanceCompare : IComparer<Unit>
    {
        public Unit Owner = null;

        public int Compare(Unit lhs, Unit rhs)
        {
            if (Owner == null) return 0;
            float lhsDist = Vector3.SqrMagnitude(Owner.GetFeetPosition() - lhs.GetFeetPosition());
            float rhsDist = Vector3.SqrMagnitude(Owner.GetFeetPosition() - rhs.GetFeetPosition());

            if (lhsDist < rhsDist)
                return -1;
            else if (lhsDist > rhsDist)
                return 1;

            return 0;
        }
    }
}
