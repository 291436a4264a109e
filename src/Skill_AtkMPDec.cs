/*
 * Single-target attack on the enemy with the highest attack power that also drains a flat amount
 * of mana when the hit lands as a debuff. Action picks the target before calling base.Action, and
 * Active delivers the hit by projectile or direct attack. CalcSkillDamage scales the damage and
 * plays the hit effect, then applies the drain, or shows a zero-value HUD when IsHitDebuff fails.
 */
using UnityEngine;

public class Skill_AtkMPDec : Skill
{
    private static readonly string name_DamageRate = "Skill_AtkMPDec";
    private static readonly string name_ForSeconds = "Skill_AtkMPDec_FS";
    private static readonly string name_ManaDrain = "Skill_AtkMPDec_MD";
    private CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0f);  // DecodedFloat 변환
    private float fDamageRate { get { return encryptedDamageRate.value; } set { encryptedDamageRate.value = value; } }
    private CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0f);  // DecodedFloat 변환
    private float fForSeconds { get { return encryptedForSeconds.value; } set { encryptedForSeconds.value = value; } }
    private CryptoFloat encryptedManaDrain = new CryptoFloat(name_ManaDrain, 0f);  // DecodedFloat 변환
    private float fManaDrain { get { return encryptedManaDrain.value; } set { encryptedManaDrain.value = value; } }

    private Unit target;
    private int iDamageEffect;

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        fDamageRate = ((float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel)) * 0.01f;
        // Param2 is a flat mana amount, not a percentage.
        fManaDrain = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);

        int iResult = 0;
        // If Param3 does not parse, iDamageEffect keeps its previous value (0 on the first call)
        // and that value is still precached.
        if (int.TryParse(Res_Skill.Param3, out iResult))
            iDamageEffect = iResult;
        PrecacheEffect(iDamageEffect, 1);
    }

    public override void Init(ResSkill rs, Skill.ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

        TickTime = 0;
    }

    public override void Action()
    {
        // The target is chosen before base.Action, unlike Skill_AtkAttack.
        target = GC.FindTarget_HighestAttackPower(Owner, false, true);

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
        return true;
    }

    public override bool IsUsableAI()
    {
        if (base.IsUsableAI() == false)
            return false;

        // This local shadows the field, so the stored target is unchanged. The AI uses the skill
        // only when the target has at least the drain amount: drain 30 with 25 mana returns false.
        Unit target = GC.FindTarget_HighestAttackPower(Owner, false, true);
        if(target != null && target.GetMana() >= fManaDrain)
            return true;
        return false;
    }

    public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
    {
        fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);

        // Plays the hit effect at the victim's Bip001 position on every hit.
        Effect effDmg = Singleton<EffectPool>.instance.GetEffect(iDamageEffect, Victim.thisGameObject, true, false, true);
        if (effDmg != null)
            effDmg.PlayEffect(Victim.GetBip001Position());

        // When the debuff check fails, no mana is removed and the HUD shows a zero value instead.
        if (Skill.IsHitDebuff(Attacker, this, Victim, true))
            Victim.AddMana(-fManaDrain, this);
        else
            Victim.ShowDamageHUD(0f, false, false, true, true, 0, GetSkillProperty());
        

        return true;
    }
}
