/*
 * Attacks the unit that GC.FindTarget_LowestMaxHP picks for the owner. Action chooses that unit
 * and starts the skill only when one is found. Active then sends the skill's bullet projectile at
 * it or attacks it directly. CalcSkillDamage scales each hit and plays the configured effect at
 * the victim's feet.
 */
using UnityEngine;

public class Skill_LowestMaxHPAttack : Skill
{
    static readonly string name_DamageRate = "LowestMaxHPAttack";

    int EffectIndex1 = 0;
    Unit target;

    CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0f);
    float fDamageRate
    {
        get { return encryptedDamageRate.value; }
        set { encryptedDamageRate.value = value; }
    }

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        // Param1 is a percentage formula, so 250 gives a multiplier of 2.5. If Param2 fails to
        // parse, the effect id is set to 0, which CalcSkillDamage skips.
        fDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
        if (!int.TryParse(Res_Skill.Param2, out EffectIndex1))
            EffectIndex1 = 0;

        Singleton<EffectPool>.instance.ForcePrecache(EffectIndex1, 1);
    }

    public override void Init(ResSkill rs, Skill.ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

        TickTime = 0f;
    }

    public override Unit GetLookatTarget()
    {
        return target;
    }

    public override void Action()
    {
        target = GC.FindTarget_LowestMaxHP(Owner, false, true);
        // A null result skips base.Action, so no cast begins.
        if (target == null)
            return;

        base.Action();
    }

    public override bool Active()
    {
        if (!base.Active())
            return false;

        // The target is kept from Action, and Active fails if none was chosen.
        if (target == null)
            return false;
        
        if (Res_Skill.BulletResID > 0)
        {
            Projectile proj = Singleton<ProjectilePool>.instance.GetProjectile(Res_Skill.BulletResID);
            // The projectile starts at the owner's feet, and SetDestination(true) is applied after
            // Play.
            proj.Play(Owner, target, Owner.GetFeetPosition(), this, Projectile.EDamageType.NormalDamage);
            proj.SetDestination(true);
        }
        else
        {
            GC.Attack(Owner, target, this);
        }

        return true;
    }


    public override bool IsUsableAI() 
    {
        if (!base.IsUsableAI())
            return false;

        // After the base checks, AI use also depends on the result of
        // Utility.Math.IsInRandom(0.9f, 1f).
        return Utility.Math.IsInRandom(0.9f, 1f);
    }


    public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage,
                                            ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
    {
        // The multiplier is adjusted for each victim by GetSkillDamageRate_AddedProperty before it
        // scales the damage in place.
        fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);

        if (EffectIndex1 > 0)
        {
            Effect ef = Singleton<EffectPool>.instance.GetEffect(EffectIndex1, Victim.thisGameObject);
            if (ef != null)
            {
                ef.PlayEffect(Victim.GetFeetPosition());
            }
        }

        return true;
    }
}
