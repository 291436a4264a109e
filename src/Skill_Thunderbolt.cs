/*
 * Strikes every targetable unit in the current area at once, scaling each hit by a level-based
 * rate and playing a hit effect at the victim. SetParameters reads the rate, a model-state gate
 * and an effect id. IsUsable checks that gate against the owner's changed-model flag. Active
 * issues one GC.Attack per target, and CalcSkillDamage applies the rate and the effect to each
 * hit.
 */
using UnityEngine;

public class Skill_Thunderbolt : Skill
{
	private static readonly string name_DamageRate = "Thunderbolt_DamageRate";

	private static readonly string name_TickSeconds = "Thunderbolt_TickSeconds";

	private static readonly string name_DamageCount = "Thunderbolt_DamageCount";

	private CryptoFloat encryptedTickSeconds = new CryptoFloat(name_TickSeconds, 0f);

	private CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0f);

	private CryptoFloat encryptedDamageCount = new CryptoFloat(name_DamageCount, 0f);

	protected float fTickSeconds
	{
		get
		{
			return encryptedTickSeconds.value;
		}
		set
		{
			encryptedTickSeconds.value = value;
		}
	}

	protected float fDamageRate
	{
		get
		{
			return encryptedDamageRate.value;
		}
		set
		{
			encryptedDamageRate.value = value;
		}
	}

	protected float fDamageCount
	{
		get
		{
			return encryptedDamageCount.value;
		}
		set
		{
			encryptedDamageCount.value = value;
		}
	}

	protected int iEffectDamage = 2007;

	private bool useWhenOriginalModel = true;

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);
		// Param1 is a percentage, so 150 becomes a multiplier of 1.5.
		fDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
		int result;
		// Only "1" keeps the skill limited to the unchanged model, and any other integer limits it
		// to the changed model. Text that is not an integer leaves the previous setting, which
		// starts as true.
		if (int.TryParse(Res_Skill.Param2, out result))
		{
			useWhenOriginalModel = result == 1;
		}
		// A failed TryParse writes 0 to the field, so the default has to be restored here.
		if (!int.TryParse(Res_Skill.Param3, out iEffectDamage))
		{
			iEffectDamage = 2007;
		}
		if (iEffectDamage > 0)
		{
			Singleton<EffectPool>.instance.ForcePrecache(iEffectDamage, 3);
		}
	}

	public override bool IsUsable()
	{
		if (!base.IsUsable())
		{
			return false;
		}
		if (useWhenOriginalModel)
		{
			if (Owner.isChangedModel)
			{
				return false;
			}
		}
		else if (!Owner.isChangedModel)
		{
			return false;
		}
		return true;
	}

	public override bool IsUsableAI()
	{
		if (!base.IsUsableAI())
		{
			return false;
		}
		// Returns the random roll as soon as one unit on another team is found. With no such unit,
		// the AI never picks the skill.
		for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
		{
			Unit currentAreaUnit = GC.GetCurrentAreaUnit(i);
			if (currentAreaUnit.GetTeamIndex() != Owner.GetTeamIndex())
			{
				return Utility.Math.IsInRandom(0.9f, 1f);
			}
		}
		return false;
	}

	public override bool Active()
	{
		if (!base.Active())
		{
			return false;
		}
		for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
		{
			Unit currentAreaUnit = GC.GetCurrentAreaUnit(i);
			if (owner.IsCanTarget(currentAreaUnit, false, true, false, false, false))
			{
				GC.Attack(Owner, currentAreaUnit, this);
			}
		}
		return true;
	}

	public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
	{
		fDamage *= GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);
		Effect effect = Singleton<EffectPool>.instance.GetEffect(iEffectDamage, null, false, false, false, 0f, 0f);
		if (effect != null)
		{
			effect.PlayEffect(Victim.GetCenterPosition());
		}
		return true;
	}
}
