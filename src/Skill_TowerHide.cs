/*
 * Keeps an aura that hides targetable units that are not towers and are within fMaxRadius of the
 * owner. Action and StartSkill are empty. Each Tick re-checks every unit in the current area,
 * adding newcomers to Targets and removing units that left range or stopped being targetable.
 * EnterUnit and LeaveUnit switch the hide state on and off.
 */
using UnityEngine;

public class Skill_TowerHide : Skill
{
	private static readonly string name_MaxRadius = "TowerHide_MaxRadius";
	private CryptoFloat encryptedMaxRadius = new CryptoFloat(name_MaxRadius, 0f);

	private float fMaxRadius
	{
		get { return encryptedMaxRadius.value; }
		set { encryptedMaxRadius.value = value; }
	}

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);

		fMaxRadius = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
		Singleton<EffectPool>.instance.ForcePrecache(1026, 1);
	}

	public override void Init(ResSkill rs, Skill.ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
	{
		base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

		TickTime = 1f;
		TickTime_AutoAI = 0f;
	}

	public override void Action()
	{
	}

	public override bool IsUsable()
	{
		return true;
	}

	public override bool IsUsableAI()
	{
		return true;
	}

	protected override void StartSkill()
	{
	}

	public override bool EnterUnit(Unit ut)
	{
		if (false == base.EnterUnit(ut))
			return false;

		// This runs only after the base accepts the unit. LeaveUnit reverses it with SetHide(-1f).
		ut.SetHide(99999f);
		return true;
	}

	public override void LeaveUnit(Unit ut)
	{
		base.LeaveUnit(ut);
		ut.SetHide(-1f);
	}

	protected override void Tick()
	{
		// Once the owner dies, every target is removed and no new unit is added.
		if (owner.isDied)
		{
			RemoveAllTargets();
			return;
		}

		for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
		{
			Unit target = GC.GetCurrentAreaUnit(i);
            if (target.res_Creature.Type == ResCreature.eType.TowerA ||
				target.res_Creature.Type == ResCreature.eType.TowerB)
            {
                continue;
            }

            // The radius test uses the target's feet position.
            if (Owner != target &&
				true == Owner.IsCanTarget(target, true, true, false, true) &&
				Owner.IsInRadius(target.GetFeetPosition(), fMaxRadius))
			{
				// FindTarget keeps a unit from being added twice. Units are added without an
				// effect.
				Skill.TargetElement selTarget = FindTarget(target);
				if (null == selTarget)
				{
					AddTarget(target, null, Skill.EPlayEffectPosition.Feet, false, false);
				}
			}
			else
			{
				// A unit outside the aura is removed only if it is currently tracked.
				Skill.TargetElement selTarget = FindTarget(target);
				if (null != selTarget)
				{
					RemoveTarget(target);
				}
			}
		}
	}
}
