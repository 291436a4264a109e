/*
 * Grants a timed mana regeneration bonus. SetParameters reads the duration (Param1), percent rate
 * (Param2), optional effect id (Param3) and target mode (Param4, OWNER when empty). After the base
 * check passes, Active registers either the owner alone or every area unit the owner can target,
 * attaching an effect when an id is set. Tick then drops each target whose StartTime plus the
 * duration has passed.
 */
using UnityEngine;

/// <summary>
/// 황혼의 노래 : 프로즌 호수 관련틀에 상주하는 이들의 마정 회복속도를 증가시킨다.
/// </summary>
public class Skill_IncMRAlltemp : Skill {
	// 이펙트
	int iEffectBuff;

	enum ETargetType {
		ALL, // 모든 사람
		OWNER, // SpawnCharacter 를 가지고있는 주인만
	}

	static readonly string name_IncRate = "Skill_IncMRAlltemp";
	static readonly string name_ForSeconds = "Skill_IncMRAlltemp_FS";

	CryptoFloat encryptedIncRate = new CryptoFloat(name_IncRate, 0f);
	float		fIncRate { get { return encryptedIncRate.value; } set { encryptedIncRate.value = value; } }
	CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0f);
	float		fForSeconds { get { return encryptedForSeconds.value; } set { encryptedForSeconds.value = value; } }

	ETargetType	TargetType = ETargetType.OWNER;

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);

		// 변환시간
		fForSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);

		// 증가율
		fIncRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * 0.01f;	// % 단위.

		int bufEffect;
		// If Param3 does not parse, iEffectBuff keeps its earlier value. That value is 0 on a
		// fresh instance, which turns off effect creation in Active.
		if (int.TryParse (Res_Skill.Param3, out bufEffect))
			iEffectBuff = bufEffect;

		if( string.IsNullOrEmpty(Res_Skill.Param4) )
			TargetType = ETargetType.OWNER;
		else
			TargetType = Utility.Game.ParseToEnum<ETargetType>(Res_Skill.Param4);

		PrecacheEffect(iEffectBuff, 3);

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

		// Beyond the base check, AI use also requires IsInRandom(0.9f, 1f) to return true.
		if( Utility.Math.IsInRandom(0.9f, 1f) == false )
			return false;

        return true;
    }

	public override float GetAddManaRegen_Rating (Unit ut)
	{
		return fIncRate;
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
					// With no effect id, the target is added with a null effect and the AttachBone
					// default. Otherwise CreateEffect supplies the position through its out
					// parameter.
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
		
	/// <summary>
    /// Tick을 수행
    /// </summary>
    protected override void Tick()
	{
		int i = 0;
		while( i < Targets.Count )
		{
			// The comparison is strict: with StartTime 10 and fForSeconds 5, a target stays at
			// Time.time 15 and is removed at 15.1.
			if (Targets[i].StartTime + fForSeconds < Time.time)
			{
				// 시간이 지났으면 삭제.
				if( RemoveTarget(Targets[i].Target) == true )
				{
					// 삭제완료되었으면 포문에서 현재 target인덱스에서 검사하기 위해 증가시키지 않는다.
					continue;
				}
			}
			// Also reached when RemoveTarget returns false, so the loop moves past a target it
			// failed to remove instead of spinning on it.
			++i;
		}
	}
}
