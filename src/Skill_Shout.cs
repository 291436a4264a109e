/*
 * Implements a shout that needs the owner to have a target, which it faces. Active hits every unit
 * within fAtkRadius of the owner's feet. CalcSkillDamage scales each hit, plays the hit effect,
 * attaches a defense debuff effect and registers the victim as a target. GetAddDefense_Rating
 * supplies the negative defense rating, and Tick drops each victim once fForSeconds have passed
 * since it was registered.
 */
using UnityEngine;

public class Skill_Shout : Skill
{
    private static readonly string name_AtkRadius = "Shout_AtkRadius";
    private static readonly string name_DamageRate = "Shout_DamageRate";
    private static readonly string name_ForSeconds = "Shout_FS";
    private static readonly string name_DebuffRate1 = "Shout_Debuff1";
    private static readonly string name_DebuffRate2 = "Shout_Debuff2";

    CryptoFloat encryptedAtkRadius = new CryptoFloat(name_AtkRadius, 0);
    private float fAtkRadius
    {
        get { return encryptedAtkRadius.value; }
        set { encryptedAtkRadius.value = value; }
    }
    CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0);
    float fDamageRate
    {
        get { return encryptedDamageRate.value; }
        set { encryptedDamageRate.value = value; }
    }
    CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0);
    private float fForSeconds
    {
        get { return encryptedForSeconds.value; }
        set { encryptedForSeconds.value = value; }
    }
    CryptoFloat encryptedDebuffRate1 = new CryptoFloat(name_DebuffRate1, 0);
    float fDebuffRate1
    {
        get { return encryptedDebuffRate1.value; }
        set { encryptedDebuffRate1.value = value; }
    }
    CryptoFloat encryptedDebuffRate2 = new CryptoFloat(name_DebuffRate2, 0);
    float fDebuffRate2
    {
        get { return encryptedDebuffRate2.value; }
        set { encryptedDebuffRate2.value = value; }
    }

    int iEffIndex_Damage = 0;
    /// <summary>
    /// Declared but never assigned or read.
    /// </summary>
    Vector3 vTargetPos;

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        fAtkRadius = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
        // A percentage from the table: a value of 120 gives a multiplier of 1.2.
        fDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * 0.01f;
        fForSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel);
        // Negated so that a table value of 25 becomes a defense rating of -0.25.
        fDebuffRate1 = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel) * -0.01f;

        // A value that does not parse is forced to 0, which disables the hit effect below.
        if (!int.TryParse(Res_Skill.Param5, out iEffIndex_Damage))
            iEffIndex_Damage = 0;
        if (iEffIndex_Damage > 0)
            Singleton<EffectPool>.instance.ForcePrecache(iEffIndex_Damage, 1);

        Singleton<EffectPool>.instance.ForcePrecache(1505, 1);
    }

    private Unit TargetEnemy = null;
    public override void Action()
    {
        if (Owner.unitTarget == null)
            return;
        // The target is captured at cast time; GetLookatTarget returns it, so the owner keeps
        // facing that unit even if unitTarget changes later.
        TargetEnemy = Owner.unitTarget;
        base.Action();
    }

    public override Unit GetLookatTarget()
    {
        return TargetEnemy;
    }
    
    public override bool IsUsable()
    {
        if (!base.IsUsable())
            return false;

        if (Owner.unitTarget == null)
            return false;
        return true;
    }

    public override bool IsUsableAI()
    {
        if (!base.IsUsableAI())
            return false;

        if (Owner.unitTarget == null)
            return false;
        // Having a target is not enough for the AI: the decision is left to
        // Utility.Math.IsInRandom(0.9f, 1f).
        return Utility.Math.IsInRandom(0.9f, 1f);
    }

    public override bool Active()
    {
        if (!base.Active())
            return false;

        GC.AttackRadius(Owner, this, Owner.GetFeetPosition(), fAtkRadius);
        return true;
    }

    public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
    {
        fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);

        if (iEffIndex_Damage > 0)
        {
            Effect effect = Singleton<EffectPool>.instance.GetEffect(iEffIndex_Damage, Victim.thisGameObject, true, false, true, 0f, 0f);
            if (effect != null) 
                effect.PlayEffect(Victim.GetBip001Position());
        }
        EPlayEffectPosition ePos = EPlayEffectPosition.AttachBone;
        // Every victim gets the DebuffDef effect and is registered with it, regardless of whether
        // a hit effect is configured.
        Effect effectDebuff = Singleton<EffectPool>.instance.CreateEffect(EffectNumber.eFX.DebuffDef, Victim, out ePos);
        AddTarget(Victim, effectDebuff, ePos);
        return true;
    }
    
    public override float GetAddDefense_Rating(Unit ut)
    {
        return fDebuffRate1;
    }

    protected override void Tick()
    {
        int i = 0;
        while (i < Targets.Count)
        {
            // Same expiry rule as the other timed skills: an entry is dropped on the first tick
            // after StartTime + fForSeconds. i is not advanced after a successful removal.
            if (Targets[i].StartTime + fForSeconds < Time.time)
            {
                if (RemoveTarget(Targets[i].Target))
                    continue;
            }
            i++;
        }
    }
}
