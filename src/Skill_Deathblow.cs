/*
 * Performs a chain of dash attacks. Action builds listSequence from the owner's target and nearby
 * enemies. Active starts Raid, which waits fPauseTime in Fire, counts the attack and dashes to the
 * current target, sometimes also launching a projectile. Projectile_Callback, reached through the
 * projectile or directly from the dash end, hits the target and either raids the next entry or
 * ends the skill. iAttackCount is shared by these steps and indexes listSequence. The owner stays
 * hidden from Active until SkillEnd.
 */
using UnityEngine;

public class Skill_Deathblow : Skill
{
    private static readonly string name_DamageRate = "Skill_Deathblow_DamageRate";

    private CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0.0f);
    private float fDamageRate
    {
        get { return encryptedDamageRate.value; }
        set { encryptedDamageRate.value = value; }
    }

    protected int iAttackCount;
    protected int iEffectDamage;
    protected float fCurrentSpeed;
    protected Unit TargetEnemy;
    /// <summary>
    /// iOrigMaxCount keeps the configured hit count, while iMaxCount may be lowered by derived
    /// sequences.
    /// </summary>
    protected int iOrigMaxCount = 4;
    protected int iMaxCount = 4;
    protected System.Collections.Generic.List<Unit> listSequence = new System.Collections.Generic.List<Unit>();
    protected float fProjectileSpeed = 10.0f;

    protected float fPauseTime	= 0.05f;

	// 연속으로 공격 가능한 리스트
	protected System.Collections.Generic.List<Unit> enemies = new System.Collections.Generic.List<Unit>();

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);
        
        fDamageRate           = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;

        // 다회 공격
        iOrigMaxCount = iMaxCount = (int)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);
        
        // 타격 대미지 효과
        int iTemp = 0;
        if (int.TryParse(Res_Skill.Param3, out iTemp))
        {
            iEffectDamage = iTemp;
        }
        Singleton<EffectPool>.instance.ForcePrecache(iEffectDamage, 4);

        // 발사체(투사체) 속도
        fProjectileSpeed   = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel);

        // Param5 is the delay Fire waits before each dash.
        fPauseTime         = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param5, fSkillLevel);
	}

	public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
	{
		base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);
	}

	protected override void SkillAction(string AniName)
	{
		Owner.SkillAction(AniName, this, 5.0f);
	}

	public override void Action()
	{
		// Without a current owner target nothing is set up and base.Action is not called.
		if (Owner.unitTarget == null) return;
        TargetEnemy = Owner.unitTarget;

		MakeSequence();

		base.Action();
	}

	public override Unit GetLookatTarget()
	{
		return TargetEnemy;
	}

	/// <summary>
	/// Fills listSequence with iMaxCount entries starting with the owner's target. The rest are
	/// other targetable enemies taken in turn, wrapping back to the start. For enemies [A,B,C],
	/// target B and four hits: removing B, appending B and reversing gives [B,C,A], and the
	/// sequence becomes B, C, A, B.
	/// </summary>
	protected virtual void MakeSequence()
	{
		iAttackCount = 0;
		listSequence.Clear();

		// 첫 타겟
		listSequence.Add(TargetEnemy);

		// 주변에 적이 몇이 있든 한마리만 공격해도 됨, 4번
		enemies.Clear();
		for (int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i)
		{
			Unit Unit = GC.GetCurrentAreaUnit(i);
			if (!Owner.IsCanTarget(Unit, false, true, true, true, false))	continue;
			enemies.Add(Unit);
		}
		// With a single targetable enemy, every hit goes to that enemy.
		if (enemies.Count == 1)
		{
			for (int i = 1; i < iMaxCount; ++i)
			{
				listSequence.Add(enemies[0]);
			}
			return;
		}

		enemies.Remove(TargetEnemy);
		
		enemies.Add(TargetEnemy);
		// Reversing after moving the target to the end puts it at index 0, so the wrap-around in
		// the loop below returns to it.
		enemies.Reverse();

		int index = 1;
		for (int i = 1; i < iMaxCount; ++i)
		{
			if (index >= enemies.Count)	index = 0;
			listSequence.Add(enemies[index++]);
		}
	}

	/// <summary>
	/// Fire has already counted this attack, so iAttackCount is the index of the next entry in
	/// listSequence. When it reaches iMaxCount the chain ends.
	/// </summary>
	protected virtual void Projectile_Callback(Unit Attacker, Unit Victim)
	{
        GC.Attack(Owner, TargetEnemy, this);
        if (iAttackCount < iMaxCount)
        {
          Raid(true);
        }
        else
        {
		  Owner.SkillEnd();
	    }
	}

	/// <summary>
	/// Undoes what the raids set up: the hidden shader, the targeting block and the dash.
	/// </summary>
	public override void SkillEnd()
	{
		base.SkillEnd();

		Owner.RemoveShaderType(Unit.ShaderType.Hidden);
		Owner.SetImpossibleTargeting(-1);
		Owner.DashEnd();
	}

	public override bool Active()
	{
		if (!base.Active())		return false;

		// An empty sequence makes activation fail, even after the base activation succeeded.
		if (listSequence.Count == 0)	return false;

		Raid();

		Owner.AddShaderType(Unit.ShaderType.Hidden);
		return true;
	}

	public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
	{
		fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);

		if (iEffectDamage > 0)
		{
			Effect eff = EffectPool.instance.GetEffect(iEffectDamage, Victim.thisGameObject, true, false, true);
			if (eff != null)
			{
				eff.PlayEffect(Victim.GetCenterPosition());
			}
		}
		return true;
	}


	/// <summary>
	/// The first raid keeps the target set in Action; later raids take the next entry in the
	/// sequence.
	/// </summary>
	protected virtual void Raid(bool bNeedRetarget = false)
	{
		if (bIsDisable)			return;

		if (bNeedRetarget)
		{
			TargetEnemy = listSequence[iAttackCount];
		}
		
		Owner.UnLockTarget();
		Owner.unitTarget = TargetEnemy;

		StartCoroutine(Fire());

		Owner.SetImpossibleTargeting(3.0f);
	}

	private void DashEnd_Callback(Unit ut)
	{
		ut.canMove		= false;
		ut.canSearch	= false;

		// Without a projectile resource the dash end stands in for the projectile hit and
		// continues the chain directly.
		if (Res_Skill.BulletResID <= 0)
		{
			Projectile_Callback(Owner, TargetEnemy);
		}
	}

	protected System.Collections.IEnumerator Fire()
	{
		yield return new WaitForSeconds(fPauseTime);

		// The count is raised before dashing, and the final dash is known by iAttackCount reaching
		// iMaxCount.
		++iAttackCount;
		if (Res_Skill.BulletResID > 0)
		{
			float fEnemyDist = Vector3.Distance(TargetEnemy.GetFeetPosition(), Owner.GetFeetPosition());
			if (fEnemyDist > 5.0f)
			{
				// Speed grows with distance beyond 5 units. At speed 10 and distance 10 it becomes
				// 20, and the dash below uses the same speed.
				fCurrentSpeed = fProjectileSpeed * (fEnemyDist / 5.0f);
			}
			else
			{
				fCurrentSpeed = fProjectileSpeed;
			}

			Projectile proj = ProjectilePool.instance.GetProjectile(Res_Skill.BulletResID);
			proj.Play(Owner, TargetEnemy, Owner.GetFeetPosition(), this, Projectile.EDamageType.Callback, 0, 0, 1.0f, new Projectile.Callback(Projectile_Callback), fCurrentSpeed);
		}
		DashToTarget(iAttackCount >= iMaxCount);
	}

	private void DashToTarget(bool bCheckTarget = false)
	{
		Vector3 vDirTarget		= TargetEnemy.GetFeetPosition() - Owner.GetFeetPosition();
		// The dash stops short of the target by half the attack range plus both radii.
		float fMoveLength		= vDirTarget.magnitude - (Owner.GetAttackRange() * 0.5f + Owner.GetRadius() + TargetEnemy.GetRadius());
		Vector3 vPoint			= Owner.GetFeetPosition() + vDirTarget.normalized * fMoveLength;
		Vector3 TargetPoint		= Vector3.zero;
		float fLookDist			= 5.0f;
		// Only on the final dash is the end point moved to a nearby position found within 5 units,
		// when one exists.
		if (bCheckTarget && Owner.GetNearestPositionTarget(vPoint, ref TargetPoint, fLookDist, true))
		{
			vPoint = TargetPoint;
		}
		Owner.Dash(vPoint, 0.0f, DashController.eCurveType.Basic, fCurrentSpeed, new Unit.delegate_Dash(DashEnd_Callback));
	}
}
