/*
 * Implements a skill that attacks every unit Owner.IsCanTarget accepts each time it activates,
 * possibly several times per cast. Action resets the activation counter. When a damage effect is
 * configured, Action also plays it at the average position of those units and turns the owner
 * toward it. Each Active call counts itself and sends GC.Attack to each accepted unit, with damage
 * scaled in CalcSkillDamage. SkillEnd fades the effect early only when fewer activations than the
 * configured count occurred.
 */
using UnityEngine;
using Utility;

public class Skill_ElectricShock : Skill
{
	#region Cached option fields
	private static readonly string strDamageRate = "Skill_MelodyWave_DamageRate";
	private CryptoFloat encrypted_DamageRate = new CryptoFloat(strDamageRate, 0);
	private float fDamageRate { get { return encrypted_DamageRate.value; } set { encrypted_DamageRate.value = value; } }

	private static readonly string strCount = "Skill_MelodyWave_Radius";
	#endregion

	int iCount = 0;
	int iActiveCont = 0;
	int iEffIndex_Damage = 0;
	Vector3 vStandardPos;
	Effect eff = null;

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);

		// Expected number of activations per cast; it is read only by SkillEnd.
		iCount = (int)(MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel));
		fDamageRate = (float)(MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel)) * 0.01f;

		int number = 0;
		if (int.TryParse(Res_Skill.Param3, out number)) iEffIndex_Damage = number;

		// An index of 0 or below means no damage effect, so Action skips the effect and its
		// positioning.
		if (iEffIndex_Damage > 0) Singleton<EffectPool>.instance.ForcePrecache(iEffIndex_Damage, 1);
	}

	public override bool IsUsableAI()
	{
		if (!base.IsUsableAI()) return false;

		return Math.IsInRandom(0.9f, 1f);
	}

	public override void Action()
	{
		base.Action();

		iActiveCont = 0;

		if (iEffIndex_Damage > 0)
		{
			vStandardPos = Vector3.zero;

			int count = 0;
			for (int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i)
			{
				Unit ut = GC.GetCurrentAreaUnit(i);
				if (!Owner.IsCanTarget(ut, false, true, false, true, false)) continue;

				vStandardPos += ut.GetFeetPosition();
				count++;
			}

			// With no targetable units, the effect plays at the owner's feet. Otherwise it plays
			// at their mean position; for example, units at x = 0 and x = 4 give x = 2.
			if (count <= 0) vStandardPos = Owner.GetFeetPosition();
			else
			{
				vStandardPos = vStandardPos / count;
				// The height is replaced by the owner's feet height, so averaging units at
				// different heights still places the effect on the owner's ground level.
				vStandardPos.y = Owner.GetFeetPosition().y;
				Owner.SetLookat(vStandardPos);
				Owner.unitTarget = null;
			}

			eff = Singleton<EffectPool>.instance.GetEffect(iEffIndex_Damage, null, false, false, true, 0f, 0f);
			eff.PlayEffect(vStandardPos);
		}
		
	}

	public override bool Active()
	{
		if (!base.Active()) return false;

		iActiveCont++;
		for (int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i)
		{
			Unit ut = GC.GetCurrentAreaUnit(i);
			if (!Owner.IsCanTarget(ut, false, true, false, true, false)) continue;

			GC.Attack(Owner, ut, this);
		}

		return true;
	}

	public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
	{
		// Every hit routed here is scaled by the same rate; the attacker is not checked.
		fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);
		return true;
	}

	public override void SkillEnd()
	{
		base.SkillEnd();

		// For example, with iCount 3 and only 2 activations, the effect fades over 0.5 seconds.
		// After a full run it is left to finish on its own; either way the reference is dropped.
		if (iActiveCont < iCount && eff != null) eff.TurnOffEffect(0.5f, false);
		eff = null;
		iActiveCont = 0;
	}
}	// Skill_ElectricShock
