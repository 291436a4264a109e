/*
 * Heals the allies with the lowest HP ratio and strips buffs from enemies. Active gathers the
 * units that pass the owner's IsCanTarget check with the flags used there and sorts them by HP
 * over max HP, ascending. It heals the first iMaxCount of them by an amount tied to the owner's
 * attack speed. RemoveAllEnemyBuff then clears all buffs from each targetable unit that passes the
 * debuff hit check, and shows a zero-damage HUD on the rest.
 */
using System.Collections.Generic;
using UnityEngine;

public class Skill_BlessOfMaria : Skill
{
    static readonly string name_HealAmount = "Skill_BlessOfMaria_HA";

    CryptoFloat encryptedHealAmount = new CryptoFloat(name_HealAmount, 0);

    int     iMaxCount   = 1;

    int     iHealEffect     = 0;
    int     iTargetEffect   = 0;

    private float fHealRate
    {
        get
        {
            return encryptedHealAmount.value;
        }

        set
        {
            encryptedHealAmount.value = value;
        }
    }

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        iMaxCount = (int)(Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel));
        // At least one unit is healed whenever any qualify, even when Param1 evaluates to 0 or
        // less.
        iMaxCount = Mathf.Max(1, iMaxCount);
        fHealRate = (float)(Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel)) * 0.01f;

        int iParam = 0;
        if (int.TryParse(Res_Skill.Param3, out iParam))
        {
            iHealEffect = iParam;
        }

        if (int.TryParse(Res_Skill.Param4, out iParam))
        {
            iTargetEffect = iParam;
        }

        PrecacheEffect(iHealEffect, 3);
        PrecacheEffect(iTargetEffect, 3);
    }

    List<Unit> units = new List<Unit>();

    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

        TickTime = 0f;
    }

    /// <summary>
    /// Sorts in ascending order, so units[0] has the smallest HP-to-max ratio. Equal ratios compare
    /// as 0, and List.Sort does not keep their original order.
    /// </summary>
    private static int Compare(Unit ut1, Unit ut2)
    {
        float f1 = (float)(ut1.GetHP() / ut1.GetMaxHP());
        float f2 = (float)(ut2.GetHP() / ut2.GetMaxHP());

        if (f1 < f2) return -1;
        if (f1 > f2) return 1;

        return 0;
    }

    public override bool Active()
    {
        if (!base.Active())
            return false;

        units.Clear();
        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
        {
            Unit pUnit = GC.GetCurrentAreaUnit(i);

            if (!Owner.IsCanTarget(pUnit, true, true, false, true, true))
                continue;

            units.Add(pUnit);
        }

        units.Sort(Compare);

        // Capped by both the candidates and iMaxCount: 2 candidates with iMaxCount 3 heals 2.
        int iCount = Mathf.Min(units.Count, iMaxCount);

        // 불릿 시간당 힐링량 계산
        float fHealActionTime = 120f / CalculateGameManager.instance.GetCalculateGame().GetAttackSpeed(Owner);
        // The heal is 120 divided by the owner's attack speed, times fHealRate. E.g. attack speed
        // 100 and Param2 of 50 give 1.2 * 0.5 = 0.6.
        double fHealAmount = fHealActionTime * fHealRate;

        // 체력 비율이 가장 낮은 아군 n 명을 치유한다.
        for( int i = 0; i < iCount; i++ )
        {
            GC.Heal(Owner, units[i], fHealAmount, this);

            Effect eff = Singleton<EffectPool>.instance.GetEffect(iHealEffect, units[i].thisGameObject, true, false, true, 0f, 0f);
            if (eff != null) eff.PlayEffect(units[i].GetCenterPosition());
        }

        // 적들 모두에게서 버프 제거
        RemoveAllEnemyBuff();

        return true;
    }

    private void RemoveAllEnemyBuff()
    {
        for( int i = 0; i < GC.GetCurrentAreaUnitNum(); i++ )
        {
            Unit pUnit = GC.GetCurrentAreaUnit(i);

            if( !Owner.IsCanTarget(pUnit) )
                continue;

            // Units that pass the debuff hit check lose all buffs and show the target effect at
            // their feet.
            if ( Skill.IsHitDebuff(Owner, this, pUnit) )
            {
                pUnit.RemoveBuff_All();

                Effect eff = Singleton<EffectPool>.instance.GetEffect(iTargetEffect, pUnit.thisGameObject, true, false, true, 0f, 0f);
                if (eff != null) eff.PlayEffect(pUnit.GetFeetPosition());
            }
            else
            {

                pUnit.ShowDamageHUD(0, false, false, false, true, 0, GetSkillProperty());
            }
        }
    }
}
