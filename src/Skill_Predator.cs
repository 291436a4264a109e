/*
 * Finishes off a weakened enemy: when the owner's current target falls to or below a health
 * fraction, the skill takes over the attack and strikes that enemy with a damage multiplier and an
 * optional hit effect. ProxyAttackAction checks the threshold and calls Action, which stores the
 * enemy in TargetEnemy for Active to attack. CalcSkillDamage scales the damage, and SkillEnd and
 * PostDied clear the stored enemy.
 */
using UnityEngine;

public class Skill_Predator : Skill
{
    static readonly string name_DamageRate = "Plague_DamageRate";
    static readonly string name_LowHPRate = "Plague_LowHPRate";
    static readonly string name_Active = "Plague_Active";

    CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0.0f);
    CryptoFloat encryptedLowHPRate = new CryptoFloat(name_LowHPRate, 0.0f);

    float fDamageRate { get { return encryptedDamageRate.value; } set { encryptedDamageRate.value = value; } }
    float fLowHPRate { get { return encryptedLowHPRate.value; } set { encryptedLowHPRate.value = value; } }

    Unit TargetEnemy = null;

    int iEffIndex_Damage = 2077;

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        fDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
        fLowHPRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * 0.01f;
        
        int iTemp = 0;
        // Param3 overrides the default effect index 2077 only if it parses. A value of 0 or less
        // disables the effect both here and in CalcSkillDamage.
        if (int.TryParse(Res_Skill.Param3, out iTemp))
            iEffIndex_Damage = iTemp;

        if( iEffIndex_Damage > 0 )
            PrecacheEffect(iEffIndex_Damage, 1);
    }

    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

        // Both tick timers are set to 0 after base.Init, replacing any value it assigned.
        TickTime_AutoAI = 0.0f;
        TickTime = 0.0f;
    }

    protected override void StartSkill()
    {
        base.StartSkill();
        AddTarget( Owner, null, EPlayEffectPosition.Feet, true, false );
    }

    public override bool ProxyAttackAction(Unit Actor)
    {
        if (Owner.unitTarget == null) return false;

        float percent = (float)(Owner.unitTarget.GetHP() / Owner.unitTarget.GetMaxHP());

        // With fLowHPRate 0.2, a target at 150 of 1000 HP (0.15) triggers the skill and true is
        // returned. At 0.25 the call returns false.
        if ( percent <= fLowHPRate)
        {
            this.Action();
            return true;
        }
        return false;
    }
    public override void Action()
    {
        if (Owner.unitTarget == null) return;

        // The enemy is captured before base.Action, so Active and GetLookatTarget use this unit
        // rather than whatever the owner targets later.
        TargetEnemy = Owner.unitTarget;
        
        base.Action();
    }

    public override bool Active()
    {
        if (!base.Active()) return false;

        if (TargetEnemy == null) return false;

        GC.Attack(Owner, TargetEnemy, this, 1.0f);

        return true;
    }

    public override Unit GetLookatTarget()
    {
        return TargetEnemy;
    }

    public override void SkillEnd()
    {
        base.SkillEnd();
        TargetEnemy = null;
    }

    public override bool IsUsable()
    {
        return true;
    }
    public override bool IsUsableAI()
    {
        return true;
    }

    public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
    {
        fDamage = fDamage * GetSkillDamageRate_AddedProperty( Victim, fDamageRate, out iStep );

        if( iEffIndex_Damage > 0 )
        {
            Effect effDamage = Singleton<EffectPool>.instance.GetEffect(iEffIndex_Damage, Victim.thisGameObject, true, false, true);

            if (effDamage != null)
            {
                effDamage.PlayEffect(Victim.GetBip001Position());
            }
        }

        return true;
    }

    public override void PostDied(Unit Attacker, Unit Victim)
    {
        // Clears the stored enemy only when the owner itself is the unit that died.
        if (Owner == Victim)
            TargetEnemy = null;
    }
}
