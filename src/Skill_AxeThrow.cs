/*
 * Extends Skill_Strikeball with a ground-line effect that shows while the throw is being prepared.
 * Action turns the owner along vTargetDir, clears its unit target and plays a SkillLine effect
 * scaled by fAttackRadius. Active and SkillEnd both turn that effect off. DoFire launches the
 * bullet projectile from the first skill event bone with no target unit.
 */
using UnityEngine;

public class Skill_AxeThrow : Skill_Strikeball
{
    Effect effPrepareSkill;

    public Skill_AxeThrow()
        : base()
    {

    }

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        Singleton<EffectPool>.instance.ForcePrecache(24, 1);
    }

    public override void Action()
    {
        base.Action();
        // The look point is one owner radius from the feet along vTargetDir, at foot height, so
        // the owner turns only horizontally.
        Vector3 lookAtPosition = new Vector3(Owner.GetFeetPosition().x + vTargetDir.x * Owner.GetRadius(), Owner.GetFeetPosition().y, Owner.GetFeetPosition().z + vTargetDir.z * Owner.GetRadius());
        Owner.SetLookat(lookAtPosition);
        Owner.unitTarget = null;

        // Any earlier line effect is turned off first, so that only one is shown.
        if (effPrepareSkill != null) effPrepareSkill.TurnOffEffect();
        EPlayEffectPosition Position;
        effPrepareSkill = Singleton<EffectPool>.instance.CreateEffect(EffectNumber.eFX.SkillLine, Owner, out Position);
        if (effPrepareSkill != null)
        {
            effPrepareSkill.cachedTransform.rotation = Owner.tr.rotation;
            Vector3 position = Owner.GetFeetPosition();
            position.y += 0.3f;
            // The line is raised 0.3 above the feet and scaled to fAttackRadius in width and 10 in
            // length, using the owner's rotation.
            effPrepareSkill.PlayEffectScale(position, new Vector3(fAttackRadius, 1.0f, 10));
        }
    }

    protected override Projectile DoFire()
    {
        Projectile projectile = Singleton<ProjectilePool>.instance.GetProjectile(Res_Skill.BulletResID);
        projectile.Play(Owner, null, Owner.GetSkillEventBoneLocation(0), this, Projectile.EDamageType.NormalDamage, fAttackRadius, 0, 1.0f);
        return projectile;
    }

    // 발동 시점
    public override bool Active()
    {
        // The line effect is cleared before base.Active, so it disappears even when activation
        // fails.
        if (effPrepareSkill != null) {
            effPrepareSkill.TurnOffEffect();
            effPrepareSkill = null;
        }

        if (false == base.Active())
            return false;

        return true;
    }

    // 쿨타임 시작 시점
    public override void SkillEnd()
    {
        base.SkillEnd();

        if (effPrepareSkill != null)
        {
            effPrepareSkill.TurnOffEffect();
            effPrepareSkill = null;
        }
    }
}
