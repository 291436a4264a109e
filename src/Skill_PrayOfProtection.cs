/*
 * Heals the lowest-health units the owner can target, up to a level-dependent count, making them
 * invincible and raising their crowd-control resistances for a fixed time. SetParameters reads
 * every value from skill-level formulas, and IsUsableAI decides whether any ally is hurt enough.
 * Active picks and heals the targets, EnterUnit marks each one invincible, the resist getters
 * report the shared resistance value, and Tick expires targets by their start time.
 */
using UnityEngine;
using System.Collections.Generic;

public class Skill_PrayOfProtection : Skill
{
    static readonly string name_ForSeconds  = "Skill_PrayOfProtection";
    static readonly string name_HealAmount = "Skill_PrayOfProtection_HA";
    static readonly string name_Resist = "Skill_PrayOfProtection_R";
    
    CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0.0f);
    CryptoFloat encryptedHealAmount = new CryptoFloat(name_HealAmount, 0.0f);
    CryptoFloat encryptedResist = new CryptoFloat(name_Resist, 0.0f);

    float fForSeconds   { get { return encryptedForSeconds.value; } set { encryptedForSeconds.value = value; } }
    float fHealRate { get { return encryptedHealAmount.value; } set { encryptedHealAmount.value = value; } }
    float fResistCC { get { return encryptedResist.value; } set { encryptedResist.value = value; } }

    int iMaxCount = 1;

    /// <summary>
    /// Scratch list reused by Active, which clears it at the start of each activation.
    /// </summary>
    List<Unit> units = new List<Unit>();
	
	/// <summary>
	/// HP비율 AI관련
	/// </summary>
	float fHPRate_AI = 0.5f;
	
	public override void SetParameters( float fSkillLevel )
    {
        base.SetParameters(fSkillLevel);
		
		// Param1 is a percentage, so 40 gives an AI health threshold of 0.4.
		fHPRate_AI = (float)Utility.MathEvaluator.Evaluate( Res_Skill.Param1, fSkillLevel ) * 0.01f;
		
        iMaxCount = (int)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);

        // At least one unit is chosen whenever any qualifies, even if the formula yields 0 or
        // less.
        iMaxCount = Mathf.Max(1, iMaxCount);

        fForSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel);

        fHealRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel) * 0.01f;

        fResistCC = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param5, fSkillLevel) * 0.01f;

        Singleton<EffectPool>.instance.ForcePrecache(1005, iMaxCount);
        Singleton<EffectPool>.instance.ForcePrecache(1013, iMaxCount);

    }
	
    public override bool IsUsableAI()
    {
        if (!base.IsUsableAI()) return false;

        // A unit at or below 30% health makes the AI cast at once. Otherwise the skill is used
        // only if at least one unit is at or below fHPRate_AI.
        int iAIcount = 0;
        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i)
        {
            Unit ut = GC.GetCurrentAreaUnit(i);

            if (Owner.IsCanTarget(ut, true, true, false, true, false))
            {
                float p = (float)(ut.GetHP() / ut.GetMaxHP());
                if (p <= 0.3f) return true;
                if (p <= fHPRate_AI)
                    ++iAIcount;
            }
        }
        if (iAIcount > 0) return true;
        else
            return false;
    }

    /// <summary>
    /// Orders units by ascending health fraction, so the sort in Active puts the most injured
    /// first.
    /// </summary>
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

        // With 5 candidates and iMaxCount 3, only the three lowest-health units are healed.
        int iCount = Mathf.Min( units.Count, iMaxCount );

        // The heal scales inversely with the owner's attack speed: an attack speed of 1.5 gives
        // 120/1.5 = 80, and a heal rate of 0.25 turns that into 20.
        float fHealTime = 120.0f / CalculateGameManager.instance.GetCalculateGame().GetAttackSpeed( Owner );
        double iHealAmount = fHealTime * fHealRate;

        for (int i = 0; i < iCount; ++i)
        {
            GC.Heal( Owner, units[i], iHealAmount, this, null );

            // A resistance below 1.0 registers the target with no visual. At 1.0 or more the
            // StateResist effect is also attached.
            if (fResistCC < 1.0f)
            {
                AddTarget(units[i], null, EPlayEffectPosition.Feet, true, false);
            }
            else
            {
                var pos = EPlayEffectPosition.AttachBone;
                var ef = Singleton<EffectPool>.instance.CreateEffect(EffectNumber.eFX.StateResist, units[i], out pos);
                AddTarget(units[i], ef, pos, true, false);
            }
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

    /// <summary>
    /// The same fraction is returned for every crowd-control resistance getter, whichever unit is
    /// asked.
    /// </summary>
    public override float GetAddResistFreezing_Value(Unit ut)
    {
        return fResistCC;
    }
    public override float GetAddResistParalysis_Value(Unit ut)
    {
        return fResistCC;
    }
    public override float GetAddResistPetrifaction_Value(Unit ut)
    {
        return fResistCC;
    }
    public override float GetAddResistStun_Value(Unit ut)
    {
        return fResistCC;
    }
    public override float GetAddResistDistract_Value(Unit ut)
    {
        return fResistCC;
    }
    public override float GetAddResistAirborne_Value(Unit ut)
    {
        return fResistCC;
    }

    public override float GetAddResistOppression_Value(Unit ut)
    {
        return fResistCC;
    }
}
