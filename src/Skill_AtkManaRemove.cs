/*
 * Single-target attack that removes mana in proportion to the victim's ultimate skill mana cost.
 * IsUsableAI caches the highest-attack-power enemy only when it has an ultimate and enough mana
 * for the removal. Action reuses that cached target or searches again, and Active fires once and
 * then clears it. CalcSkillDamage scales the damage and applies the removal when IsHitDebuff
 * succeeds.
 */
using UnityEngine;
using Utility;

public class Skill_AtkManaRemove : Skill
{
    private static readonly string name_DamageRate = "AMR_DamageRate";
    private static readonly string name_DecManaRate = "AMR_DecManaRate";
    private CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0f);  // DecodedFloat 변환
    private float fDamageRate { get { return encryptedDamageRate.value; } set { encryptedDamageRate.value = value; } }
    private CryptoFloat encryptedDecManaRate = new CryptoFloat(name_DecManaRate, 0f);  // DecodedFloat 변환
    private float fDecManaRate { get { return encryptedDecManaRate.value; } set { encryptedDecManaRate.value = value; } }

    private Unit target;
    private int iDamageEffect;

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        fDamageRate = ((float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel)) * 0.01f;
        // Param2 is a percentage of the ultimate's Mana cost: 25 becomes 0.25, so a cost of 200
        // removes 50.
        fDecManaRate = (float)MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel)* 0.01f;

        int iResult = 0;
        if (int.TryParse(Res_Skill.Param3, out iResult))
            iDamageEffect = iResult;
        PrecacheEffect(iDamageEffect, 1);
    }

    public override void Init(ResSkill rs, Skill.ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

        TickTime = 0;
    }

    public override bool IsUsableAI()
    {
        if (base.IsUsableAI() == false)
            return false;

        //궁성 스킬을 사용중인 적이 있다면
        target = GC.FindTarget_HighestAttackPower(Owner, false, true);
        // On success the target stays in the field for Action; on any failure it is cleared before
        // returning false.
        if (target != null && (target.UltimateSkill != null && target.UltimateSkill.Res_Skill != null))
        {
            float dec = target.UltimateSkill.Res_Skill.Mana * fDecManaRate;
            if (target.GetMana() >= dec)
                return true;
        }

        target = null;
        return false;
    }

    public override void Action()
    {
        // Reuses the target cached by IsUsableAI and searches only when none is held; if the
        // search also fails, base.Action is not called.
        if (target == null)
            target = GC.FindTarget_HighestAttackPower(Owner, false, true);

        if (target == null)
            return;
        else
            base.Action();
    }

    public override Unit GetLookatTarget()
    {
        return target;
    }

    public override bool Active()
    {
		if (base.Active () == false)
			return false;

        if (target == null)
            return false;

        if (Res_Skill.BulletResID > 0)
        {
            Projectile projectiles = Singleton<ProjectilePool>.instance.GetProjectile(Res_Skill.BulletResID);
            projectiles.Play(Owner, target, Owner.GetSkillEventBoneLocation(0), this, Projectile.EDamageType.NormalDamage);
        }
        else
        {
            GC.Attack(Owner, target, this, 1f);
        }
        // Cleared after firing so the next cast selects a fresh target.
        target = null;
        return true;
    }

    public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
    {
        fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);

        Effect effDmg = Singleton<EffectPool>.instance.GetEffect(iDamageEffect, Victim.thisGameObject, true, false, true);
        if (effDmg != null)
            effDmg.PlayEffect(Victim.GetBip001Position());

        if (Skill.IsHitDebuff(Attacker, this, Victim, true))
        {
            //궁성 스킬을 사용중이라면
            if (Victim.UltimateSkill != null && Victim.UltimateSkill.Res_Skill != null)
            {
                // Recomputed from the victim at hit time, so a victim without an ultimate loses no
                // mana but still takes the damage.
                float dec = Victim.UltimateSkill.Res_Skill.Mana * fDecManaRate;
                Victim.AddMana(-dec, this);
            }
        }
        else
            Victim.ShowDamageHUD(0f, false, false, true, true, 0, GetSkillProperty());

        return true;
    }
}
