/// <summary>
/// Passive damage reduction for the owner. SetParameters reads a radius from Param1, a percentage
/// from Param2 and a type number from Param3, and StartSkill adds the owner as its only target. The
/// TakeDamage hook then lowers damage the owner receives when the attacker's feet are within that
/// radius of the owner's feet. The amount taken off is a share of fOriDamage, not of the current
/// fDamage, so earlier changes to fDamage do not alter how much is removed.
/// </summary>
public class Skill_InRangeReduce : Skill
{
    // SkillData 
	// nAbilityType
	// Param1 = 안전범위(탱커에게서 최대 몇m 떨어지고 적용될 것인지)
	// Param2 = 감소량(퍼센트로)
	// Param3 = 타입(0 = 탱커 기준, 1 = 적 기준)
	// Param4 = no data
	// Param5 = Buff ID (0일땐 이팩트 없음)


    static readonly string name_Rate = "Skill_InRangeReduce";
    static readonly string name_Radius = "Skill_InRangeReduce_Radius";

    CryptoFloat encryptedRadius = new CryptoFloat(name_Radius, 0.0f);
    private float fRadius
    {
        get { return encryptedRadius.value; }
        set { encryptedRadius.value = value; }
    }

    CryptoFloat encryptedRate = new CryptoFloat(name_Rate, 0.0f);
    private float fRate
    {
        get { return encryptedRate.value; }
        set { encryptedRate.value = value; }
    }

    private int iType = 0;

	public override void SetParameters( float fSkillLevel )
	{
		base.SetParameters(fSkillLevel);
        fRadius = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
        // Param2 is a percentage; multiplying by 0.01 turns 20 into 0.2.
        fRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * 0.01f;
        int iResult = 0;
        // If Param3 does not parse as an integer, iType keeps its previous value, which is 0 on a
        // new instance.
        if (int.TryParse(Res_Skill.Param3, out iResult))
        {
            iType = iResult;
        }
	}
	public override void Init( ResSkill rs, Skill.ESkillType InType, string strAnim, Unit InOwner, GameController InGC,float fSkillLevel )
	{
		base.Init( rs, InType, strAnim, InOwner, InGC, fSkillLevel );
		TickTime_AutoAI = 0.0f;
		TickTime = 0.0f;
	}
	protected override void StartSkill()
	{
		base.StartSkill ();
        AddTarget(Owner, null, EPlayEffectPosition.Feet, true);
	}
	public override bool TakeDamage(Unit Attacker, Unit Victim, ref float fDamage, bool IsCritical, Skill sk, bool bEvasion, bool bPiercing, ref float fOriDamage, bool isDirectly )
	{
		// Only hits on the owner are changed; every other victim passes through with true and its
		// damage unchanged.
		if (Victim != Owner)
			return true;

        // With type 0, hits flagged isDirectly are not reduced; any other type checks the range
        // for every hit on the owner.
        if (iType == 0 && isDirectly)
        {
            return true;
        }
        float fDistance = UnityEngine.Vector3.Distance(Attacker.GetFeetPosition(), Victim.GetFeetPosition());
        if (fDistance <= fRadius)
        {
            // Example: fOriDamage 100, fRate 0.2 and fDamage already lowered to 90 within range
            // gives 90 - 20 = 70.
            fDamage = fDamage - (fOriDamage * fRate);
        }

		return true;
	}
	public override void Action()
	{
	}
	public override bool IsUsable()
	{
		return true;
	}
	public override bool IsUsableAI()
	{
		return true;
	}
}
