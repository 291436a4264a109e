/*
 * Implements a passive counter-debuff. StartSkill registers the owner. PostTakeDamage then adds
 * the attacker as a target whenever the owner takes positive damage from a skill attack and the
 * cooldown allows; doing so also restarts the cooldown. iDebuff selects which single stat rating
 * fDecRate lowers on attackers: 0 attack power, 1 defense, 2 max HP, 3 attack speed. For 2,
 * ChangeMaxHP is called on enter and leave, and Tick releases attackers after fForSecond.
 */
using UnityEngine;

public class Skill_SkillDebuff : Skill
{
    private static readonly string strForSecond = "Skill_SkillDebuff_strForSecond";
    private static readonly string strDebuff = "Skill_SkillDebuff_strDebuff";
    private static readonly string strDecRate = "Skill_SkillDebuff_strDecRate";

    private CryptoFloat encryptedForSecond = new CryptoFloat(strForSecond, 0);
    private float fForSecond
    { get { return encryptedForSecond.value; } set { encryptedForSecond.value = value; } }

    private CryptoFloat encryptedDebuff = new CryptoFloat(strDebuff, 0);
    /// <summary>
    /// Stored in a CryptoFloat and truncated to int when read; it is compared only against 0–3.
    /// </summary>
    private int iDebuff
    { get { return (int)encryptedDebuff.value; } set { encryptedDebuff.value = value; } }

    private CryptoFloat encryptedDecRate = new CryptoFloat(strDecRate, 0);
    private float fDecRate
    { get { return encryptedDecRate.value; } set { encryptedDecRate.value = value; } }
    
    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);
        TickTime_AutoAI = 0;
    }

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        fForSecond = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);

        int Debuff;
        if (int.TryParse(Res_Skill.Param2, out Debuff))
            iDebuff = Debuff;

        // Negated percentage: a table value of 15 becomes a rating of -0.15.
        fDecRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel) * -0.01f;
    }
    
    protected override void StartSkill()
    {
        AddTarget(Owner, null, EPlayEffectPosition.Feet, true, false);
    }

    public override bool PostTakeDamage(Unit Attacker, Unit Victim, float fDamage, bool IsCritical, bool bEvasion, bool bPiercing, Skill sk, float fOrigDamage)
    {
        if (Victim != Owner)
            return true;
        // Plain attacks and non-skill damage are ignored, as are evaded or zero hits.
        if (sk == null)
            return true;
        if (!sk.IsSkillAttack())
            return true;
        if (fDamage <= 0)
            return true;
        if (!IsUsableCoolTime())
            return true;

        // Resetting StartTime is what starts the cooldown that IsUsableCoolTime checks on the next
        // hit.
        StartTime = Time.time;
        AddTarget(Attacker, null, EPlayEffectPosition.Feet, true, false);

        return true;
    }

    public override bool EnterUnit(Unit ut)
    {
        if (!base.EnterUnit(ut))
            return false;
        if (ut == Owner)
            return true;

        // A max-HP debuff changes the unit's ceiling, so ChangeMaxHP is called on entry and again
        // on leave, letting the unit recompute it both ways.
        if (iDebuff == 2)
            ut.ChangeMaxHP();

        return true;
    }
    public override void LeaveUnit(Unit ut)
    {
        base.LeaveUnit(ut);
        if (ut == Owner)
            return;

        if (iDebuff == 2)
            ut.ChangeMaxHP();
    }

    protected override void Tick()
    {
        for(int i=0; i<Targets.Count; )
        {
            if (Owner == Targets[i].Target)
            {
                i++;
                continue;
            }

            // Unlike the other timed skills, this check uses <=, so an entry expires at exactly
            // StartTime + fForSecond.
            if (Targets[i].StartTime + fForSecond <= Time.time)
            {
                if (RemoveTarget(Targets[i].Target))
                    continue;
            }
            i++;
        }
    }

    public override float GetAddAttackPower_Rating(Unit ut)
    {
        // The owner's own entry must never be debuffed, so every rating getter returns 0 for it
        // first.
        if (ut == owner)
            return 0f;

        if (iDebuff == 0)
            return fDecRate;
        return 0f;
    }
    public override float GetAddDefense_Rating(Unit ut)
    {
        if (ut == owner)
            return 0f;

        if (iDebuff == 1)
            return fDecRate;
        return 0f;
    }
    public override float GetAddMaxHP_Rating(Unit ut)
    {
        if (ut == owner)
            return 0f;

        if (iDebuff == 2)
            return fDecRate;
        return 0f;
    }
    public override float GetAddAttackSpeed_Rating(Unit ut)
    {
        if (ut == owner)
            return 0f;

        if (iDebuff == 3)
            return fDecRate;

        return 0f;
    }

    public override bool IsShowBuffIcon(Unit ut)
    {
        // The owner's own entry is hidden, so only debuffed attackers show the buff icon.
        if (Owner != ut)
            return base.IsShowBuffIcon(ut);
        return false;
    }
}
