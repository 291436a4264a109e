/*
 * Gives the owner a one-time revenge attack on death that poisons what it damages. When the owner
 * dies, PostDied fires a radius attack once. CalcSkillDamage scales this skill's damage and adds
 * each victim to the target list with a poison effect. Tick then deals periodic damage to those
 * targets until each has been held for the configured duration. The owner stays in the list from
 * StartSkill and is skipped by Tick.
 */
using UnityEngine;


public class Skill_RevengePoison : Skill
{
    /// <summary>
    /// Guards PostDied so the radius attack fires at most once for this skill instance.
    /// </summary>
    bool	isUsed = false;
	
	CryptoFloat	encryptedRadius = new CryptoFloat(name_Radius, 0f);
	private static readonly string	name_Radius = "RevengePoison_Radius";
	float	fRadius
    {
        get { return encryptedRadius.value; }
        set { encryptedRadius.value = value; }
    }

    CryptoFloat encryptedTickSeconds = new CryptoFloat(name_TickSeconds, 0f);
    private static readonly string name_TickSeconds = "RevengePoison_TS";
    float fTickSeconds
    {
        get { return encryptedTickSeconds.value; }
        set { encryptedTickSeconds.value = value; }
    }

    CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0f);
    private static readonly string name_ForSeconds = "RevengePoison_FS";
    float fForSeconds
    {
        get { return encryptedForSeconds.value; }
        set { encryptedForSeconds.value = value; }
    }

    CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0f);
    private static readonly string name_DamageRate = "RevengePoison_DamageRate";
    float fDamageRate
    {
        get { return encryptedDamageRate.value; }
        set { encryptedDamageRate.value = value; }
    }

    CryptoFloat encryptedDecHPRate = new CryptoFloat(name_DecHPRate, 0f);
    private static readonly string name_DecHPRate = "RevengePoison_DecHPRate";
    float fDecHPRate
    {
        get { return encryptedDecHPRate.value; }
        set { encryptedDecHPRate.value = value; }
    }

    CryptoFloat encryptedMaxDamageVal = new CryptoFloat(name_MaxDamageVal, 0f);
    private static readonly string name_MaxDamageVal = "RevengePoison_MaxDamageVal";
    float fMaxDamageVal
    {
        get { return encryptedMaxDamageVal.value; }
        set { encryptedMaxDamageVal.value = value; }
    }

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters( fSkillLevel );

        fRadius      = (float) Utility.MathEvaluator.Evaluate(Res_Skill.Param1 , fSkillLevel );
        // Param2 and Param5 are percentages scaled by 0.01. Param1, Param3, Param4 and Param6 are
        // the radius, tick interval, duration and damage cap, used as they are.
        fDamageRate  = (float) Utility.MathEvaluator.Evaluate(Res_Skill.Param2 , fSkillLevel )* 0.01f;
        fTickSeconds = (float) Utility.MathEvaluator.Evaluate(Res_Skill.Param3 , fSkillLevel );
        fForSeconds  = (float) Utility.MathEvaluator.Evaluate(Res_Skill.Param4 , fSkillLevel );
        fDecHPRate   = (float) Utility.MathEvaluator.Evaluate(Res_Skill.Param5 , fSkillLevel ) * 0.01f;
        fMaxDamageVal  = (float) Utility.MathEvaluator.Evaluate(Res_Skill.Param6 , fSkillLevel );
    }
    
    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);
        TickTime_AutoAI = 0f;
        TickTime = 0.3f;
    }
    protected override void StartSkill()
    {
        base.AddTarget(Owner, null, EPlayEffectPosition.Feet, true);
    }

  
    public override bool IsSkillAttack()
    {
        return false;
    }
    
    public override bool IsUsable()
    {
        return true;
    }
    public override bool IsUsableAI()
    {
        return true;
    }

    public override void PostDied(Unit Attacker, Unit Victim)
    {
        // Reacts only to the owner's own death, and only the first time.
        if (isUsed || Owner != Victim)
            return;
        
        GC.AttackRadius(Owner , this , Owner.GetFeetPosition() , fRadius ); 
        isUsed = true;
    }

    public override bool  CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
    {
        // Multiplies the incoming damage by the rate that GetSkillDamageRate_AddedProperty derives
        // from fDamageRate, which also sets iStep. Example: 1000 damage becomes 800 if that call
        // returns a rate of 0.8.
        fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);
        EPlayEffectPosition effPos;
        Effect eff = Singleton<EffectPool>.instance.CreateEffect(EffectNumber.eFX.Poison, Victim, out effPos);
        // Each damaged victim becomes a poison target. The method returns true in every case.
        AddTarget( Victim , eff , effPos, true); 
        return true;
    }

    protected override void Tick()
    {
        if (Targets.Count > 0)
        {
            float fDOTdamage = 0f;
            float fOrigDamage = 0.0f;
            bool IsCritical = false;
            bool bEvasion = false;
            bool bBackAttack = false;

            int i = 0;
            while (i < Targets.Count)
            {
                // The owner entry only anchors the skill and never takes poison damage.
                if ( Owner == Targets[i].Target )
                {
                    i++;
                    continue;
                }
                
                Unit targetUnitData = Targets[i].Target;

                // A tick is due once more than fTickSeconds have passed since the target's
                // recorded tick time.
                if (Targets[i].TickTime + fTickSeconds < Time.time)
                {
                    fDOTdamage = (float)(Targets[i].Target.GetMaxHP()) * fDecHPRate;
                    // Damage is a share of the target's max HP, capped by fMaxDamageVal. Example:
                    // max HP 10000 at 0.05 gives 500, which drops to 300 when the cap is 300.
                    fDOTdamage = Mathf.Min(fMaxDamageVal, fDOTdamage);
					fOrigDamage = fDOTdamage;
                    IsCritical = false;
                    bEvasion = false;
                    bBackAttack = false;

                    // The tick time advances by fTickSeconds rather than resetting to now, which
                    // keeps a fixed schedule. If Tick runs late, at most one tick lands per call
                    // and the remaining ticks follow on later calls.
                    Targets[ i ].TickTime += fTickSeconds;
                    Targets[ i ].Target.TakeDamage(Owner, ref fDOTdamage, ref IsCritical, ref bBackAttack, ref bEvasion, this, ref fOrigDamage, 0, true );
                }

                // When SmartIterator returns 0, the loop repeats without advancing i, so the same
                // index is examined again.
                if (SmartIterator(targetUnitData) == 0)
					continue;

                // Once fForSeconds have passed since the target's start time, it is removed. i is
                // not advanced, so whatever entry now sits at this index is examined next.
                if (Targets[i].StartTime + fForSeconds < Time.time)
                {
                    RemoveTarget(Targets[i].Target);
                    continue;
                }

                i++;
            }
        }
    }
}
