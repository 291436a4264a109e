/*
 * Picks a random unit in the current area that carries at least one buff, attacks it, scales the
 * damage by a level-derived rate and, if the debuff check passes, removes a set number of random
 * buffs from it. Action fills and shuffles ListRand. Active attacks ListRand[0], and
 * GetLookatTarget faces that same unit, so Action has to run before both. CalcSkillDamage applies
 * the rate and the buff removal. SkillEnd empties the list again.
 */
using System.Collections.Generic;
using Utility;


public class Skill_Delete : Skill
{
    static readonly string strDamageRate = "Skill_Delete_DamageRate";
    static readonly string strRemoveCount = "Skill_Delete_RemoveCount";
    CryptoFloat encrypted_DamageRate = new CryptoFloat(strDamageRate, 0f);
    float fDamageRate { get { return encrypted_DamageRate.value; } set { encrypted_DamageRate.value = value; } }

    CryptoFloat encrypted_RemoveCount = new CryptoFloat(strRemoveCount, 0f);
    int iRemoveCount { get { return (int)encrypted_RemoveCount.value; } set { encrypted_RemoveCount.value = value; } }

    int iEffIndex_Damage;

    List<Unit> ListRand = new List<Unit>();



    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);
        // Param1 is a percentage: a formula result of 150 gives fDamageRate 1.5.
        fDamageRate = (float)MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
        // The int cast truncates fractions, so a formula result of 2.7 removes 2 buffs.
        iRemoveCount = (int)MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);

        Singleton<EffectPool>.instance.ForcePrecache(1037, 1);
    }
    public override bool IsUsable()
    {
        if (!base.IsUsable())
            return false;
        // This usability scan uses the default IsCanTarget overload, while Action passes explicit
        // flags, so the two checks need not accept the same units.
        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
        {
            Unit tmpUnit = GC.GetCurrentAreaUnit(i);
            if (!Owner.IsCanTarget(tmpUnit))
                continue;
            if (tmpUnit.GetNum_Buff() <= 0)
                continue;

            return true;
        }
        return false;
    }
    public override bool IsUsableAI()
    {
        if (!base.IsUsableAI())
            return false;
        return Utility.Math.IsInRandom(0.9f, 1f);
    }
    public override Unit GetLookatTarget()
    {
        if (ListRand.Count <= 0)
            return null;

        return ListRand[0];
    }
    public override void Action()
    {
        // The list is rebuilt on every cast so a unit picked on an earlier cast is never reused.
        ListRand.Clear();

        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
        {
            Unit tmpUnit = GC.GetCurrentAreaUnit(i);
            if (!Owner.IsCanTarget(tmpUnit, false, true, true, true, true))
                continue;
            if (tmpUnit.GetNum_Buff() <= 0)
                continue;

            ListRand.Add(tmpUnit);
        }

        // With no candidate, base.Action is skipped; if Active still runs, it returns false on the
        // empty list.
        if (ListRand.Count <= 0)
            return;

        // After shuffling, ListRand[0] is a random pick among all candidates.
        Game.ListRandomShuffle<Unit>(ListRand);

        base.Action();
    }
    public override bool Active()
    {
        if (!base.Active())
            return false;
        if (ListRand.Count <= 0)
            return false;
        GC.Attack(owner, ListRand[0], this);

        return true;
    }
    public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
    {
        fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);
        if (iEffIndex_Damage > 0)
        {
            Effect eff = Singleton<EffectPool>.instance.GetEffect(iEffIndex_Damage, Victim.thisGameObject);
            if (eff != null)
                eff.PlayEffect(Victim.GetBip001Position());
        }

        // A victim with no buffs left by the time of the hit skips both the removal and the
        // zero-damage HUD.
        if (Victim.GetNum_Buff() > 0)
        {
            if (IsHitDebuff(Attacker, this, Victim))
            {
                Victim.RemoveBuff_Random(iRemoveCount);

                Skill.EPlayEffectPosition ePosition;
                Effect eff = Singleton<EffectPool>.instance.CreateEffect(EffectNumber.eFX.RemoveBuff, Victim, out ePosition);
                if (eff != null)
                    eff.PlayEffect(Victim, ePosition);
            }
            else
            {
                // A failed debuff check shows a zero-value damage HUD on the victim instead of
                // removing buffs.
                Victim.ShowDamageHUD(0f, false, false, true, true, 0, GetSkillProperty());
            }
        }
        return true;
    }
    public override void SkillEnd()
    {
        base.SkillEnd();
        // Clearing here makes GetLookatTarget return null once the skill has ended.
        ListRand.Clear();
    }
}
