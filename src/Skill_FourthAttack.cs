/*
 * Performs a chain of dash-and-strike attacks, with one strike for each pair of events in the
 * owner's skill animation clip. Action builds listSequence, starting with the owner's current
 * target. Every second Active call runs Raid, which dashes toward the next target for the time
 * between an event pair and then strikes through WaitAttack just before the dash ends. After
 * iMaxCount*2 Active calls, SkillEnd clears the sequence and ends the dash.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Utility;

public class Skill_FourthAttack : Skill
{
	/// <summary>
	/// iMaxCount is the number of strikes; iAttackCount counts Active calls, two per strike.
	/// </summary>
	int iMaxCount = 0;
	int iAttackCount = 0;
	int iEffectDamage = 0;
	int iEffectFloor = 0;
	Unit TargetEnemy = null;
	float[] ActionTimes = null;

	static readonly string name_DamageRate = "Skill_Deathblow_DamageRate";

	CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0.0f);

	List<Unit> listSequence = new List<Unit>();

	float fDamageRate { get { return encryptedDamageRate.value; } set { encryptedDamageRate.value = value; } }

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);

		fDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;

		int iTemp = 0;
		
		if (int.TryParse(Res_Skill.Param2, out iTemp))
		{
			iEffectDamage = iTemp;
		}

		Singleton<EffectPool>.instance.ForcePrecache(iEffectDamage, 2);

		if (int.TryParse(Res_Skill.Param3, out iTemp))
		{
			iEffectFloor = iTemp;
		}

		Singleton<EffectPool>.instance.ForcePrecache(iEffectFloor, 2);
	}

	public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
	{
		base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

		InitAnimInfos();
	}

	void InitAnimInfos()
	{
		AnimationClip ac = Owner.UnitAnim.GetClip(AniName);
		// For example, 7 events give 3 strikes using pairs (0,1), (2,3) and (4,5); event 6 maps to
		// index 3, which the length check skips.
		iMaxCount = (int)(ac.events.Length / 2.0f);
		ActionTimes = new float[iMaxCount];

		for (int i = 0; i < ac.events.Length; i += 2)
		{
			int iIndex = (int)(i / 2.0f);

			if ( ActionTimes.Length > iIndex )
			{
				if ( ac.events.Length > i + 1 )
				{
					// Each entry is the gap between events 2k and 2k+1 and serves as the dash
					// duration for strike k.
					ActionTimes[iIndex] = ac.events[i + 1].time - ac.events[i].time;
				}
				else
				{
					ActionTimes[iIndex] = 0.01f;
				}
			}
		}
	}

	public override void Action()
	{
		if (Owner.unitTarget == null)
		{
			return;
		}

		MakeSequence(Owner.unitTarget);

		base.Action();
	}

	public override bool IsUsableAI()
	{
		if (!base.IsUsableAI())
		{
			return false;
		}

		if (Owner.unitTarget == null)
		{
			return false;
		}

		return IsNoneOrSameProperty(Owner.unitTarget);
	}

	void MakeSequence(Unit FirstTarget)
	{
		iAttackCount = 0;

		listSequence.Clear();

		List<Unit> listTargetUnits = new List<Unit>();

		for (int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i)
		{
			Unit ut = GC.GetCurrentAreaUnit(i);

			if (!Owner.IsCanTarget(ut, false, true, true, true, false))
			{
				continue;
			}

			listTargetUnits.Add(ut);
		}

		// Removing, appending and then reversing puts FirstTarget at index 0 even if it failed the
		// filter, with the other units following in reverse area order.
		listTargetUnits.Remove(FirstTarget);

		listTargetUnits.Add(FirstTarget);
		listTargetUnits.Reverse();

		// iSize is how many consecutive strikes share one target. With 4 strikes and 2 targets it
		// is 2, so the order is A, A, B, B. With 1 target it is 3, and index 1 is out of range at
		// i=3, so only 3 entries are made.
		int iSize = iMaxCount - listTargetUnits.Count;

		if (iSize <= 0)
		{
			iSize = 1;
		}

		for (int i = 0; i < iMaxCount; ++i)
		{
			int target_index = (int)((float)i / (float)iSize);

			if ( listTargetUnits.Count > target_index )
			{
				listSequence.Add(listTargetUnits[target_index]);
			}
		}
	}

	public override Unit GetLookatTarget()
	{
		return TargetEnemy;
	}

	public override bool Active()
	{
		if (!base.Active())
		{
			return false;
		}

		if (listSequence.Count == 0)
		{
			return false;
		}

		// Counts 0, 2 and 4 raid targets 0, 1 and 2; odd counts only advance the counter.
		int iTargetIndex = (int)(iAttackCount/2.0f);

		if (iAttackCount % 2 == 0)
		{
			Raid(iTargetIndex);
		}

		++iAttackCount;

		// WaitAttack makes the same check, so a strike still pending after the final Active also
		// ends the skill.
		if (iAttackCount >= iMaxCount * 2)
		{
			Owner.SkillEnd();
		}

		return true;
	}

	public override void SkillEnd()
	{
		base.SkillEnd();

		TargetEnemy = null;
		iAttackCount = 0;
		listSequence.Clear();

		Owner.SetImpossibleTargeting (-1.0f);

		Owner.DashEnd();
	}
	
	public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
	{
		fDamage *= GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);

		// The integer division marks the last strike. With iMaxCount 3, the raid at count 4 leaves
		// the count at 5, and (5+1)/2 = 3 selects the floor effect; counts 1 and 3 give the damage
		// effect.
		if ((iAttackCount + 1) / 2 >= iMaxCount )
		{

			if (iEffectFloor > 0)
			{
				Effect effect = Singleton<EffectPool>.instance.GetEffect(iEffectFloor, Victim.thisGameObject, true, false, true, 0.0f, 0.0f);

				if (effect != null)
				{
					effect.PlayEffect(Victim.GetFeetPosition());
				}
			}
		}
		else if (iEffectDamage > 0)
		{
			Effect effect = Singleton<EffectPool>.instance.GetEffect(iEffectDamage, Victim.thisGameObject, true, false, true, 0.0f, 0.0f);

			if (effect != null)
			{
				effect.PlayEffect(Victim.GetCenterPosition());
			}
		}

		return true;
	}

	void Raid(int target_index)
	{
		// An out-of-range index leaves TargetEnemy on the previous target, which is struck again;
		// it is null only if no raid has set it yet.
		if (listSequence.Count > target_index)
		{
			TargetEnemy = listSequence[target_index];
		}

		if (TargetEnemy == null)
		{
			Owner.SkillEnd();
			return;
		}

		Owner.UnLockTarget();
		Owner.unitTarget = TargetEnemy;

		DashToTarget(target_index);

		Owner.SetImpossibleTargeting(3.0f);
	}

	void DashToTarget( int real_index )
	{
		Vector3 to_target_v = TargetEnemy.GetFeetPosition() - Owner.GetFeetPosition();
		// The dash stops short by half the attack range plus both radii; for example, a distance
		// of 10, range 2 and radii 0.5 each give 8 m.
		float fDashMeter = to_target_v.magnitude - (Owner.GetAttackRange() * 0.5f + Owner.GetRadius() + TargetEnemy.GetRadius());

		float fDashTime = (ActionTimes.Length > real_index) ? (ActionTimes[real_index]) : 2.0f;

		// The time is clamped to at least 0.1 s; 8 m over 0.4 s gives 20 m/s.
		float fDashSpeed = fDashMeter / Mathf.Max (0.1f, fDashTime);

		Vector3 vEndPos = (Owner.GetFeetPosition() + to_target_v.normalized * fDashMeter);
		Vector3 vTemp = Vector3.zero;

		if (real_index >= iMaxCount)
		{
			if (Owner.GetNearestPositionTarget(vEndPos, ref vTemp, 5.0f, true, false))
			{
				vEndPos = vTemp;
			}
		}

		Owner.SetLookat(vEndPos);

		Owner.Dash(vEndPos, 0.0f, DashController.eCurveType.Knockback, fDashSpeed, DashEnd_Callback, null, null);

		// The strike is scheduled 0.05 s before the dash time ends, for example at 0.35 s for a
		// 0.4 s dash.
		StartCoroutine(WaitAttack(TargetEnemy, fDashTime-0.05f));
	}

	void DashEnd_Callback(Unit ut)
	{
		// Freezes movement and searching on the unit the dash controller passes back.
		ut.canMove = false;
		ut.canSearch = false;
	}

	IEnumerator WaitAttack(Unit target, float wait_time)
	{
		yield return new WaitForSeconds(wait_time);

		GC.Attack(Owner, target, this, 1.0f);

		if (iAttackCount >= iMaxCount * 2)
		{
			Owner.SkillEnd();
		}
	}
}
