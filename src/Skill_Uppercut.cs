/*
 * Implements a dash-in skill. Action picks the farthest targetable unit and dashes the owner
 * toward it. During that dash, every other targetable unit that comes within the knockback radius
 * of the owner is pushed aside and damaged once. After the dash, each Active call hits the chosen
 * target with a projectile or a direct attack, and dashes again when the target is out of range.
 * Tuning values come from the resource parameters in SetParameters and are held in CryptoFloat
 * fields behind float properties.
 */
using UnityEngine;
using Utility;


public class Skill_Uppercut : Skill
{
	CryptoFloat encryptedDashTime = new CryptoFloat(name_DashTime, 0);
	float fDashTime
	{
		get { return encryptedDashTime.value; }
		set { encryptedDashTime.value = value; }
	}

	CryptoFloat encryptedKnockBackDaamageRate = new CryptoFloat(name_KnockBackDamageRate, 0);
	float fKnockbackDamageRate
	{
		get { return encryptedKnockBackDaamageRate.value; }
		set { encryptedKnockBackDaamageRate.value = value; }
	}

	CryptoFloat encryptedKnockBackVal = new CryptoFloat(name_KnockBackVal, 0);
	float fKnockbackVal
	{
		get { return encryptedKnockBackVal.value; }
		set { encryptedKnockBackVal.value = value; }
	}

	CryptoFloat encryptedKnockbackRadius = new CryptoFloat(name_KnockBackRadius, 0);
	float fKnockbackRadius
	{
		get { return encryptedKnockbackRadius.value; }
		set { encryptedKnockbackRadius.value = value; }
	}

	CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0);
	protected float fDamageRate
	{
		get { return encryptedDamageRate.value; }
		set { encryptedDamageRate.value = value; }
	}

	protected int iEffectDamage;
	
	protected Unit TargetEnemy;
	protected int iCount;
	
	private static readonly string name_DamageRate = "Skill_TripleAttack_DamageRate";
	private static readonly string name_DashTime = "Skill_Uppercut_DashTime";
	private static readonly string name_KnockBackDamageRate = "Skill_Uppercut_KnockbackDamageRate";
	private static readonly string name_KnockBackVal = "Skill_Uppercut_KnockbackVal";
	private static readonly string name_KnockBackRadius = "Skill_Uppercut_KnockbackRadius";

	/// <summary>
	/// Units the current dash can still knock back. DashStart fills this list, the update callback
	/// shrinks it as units are hit, and the end callback empties it.
	/// </summary>
	System.Collections.Generic.List<Unit> TargetEnemyList = new System.Collections.Generic.List<Unit>();
	int MomentumStartCount = 2;
	
	public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
	{
		base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);
		
		TickTime = 0;
	}
	
	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);
		// Param1 is a percentage evaluated at the skill level, so a result of 150 becomes a 1.5
		// damage multiplier. Param5 is scaled the same way.
		fDamageRate = (float)MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
		
		int iVal;
		// Param2 and Param3 keep their previous values when the text is not an integer. A Param3
		// of zero or less turns off the hit effect in CalcSkillDamage.
		if (int.TryParse(Res_Skill.Param2, out iVal))
		{
			MomentumStartCount = iVal;
		}
		if (int.TryParse(Res_Skill.Param3, out iVal))
		{
			iEffectDamage = iVal;
		}
		
		fDashTime = (float)MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel);
		fKnockbackDamageRate = (float)MathEvaluator.Evaluate(Res_Skill.Param5, fSkillLevel) * 0.01f;
		fKnockbackVal = (float)MathEvaluator.Evaluate(Res_Skill.Param6, fSkillLevel);
		fKnockbackRadius = (float)MathEvaluator.Evaluate(Res_Skill.Param7, fSkillLevel);
	}
	
	protected virtual bool CheckUsable()
	{
		// Ultimate skills skip this check. Other types need at least one unit in the current area
		// that the owner can target.
		if (Type != ESkillType.Ultimate)
		{
			for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
			{
				Unit Target = GC.GetCurrentAreaUnit(i);
				if (Owner.IsCanTarget(Target, false, true, false, true, false) == true)
				{
					return true;
				}
			}
			return false;
		}
		return true;
	}
	
	public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
	{
		fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);
		
		if (iEffectDamage > 0)
		{
			Effect e = EffectPool.instance.GetEffect(iEffectDamage, Victim.thisGameObject);
			if(e != null)
			{
				e.PlayEffect(Victim.GetCenterPosition());
			}
		}
		
		return true;
	}
	
	public override bool IsUsable()
	{
		if (base.IsUsable() == false)
		{
			return false;
		}
		if (CheckUsable() == false)
		{
			return false;
		}
		return true;
	}
	public override bool IsUsableAI()
	{
		if (base.IsUsableAI() == false)
		{
			return false;
		}
		return CheckUsableAI();
	}
	
	protected virtual bool CheckUsableAI()
	{
		Unit Target = null;
		// Starting below any real distance means the first valid unit is always taken, and the
		// loop ends holding the farthest targetable unit.
		float fMaxDistance = float.MinValue;
		for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
		{
			Unit t = GC.GetCurrentAreaUnit(i);
			if (Owner.IsCanTarget(t, false, true, false, true, false) == true)
			{
				float fDistance = Vector3.Distance(Owner.GetFeetPosition(), t.GetFeetPosition());
				if (fDistance > fMaxDistance)
				{
					Target = t;
					fMaxDistance = fDistance;
				}
			}
		}
		if (Target != null)
		{
			// The AI can use the skill only when the farthest target has no property or the same
			// property. Even then the outcome is the result of Math.IsInRandom(0.9f, 1f).
			if (IsNoneOrSameProperty(Target))
			{
				return Math.IsInRandom(0.9f, 1f);
			}
		}
		
		return false;
	}
	
	public virtual bool SelectTarget()
	{
		TargetEnemy = null;
		
		float fMaxDistance = float.MinValue;
		for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
		{
			Unit t = GC.GetCurrentAreaUnit(i);
			// Unlike the other scans, this call passes true as the fourth flag. The farthest unit
			// that passes becomes the dash target.
			if (Owner.IsCanTarget(t, false, true, true, true, false) == true)
			{
				float fDistance = Vector3.Distance(Owner.GetFeetPosition(), t.GetFeetPosition());
				if (fDistance > fMaxDistance)
				{
					TargetEnemy = t;
					fMaxDistance = fDistance;
				}
			}
		}
		// With no target, Action returns before base.Action, so the skill does not start and no
		// dash happens.
		if (TargetEnemy == null)
		{
			return false;
		}
		
		Owner.unitTarget = TargetEnemy;
		DashStart();

		return true;
	}
	
	public override void SkillEnd()
	{
		base.SkillEnd();
		Owner.DashEnd();
	}
	
	void DashStart()
	{
		// Collects every targetable unit except the dash target. These are the units the dash can
		// knock back.
		TargetEnemyList.Clear();
		for(int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
		{
			Unit k = GC.GetCurrentAreaUnit(i);
			if(Owner.IsCanTarget(k, false, true, false, true, false) && k != TargetEnemy)
				TargetEnemyList.Add(k);
		}

		Vector3 vecDashDirection = TargetEnemy.GetFeetPosition() - Owner.GetFeetPosition();
		// The dash stops short by both radii plus the attack range. A target 10 units away, with
		// radii of 0.5 and 1 and an attack range of 2, gives a 6.5-unit dash.
		float fDashDistance = vecDashDirection.magnitude - (Owner.GetRadius() + TargetEnemy.GetRadius() + Owner.GetAttackRange());
		
		Vector3 vecDestDashPosition = Owner.GetFeetPosition() + vecDashDirection.normalized * fDashDistance ;
		Vector3 vecDestPosition = Vector3.zero;
		
		float fMaxSearchDistance = 10f;
		
		// When a valid position is found within 10 units, the stop point snaps to it. Otherwise
		// the raw point is used.
		if (Owner.GetNearestPositionTarget(vecDestDashPosition, ref vecDestPosition, fMaxSearchDistance))
		{
			vecDestDashPosition = vecDestPosition;
		}
		
		// Distance is measured again after snapping so the speed matches the real path: 6.5 units
		// over a fDashTime of 0.5 gives a speed of 13.
		fDashDistance = Vector3.Distance(Owner.GetFeetPosition(), vecDestDashPosition);
		float fDashSpeed = fDashDistance / fDashTime;
		
		Owner.Dash(vecDestDashPosition, fDashTime, DashController.eCurveType.Basic, fDashSpeed, UppercutDashEnd_Callback, UppercutDashUpdate_Callback);
	}
	
	
	public override Unit GetLookatTarget()
	{
		return TargetEnemy;
	}

	/// <summary>
	/// Runs when the dash finishes. Leftover units can no longer be knocked back, and the owner is
	/// left with canMove and canSearch off.
	/// </summary>
	void UppercutDashEnd_Callback(Unit ut)
	{
		TargetEnemyList.Clear();
		ut.canMove = false;
		ut.canSearch = false;
	}
	
	void UppercutDashUpdate_Callback(Unit ut, float fDeltaTime)
	{
		// Each listed unit within fKnockbackRadius of the owner gets momentum and takes the
		// owner's DoT times fKnockbackDamageRate. It is then swapped toward the tail so it is hit
		// only once per dash. With [A, B, C] and only A hit, C is copied into slot 0, RemoveRange
		// drops the last slot to leave [C, B], and C is checked on a later update.
		int Count = TargetEnemyList.Count;
		int RemovedCount = 0;
		for(int i = 0; i < Count; i++)
		{
			if(Owner.IsInRadius(TargetEnemyList[i].GetFeetPosition(), fKnockbackRadius))
			{
				CalcKnockbackMomentum(TargetEnemyList[i]);

				float fDamage = GC.GetDoT(Owner, TargetEnemyList[i]) * fKnockbackDamageRate;
				float fOrigDamage = fDamage;
				bool bCritical = false;
				bool bEvasion = false;
				bool bBlock = false;
				
				TargetEnemyList[i].TakeDamage(Owner, ref fDamage, ref bCritical, ref bBlock, ref bEvasion, this, ref fOrigDamage);
				RemovedCount ++;
				TargetEnemyList[i] = TargetEnemyList[TargetEnemyList.Count - RemovedCount];
				// Shrinking Count keeps the loop away from the tail slots that RemoveRange drops
				// after the loop.
				Count --;
			}
		}
		if(RemovedCount > 0)
			TargetEnemyList.RemoveRange(TargetEnemyList.Count - RemovedCount, RemovedCount);
	}

	void CalcKnockbackMomentum(Unit Victim)
	{
		// Units of weight 1000 or more are never moved.
		if(Victim.weight >= 1000f)
			return ;
		
		// The weight ratio is capped at 2. An owner of weight 100 against a victim of 50 gives 2
		// times fKnockbackVal; against a victim of 400 it gives 0.25 times.
		float fMomentumRate = Mathf.Clamp(Owner.weight / Victim.weight, 0f, 2f);
		float fMomentumStep = fMomentumRate * fKnockbackVal;
		if(fMomentumStep <= 0f)
			return ;

		// A non-negative y in the cross product means the victim is on the owner's right or
		// straight ahead, so it is pushed diagonally forward-right. Otherwise it is pushed
		// forward-left.
		if(Vector3.Cross(Owner.tr.forward, Victim.GetFeetPosition() - Owner.GetFeetPosition()).y >= 0f)
			Victim.momentum = (Owner.tr.forward + Owner.tr.right).normalized * fMomentumStep;
		else
			Victim.momentum = (Owner.tr.forward - Owner.tr.right).normalized * fMomentumStep;
	}
	
	public override void Action()
	{
		// iCount is reset and base.Action runs only after a target is chosen and the dash has
		// started.
		if (SelectTarget() == false)
		{
			return;
		}
		iCount = 0;
		
		base.Action();
	}
	
	public override bool Active()
	{
		if (base.Active() == false)
		{
			return false;
		}

		
		// Without a target, Active still reports success but attacks nothing.
		if (TargetEnemy == null)
		{
			return true;
		}
		
		iCount++;
		
		// A positive BulletResID fires a pooled projectile from the first skill-event bone.
		// Otherwise the attack goes through GC.Attack directly.
		if (Res_Skill.BulletResID > 0)
		{
			Projectile p = ProjectilePool.instance.GetProjectile(Res_Skill.BulletResID);
			p.Play(Owner, TargetEnemy, Owner.GetSkillEventBoneLocation(0), this, Projectile.EDamageType.NormalDamage, 0f, 0, 1f, null, 0);
		}
		else
		{
			GC.Attack(Owner, TargetEnemy, this, 1f);
		}
		
		// If the target is not within attack range, checked with 0.6f, the owner dashes up to it
		// again.
		if (Owner.IsInAttackRange(TargetEnemy, 0.6f) == false)
		{
			DashToTarget();
		}
		
		return true;
	}

	void DashToTarget()
	{
		Vector3 vecDashDirection = TargetEnemy.GetFeetPosition() - Owner.GetFeetPosition();
		// This dash stops at touching distance, subtracting only the two radii, and snaps within 5
		// units instead of 10.
		float fDashDistance = vecDashDirection.magnitude - (Owner.GetRadius() + TargetEnemy.GetRadius());
		
		Vector3 vecDestDashPosition = Owner.GetFeetPosition() + vecDashDirection.normalized * fDashDistance ;
		Vector3 vecDestPosition = Vector3.zero;
		
		float fMaxSearchDistance = 5f;
		
		if (Owner.GetNearestPositionTarget(vecDestDashPosition, ref vecDestPosition, fMaxSearchDistance))
		{
			vecDestDashPosition = vecDestPosition;
		}

		// This dash uses a duration of 0, a fixed speed of 10 and no update callback, so it knocks
		// nothing back.
		Owner.Dash(vecDestDashPosition, 0, DashController.eCurveType.Basic, 10.0f, DashEnd_Callback);
	}

	void DashEnd_Callback(Unit ut)
	{
		ut.canMove = false;
		ut.canSearch = false;
	}
}
