/*
 * Attacks the owner's current target once. Action captures that target, faces it and clears the
 * owner's unitTarget. Active then either fires a piercing projectile toward the target,
 * registering every living enemy in the area as a possible hit, or, when the resource names no
 * bullet, attacks the target directly. CalcSkillDamage scales the damage by the percentage rate
 * set in SetParameters.
 */
using UnityEngine;

public class Skill_RouteAttack : Skill{
	private static readonly string name_DamageRate = "Skill_RouteAttack_DamageRate";
	private static readonly string name_AttackRadius = "Skill_RouteAttack_AttackRadius";
	
	CryptoFloat encryptedDamageRate = new CryptoFloat(Skill_RouteAttack.name_DamageRate, 0f);
	private float fDamageRate { get { return this.encryptedDamageRate.value; } set { this.encryptedDamageRate.value = value; } }
	
	CryptoFloat encryptedAttackRadius = new CryptoFloat(Skill_RouteAttack.name_AttackRadius, 0f);
	private float fAttackRadius { get { return this.encryptedAttackRadius.value; } set { this.encryptedAttackRadius.value = value; } }
	
	/// <summary>	적 타겟 유닛.
	private Unit TargetEnemy;
	public override void SetParameters(float fSkillLevel){
		base.SetParameters(fSkillLevel);
		fDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * (1/100f);	// 스킬에서 입히는 데미지 퍼센트 값.
		fAttackRadius = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);	// 스킬 공격시 공격 범위 값
	}
	
	public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel){
		base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);
        TickTime = 0f;		// 스킬 쿨타임 초기화.
	}

	public override void Action(){
		// The target is stored before unitTarget is cleared, because Active works only from
		// TargetEnemy.
		TargetEnemy = Owner.unitTarget;
		if(TargetEnemy == null) return;
		Owner.SetLookat(TargetEnemy.GetFeetPosition());
        Owner.unitTarget = null;
		base.Action();
	}

	public override bool Active(){
		if(!base.Active()) return false;
		if(TargetEnemy == null) return false;
		
		Owner.SetLookat(TargetEnemy.GetFeetPosition());
		
		// A BulletResID above 0 selects the projectile path; otherwise the captured target takes a
		// single direct hit.
		if(Res_Skill.BulletResID > 0)
		{
			Projectile_TargetPiercing p = Singleton<ProjectilePool>.instance.GetProjectile(Res_Skill.BulletResID) as Projectile_TargetPiercing;

			// If the pooled projectile is not a Projectile_TargetPiercing, the cast yields null
			// and the activation fails.
			if(p == null)
				return false;

			Vector3 dir = (TargetEnemy.GetFeetPosition() - Owner.GetFeetPosition()).normalized;
			dir.y = 0;
			// The projectile starts one unit ahead of the owner's center along the aim direction,
			// with fAttackRadius as its hit radius.
			p.Play(Owner, null, Owner.GetCenterPosition() + dir, this, Projectile.EDamageType.NormalDamage, fAttackRadius, 0, 1f, null);
			
			for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
			{
				Unit ut_Enemy = GC.GetCurrentAreaUnit(i);

				if(ut_Enemy.GetTeamIndex() == Owner.GetTeamIndex())
					continue;

				if(ut_Enemy.isDied)
					continue;

				p.AddTargetEnemy(ut_Enemy);
			}
			p.SetTargetDir(dir, 5);
		}
		else
		{
			GC.Attack(Owner, TargetEnemy, this);
		}

		return true;
	}

	/// <summary>	AI 입장에서 사용조건 확인.
	public override bool IsUsableAI()
	{
		if (!base.IsUsableAI())
			return false;

		// The AI only considers the skill when a target is held and IsNoneOrSameProperty accepts
		// it.
		if (Owner.unitTarget != null && IsNoneOrSameProperty(Owner.unitTarget))
		{
			return Utility.Math.IsInRandom(0.6f, 1f);
		}

		return false;
	}

	/// <summary>	스킬의 데미지 계산.
	public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
	{
		// The rate is a percentage, so an evaluated 200 doubles the incoming damage before the
		// victim-based adjustment.
		fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);
		return true;
	}
}
