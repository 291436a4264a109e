/*
 * Runs a passive freeze-resist aura. StartSkill adds the owner to Targets. Tick keeps Targets
 * matching the area units the owner can target with these flags, adding new ones and removing
 * those that no longer qualify. GetAddResistFreezing_Value returns fIncRate for whatever unit is
 * asked about; for example, Param1 evaluating to 20 gives 0.2.
 */
using UnityEngine;
using Utility;

public class Skill_FreezeResist : Skill
{
	enum ETargetType
	{
		ALL = 0,
		OWNER
	}

	static readonly string name_Rate = "FreezeResist";

	CryptoFloat encryptedIncRate = new CryptoFloat(name_Rate, 0.0f);

	ETargetType TargetType = ETargetType.ALL;

	float fIncRate { get { return encryptedIncRate.value; } set { encryptedIncRate.value = value; } }

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);

		fIncRate = (float)MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;

		// An empty Param4 switches to OWNER mode. Init reads TargetType after base.Init, so that
		// check depends on SetParameters having run by then.
		if (string.IsNullOrEmpty(Res_Skill.Param4))
		{
			TargetType = ETargetType.OWNER;
		}
	}

	public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
	{
		base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

		if (TargetType == ETargetType.ALL)
		{
			// ALL mode ticks every 0.5 s; OWNER mode uses 0.
			TickTime = 0.5f;
		}
		else
		{
			TickTime = 0.0f;
		}

		TickTime_AutoAI = 0.0f;
	}

	protected override void StartSkill()
	{
		AddTarget(Owner, null, EPlayEffectPosition.Feet, true, false);
	}

	/// <summary>
	/// Action is empty and both usability checks return true, so the effect comes only from
	/// StartSkill and Tick.
	/// </summary>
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

	public override float GetAddResistFreezing_Value(Unit ut)
	{
		return fIncRate;
	}

	protected override void Tick()
	{
		if (Owner.isDied)
		{
			// When the owner dies, every target is removed and the area is not rescanned.
			RemoveAllTargets();
			return;
		}

		for (int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i)
		{
			Unit ut = GC.GetCurrentAreaUnit(i);
			TargetElement te = FindTarget(ut);

			if (Owner.IsCanTarget(ut, true, true, false, true, false))
			{
				if (te == null)
				{
					AddTarget(ut, null, EPlayEffectPosition.Feet, false, false);
				}
			}
			else
			{
				if (te != null)
				{
					RemoveTarget(ut);
				}
			}
		}
	}
}
