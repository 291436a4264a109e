using System;
using UnityEngine;

/*	=========== ĺşëŹ ===========
	ę¸°ëł¸ íěą ëëŚŹě ěźě ěę°ëě Źě¤ ěëëĽź ëłíěí¤ë ě¤íŹ
	Param1 ě ěŠíę° ě­ěí ěę°(ě´)
	Param2 H ě­ěě	
	text_skill_var_1	ě ěŠ ěę° ě´
	text_skill_var_2	forěëě hp ě­ěě
	text_skill_var_3	ě­ěíźë +%
*/

public class Skill_DecHPRAlltemp : Skill
{
	/// <summary>
	/// Timed variant: it applies once on activation and each target expires after fForSeconds.
	/// </summary>
	static readonly string		name_DecRate = "Skill_DecHPRAlltemp";
	static readonly string		name_ForSeconds = "Skill_DecHPRAlltemp_FS";
	CryptoFloat				encryptedDecRate = new CryptoFloat(name_DecRate, 0.0f);
	CryptoFloat				encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0.0f);
	float fDecRate											{ get { return encryptedDecRate.value; } set { encryptedDecRate.value = value; } }
	float fForSeconds										{ get { return encryptedForSeconds.value; } set { encryptedForSeconds.value = value; } }
	int iEffectBuff;

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);
		fForSeconds	 = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
		// Negated and scaled by Unit.fRegenDivision like the other regen skills; e.g. 120 becomes -1.
		fDecRate	 = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * -1.0f / Unit.fRegenDivision;

		int nEffect;
		// A missing or non-numeric Param3 leaves iEffectBuff at 0, which means no visual effect.
		if (int.TryParse(Res_Skill.Param3, out nEffect))
			iEffectBuff = nEffect;

		PrecacheEffect( iEffectBuff );
	}

	//ě ěŠ ěś(ě° ęłě)
	public override bool IsUsableAI()
	{
		if (!base.IsUsableAI())		return false;
		// The AI uses this only when the random roll falls in the top tenth, so it is cast
		// sparingly.
		return Utility.Math.IsInRandom(0.90f, 1.00f);
	}

	public override float	GetAddHpRegen_Value(Unit ut)
	{
		return fDecRate;
	}

	public override bool Active()
	{
		if(!base.Active())	return false;

		// Race is not checked here; every targetable unit in the current area is hit.
		for(int i = 0; i<GC.GetCurrentAreaUnitNum(); ++i)
		{
			Unit unit = GC.GetCurrentAreaUnit(i);
			if( Owner.IsCanTarget(unit, false, true, false, true, false) == false )		continue;

			EPlayEffectPosition position = EPlayEffectPosition.AttachBone;
			Effect effect = null;
			if (iEffectBuff > 0)
				effect = global::Singleton<EffectPool>.instance.CreateEffect((EffectNumber.eFX)iEffectBuff, unit, out position);

			// The StartTime stored with each target is what Tick measures expiry against.
			AddTarget(unit, effect, position, true);
		}

		return true;
	}

	protected override void	Tick()
	{
		// The index advances only when nothing was removed, because a removal shifts the next
		// entry into slot i.
		for(int i = 0; i < Targets.Count; )
		{
			// Strictly less-than, so a target lasts at least fForSeconds; a zero duration ends on
			// the first tick afterward.
			if( Targets[i].StartTime + fForSeconds < Time.time )
				if( RemoveTarget( Targets[i].Target ) == true )
					continue;

			++i;
		}
	}
}
