/*
 * Grants debuff resistance for a set time. Param1 is the duration, Param2 the percent, Param3 the
 * effect id and Param4 the target mode, with OWNER as the default. Active registers the owner or
 * all targetable area units, each with an effect when the id is positive. Tick removes those whose
 * time has run out.
 */
using Utility;

/// <summary>
/// 저항의 오라 : 안식처의 바람결 관련틀에 상주하는 적팀들의 디버프저항 증가
/// </summary>
public class Skill_IncRDAlltemp : Skill {
	// 이펙트
	int iEffectBuff;

	enum ETargetType {
		ALL, // 모든 사람
		OWNER, // SpawnCharacter 를 가지고있는 주인만
	}

	static readonly string name_Seconds = "Skill_IncRDAlltemptemp";
	static readonly string name_Rate = "Skill_IncRDAlltemptempRate";

	CryptoFloat encryptedForSeconds = new CryptoFloat(name_Seconds, 0f);
	float		fForSeconds { get { return encryptedForSeconds.value; } set { encryptedForSeconds.value = value; } }
	CryptoFloat encryptedRate = new CryptoFloat(name_Rate, 0f);
	float		fRate { get { return encryptedRate.value; } set { encryptedRate.value = value; } }

	ETargetType	TargetType = ETargetType.OWNER;

	/// <summary>
	/// Param2 evaluating to 35 stores fRate 0.35, and Param1 stays in seconds.
	/// </summary>
	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);

		// 변환시간
		fForSeconds = (float)MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);

		// 항상디버프저항수정치
		fRate = (float)MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * 0.01f;	// % 단위.

		// 이펙트.
		int bufEffect;
		// Leaves iEffectBuff unchanged when Param3 is empty or not an integer.
		if (int.TryParse (Res_Skill.Param3, out bufEffect))
			iEffectBuff = bufEffect;

		if( string.IsNullOrEmpty(Res_Skill.Param4) )
			TargetType = ETargetType.OWNER;
		else
			TargetType = Utility.Game.ParseToEnum<ETargetType>(Res_Skill.Param4);

		PrecacheEffect(iEffectBuff, 4);
	}
	//===============================================================
    /// <summary>
    /// AI용 스킬사용 가능체크.
    /// </summary>
    public override bool IsUsableAI()
    {
        if (false == base.IsUsableAI())
        {
            return false;
        }

		// An extra IsInRandom(0.9f, 1f) check follows the base AI check.
		if( Utility.Math.IsInRandom(0.9f, 1f) == false )
			return false;

        return true;
    }

	public override bool Active ()
	{
		if( base.Active() == false )
			return false;

		if( TargetType == ETargetType.ALL )
		{
			// 황성에 있는 전부대상
			for (int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i) {
				Unit ut = GC.GetCurrentAreaUnit (i);
				if( Owner.IsCanTarget(ut, true) == true )
				{
					EPlayEffectPosition effectPos = EPlayEffectPosition.AttachBone;
					Effect effect = null;
					// Only a positive id creates an effect; otherwise AddTarget gets a null effect
					// and AttachBone.
					if( iEffectBuff > 0 ) {
						effect = Singleton<EffectPool>.instance.CreateEffect ((EffectNumber.eFX)iEffectBuff, ut, out effectPos);
					}
					AddTarget (ut, effect, effectPos, true);
				}
			}
		}
		else
		{
			// 주인만 대상
			EPlayEffectPosition effectPos = EPlayEffectPosition.AttachBone;
			Effect effect = null;
			if( iEffectBuff > 0 ) {
				effect = Singleton<EffectPool>.instance.CreateEffect ((EffectNumber.eFX)iEffectBuff, Owner, out effectPos);
			}
			AddTarget (Owner, effect, effectPos, true);
		}
		return true;
	}
	public override float GetAddResistDebuff_Value(Unit ut)
	{
		return fRate;
	}
	/// <summary>
    /// Tick을 수행
    /// </summary>
    protected override void Tick()
	{
		int i = 0;
		while( i < Targets.Count )
		{
			// Time is written as UnityEngine.Time because only Utility is imported here. A target
			// started at 4 with fForSeconds 10 is removed once the time exceeds 14.
			if (Targets[i].StartTime + fForSeconds < UnityEngine.Time.time)
			{
				// 시간이 지났으면 삭제.
				if( RemoveTarget(Targets[i].Target) == true )
				{
					// 삭제완료되었으면 포문에서 현재 target인덱스에서 검사하기 위해 증가시키지 않는다.
					continue;
				}
			}
			// Advancing after a failed removal keeps the loop from stalling.
			++i;
		}
	}
}
