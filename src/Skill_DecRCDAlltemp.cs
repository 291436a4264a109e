using System;
using UnityEngine;

/*	=========== ě ë˛Ź íëŚŹ ===========
	ę¸°ëł¸ íěą ëëŚŹě ëŞŠíě íěą ëěŚě ě¤íę¸° ěíŹ ęłľę˛Š íěą ëëŚŹ ěŹě  ę°ě
	ě ěŠíę° ě­ěí ěš íëĽ ě ë˛Ź, ěš íëĽę¸°ëĽ(ě§ě ęłź ěš íëĽě ě¤íëĽ ) ě¤íŹ

	Param1 ě ěŠíę° ě­ěí ěę°(ě´)
	Param2 RCD ě­ěě
	text_skill_var_1	ě ěŠ ěę° ě´
	text_skill_var_2	forěëě RCD ě­ěě
	text_skill_var_3	ě­ěíźë +%
*/

public class Skill_DecRCDAlltemp : Skill
{
	/// <summary>
	/// These key names differ from the class name but are only used as CryptoFloat keys.
	/// </summary>
	static readonly string		name_DecRate = "Skill_DecRCRAlltemp";
	static readonly string		name_ForSeconds = "Skill_DecRCRAlltemp_FS";
	CryptoFloat				encryptedDecRate = new CryptoFloat(name_DecRate, 0.0f);
	CryptoFloat				encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0.0f);
	float fDecRate											{ get { return encryptedDecRate.value; } set { encryptedDecRate.value = value; } }
	float fForSeconds										{ get { return encryptedForSeconds.value; } set { encryptedForSeconds.value = value; } }
	int iEffectBuff;

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);
		fForSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
		// A percent is turned into a negative fraction; e.g. 15 gives -0.15 critical resistance.
		fDecRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * -0.01f;

		int nEffect;
		// An unparsable Param3 leaves the effect at 0, so none is spawned.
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

	public override float GetAddResistCriticalStrike_Value(Unit ut)
	{
		return fDecRate;
	}

	public override bool Active()
	{
		if (!base.Active())	return false;

		// There is no race filter; all targetable units in the area are affected.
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
		// Removal shifts the list, so the index advances only when nothing is removed.
		for (int i = 0; i < Targets.Count; )
		{
			// A target expires once more than fForSeconds have passed since StartTime.
			if (Targets[i].StartTime + fForSeconds < Time.time)
				if (RemoveTarget(Targets[i].Target) == true)
					continue;

			++i;
		}
	}
}
