/*
 * Hides the owner for fHideSeconds once it has taken iConditionCount counted hits. Hits from skill
 * attacks and hits while IsUsableCoolTime is false are not counted.
 */
using UnityEngine;

/// <summary>
/// 연속적으로 X회 데미지를 받으면, X초 동안 은신
/// </summary>
public class Skill_CrisesEscape : Skill
{
    static readonly string name_ConditionCountn = "ConditionCount_CE";
    static readonly string name_HideSeconds = "HideSecond_CE";

    /// <summary>
    /// This is reset only when the hide triggers, so counted hits need not come back to back.
    /// </summary>
    int iCount = 0;

    CryptoFloat encryptedConditionCount = new CryptoFloat(name_ConditionCountn, 0);
    CryptoFloat encryptedHideSeconds = new CryptoFloat(name_HideSeconds, 0);

    /// <summary>
    /// The value is stored as a float and truncated on read, so an evaluated 2.7 becomes 2. At 1 or
    /// less, every counted hit triggers.
    /// </summary>
    protected int iConditionCount { get { return (int)encryptedConditionCount.value; } set { encryptedConditionCount.value = value; } }
    private float fHideSeconds { get { return encryptedHideSeconds.value; } set { encryptedHideSeconds.value = value; } }

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);

		iConditionCount = (int)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
		fHideSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);
	}

    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

        TickTime = 0.0f;
        TickTime_AutoAI = 0.0f;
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

    protected override void StartSkill()
    {
        AddTarget(Owner, null, EPlayEffectPosition.Feet, true);
    }

    public override bool PostTakeDamage(Unit Attacker, Unit Victim, float fDamage, bool IsCritical, bool bEvasion, bool bPiercing, Skill sk, float fOrigDamage)
    {
        // 스킬 공격이면 
        // 쿨타임 중이면
        if (sk != null && sk.IsSkillAttack())
            return true;

        if (IsUsableCoolTime() == false)
            return true;

        iCount++;

        // Example with iConditionCount 3: the third counted hit resets the count to 0, hides the
        // owner, and sets StartTime to now.
        if(iCount >= iConditionCount)
        {
            iCount = 0;

            Owner.SetHide(fHideSeconds);

            StartTime = Time.time;
        }

        return true;
    }
}
