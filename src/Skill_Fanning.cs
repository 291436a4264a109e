/*
 * Fires three piercing projectiles in a fan toward the owner's current target, or makes one direct
 * attack when the skill has no bullet resource. Action copies the target into TargetEnemy and
 * clears the owner's target before the base action runs; Active later works from that copy. Each
 * projectile spawns beside the owner and gets every living enemy in the area as a possible victim.
 * It is then aimed, paused, and resumed 1.5 seconds later by its own coroutine. CalcSkillDamage
 * scales each hit by the table damage rate.
 */
using UnityEngine;
using System.Collections;

public class Skill_Fanning : Skill
{
	Unit TargetEnemy;
	float fDamageRate
    {
        get { return encryptedDamageRate.value; }
        set { encryptedDamageRate.value = value; }
    }
	float fAttackRadius
    {
        get { return encryptedAttackRadius.value; }
        set { encryptedAttackRadius.value = value; }
    }

    #region CRYPT

    static readonly string name_DamageRate = "Skill_FanningDR";
    static readonly string name_AttackRadius = "Skill_FanningAR";

    CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0);
    CryptoFloat encryptedAttackRadius = new CryptoFloat(name_AttackRadius, 0);

    #endregion
    
    public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);

		// Param1 is a percentage, so 150 gives a multiplier of 1.5 in CalcSkillDamage.
		fDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel)*0.01f;	
		fAttackRadius = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);	
	}

	public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
	{
		base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);
		
		TickTime = 0f;
	}

	public override void Action()
	{
		TargetEnemy = Owner.unitTarget;
		// TargetEnemy has just been set to null, so the base action is skipped and any later
		// Active returns false.
		if(TargetEnemy == null)
			return;
		
		Owner.SetLookat(TargetEnemy.GetFeetPosition());
		Owner.unitTarget = null ;
		base.Action();
	}

	public override bool Active()
	{
		if(base.Active()==false)
			return false;
			
		if(TargetEnemy == null)
			return false;

		if(Res_Skill.BulletResID>0)
		{
			Owner.SetLookat(TargetEnemy.GetFeetPosition());
			Projectile_TargetPiercing[] list = new Projectile_TargetPiercing[3];
			Vector3[] TargetDirs = new Vector3[3];
			// The first shot points at the target. The other two are the owner's facing rotated 20
			// degrees either way about the vertical axis, so they follow the owner's facing rather
			// than the target's position.
			TargetDirs[0] = (TargetEnemy.GetFeetPosition() - Owner.GetFeetPosition()).normalized;
			TargetDirs[1] = GetAngleDir(Owner.tr.forward, new Vector3(0, 20, 0));
			TargetDirs[2] = GetAngleDir(Owner.tr.forward, new Vector3(0, -20, 0));

			Vector3[] Poss = new Vector3[3];
			// The centre shot starts 1 unit toward the target. The side shots start 2 units out
			// along directions rotated 60 degrees, so they begin wide of the centre line.
			Poss[0] = Owner.GetCenterPosition() + TargetDirs[0] * 1f;
			Poss[1] = Owner.GetCenterPosition() + GetAngleDir(Owner.tr.forward, new Vector3(0, 60, 0)) * 2f;
			Poss[2] = Owner.GetCenterPosition() + GetAngleDir(Owner.tr.forward, new Vector3(0, -60, 0)) * 2f;

			for(int i = 0 ; i < list.Length ; i++)            
			{
				list[i] = Singleton<ProjectilePool>.instance.GetProjectile(Res_Skill.BulletResID) as Projectile_TargetPiercing;
				// If the pooled object is not a Projectile_TargetPiercing, the `as` cast yields
				// null and only that shot is skipped.
				if(list[i] == null) continue ;

				list[i].Play(Owner, null, Poss[i], this, Projectile.EDamageType.NormalDamage, 3f, 0f, 1f, null);

				for(int j = 0 ; j < GC.GetCurrentAreaUnitNum() ; j++)
				{
					Unit ut = GC.GetCurrentAreaUnit(j);
					// Every living unit of another team in the current area is registered,
					// whatever its distance or direction.
					if(ut.GetTeamIndex() !=Owner.GetTeamIndex() && !ut.isDied)
						list[i].AddTargetEnemy(ut);
				}

				list[i].SetTargetDir(TargetDirs[i], 5f);
				// The projectile is paused right after setup so that the coroutine decides when it
				// starts moving.
				list[i].Pause();
				
				StartCoroutine(WaitPlayProjectile(list[i]));
			}
		}
		else
		{
			GC.Attack(Owner, TargetEnemy, this);
		}

		return true;
	}

    IEnumerator WaitPlayProjectile(Projectile_TargetPiercing proj)
	{
		yield return new WaitForSeconds(1.5f);
		proj.Resume();
	}

	/// <summary>
	/// Rotates the forward vector by the given Euler angles through a rotation-only matrix and
	/// normalises the result. For example, (0, 20, 0) turns a +Z facing 20 degrees toward +X.
	/// </summary>
	Vector3 GetAngleDir(Vector3 forward, Vector3 euler_angel)
	{
		Vector3 Dir = Vector3.zero;
		Matrix4x4 m = Matrix4x4.identity;
		m.SetTRS (Vector3.zero, Quaternion.Euler (euler_angel), new Vector3 (1, 1, 1));
		Dir += m.MultiplyVector (forward);

		return Dir.normalized;
	}

	public override bool IsUsableAI()
	{
		if(base.IsUsableAI()==false)
			return false;
		// Even after the base checks pass, AI use goes through a further random check with bounds
		// 0.9 and 1.
		return Utility.Math.IsInRandom(0.9f, 1f);
	}

	public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
	{
		// Scales the damage in place through the ref parameter, so the caller sees the adjusted
		// value; iStep comes from the same call.
		fDamage *= GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);
		return true;
	}
}
