/*
 * Applies a hit-rate penalty to units in the current area while the owner lives. Each tick the
 * target list is matched against the area: qualifying units are added once, units that stop
 * qualifying are removed, and GetAddHitRate_Value returns the stored penalty for any unit.
 */
using System;
using Utility;

/*	=========== ě ë˛Ź ===========
	ę¸°ëł¸ íěą ëëŚŹě ë¤ Źě¤ íźŹěŁźě¨ě ëłíěí¤ë ě¤íŹ

	Param1 íźŹěŁźě¨ ě ěŠ ęš
	Param2 ěĽěí ë ěĽěí ęź
	text_skill_var_1	íźŹěŁźě¨ -%
	text_skill_var_2	ěĽěı ëł¸
	text_skill_var_3	ěí źë +%
*/
// DecHRAll
public class Skill_DecHRAll : Skill
{
	static readonly string		name_DecRate = "DecHRAll";
	CryptoFloat				encryptedDecRate = new CryptoFloat(name_DecRate, 0.0f);
	float fDecRate										{ get { return encryptedDecRate.value; } set { encryptedDecRate.value = value; } }

	ResCreature.eRace Race;

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);
		// Param1 is evaluated at the skill level and turned into a negative fraction, so 15
		// becomes -0.15.
		fDecRate = (float)MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * -0.01f;

		// An empty Param2 means no race filter; any other text goes through int.Parse, which
		// throws on non-numeric input.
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

	public override float GetAddHitRate_Value( Unit ut )
	{
		return fDecRate;
	}

	protected override void Tick()
	{
		// Once the owner is dead, every target is dropped and no unit is added in that tick.
		if (owner.isDied) // ěŹë§ ę˛˝ěŹ íę¸°.
		{
			RemoveAllTargets();
			return;
		}

		for (int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i)
		{
			Unit unit = GC.GetCurrentAreaUnit(i);
			if (IsNoneOrSameRace(unit, Race) && Owner.IsCanTarget(unit, false, true, false, true, false))
			{
				// Checking FindTarget first keeps a unit from being added twice and avoids
				// removing one that was never added.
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
