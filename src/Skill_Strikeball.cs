/*
 * Fires a projectile toward the middle of the targetable units around the owner. Action averages
 * those units' ground positions, derives a flat aim direction from the owner and turns the owner
 * to face the centre before base.Action. Once base.Active allows it and an aim exists, Active
 * fires the bullet from the owner's feet through DoFire. For a piercing projectile it also hands
 * over every living enemy that is not behind the aim. SkillEnd clears the aim, so Active refuses
 * to fire until Action runs again.
 */
using UnityEngine;

public class Skill_Strikeball : Skill
{
    private static readonly string name_DamageRate = "Skill_Strikeball_DamageRate";
    private static readonly string name_AttackRadius = "Skill_Strikeball_Radius";

    private CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0);
    private CryptoFloat encryptedAttackRadius = new CryptoFloat(name_AttackRadius, 0);

    private float fDamageRate
    {
        get { return encryptedDamageRate.value; }
        set { encryptedDamageRate.value = value; }
    }
    protected float fAttackRadius
    {
        get { return encryptedAttackRadius.value; }
        set { encryptedAttackRadius.value = value; }
    }

    protected Vector3 vTargetDir = Vector3.zero;

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        // Param1 is a percentage, so an evaluated 120 becomes a 1.2 damage multiplier.
        fDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
        fAttackRadius = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);
	}

    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

        TickTime = 0.0f;
    }

    public override bool IsUsable()
    {
        if (!base.IsUsable())
        {
            return false;
        }

        for (int iii = 0; iii < GC.GetCurrentAreaUnitNum(); iii++)
        {
            Unit u = GC.GetCurrentAreaUnit(iii);
            // Unlike Action, this check also requires IsNoneOrSameProperty. A unit can make the
            // skill usable while Action averages every targetable unit regardless of property.
            if (Owner.IsCanTarget(u, false, true, false, true, false) == true && IsNoneOrSameProperty(u) == true)
            {
                return true;
            }
        }

        return false;
    }

    public override bool IsUsableAI()
    {
        if (!base.IsUsableAI())
        {
            return false;
        }

        return Utility.Math.IsInRandom(0.9f, 1.0f);
    }

    public override void Action()
    {
        Vector3 vCenter = Vector3.zero;
        Unit utTarget = null;
        float fLen = 0;
        for (int iii = 0; iii < GC.GetCurrentAreaUnitNum(); iii++)
        {
            Unit u = GC.GetCurrentAreaUnit(iii);
            if (Owner.IsCanTarget(u, false, true, false, true, false) == true)
            {
                // Only x and z are summed, so the centre sits at y 0 and the direction stays
                // horizontal; utTarget ends as the last unit that passed.
                vCenter.x += u.GetFeetPosition().x;
                vCenter.z += u.GetFeetPosition().z;
                fLen += 1.0f;

                utTarget = u;
            }
        }
        vCenter.x /= fLen;
        vCenter.z /= fLen;

        vTargetDir.x = vCenter.x - Owner.GetFeetPosition().x;
        vTargetDir.z = vCenter.z - Owner.GetFeetPosition().z;
        vTargetDir.Normalize();
        // Normalize leaves a zero vector when the centre is on the owner's feet, so the aim falls
        // back to the last targetable unit or, with none, the owner's forward.
        if (vTargetDir.magnitude <= 0)
        {
            if (utTarget != null)
            {
                vCenter = utTarget.GetFeetPosition();
                vTargetDir = (vCenter - Owner.GetFeetPosition()).normalized;
            }
            else
            {
                vTargetDir = Owner.tr.forward;
            }
        }
        Owner.SetLookat(vCenter);

        Owner.unitTarget = null;

        base.Action();
    }

    public override bool Active()
    {
        if (!base.Active())
        {
            return false;
        }
        
        // A zero direction is the state before any Action and after SkillEnd; no bullet is fired
        // then.
        if (vTargetDir == Vector3.zero)
        {
            return false;
        }

		if( Res_Skill.BulletResID > 0 )
		{
			Projectile p = DoFire();
			if( p is Projectile_TargetPiercing )
			{
				Projectile_TargetPiercing pTargetPiercing = p as Projectile_TargetPiercing;
				if( pTargetPiercing != null )
				{
					for (int iii = 0; iii < GC.GetCurrentAreaUnitNum(); iii++)
					{
						Unit u = GC.GetCurrentAreaUnit(iii);
						// Enemies are chosen by team and alive state rather than IsCanTarget, so
						// this list can differ from the units used to aim.
						if (u.GetTeamIndex() != Owner.GetTeamIndex() && u.isDied == false)
						{
							Vector3 TargetDir = u.GetFeetPosition() - Owner.GetFeetPosition();
							TargetDir.Normalize();

							// Both vectors are unit length, so the dot is the cosine of the angle
							// between them: a unit straight to the side gives 0 and is kept, one
							// even slightly behind gives a negative value and is skipped.
							float fD = Vector3.Dot(TargetDir, vTargetDir);
							if ( fD < 0 )
							{
								continue;
							}

							pTargetPiercing.AddTargetEnemy(u);
						}
					}
					
					pTargetPiercing.SetTargetDir( vTargetDir, 5.0f );
				}
			}
		}

        return true;
    }

    /// <summary>
    /// Virtual so a derived skill can change how the bullet is spawned; here it starts at the
    /// owner's feet with fAttackRadius and no unit target.
    /// </summary>
    protected virtual Projectile DoFire()
    {
        Projectile p = ProjectilePool.instance.GetProjectile(Res_Skill.BulletResID);
        p.Play(Owner, null, Owner.GetFeetPosition(), this, Projectile.EDamageType.NormalDamage, fAttackRadius, 0.0f, 1.0f, null, 0.0f);

        return p;
    }

    public override void SkillEnd()
    {
        base.SkillEnd();

        vTargetDir = Vector3.zero;
    }

    public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
    {
        fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);

        return true;
    }
}
