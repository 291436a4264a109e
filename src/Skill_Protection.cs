/*
 * Makes the lowest-health units the owner can target invincible for a fixed time, up to a
 * level-dependent count. SetParameters reads the count, the duration and two AI tuning values, and
 * IsUsableAI decides from the allies' health whether to cast. Active chooses targets by ascending
 * health fraction, EnterUnit marks each one invincible, and Tick removes each once its time has
 * passed.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;

public class Skill_Protection : Skill
{
    static readonly string name_ForSeconds  = "Skill_TimeDistortion";

    CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0.0f);
    
    float fForSeconds { get { return encryptedForSeconds.value; } set { encryptedForSeconds.value = value; } }

    int iMaxCount = 1;

    List<Unit> units = new List<Unit>();
	
    /// <summary>
    /// HP비율 AI관련
    /// </summary>
    float fHPRate_AI = 0.5f;
    float fRand = 1.0f;
	
    public override void SetParameters( float fSkillLevel )
    {
        base.SetParameters(fSkillLevel);

        iMaxCount = (int)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
        // The count is clamped to at least 1, so a formula result of 0 still protects one unit.
        iMaxCount = Mathf.Max(1, iMaxCount);

        fForSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);
		
				float fTemp;
        // Param3 and Param4 are parsed as plain percentages using the invariant culture, so 40
        // becomes 0.4. If parsing fails, the defaults 0.5 and 1.0 remain.
        if (float.TryParse(Res_Skill.Param3, NumberStyles.Float, CultureInfo.InvariantCulture, out fTemp))
            fHPRate_AI = fTemp * 0.01f;
			
        if (float.TryParse(Res_Skill.Param4, NumberStyles.Float, CultureInfo.InvariantCulture, out fTemp))
            fRand = fTemp * 0.01f;

        Singleton<EffectPool>.instance.ForcePrecache(1005, 1);
    }

    public override bool IsUsableAI()
    {
        if (!base.IsUsableAI()) return false;

        int iAIcount = 0;
        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i)
        {
            Unit ut = GC.GetCurrentAreaUnit(i);

            if (Owner.IsCanTarget(ut, true, true, false, true, false))
            {
                float p = (float)(ut.GetHP() / ut.GetMaxHP());
                // Any unit at 30% health or less makes the AI cast at once. Otherwise at least one
                // unit at or below fHPRate_AI is needed, and the cast then depends on an
                // IsInRandom roll with fRand.
                if (p <= 0.3f) return true;
                if (p <= fHPRate_AI)
                    ++iAIcount;
            }
        }
        if (iAIcount > 0)
        {
            if (Utility.Math.IsInRandom(fRand, 1.0f)) return true;
        }
        else
            return false;

        return false;
    }

    static int Compare(Unit ut1, Unit ut2)
    {
        float p1 = (float)(ut1.GetHP() / ut1.GetMaxHP());
        float p2 = (float)(ut2.GetHP() / ut2.GetMaxHP());

        if (p1 < p2)
            return -1;
        if (p1 > p2)
            return 1;
        return 0;
    }

    public override bool Active()
    {
        if (!base.Active()) return false;

        units.Clear();

        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i)
        {
            Unit ut = GC.GetCurrentAreaUnit(i);
            if (!Owner.IsCanTarget(ut, true, true, false, true, true)) continue;

            units.Add(ut);
        }

        units.Sort(Compare);

        // With 4 candidates and iMaxCount 2, only the two with the lowest health fraction are
        // added, each without a visual effect.
        int iCount = Mathf.Min( units.Count, iMaxCount );
        for (int i = 0; i < iCount; ++i)
        {
            AddTarget(units[i], null, EPlayEffectPosition.Feet, true, false);
        }

        return true;
    }
    public override bool IsInvincible(Unit ut)
    {
        return true;
    }
    public override bool EnterUnit(Unit ut)
    {
        if (!base.EnterUnit(ut)) return false;

        ut.SetInvincible();
        
        return true;
    }

    protected override void Tick()
    {
        for (int i = 0; i < Targets.Count; )
        {
            if (Targets[i].StartTime + fForSeconds < Time.time)
            {
                if (RemoveTarget(Targets[i].Target))
                    continue;
            }
            ++i;
        }
    }
}
