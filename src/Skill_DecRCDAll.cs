using System;
using Utility;

/*	=========== ě ë˛Ź ===========
	ę¸°ëł¸ íěą ëëŚŹě ë¤ Źě¤ ěš íëĽ ě ë˛Ź, ěš íëĽę¸°ëĽ(ě§ě ęłź ěš íëĽě ě¤íëĽ )ě ëłíěí¤ë ě¤íŹ

	Param1 ěš íëĽ ě ë˛Ź ě ěŠ ęš
	Param2 ěĽěí ë ěĽěí ęź
	text_skill_var_1	ěš íëĽ ě ë˛Ź +%
	text_skill_var_2	ěĽěı ëł¸
	text_skill_var_3	ě­ěíźë +%
*/
// DecRCDAll
public class Skill_DecRCDAll : Skill
{
	/// <summary>
	/// Key name for the critical-resistance value.
	/// </summary>
	static readonly string		name_DecRate = "DecRCDAll";
	CryptoFloat				encryptedDecRate = new CryptoFloat(name_DecRate, 0.0f);
	float fDecRate										{ get { return encryptedDecRate.value; } set { encryptedDecRate.value = value; } }

	ResCreature.eRace Race;

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);

		// Param1 percent to a negative fraction; e.g. 5 gives -0.05 critical resistance.
		fDecRate = (float)MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * -0.01f;

		// An empty Param2 means every race; a non-integer value makes int.Parse throw.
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
	/// Passive: no cast action.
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

	public override float GetAddResistCriticalStrike_Value(Unit ut)
	{
		return fDecRate;
	}

	protected override void Tick()
	{
		// A dead owner removes every target.
		if (owner.isDied) // ěŹë§ ę˛˝ěŹ íę¸°.
		{
			RemoveAllTargets();
			return;
		}

		for (int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i)
		{
			Unit unit = GC.GetCurrentAreaUnit(i);
			// A unit is dropped when it fails the race or targeting check.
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
