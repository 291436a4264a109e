/*
 * Shields a group of allies. Action picks the ally that the most enemies are currently targeting
 * and fixes the area centre at its feet, and Active spawns the swarm effect there and starts the
 * timer. Tick then keeps same-team units inside the radius registered as targets with a shield
 * effect until the duration ends. TakeDamage may cancel non-skill hits, with the roll set by
 * fRate. If no ally is being targeted, Action returns before base.Action and the skill is not
 * cast.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using Utility;

public class Skill_Bloodswarm : Skill
{
	/// <summary>
	/// Chosen in Action, returned as the look-at target and checked by Active; SkillEnd clears it.
	/// </summary>
	private Unit TargetAlly;

	/// <summary>
	/// Activation time; -1 when idle, which makes Tick treat the window as expired.
	/// </summary>
	private float fStartTime;

	private CryptoFloat encryptedForSeconds = new CryptoFloat(Skill_Bloodswarm.name_ForSeconds, 0f);

	private CryptoFloat encryptedRadius = new CryptoFloat(Skill_Bloodswarm.name_Radius, 0f);

	private CryptoFloat encryptedRate = new CryptoFloat(Skill_Bloodswarm.name_Rate, 0f);

	/// <summary>
	/// Fixed when Action runs, so the area does not follow the ally afterwards.
	/// </summary>
	private Vector3 vCenterPos = Vector3.zero;

	private int iEffIndex_Swam = 3274;

	private int iEffIndex_Shield = 3278;

	private static readonly string name_ForSeconds = "Skill_Bloodswarm_FS";

	private static readonly string name_Radius = "Skill_Bloodswarm_Radius";

	private static readonly string name_Rate = "Skill_Bloodswarm_Rate";

	private float fForSeconds
	{
		get
		{
			return (float)this.encryptedForSeconds.value;
		}
		set
		{
			this.encryptedForSeconds.value = value;
		}
	}

	private float fRadius
	{
		get
		{
			return (float)this.encryptedRadius.value;
		}
		set
		{
			this.encryptedRadius.value = value;
		}
	}

	private float fRate
	{
		get
		{
			return (float)this.encryptedRate.value;
		}
		set
		{
			this.encryptedRate.value = value;
		}
	}

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);
		// Param1 is the duration in seconds, Param2 the radius, and Param3 a percentage chance
		// stored as a fraction.
		this.fForSeconds = (float)MathEvaluator.Evaluate(this.Res_Skill.Param1, fSkillLevel);
		this.fRadius = (float)MathEvaluator.Evaluate(this.Res_Skill.Param2, fSkillLevel);
		this.fRate = (float)MathEvaluator.Evaluate(this.Res_Skill.Param3, fSkillLevel) * 0.01f;
		// Param4 and Param5 replace the effect ids only when they parse, and only a positive id is
		// precached.
		int effectIndex = 0;
		if (int.TryParse(this.Res_Skill.Param4, out effectIndex))
		{
			this.iEffIndex_Swam = effectIndex;
		}
		if (this.iEffIndex_Swam > 0)
		{
			base.PrecacheEffect(this.iEffIndex_Swam, 1);
		}
		if (int.TryParse(this.Res_Skill.Param5, out effectIndex))
		{
			this.iEffIndex_Shield = effectIndex;
		}
		if (this.iEffIndex_Shield > 0)
		{
			base.PrecacheEffect(this.iEffIndex_Shield, 2);
		}
		this.fStartTime = -1f;
	}

	public override bool IsUsableAI()
	{
		return base.IsUsableAI() && Utility.Math.IsInRandom(0.9f, 1f);
	}

	public override void Action()
	{
		// Seeds each unit accepted by the targeting check with the first flag true at a count of
		// zero.
		Dictionary<Unit, int> targetedCount = new Dictionary<Unit, int>();
		for (int i = 0; i < this.GC.GetCurrentAreaUnitNum(); i++)
		{
			Unit currentAreaUnit = this.GC.GetCurrentAreaUnit(i);
			if (this.Owner.IsCanTarget(currentAreaUnit, true, true, false, true, false))
			{
				targetedCount.Add(currentAreaUnit, 0);
			}
		}
		Unit mostTargetedAlly = null;
		// Each enemy whose current target is on the owner's team and in the map bumps that ally's
		// count. The leader changes only on a strictly higher count, so ties keep the ally that
		// got there first: with A and B both at 2 and A reaching 2 first, A is chosen.
		for (int j = 0; j < this.GC.GetCurrentAreaUnitNum(); j++)
		{
			Unit enemy = this.GC.GetCurrentAreaUnit(j);
			if (this.Owner.IsCanTarget(enemy, false, true, false, true, false) && enemy.unitTarget != null && enemy.unitTarget.GetTeamIndex() == this.Owner.GetTeamIndex())
			{
				if (targetedCount.ContainsKey(enemy.unitTarget))
				{
					targetedCount[enemy.unitTarget]++;
					if (mostTargetedAlly == null)
					{
						mostTargetedAlly = enemy.unitTarget;
					}
					else if (targetedCount[mostTargetedAlly] < targetedCount[enemy.unitTarget])
					{
						mostTargetedAlly = enemy.unitTarget;
					}
				}
			}
		}
		if (mostTargetedAlly == null)
		{
			targetedCount.Clear();
			return;
		}
		this.TargetAlly = mostTargetedAlly;
		this.vCenterPos = mostTargetedAlly.GetFeetPosition();
		targetedCount.Clear();
		base.Action();
	}

	public override Unit GetLookatTarget()
	{
		return this.TargetAlly;
	}

	public override bool Active()
	{
		if (!base.Active())
		{
			return false;
		}
		if (this.TargetAlly == null)
		{
			return false;
		}
		// The swarm effect is unattached and placed at the fixed centre; fForSeconds + 0.5 goes in
		// as its last argument.
		Effect effect = Singleton<EffectPool>.instance.GetEffect(this.iEffIndex_Swam, null, false, false, false, 0f, this.fForSeconds + 0.5f);
		if (effect != null)
		{
			effect.PlayEffect(this.vCenterPos);
		}
		this.fStartTime = Time.time;
		return true;
	}

	public override void SkillEnd()
	{
		base.SkillEnd();
		this.TargetAlly = null;
	}

	public override bool TakeDamage(Unit Attacker, Unit Victim, ref float fDamage, bool IsCritical, Skill sk, bool bEvasion, bool bPiercing, ref float fOriDamage, bool isDirectly)
	{
		// Skill attacks always pass; other hits have both the current and the original amount
		// zeroed when the IsInRandom roll with fRate passes.
		if (sk == null || !sk.IsSkillAttack())
		{
			if (Utility.Math.IsInRandom(this.fRate, 1f))
			{
				fDamage = 0f;
				fOriDamage = 0f;
			}
		}
		return true;
	}

	protected override void Tick()
	{
		// When the window ends, all shielded units are released at once; inside it, membership is
		// refreshed each frame.
		if (this.fStartTime + this.fForSeconds < Time.time)
		{
			this.fStartTime = -1f;
			if (this.Targets.Count > 0)
			{
				this.RemoveAllTargets();
			}
		}
		else
		{
			for (int i = 0; i < this.GC.GetCurrentAreaUnitNum(); i++)
			{
				Unit currentAreaUnit = this.GC.GetCurrentAreaUnit(i);
				// Only team membership is checked here, not the targeting rules. A unit inside the
				// radius gets the shield effect once, and leaving drops its entry: with radius 5,
				// a unit 4.9 away is added and one 5.1 away is removed.
				if (currentAreaUnit.GetTeamIndex() == this.Owner.GetTeamIndex())
				{
					Skill.TargetElement targetElement = this.FindTarget(currentAreaUnit);
					float distance = Vector3.Distance(this.vCenterPos, currentAreaUnit.GetFeetPosition());
					if (distance <= this.fRadius)
					{
						if (targetElement == null)
						{
							Effect effect = Singleton<EffectPool>.instance.GetEffect(this.iEffIndex_Shield, currentAreaUnit.thisGameObject, true, false, true, 0f, 0f);
							this.AddTarget(currentAreaUnit, effect, Skill.EPlayEffectPosition.Feet, false, false);
						}
					}
					else if (targetElement != null)
					{
						this.RemoveTarget(currentAreaUnit);
					}
				}
			}
		}
	}
}
