/// <summary>
/// Hides the owner for a level-scaled number of seconds when activated, and refuses to activate
/// while the owner is already hidden. SetParameters must run before Active, because Active reads
/// the duration it stores.
/// </summary>
public class Skill_Temphide : Skill
{
	private static readonly string name_ForSeconds = "Skill_Temphide_FS";

	private CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0f);

	private float fForSeconds
	{
		get
		{
			return encryptedForSeconds.value;
		}
		set
		{
			encryptedForSeconds.value = value;
		}
	}

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);
		// Param1 is a formula evaluated at the skill level, and its result is used directly as
		// seconds, with no percent scaling.
		fForSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
	}

	public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
	{
		base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);
		TickTime = 0f;
		TickTime_AutoAI = 0.3f;
	}

	public override bool IsUsable()
	{
		if (!base.IsUsable())
		{
			return false;
		}
		if (Owner.isHidden)
		{
			return false;
		}
		return true;
	}

	public override bool IsUsableAI()
	{
		if (!base.IsUsableAI())
		{
			return false;
		}
		return Utility.Math.IsInRandom(0.9f, 1f);
	}

	public override bool Active()
	{
		if (!base.Active())
		{
			return false;
		}
		Owner.SetHide(fForSeconds);
		return true;
	}
}
