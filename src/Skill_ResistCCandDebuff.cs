/*
 * Grants extra resistance through the GetAddResist…_Value overrides, using two rates that
 * SetParameters derives from percentage parameters. StartSkill registers the owner as the skill's
 * target. Seven crowd-control kinds share one rate, and the debuff kind uses the other.
 */
using UnityEngine;

// Player.xls - 3030
// 울창한 생명력. Skill_ResistCCandDebuff.
// ===============

public class Skill_ResistCCandDebuff : Skill
{
    static readonly string name_Resist = "ResistCCandDebuff";
    static readonly string name_ResistD = "ResistCCandDebuff_D";
    CryptoFloat encryptedResist = new CryptoFloat(name_Resist, 0f);
    CryptoFloat encryptedResistD = new CryptoFloat(name_ResistD, 0f);
    float fResistCC
    {
        get { return encryptedResist.value; }
        set { encryptedResist.value = value; }
    }
    float fResistDebuff
    {
        get { return encryptedResistD.value; }
        set { encryptedResistD.value = value; }
    }

    /// <summary>
    /// Both parameters are percentages scaled by 0.01, so Param1 evaluating to 30 gives a
    /// crowd-control resistance of 0.3. Both values are recomputed for the given level on each
    /// call.
    /// </summary>
    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        // 기절, 빈사, 돌화, 마비, 동결, 공중, 공포, 속박 저항
        fResistCC = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;

        // 둔화, 약화 저항
        fResistDebuff = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * 0.01f;
    }

    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

        TickTime = 0;
        TickTime_AutoAI = 0f;
    }

    protected override void StartSkill()
    {
        base.AddTarget(Owner, null, EPlayEffectPosition.Feet, true);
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

	/// <summary>
	/// The unit argument is ignored, so every queried unit gets the same bonus. This override is
	/// the only one that uses the debuff rate.
	/// </summary>
	public override float GetAddResistDebuff_Value(Unit ut)
	{ return fResistDebuff; }

	/// <summary>
	/// This override and the six below it all return the shared crowd-control rate.
	/// </summary>
	public override float GetAddResistFreezing_Value(Unit ut)
	{ return fResistCC; }

	public override float GetAddResistParalysis_Value(Unit ut)
	{ return fResistCC; }

	public override float GetAddResistPetrifaction_Value(Unit ut)
	{ return fResistCC; }

	public override float GetAddResistStun_Value(Unit ut)
	{ return fResistCC; }

	public override float GetAddResistDistract_Value(Unit ut)
	{ return fResistCC; }

	public override float GetAddResistAirborne_Value(Unit ut)
	{ return fResistCC; }

	public override float GetAddResistOppression_Value(Unit ut)
	{ return fResistCC; }

}
