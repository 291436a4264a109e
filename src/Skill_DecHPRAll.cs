using System;

/*	=========== ĺşëŹ ===========
	ę¸°ëł¸ íěą ëëŚŹě ë¤ Źě¤ ěëëĽź ëłíěí¤ë ě¤íŹ

	Param1 íźí ë ěě¸ę°
	Param2 ěĽěı ëł¸ ěĽěëĽź ě íěŹ ě ěŠ
	text_skill_var_1	íźí ë H ěě¸ę°
	text_skill_var_2	ěĽěı ëł¸
	text_skill_var_3	ěí źë +%
*/

// DecHpRAll
public class Skill_DecHPRAll : Skill
{
	/// <summary>
	/// Key name for the protected float; each stat in these skills uses a distinct name string.
	/// </summary>
	static readonly string		name_Recovery = "DecHPRAll";
	CryptoFloat				encryptedRecovery = new CryptoFloat(name_Recovery, 0.0f);
	float fRecovery										{ get { return encryptedRecovery.value; } set { encryptedRecovery.value = value; } }

	ResCreature.eRace Race;

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);
		// Sign is flipped so the regen bonus is negative, and scaled by Unit.fRegenDivision; e.g.
		// Param1 gives 10 and the divisor is 2, so the value is -5.
		fRecovery = -(float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) / Unit.fRegenDivision;

		// An empty Param2 means no race limit; otherwise it must be an integer race id, since
		// int.Parse throws on anything else.
		if (string.IsNullOrEmpty(Res_Skill.Param2))	Race = ResCreature.eRace.None;
		else										Race = (ResCreature.eRace)int.Parse(Res_Skill.Param2);
	}

	public override void	Init( ResSkill rs, Skill.ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
	{
		base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

		// Membership of the area is rechecked every half second, so a unit entering or leaving is
		// picked up within that time.
		TickTime		= 0.5f;
		TickTime_AutoAI	= 0.0f;
	}

	public override float	GetAddHpRegen_Value( Unit ut )
	{
		return fRecovery;
	}

	protected override void	Tick()
	{
		// A dead owner lifts the debuff from every unit at once instead of waiting for each unit
		// to leave.
		if (owner.isDied)
		{
			RemoveAllTargets();
			return;
		}

		for (int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i)
		{
			Unit unit = GC.GetCurrentAreaUnit(i);
			Skill.TargetElement targetElement = FindTarget(unit);
			// A unit is kept only while it matches the race filter and is targetable; a unit
			// already listed is not added twice.
			if (IsNoneOrSameRace(unit, Race) && Owner.IsCanTarget( unit, false, true, false, true, false ))
			{
				if(targetElement == null)
					AddTarget(unit, null, EPlayEffectPosition.Feet);
			}
			else if(targetElement != null)
				RemoveTarget(unit);
		}
	}
}
