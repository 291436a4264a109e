/*
 * Applies a piercing bonus for a fixed time after activation. Settings come from Param1 (seconds),
 * Param2 (percent, stored as a fraction), Param3 (effect id, used only when positive) and Param4
 * (target mode, defaulting to OWNER). Active gives the bonus to the owner or to each targetable
 * unit in the current area. Tick expires targets by comparing their StartTime plus fForSeconds
 * with Time.time.
 */
using UnityEngine;

/// <summary>
/// 악마의 오라 : 광분의 광장 관련틀에 상주하는 적팀들의 관통 피해량 증가
/// </summary>
public class Skill_IncPieAlltemp : Skill {
	// 이펙트
	int iEffectBuff;

	enum ETargetType {
		ALL, // 모든 사람
		OWNER, // SpawnCharacter 를 가지고있는 주인만
	}

	static readonly string name_IncRate = "Skill_IncPieAlltemp";
	static readonly string name_ForSeconds = "Skill_IncPieAlltemp_FS";

	CryptoFloat encryptedIncRate = new CryptoFloat(name_IncRate, 0f);
	float		fIncRate { get { return encryptedIncRate.value; } set { encryptedIncRate.value = value; } }
	CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0f);
	float		fForSeconds { get { return encryptedForSeconds.value; } set { encryptedForSeconds.value = value; } }

	ETargetType	TargetType = ETargetType.OWNER;
	/// <summary>
	/// With Param1 evaluating to 8 and Param2 to 30, targets keep a 0.3 bonus for 8 seconds.
	/// </summary>
	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);

		// 변환시간
		fForSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);

		// 증가율
		fIncRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * 0.01f;	// % 단위.

		int bufEffect;
		if (int.TryParse (Res_Skill.Param3, out bufEffect))
			iEffectBuff = bufEffect;

		// Non-empty Param4 text is converted to ALL or OWNER by Utility.Game.ParseToEnum.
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

		if( Utility.Math.IsInRandom(0.9f, 1f) == false )
			return false;

        return true;
    }

	public override float GetAddPiercing_Value (Unit ut)
	{
		return fIncRate;
	}

	public override bool Active ()
	{
		// When the base Active refuses, no targets are added and false is returned.
		if( base.Active() == false )
			return false;

		// ALL mode filters area units by IsCanTarget alone; no race filter applies here.
		if( TargetType == ETargetType.ALL )
		{
			// 황성에 있는 전부대상
			for (int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i) {
				Unit ut = GC.GetCurrentAreaUnit (i);
				if( Owner.IsCanTarget(ut, true) == true )
				{
					EPlayEffectPosition effectPos = EPlayEffectPosition.AttachBone;
					Effect effect = null;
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
		// Targets.Count is re-read on each pass because removals shrink the list.
		while( i < Targets.Count )
		{
			if (Targets[i].StartTime + fForSeconds < Time.time)
			{
				// 시간이 지났으면 삭제.
				if( RemoveTarget(Targets[i].Target) == true )
				{
					// 삭제완료되었으면 포문에서 현재 target인덱스에서 검사하기 위해 증가시키지 않는다.
					continue;
				}
			}
			// Advancing after a failed removal keeps the loop finite.
			++i;
		}
	}
}
