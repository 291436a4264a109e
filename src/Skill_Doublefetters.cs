/*
 * Picks up to iCount targetable units, preferring higher attack power, and hits one of them per
 * Active call in list order, wrapping around. Action builds the list and resets the index; Active
 * faces the next unit and attacks it by projectile or GC.Attack. When the debuff roll succeeds,
 * CalcSkillDamage registers the victim as a target for fForSeconds. The two speed-rate overrides
 * return the configured negative rates, and Tick drops targets once their time runs out.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Skill_Doublefetters : Skill
{
    static readonly string name_DamageRate = "Damage_DF";
    static readonly string name_ForSeconds = "ForSeconds_DF";
    static readonly string name_DecMoveSpeed = "DecMoveSpeed_DF";
    static readonly string name_DecAtkSpeed = "DecAtkSpeed_DF";

    private CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0);
    private float fDamageRate
    {
        get { return encryptedDamageRate.value; }
        set { encryptedDamageRate.value = value; }
    }

    private CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0);
    protected float fForSeconds
    {
        get { return encryptedForSeconds.value; }
        set { encryptedForSeconds.value = value; }
    }

    private CryptoFloat encryptedDecMoveSpeed = new CryptoFloat(name_DecMoveSpeed, 0);
    private float fDecMoveSpeedRate
    {
        get { return encryptedDecMoveSpeed.value; }
        set { encryptedDecMoveSpeed.value = value; }
    }

    private CryptoFloat encryptedDecAtkSpeed = new CryptoFloat(name_DecAtkSpeed, 0);
    private float fDecAtkSpeedRate
    {
        get { return encryptedDecAtkSpeed.value; }
        set { encryptedDecAtkSpeed.value = value; }
    }

    /// <summary>
    /// Maximum number of units chosen per cast, taken from Param5 and truncated to int.
    /// </summary>
    int iCount;
    List<Unit> ListTargets;
    /// <summary>
    /// Position in ListTargets for the next Active call; GetLookatTarget also reads it.
    /// </summary>
    int iActiveIndex = 0;

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel); //기본 파라메터 + property

        fDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
        fForSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);
        // Table percentages are turned negative, so Param3 = 30 gives -0.3. A zero leaves that
        // speed alone, and if both are zero no slow effect is ever created.
        fDecMoveSpeedRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel) * -0.01f;
        fDecAtkSpeedRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel) * -0.01f;

        iCount = (int)Utility.MathEvaluator.Evaluate(Res_Skill.Param5, fSkillLevel);
        // Recreated on every parameter set; a negative iCount makes this constructor throw. With
        // iCount 0 the list is never filled and Active returns false.
        ListTargets = new List<Unit>(iCount);

        if (fDecMoveSpeedRate != 0 || fDecAtkSpeedRate != 0)
        {
            Singleton<EffectPool>.instance.ForcePrecache(1018, 1);
        }
    }
    /// <summary>
    /// Returns the same rate for whatever unit is passed in.
    /// </summary>
    public override float GetAddRunSpeed_Rating(Unit ut)
    {
        return fDecMoveSpeedRate;
    }
    public override float GetAddAttackSpeed_Rating(Unit ut)
    {
        return fDecAtkSpeedRate;
    }
    public override Unit GetLookatTarget()
    {
        // Null when the list is empty, or when every entry has been attacked and Active has not
        // yet wrapped the index.
        if (ListTargets != null && ListTargets.Count > iActiveIndex)
            return ListTargets[iActiveIndex];
        return null;
    }
    public override bool IsUsableAI()
    {
        if (!base.IsUsableAI())
            return false;

        return Utility.Math.IsInRandom(0.9f, 1f);
    }
    public override void Action()
    {
        base.Action();

        ListTargets.Clear();

        // The first iCount targetable units fill the list; a later unit replaces the weakest entry
        // if it outranks it in attack power.
        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i)
        {
            Unit ut = GC.GetCurrentAreaUnit(i);
            if (!Owner.IsCanTarget(ut))
                continue;

            if (iCount > ListTargets.Count)
            {
                ListTargets.Add(ut);
            }
            else
            {
                //전투력이 높은놈 순으로 고를려구 
                float fPower = ut.GetAttackPower();
                // Because the search starts from the candidate's own power, only strictly weaker
                // entries qualify, the weakest of them is replaced, and a tie changes nothing.
                // With iCount 2 and powers A 10, B 5, C 8, D 3: the list is A, B; C replaces B; D
                // finds nothing weaker and is skipped.
                int iWeakest = -1;
                float fWeakestPower = fPower;
                for (int j = 0; j < ListTargets.Count; ++j)
                {
                    float fTempPower = ListTargets[j].GetAttackPower();
                    if (fTempPower < fWeakestPower)
                    {
                        iWeakest = j;
                        fWeakestPower = fTempPower;
                    }
                }
                if (iWeakest >= 0)
                    ListTargets[iWeakest] = ut;
            }
        }

        // Restarts the attack sequence at the first selected unit.
        iActiveIndex = 0;
    }

    public override bool Active()
    {
        if (!base.Active()) return false;

        if (ListTargets.Count <= 0)
            return false;
        // Wraps the index so repeated calls cycle: with 2 targets, the calls hit 0, 1, 0 and so
        // on.
        if (iActiveIndex >= ListTargets.Count)
            iActiveIndex = 0;

        Owner.SetLookat(ListTargets[iActiveIndex].GetFeetPosition());

        LaunchAttack(ListTargets[iActiveIndex]);
        iActiveIndex++;

        return true;
    }

    private void LaunchAttack(Unit Target)
    {
        Projectile p = null;
        // The pool may return null; then, as with a bullet index of 0, the hit falls back to
        // GC.Attack.
        if (Res_Skill.BulletResID > 0)
            p = Singleton<ProjectilePool>.instance.GetProjectile(Res_Skill.BulletResID);

        if (p != null)
        {
            p.Play(Owner, Target, Owner.GetSkillEventBoneLocation(0), this,
                    Projectile.EDamageType.NormalDamage,
                    0f, 0f);
        }
        else
        {
            GC.Attack(Owner, Target, this);
        }
    }

    public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
    {
        fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);

        // The debuff needs a positive duration, while the damage scaling above always applies.
        if (fForSeconds > 0)
        {
            if (IsHitDebuff(Attacker, this, Victim))
            {
                Effect effect = null;
                EPlayEffectPosition epos = EPlayEffectPosition.Feet;

                // A slow effect is created only when a speed rate is nonzero; otherwise the victim
                // is still registered, with a null effect.
                if (fDecMoveSpeedRate != 0 || fDecAtkSpeedRate != 0)
                {
                    effect = Singleton<EffectPool>.instance.CreateEffect(EffectNumber.eFX.Slow, Victim, out epos); ;
                }

                AddTarget(Victim, effect, epos, true, false);
            }
            else
            {
                // When the debuff misses, a zero-amount damage HUD entry is shown on the victim
                // instead.
                Victim.ShowDamageHUD(0f, false, false, true, true, 0, GetSkillProperty());
            }
        }

        return true;
    }

    protected override void Tick()
    {
        for (int i = 0; i < Targets.Count; )
        {
            // Targets expire fForSeconds after their StartTime; after a successful removal the
            // index stays put so slot i is checked again.
            if (Targets[i].StartTime + fForSeconds < Time.time)
            {
                if (RemoveTarget(Targets[i].Target))
                    continue;
            }

            i++;
        }
    }
}
