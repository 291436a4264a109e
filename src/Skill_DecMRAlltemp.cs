using System;
using UnityEngine;

/*	=========== ě ë˛Ź íëŚŹ ===========
	ę¸°ëł¸ íěą ëëŚŹě ëŞŠíě íěą ëěŚě ě¤íę¸° ěíŹ ęłľę˛Š íěą ëëŚŹ ěŹě  ę°ě
	ě ěŠíę° ě­ěí MR ě¤íŹ

	Param1 ě ěŠíę° ě­ěí ěę°(ě´)
	Param2 MR ě­ěě	
	text_skill_var_1	ě ěŠ ěę° ě´
	text_skill_var_2	forěëě MR ě­ěě
	text_skill_var_3	ě­ěíźë +%
*/

public class Skill_DecMRAlltemp : Skill
{
	/// <summary>
	/// Timed mana-regen debuff with duration fForSeconds for each target.
	/// </summary>
	static readonly string		name_DecRate = "Skill_DecMRAlltemp";
	static readonly string		name_ForSeconds = "Skill_DecMRAlltemp_FS";
	CryptoFloat				encryptedDecRate = new CryptoFloat(name_DecRate, 0.0f);
	CryptoFloat				encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0.0f);
	float fDecRate											{ get { return encryptedDecRate.value; } set { encryptedDecRate.value = value; } }
	float fForSeconds										{ get { return encryptedForSeconds.value; } set { encryptedForSeconds.value = value; } }
	int iEffectBuff;

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);
		fForSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
		// A percent is turned into a negative fraction; e.g. 10 gives -0.10.
		fDecRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * -0.01f;

		int nEffect;
		// An unparsable Param3 means no effect.
		if (int.TryParse(Res_Skill.Param3, out nEffect))
			iEffectBuff = nEffect;

		PrecacheEffect(iEffectBuff);
	}

	//ě ěŠ ěś(ě° ęłě)
	public override bool IsUsableAI()
	{
		if (!base.IsUsableAI())		return false;
		// The AI casts this only on a roll in the top tenth.
		return Utility.Math.IsInRandom(0.90f, 1.00f);
	}

	public override float GetAddManaRegen_Rating(Unit ut)
	{
		return fDecRate;
	}

	public override bool Active()
	{
		if (!base.Active())	return false;

		// Every targetable unit in the area is affected, regardless of race.
		for (int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i)
		{
			Unit unit = GC.GetCurrentAreaUnit(i);
			if (Owner.IsCanTarget(unit, false, true, false, true, false) == false) continue;

			EPlayEffectPosition position = EPlayEffectPosition.AttachBone;
			Effect effect = null;
			if (iEffectBuff > 0)
				effect = global::Singleton<EffectPool>.instance.CreateEffect((EffectNumber.eFX)iEffectBuff, unit, out position);

			AddTarget(unit, effect, position, true);
		}

		return true;
	}

	protected override void Tick()
	{
		// Removal shifts the list, so i stays put when a target is removed.
		for (int i = 0; i < Targets.Count; )
		{
			// A target expires once more than fForSeconds have passed since it was added.
			if (Targets[i].StartTime + fForSeconds < Time.time)
				if (RemoveTarget(Targets[i].Target) == true)
					continue;

			++i;
		}
	}
}
