/*
 * Implements a spinning run. SkillAction starts a moving loop animation and calls Active, which
 * registers the owner as a tick target, spawns the whirl effect and picks a unit to run toward.
 * Tick then attacks the radius fDistance around each target's position once a second, picks a new
 * run destination when needed, and removes the target after fForSeconds. SkillEnd and LeaveUnit
 * tear down the effect, targets and movement, and GetAddRunSpeed_Rating grants fAddRunSpeed to the
 * owner only.
 */
using UnityEngine;
using Utility;
using System.Globalization;

public class Skill_Whirlwind : Skill
{
	Unit MoveTargetUnit;
	Effect WhirlEffect;
	
	CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0);
	protected float fDamageRate
	{
		get { return encryptedDamageRate.value; }
		set { encryptedDamageRate.value = value; }
	}

	CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0);
	protected float fForSeconds
	{
		get { return encryptedForSeconds.value; }
		set { encryptedForSeconds.value = value; }
	}

	CryptoFloat encryptedDistance = new CryptoFloat(name_Distance, 0);
	float fDistance
	{
		get { return encryptedDistance.value; }
		set { encryptedDistance.value = value; }
	}

	CryptoFloat encryptedSpeed = new CryptoFloat(name_Speed, 0);
	float fAddRunSpeed
	{
		get { return encryptedSpeed.value; }
		set { encryptedSpeed.value = value; }
	}

	float CheckDistance;
	float fMoveCheckTime;

	int EffectIndex1 = 3011;
	protected float fDelayDisableTime = 0.001f;
	
	static readonly string name_DamageRate = "Skill_Whirlwind";
	static readonly string name_ForSeconds = "Whirlwind_ForSeconds";
	static readonly string name_Distance = "Whirlwind_Distance";
	static readonly string name_Speed = "Whirlwind_Speed";
	static readonly string name_PropertyRate = "Whirlwind_Rate";
	
	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);

		fDamageRate = (float)MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
		fForSeconds = (float)MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);
		fDistance = (float)MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel);
		// Param4 is a percentage, so 30 becomes 0.3. CheckDistance is half of fDistance, and Tick
		// uses it as the distance at which the run target counts as reached.
		fAddRunSpeed = (float)MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel) * 0.01f;	
		CheckDistance = fDistance * 0.5f;
		
		// A non-integer or zero Param5 falls back to 3011. A negative index turns off both the
		// precache and the effect in Active.
		if (int.TryParse(Res_Skill.Param5, out EffectIndex1) == false ||
		    EffectIndex1 == 0)
		{
			EffectIndex1 = 3011;
		}
		
		if (EffectIndex1 > 0)
		{
			EffectPool.instance.ForcePrecache(EffectIndex1, 1);
		}
		
		
		float fVal;
		// Param6 is parsed with the invariant culture, so a decimal point reads the same under
		// every locale. Unparseable text keeps the current delay.
		if (float.TryParse(Res_Skill.Param6, NumberStyles.Float, CultureInfo.InvariantCulture, out fVal))
		{
			fDelayDisableTime = fVal;
		}
	}
	
	public override bool IsUsableAI()
	{
		if (base.IsUsableAI() == false)
		{
			return false;
		}
		return Math.IsInRandom(0.9f, 1f);
	}

	protected override void SkillAction(string AniName)
	{
		// The loop runs one second past fForSeconds, the point after which Tick removes the
		// target.
		Owner.SkillMovingLoopAction(AniName, this, fForSeconds + 1f);
		Active();
	}

	public override void SkillEnd()
	{
		base.SkillEnd();
		
		if (WhirlEffect != null)
		{
			WhirlEffect.TurnOffEffect(0f, false);
			WhirlEffect = null;
		}
		
		RemoveAllTargets();
		Owner.MoveStop(true);
	}
	
	public override bool Active()
	{
		if (base.Active() == false)
		{
			return false;
		}
		
		AddTarget(Owner, null, EPlayEffectPosition.Feet, true, false);
		if (EffectIndex1 > 0)
		{
			// The effect is attached to the owner and given fForSeconds as its duration.
			WhirlEffect = EffectPool.instance.GetEffect(EffectIndex1, Owner.thisGameObject, true, false, true, 0f, fForSeconds);
			if (WhirlEffect != null)
			{
				WhirlEffect.PlayEffect(Owner.GetFeetPosition());
			}
		}
		
		MoveTo();

		return true;
	}
	
	public override float GetAddRunSpeed_Rating(Unit ut)
	{
		if (Owner != ut)
		{
			return 0;
		}
		return fAddRunSpeed;
	}
	
	public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
	{
		fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim,fDamageRate, out iStep);
		return true;
	}
	
	void MoveTo()
	{
		// The first call uses GC.FindBestTarget. Later calls switch to the first targetable unit,
		// in area order, other than the current one, and keep the current one when no other
		// exists.
		if (MoveTargetUnit == null)
			MoveTargetUnit = GC.FindBestTarget(Owner);
		else
		{
			Unit prevTarget = MoveTargetUnit;
			for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
			{
				Unit Target = GC.GetCurrentAreaUnit(i);
				if (Owner.IsCanTarget(Target, false, true, false, true, false) == true)
				{
					if(Target!=MoveTargetUnit)
					{
						prevTarget = Target;
						break;
					}
				}
			}
			MoveTargetUnit = prevTarget;
		}
		
		if (MoveTargetUnit != null)
		{
			Vector3 vecMoveDirection = MoveTargetUnit.GetFeetPosition() - Owner.GetFeetPosition();
			// The destination lies 2 units past the unit: a unit 4 units away gives a point 6
			// units out along the same line. That point snaps within 3 units when a valid position
			// is found.
			Vector3 vecMovePosition = Owner.GetFeetPosition() + vecMoveDirection + vecMoveDirection.normalized * 2f;
			Vector3 vecResultMovePosition = Vector3.zero;
			float fMaxSearchDistance = 3f;
			
			if (Owner.GetNearestPositionTarget(vecMovePosition, ref vecResultMovePosition, fMaxSearchDistance, false, true))
			{
				vecMovePosition = vecResultMovePosition;
			}
			
			Owner.MoveTo(vecMovePosition, false);
			// Forces a new destination after 2 seconds even if the owner has not arrived.
			fMoveCheckTime = Time.time + 2f;			
		}
	}
	
	public override void LeaveUnit(Unit ut)
	{
		base.LeaveUnit(ut);
		if (Owner == ut)
		{
			// When the owner leaves, the whole skill ends and the run state is reset for the next
			// use.
			Owner.SkillEnd();
			MoveTargetUnit = null;
			fMoveCheckTime = 0;
		}
	}
	
	protected override void Tick()
	{
		if (Owner.isDied == true)
		{
			// Once the owner is dead, any targets are dropped and Tick returns. With none left,
			// the loop below simply has nothing to do.
			if (Targets.Count > 0)
			{
				RemoveAllTargets();
				return;
			}
		}

		for (int i = 0; i < Targets.Count; )
		{
			// TickTime advances by exactly one second per hit, keeping the cadence fixed. If three
			// seconds pass between Tick calls, one hit lands per call until it catches up.
			if (Targets[i].TickTime + 1f <= Time.time)
			{
				Targets[i].TickTime += 1;

				Unit TickTarget = Targets[i].Target;
				GC.AttackRadius(Targets[i].Target, this, Targets[i].Target.tr.position, fDistance);
				
				// A zero result from SmartIterator re-runs the loop at the same index without
				// advancing.
				if (SmartIterator(TickTarget) == 0)
				{
					continue;
				}
			}
			
			// A new run destination is chosen in three cases: the target has reached its move
			// point, it is within CheckDistance of the run target, or the 2-second timer has run
			// out.
			if (Targets[i].Target.isTargetReached || 
			    (MoveTargetUnit != null && Vector3.Distance(Targets[i].Target.GetFeetPosition(), MoveTargetUnit.GetFeetPosition()) <= CheckDistance) ||
			    Time.time > fMoveCheckTime)
			{
				MoveTo();
			}
			
			if (Targets[i].StartTime + fForSeconds < Time.time)
			{
				// After fForSeconds the target is removed. On success the index is not advanced.
				if (RemoveTarget(Targets[i].Target) == true)
				{
					continue;
				}
			}
			i++;
		}
	}
}
