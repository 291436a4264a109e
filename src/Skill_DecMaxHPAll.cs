using System;
using System.Collections.Generic;

/*	=========== ě ë˛Ź ===========
	ę¸°ëł¸ íěą ëëŚŹě ë¤ Źě¤ ěľë HPí ěŹě ëłíěí¤ë ě¤íŹ

	Param1 ěľë HPí ěŹě ë¤ě´ě ěľë ę°ě ě íę¸° ěíęą°
	Param2 ěĽěí ë ěĽěí ęź
	Param3 ěľë HPí ěŹě ëłíę°(ę°í)
	text_skill_var_1	ěľë HPí ěŹě ę°ě ěľěź´ë H%
	text_skill_var_2	ěĽěı ëł¸
	text_skill_var_3	ěľë HPí ěŹě ę°ě ěľěź´ë H
*/
// DecMaxHPAll
public class Skill_DecMaxHPAll : Skill
{
	/// <summary>
	/// Stores a max-HP reduction rate and a cap on the absolute HP lost.
	/// </summary>
	static readonly string		name_Rate = "DecMaxHPAll";
	static readonly string		name_MaxDecHPValue = "DecMaxHPAll_MaxDecHPValue";
	CryptoFloat				encryptedDecRate = new CryptoFloat(name_Rate, 0.0f);
	CryptoFloat				encryptedMaxDecHPValue = new CryptoFloat(name_MaxDecHPValue, 0.0f);
	float fDecRate										{ get { return encryptedDecRate.value; } set { encryptedDecRate.value = value; } }
	float fMaxDecHPValue								{ get { return encryptedMaxDecHPValue.value; } set { encryptedMaxDecHPValue.value = value; } }

	ResCreature.eRace Race;

	/// <summary>
	/// Holds the max-HP change computed for each unit on entry; GetAddMaxHP_Rating reads it back,
	/// and units not in it get 0.
	/// </summary>
	System.Collections.Generic.Dictionary<Unit, float>		UnitMap = new System.Collections.Generic.Dictionary<Unit, float>();

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);
		// Param1 percent to a negative fraction; e.g. 20 gives -0.20.
		fDecRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * -0.01f;

		if (string.IsNullOrEmpty(Res_Skill.Param2))		Race = ResCreature.eRace.None;
		else											Race = (ResCreature.eRace)int.Parse(Res_Skill.Param2);

		// Param3 is the cap passed to ChangeLimitMaxHP together with the rate.
		fMaxDecHPValue = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel);
	}

	public override void Init(ResSkill rs, Skill.ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
	{
		base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

		// The max-HP aura refreshes its targets every second.
		TickTime		= 1.0f; // ë šë ěëę°ě ěľëHeněě íě ě ęłě°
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

	public override float	GetAddMaxHP_Rating( Unit ut )
	{
		if (UnitMap.ContainsKey(ut))
			return UnitMap[ ut ];

		return 0.0f;
	}

	/// <summary>
	/// The change is computed once on entry and then cached, so later changes to fDecRate do not
	/// affect units already inside.
	/// </summary>
	public override bool	EnterUnit( Unit ut )
	{
		if (!base.EnterUnit(ut))
			return false;

		float changeMaxHP;
		// ChangeLimitMaxHP gives back the actual change as limited by fMaxDecHPValue, and that is
		// what gets stored.
		ut.ChangeLimitMaxHP( out changeMaxHP, fDecRate, fMaxDecHPValue);

		//unit Mapě ěśę°ě íę¸° ěí´
		if (UnitMap.ContainsKey(ut))
			UnitMap.Remove(ut);

		// Any older entry is removed first because Dictionary.Add throws on a duplicate key.
		UnitMap.Add(ut, changeMaxHP);

		return true;
	}

	/// <summary>
	/// Max HP is recomputed before the map entry is dropped.
	/// </summary>
	public override void	LeaveUnit( Unit ut )
	{
		base.LeaveUnit(ut);

		ut.ChangeMaxHP();

		if (UnitMap.ContainsKey(ut))
			UnitMap.Remove(ut);
	}

	protected override void	Tick()
	{
		// A dead owner removes every target, and each removal leads through LeaveUnit.
		if (owner.isDied)
		{
			RemoveAllTargets();
			return;
		}

		for (int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i)
		{
			Unit unit = GC.GetCurrentAreaUnit(i);
			Skill.TargetElement targetElement = FindTarget(unit);
			// Units that fail the race or targeting check are removed, which restores their max
			// HP.
			if (IsNoneOrSameRace(unit, Race) && Owner.IsCanTarget(unit, false, true, false, true, false))
			{
				if(targetElement == null)
					AddTarget(unit, null, EPlayEffectPosition.Feet);
			}
			else if(targetElement != null)
				RemoveTarget(unit);
		}
	}
}
