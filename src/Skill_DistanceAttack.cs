/*
 * Ranged skill aimed at the owner's current target, whose damage grows with each victim's distance
 * from where the owner stood at activation. Action records TargetHero. Active stores the flattened
 * owner position and, if a bullet resource is set, fires a projectile through DoFire. A
 * Projectile_TargetPiercing additionally gets every living unit of another team and the flat
 * direction to TargetHero. CalcSkillDamage scales each hit by distance, and SkillEnd clears
 * TargetHero.
 */
using UnityEngine;

public class Skill_DistanceAttack : Skill
{
    static readonly string strDamageRate = "Skill_DistanceAttack_strDamageRate";
    static readonly string strRadius = "Skill_DistanceAttack_strRadius";
    static readonly string strDistance = "Skill_DistanceAttack_strDistance";
    static readonly string strMaxDistanceLimit = "Skill_DistanceAttack_strMaxDistanceLimit";

    CryptoFloat encrypted_DamageRate = new CryptoFloat(strDamageRate, 0f);
    float fDamageRate { get { return encrypted_DamageRate.value; } set { encrypted_DamageRate.value = value; } }

    CryptoFloat encrypted_Radius = new CryptoFloat(strRadius, 0f);
    float fRadius { get { return encrypted_Radius.value; } set { encrypted_Radius.value = value; } }

    CryptoFloat encrypted_Distance = new CryptoFloat(strDistance, 0f);
    float fDistance { get { return encrypted_Distance.value; } set { encrypted_Distance.value = value; } }

    CryptoFloat encrypted_MaxDistanceLimit = new CryptoFloat(strMaxDistanceLimit, 0f);
    float fMaxDistanceLimit { get { return encrypted_MaxDistanceLimit.value; } set { encrypted_MaxDistanceLimit.value = value; } }

    Unit TargetHero;
    Vector3 vActivePos;

    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);
        TickTime = 0.0f;
    }
    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);
        fDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
        fRadius = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);
        fDistance = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel);
        fMaxDistanceLimit = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel);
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
        return Utility.Math.IsInRandom(0.8f, 1f);
    }
    public override void Action()
    {
        if (Owner.unitTarget == null)
            return;
        TargetHero = Owner.unitTarget;
        base.Action();
    }
    public override Unit GetLookatTarget()
    {
        return TargetHero;
    }
    public override bool Active()
    {
        if (!base.Active())
            return false;
        if (TargetHero == null)
            return false;
        vActivePos = Owner.GetFeetPosition();
        // Height is zeroed so distances are measured on the ground plane, matching vCurrentPos in
        // CalcSkillDamage.
        vActivePos.y = 0f;
        // Zeroing y after normalizing can leave the direction shorter than 1 when the two feet
        // positions differ in height.
        Vector3 tmpDir = (TargetHero.GetFeetPosition() - Owner.GetFeetPosition()).normalized;
        tmpDir.y = 0f;

        if (Res_Skill.BulletResID > 0)
        {
            Projectile p = DoFire();

            // Any other projectile type gets no target list and no direction.
            Projectile_TargetPiercing TargetPiercingProj = p as Projectile_TargetPiercing;
            if (TargetPiercingProj != null)
            {
                for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
                {
                    Unit u = GC.GetCurrentAreaUnit(i);
                    // Every living unit on a different team is handed to the projectile, not only
                    // TargetHero.
                    if (u.GetTeamIndex() != Owner.GetTeamIndex() && !u.isDied)
                    {
                        TargetPiercingProj.AddTargetEnemy(u);
                    }
                }
                TargetPiercingProj.SetTargetDir(tmpDir);
            }
        }
        return true;
    }
    protected virtual Projectile DoFire()
    {
        Projectile tempProjectile = Singleton<ProjectilePool>.instance.GetProjectile(Res_Skill.BulletResID);
        // The projectile starts at the owner's feet and receives fRadius.
        tempProjectile.Play(Owner, null, Owner.GetFeetPosition(), this, Projectile.EDamageType.NormalDamage, fRadius);
        return tempProjectile;
    }
    public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
    {
        Vector3 vCurrentPos = Victim.GetFeetPosition();
        vCurrentPos.y = 0f;

        // The distance is clamped to the range 1 to fMaxDistanceLimit. Take fDamageRate 1.0,
        // fDistance 5 and fMaxDistanceLimit 10. A victim 0.4 away counts as 1, giving a ratio of
        // 0.2. A victim 7 away gives 1.4, and one 20 away is capped at 10, giving 2.0.
        float fCurrentDistance = Mathf.Max(1f, Vector3.Distance(vActivePos, vCurrentPos));
        fCurrentDistance = Mathf.Min(fCurrentDistance, fMaxDistanceLimit);

        float numerator = fDamageRate * fCurrentDistance;
        // fDistance is the distance at which the ratio equals fDamageRate.
        float fCurrentDamageRatio = numerator / fDistance;

        fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fCurrentDamageRatio, out iStep);
        return true;
    }
    public override void SkillEnd()
    {
        base.SkillEnd();
        TargetHero = null;
    }
}
