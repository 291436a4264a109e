/*
 * Applies a mana-regen penalty to units in the current area while the owner lives, using the same
 * add-and-remove matching as the hit-rate skill. GetAddManaRegen_Rating returns the stored value
 * for any unit passed in.
 */
using System;
using Utility;

/*	=========== ě ë˛Ź ===========
	ę¸°ëł¸ íěą ëëŚŹě ë¤ Źě¤ íźŹěŁźě¨ě ëłíěí¤ë ě¤íŹ

	Param1 íźŹěŁźě¨ ě ěŠ ęš
	Param2 ěĽěí ë ěĽěí ęź
	text_skill_var_1	íźŹěŁźě¨ +%
	text_skill_var_2	ěĽěı ëł¸
	text_skill_var_3	ě­ěíźë +%
*/
// DecMRAll
public class Skill_DecMRAll : Skill
{
	static readonly string		name_DecRate = "DecMRAl";
	CryptoFloat				encryptedDecRate = new CryptoFloat(name_DecRate, 0.0f);
	float fDecRate										{ get { return encryptedDecRate.value; } set { encryptedDecRate.value = value; } }

	ResCreature.eRace Race;

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);
		// Param1 of 10 gives -0.10, the same percent-to-fraction step as the hit-rate skills, not
		// the division by Unit.fRegenDivision used for HP regen.
		fDecRate = (float)MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * -0.01f;

		if (string.IsNullOrEmpty(Res_Skill.Param2))		Race = ResCreature.eRace.None;
		else											Race = (ResCreature.eRace)int.Parse(Res_Skill.Param2);
	}

	public override void Init(ResSkill rs, Skill.ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
	{
		base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

		TickTime		= 0.5f;
		TickTime_AutoAI	= 0.0f;
	}

	public override void Action()
	{
		;
	}

	public override bool IsUsable()
	{
		return true;
	}

	public override bool IsUsableAI()
	{
		return true;
	}

	public override bool IsSkillAttack()
	{
		return false;
	}

	public override float GetAddManaRegen_Rating( Unit ut )
	{
		return fDecRate;
	}

	protected override void Tick()
	{
		// After the owner dies, targets are cleared again on every tick.
		if (owner.isDied) // ěŹë§ ę˛˝ěŹ íę¸°.
		{
			RemoveAllTargets();
			return;
		}

		for (int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i)
		{
			Unit unit = GC.GetCurrentAreaUnit(i);
			// A unit that fails the race or targeting check loses its entry, and a unit that
			// passes gains one only if FindTarget finds none.
			if (IsNoneOrSameRace(unit, Race) && Owner.IsCanTarget(unit, false, true, false, true, false))
			{
				TargetElement targetElement = FindTarget(unit);
				if (targetElement == null)
					AddTarget(unit, null, EPlayEffectPosition.Feet);
			}
			else
			{
				TargetElement targetElement = FindTarget(unit);
				if (targetElement != null)
					RemoveTarget(unit);
			}
		}
	}

}
