/*
 * Gives the owner a timed evasion bonus once it has been hit a set number of times. SetParameters
 * reads three table values: the hit count, the buff length, and the bonus as a fraction.
 * PostTakeDamage counts hits only while the cooldown check passes. When the count is reached, it
 * resets the counter, moves fBuffEndTime forward and records the time in the inherited StartTime.
 * GetAddEvasion_Rating returns the bonus only while the current time is before fBuffEndTime.
 */
using UnityEngine;

public class Skill_EvasionUp : Skill
{
	//패시브라서 사용하는 부분들이 전체적으로 빠져있다.

	//누적 조건
	int iCount;
	//버프 유지 시간
	float fBuffEndTime;

	protected int iConditionCount
    {
        get { return (int)encryptedConditionCount.value; }
        set { encryptedConditionCount.value = value; }
    }

	protected float fForSeconds
    {
        get { return encryptedForSeconds.value; }
        set { encryptedForSeconds.value = value; }
    }

	float fIncEvasionRate
    {
        get { return encryptedIncEvasionRate.value; }
        set { encryptedIncEvasionRate.value = value; }
    }

    #region CRYPT

    static readonly string name_ConditionCountn = "ConditionCount_EU";
    static readonly string name_ForSeconds = "ForSeconds_EU";
    static readonly string name_IncEvasionRate = "IncASRate_EU";

    CryptoFloat encryptedConditionCount = new CryptoFloat(name_ConditionCountn, 0);
    CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0);
    CryptoFloat encryptedIncEvasionRate = new CryptoFloat(name_IncEvasionRate, 0);

    #endregion

    public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);

		iConditionCount = (int)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);		
		fForSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);		
		// Param3 is a percentage, so a value of 15 becomes 0.15, which GetAddEvasion_Rating
		// returns unchanged while the buff lasts.
		fIncEvasionRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel)*0.01f;
	}

	public override void Init (ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
	{
		base.Init (rs, InType, strAnim, InOwner, InGC, fSkillLevel);
		
		TickTime = 0f;
		TickTime_AutoAI = 0f;
	}

	public override void Action ()
	{
	}

	public override bool IsUsable ()
	{
		return true;
	}

	public override bool IsUsableAI ()
	{
		return true;
	}

	protected override void StartSkill ()
	{
		// Setting the end time to now means no bonus is active at start; only PostTakeDamage
		// pushes it into the future.
		fBuffEndTime = Time.time;
		AddTarget(Owner, null, EPlayEffectPosition.Feet, true) ;
	}

	public override bool PostTakeDamage (Unit Attacker, Unit Victim, float fDamage, bool IsCritical, bool bEvasion, bool bPiercing, Skill sk, float fOrigDamage)
	{
		//이 스킬로 일어난 공격인지.
		if(sk!=null && sk.IsSkillAttack() || IsUsableCoolTime() == false)
			return true;
        iCount++;
        //누적수가 충분히 되었나?
		if (iCount >= iConditionCount){
			// With iConditionCount 3, the third counted hit resets the counter to 0 and opens a
			// window of fForSeconds. Hits taken while the cooldown check fails return early and
			// are not counted.
			iCount=0;
			fBuffEndTime = Time.time + fForSeconds;
			StartTime = Time.time;
		}

		return true;
	}

	public override float GetAddEvasion_Rating (Unit ut)
	{
		//버프가 끝났나?
		if(fBuffEndTime > Time.time)
			return fIncEvasionRate;

		return 0f;
	}
}
