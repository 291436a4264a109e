using System;
using Utility;

/*	=========== ě ë˛Ź íëŚŹ ===========
	ę¸°ëł¸ íěą ëëŚŹě ë¤ Źě¤ íźŹěŁźě¨ě ëłíěí¤ë ě¤íŹ

	Param1 íźŹěŁźě¨ ě ěŠ ęš
	Param2 ěĽěí ë ěĽěí ęź
	text_skill_var_1	íźŹěŁźě¨ +%
	text_skill_var_2	ěĽěı ëł¸
	text_skill_var_3	ě­ěíźë +%
*/
// DecHRDAll
public class Skill_DecHRDAll : Skill
{
	/// <summary>
	/// The names and the header say this lowers hit rate, and the value here is negative.
	/// </summary>
	static readonly string		name_DecRate = "DecHRDAll";
	CryptoFloat				encryptedDecRate = new CryptoFloat(name_DecRate, 0.0f);
	float fDecRate										{ get { return encryptedDecRate.value; } set { encryptedDecRate.value = value; } }

	ResCreature.eRace Race;

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);
		// Negated: Param1 of 10 gives -0.10 through GetAddHitRate_Value.
		fDecRate = -(float)MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;

		// An empty Param2 means no race limit; otherwise it must be an integer race id.
		if (string.IsNullOrEmpty(Res_Skill.Param2))		Race = ResCreature.eRace.None;
		else											Race = (ResCreature.eRace)int.Parse(Res_Skill.Param2);
	}

	public override void Init(ResSkill rs, Skill.ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
	{
		base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

		// Targets are rescanned every half second.
		TickTime		= 0.5f;
		TickTime_AutoAI	= 0.0f;
	}

	/// <summary>
	/// Passive: the effect is applied only through targets kept by Tick.
	/// </summary>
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

	public override float GetAddHitRate_Value(Unit ut)
	{
		return fDecRate;
	}

	protected override void Tick()
	{
		// A dead owner removes every target at once.
		if (owner.isDied) // ěŹë§ ę˛˝ěŹ íę¸°.
		{
			RemoveAllTargets();
			return;
		}

		for (int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i)
		{
			Unit unit = GC.GetCurrentAreaUnit(i);
			// A unit that fails either check loses the effect on this tick.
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
