/*
 * Mana-regen debuff applied to every non-summon unit the owner can target. The AI only casts it
 * when some such unit is at or below a health ratio. Each target is listed for fForSecond seconds
 * and receives fManaDecRate through the mana-decrease getters, with a debuff effect played when it
 * enters. IsUsable and Action run the base logic, then write back the team's global cooldown value
 * they computed before, so this skill's own checks and casts leave that value as computed.
 */
using UnityEngine;
using Utility;

public class Skill_ManaRegenDown : Skill
{
    static readonly string strActiveHpRate= "Skill_ManaRegenDown_strActiveHpRate";
    static readonly string strForSecond = "Skill_ManaRegenDown_strForSecond";
    static readonly string strManaDecRate = "Skill_ManaRegenDown_strManaDecRate";

    CryptoFloat encryptedActiveHpRate = new CryptoFloat(strActiveHpRate, 0f);
    CryptoFloat encryptedForSecond = new CryptoFloat(strForSecond, 0f);
    CryptoFloat encryptedManaDecRate = new CryptoFloat(strManaDecRate, 0f);

    float fActiveHpRate
    {
        get { return encryptedActiveHpRate.value; }
        set { encryptedActiveHpRate.value = value; }
    }
    float fForSecond
    {
        get { return encryptedForSecond.value; }
        set { encryptedForSecond.value = value; }
    }
    float fManaDecRate
    {
        get { return encryptedManaDecRate.value; }
        set { encryptedManaDecRate.value = value; }
    }

    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

        // Ticks every 0.2s, so expiry in Tick lags fForSecond by at most about that much.
        TickTime = 0.2f;
        TickTime_AutoAI = 0.2f;

        Singleton<EffectPool>.instance.ForcePrecache(1509, 4);
	}
	
	public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        // Param1 is a percent: 40 becomes a 0.4 health ratio threshold for the AI check.
        fActiveHpRate = (float)MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
        fForSecond = (float)MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);
        fManaDecRate = (float)MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel) * 0.01f;
    }

    public override bool IsUsable()
    {
        // The remaining global cooldown is taken as the stored value minus Time.time, and is
        // computed before the value is overwritten with -1.
        float fGlobalCD = GetGlobalCoolDownTime(Owner.GetTeamIndex()) - Time.time;
        SetGlobalCoolDownTime(Owner.GetTeamIndex(), -1);

        // The base check runs while the team's global cooldown is set to -1. The value computed
        // above is then written back.
        bool bRet = base.IsUsable();

        SetGlobalCoolDownTime(Owner.GetTeamIndex(), fGlobalCD);

        return bRet;
    }

    public override bool IsUsableAI()
    {
        if (false == base.IsUsableAI())
            return false;

        // Returns true at the first non-summon targetable unit whose HP ratio is at or below
        // fActiveHpRate. For example, 350/1000 = 0.35 qualifies against 0.4.
        for (int loop = 0; loop < GC.GetCurrentAreaUnitNum(); ++loop)
        {
            Unit target = GC.GetCurrentAreaUnit(loop);
            if (target.isSummon)
                continue;

            if (false == Owner.IsCanTarget(target, true, true, false, true))
                continue;

            double m_hp = target.GetHP();
            double m_hp_max = target.GetMaxHP();
            double m_hp_rate = m_hp / m_hp_max;
            if (fActiveHpRate < m_hp_rate)
                continue;
            
            return true;
        }

        return false;
    }
    public override void Action()
    {
        // Captured before base.Action so whatever the base sets on the team's global cooldown is
        // replaced afterwards by this value.
        float fGlobalCD = GetGlobalCoolDownTime(Owner.GetTeamIndex()) - Time.time;
        base.Action();
        SetGlobalCoolDownTime(Owner.GetTeamIndex(), fGlobalCD);
    }

    public override bool Active()
    {
        if (false == base.Active())
            return false;

        for (int loop = 0; loop < GC.GetCurrentAreaUnitNum(); ++loop)
        {
            Unit target = GC.GetCurrentAreaUnit(loop);
            if (target.isSummon)
                continue;

            // Target filter flags differ from those used in IsUsableAI, so the units debuffed here
            // need not be the ones that triggered the AI check.
            if (false == Owner.IsCanTarget(target, false, true, false, false))
                continue;

            AddTarget(target, null, Skill.EPlayEffectPosition.Feet, true, false);
        }

        return true;
    }

    public override bool EnterUnit(Unit ut)
    {
        if (false == base.EnterUnit(ut))
        {
            return false;
        }

        EPlayEffectPosition epep;
        Effect Eff = Singleton<EffectPool>.instance.CreateEffect(EffectNumber.eFX.DeBuffMana, ut, out epep);
        if (null != Eff)
        {
            Eff.PlayEffect(ut, epep);
        }

        return true;
    }
    
    protected override void Tick()
    {
        for (int loop = 0; loop < Targets.Count; )
        {
            // The index stays put after a successful removal so the entry that moves into this
            // slot is checked too. An entry started at 5.0 with fForSecond of 6 is removed after
            // 11.0.
            if (Targets[loop].StartTime + fForSecond < Time.time)
            {
                if (RemoveTarget(Targets[loop].Target)) {
                    continue;
                }
            }
            ++loop;
        }
    }
    
    public override float GetAddManaDec_Rating(Unit ut)
    {
        return fManaDecRate;
    }
    public override float GetSkillAddManaDec_Rating(Unit ut)
    {
        return fManaDecRate;
    }
}
